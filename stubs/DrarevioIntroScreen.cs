// Stands in for the studio's intro-screen SDK (the "pre-home" screen listing the studio's apps): clicks are
// recorded and printed.
using System.Collections.Generic;
using UnityEngine;

public class DrarevioIntroScreen : MonoBehaviour {
	static DrarevioIntroScreen _instance;

	public static DrarevioIntroScreen Instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<DrarevioIntroScreen>();
			}
			return _instance;
		}
	}

	public class preHome {
		[System.Serializable]
		public class preHomeItem {
		}
	}

	public List<preHome.preHomeItem> clicks = new List<preHome.preHomeItem>();

	public void preHomeClick(preHome.preHomeItem item) {
		clicks.Add(item);
		Debug.Log("intro screen: item clicked");
	}
}
