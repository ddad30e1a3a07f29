/*
 * Shows a single popup panel for either a coin gain or a text message. Calls made while the panel
 * is open are queued, and LaunchNext replays the oldest one. The instance is found in the scene on
 * first use and cached.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class FishScroll : MonoBehaviour {

	//	UI
	public GameObject pan;
	public GameObject pnlCoins;
	public GameObject pnlMessage;
	public Text moneyAmount;
	public GameObject coins;
	public Text message;
	public GameObject adSprite;


	//	Reference
	static FishScroll _i;
	static FishScroll I{
		get{ if (_i == null) {_i = FindObjectOfType (typeof(FishScroll)) as FishScroll;}return _i; }
	}

	//	Value
	private List<System.Action> queue;


	void Start () {
		queue = new List<System.Action> ();
	}

	//	Static Methods
	public static void DisplayCoinsMSG(int amount){
		if (I.pan.activeSelf) {
			I.queue.Add (() => DisplayCoinsMSG(amount));
			return;
		}
		I.pnlCoins.SetActive (true);
		I.pnlMessage.SetActive (false);
		I.moneyAmount.text = "+"+amount;
		I.pan.SetActive (true);
	}

	public static void DisplayMessage(string msg){
		if (I.pan.activeSelf) {
			I.queue.Add (() => DisplayMessage(msg));
			return;
		}
		I.pnlMessage.SetActive (true);
		I.pnlCoins.SetActive (false);
		I.message.text = msg;
		I.pan.SetActive (true);
		// Purchasers never see the ad sprite; otherwise it follows the card gallery outside the
		// Main scene and the win screen inside it.
		if(Globals.I.pref_inAppBuyed.val)return;
		if(SceneManager.GetActiveScene().name != "Main")
			I.adSprite.SetActive(HomeUI.I.CardGallery.activeSelf);
		else
			I.adSprite.SetActive(GameUI.I.WinUI.activeSelf);
	}

	public void LaunchNext(){
		if(queue.Count == 0)return;
		queue[0]();
		queue.RemoveAt (0);
	}
}
