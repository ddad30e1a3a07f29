// Stands in for the studio's native plugin (PluginScript): analytics tracking, banner ad slots, the in-app store
// and the game-services achievements. Nothing leaves the machine: each call is recorded and printed.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PluginScript : MonoBehaviour {
	static PluginScript _instance;

	public static PluginScript Instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<PluginScript>();
			}
			return _instance;
		}
	}

	[Serializable]
	public class InApp {
		public string identifier;
		public string title;
		public string description;
		public string price;
	}

	public class Achievment {
		public string id;
		public int maximum;
		public int steps;
		public bool unlocked;
	}

	// The store's coin products; price stays empty until the store answers (Inapp.loadProductDetails).
	public List<InApp> listInApp = new List<InApp> {
		new InApp { identifier = "com.renrivan.game.findtheroad.coins1", title = "1000 coins", description = "A small purse of 1000 coins", price = "" },
		new InApp { identifier = "com.renrivan.game.findtheroad.coins2", title = "5000 coins", description = "A bag of 5000 coins", price = "" },
		new InApp { identifier = "com.renrivan.game.findtheroad.coins3", title = "12000 coins", description = "A chest of 12000 coins", price = "" }
	};

	// Ad slots: true while slot i is shown.
	public List<bool> listAds = new List<bool> { false };

	public List<string> tracked = new List<string>();
	public List<string> achievmentsSent = new List<string>();
	public Dictionary<string, Achievment> achievments = new Dictionary<string, Achievment>();

	public event Action<string, string> InAppPrice;
	public event Action<bool, PluginProps.InAppType, string> InAppTransaction;

	void Awake() {
		if (_instance != null && _instance != this) {
			Destroy(this.gameObject);
			return;
		}
		_instance = this;
		DontDestroyOnLoad(this);
	}

	public void track(string e) {
		tracked.Add(e);
		Debug.Log("track: " + e);
	}

	public void showPub(int i) {
		listAds[i] = true;
		Debug.Log("ad slot " + i + " shown");
	}

	public void hidePub(int i) {
		listAds[i] = false;
		Debug.Log("ad slot " + i + " hidden");
	}

	// The store was not paid: every purchase it is asked for fails, a frame later as a store's answer comes.
	public void showBuyFeature(string id, string title, string description, string devPayload) {
		Debug.Log("store: buy " + id + " (" + devPayload + ")");
		StartCoroutine(notPaid(id));
	}

	IEnumerator notPaid(string id) {
		yield return null;
		Debug.Log("store: " + id + " not paid");
		if (InAppTransaction != null) {
			InAppTransaction(false, PluginProps.InAppType.InAppFailed, id);
		}
	}

	// For a test only: delivers a store answer. Nothing in the game calls it.
	public void StoreAnswer(bool bought, PluginProps.InAppType type, string id) {
		Debug.Log("store: " + id + " " + type);
		if (InAppTransaction != null) {
			InAppTransaction(bought, type, id);
		}
	}

	internal void answerPrice(string id, string price) {
		Debug.Log("store: " + id + " costs " + price);
		if (InAppPrice != null) {
			InAppPrice(id, price);
		}
	}

	// An achievement's maximum is its toReach in Globals.Achievements, 1 for one the game does not list.
	public Achievment GetAchievment(string id) {
		if (!achievments.ContainsKey(id)) {
			Achievment a = new Achievment();
			a.id = id;
			a.maximum = 1;
			foreach (Globals.AchievementSTR s in Globals.I.Achievements) {
				if (s.achiev == id) {
					a.maximum = s.toReach;
				}
			}
			achievments[id] = a;
		}
		return achievments[id];
	}

	public void submitAchievement(string id) {
		GetAchievment(id).unlocked = true;
		achievmentsSent.Add("submitAchievement/" + id);
		Debug.Log("achievement unlocked: " + id);
	}

	public void submitAchievementIncrement(string id, int steps) {
		GetAchievment(id).steps += steps;
		achievmentsSent.Add("submitAchievementIncrement/" + id + "/" + steps);
		Debug.Log("achievement " + id + " +" + steps);
	}

	public string getPName() {
		return "com.renrivan.game.findtheroad";
	}

	public void showDrarevioFacebook() {
		Application.OpenURL("http://www.facebook.com/drarevio");
	}
}
