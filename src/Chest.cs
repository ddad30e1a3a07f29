/*
 * Drives one chest on the daily gift screen. Set stores a reward and shows the chest closed. When
 * HomeUI.CanOpenChest allows it, OpenMe reveals the chest, grants the reward and updates the
 * achievement counters. A click on an opened or empty chest, or when no opening is allowed, only
 * swaps the button sound to the cancel clip.
 */
using UnityEngine;

public class Chest : MonoBehaviour {

	//	UI
	public GameObject CloseChest;
	public GameObject OpenChest;
	public GameObject EmptyChest;
	public GameObject RayGO;
	//	Values
	public RefAudioClip open;
	public RefAudioClip cancel;
	private RewardType reward;
	private int coins;

	//	Reference
	public Chest[] otherChest;


	public enum RewardType{
		COINS12 = 0, COINS4 = 1, COINS20 = 2, HINT = 3, EMPTY = 4, CARD = 5
	}

	public void Set(RewardType t){
		reward = t;
		if (t == RewardType.COINS4) {
			coins = 4;
		} else if (t == RewardType.COINS12) {
			coins = 12;
		} else {
			// HINT, EMPTY and CARD also land here, but coins is read only for the three coin
			// rewards.
			coins = 20;
		}

		CloseChest.SetActive (true);
		OpenChest.SetActive (false);
		EmptyChest.SetActive (false);
		RayGO.SetActive (false);
	}

	public void OpenMe () {
		if (OpenChest.activeSelf || EmptyChest.activeSelf || !HomeUI.CanOpenChest ()) {
			GetComponent<AdvancedButton>().clipSound = cancel;
			return;
		}
		GetComponent<AdvancedButton>().clipSound = open;
		HomeUI.I.toOpen--;
		CloseChest.SetActive (false);
		OpenChest.SetActive (reward != RewardType.EMPTY);
		EmptyChest.SetActive (reward == RewardType.EMPTY);
		RayGO.SetActive (reward != RewardType.EMPTY);
		// The consecutive-opening counter resets on an empty chest and grows otherwise, but only
		// while videoWatched is unset.
		if(!HomeUI.I.videoWatched)
			Globals.I.a_regular.val = reward == RewardType.EMPTY?0 : Globals.I.a_regular.val + 1;

		switch (reward) {
		case RewardType.EMPTY:
			HomeUI.ShowReward (TextManager.translate["res_achiev_toobad_t"]);
			Globals.I.a_toobad.val++;
			break;
		case RewardType.CARD:
			HomeUI.ShowNewCard ();
			Globals.I.a_lost.val++;
			break;
		case RewardType.COINS12:
		case RewardType.COINS4:
		case RewardType.COINS20:
			HomeUI.ShowReward ("+"+coins);
			Globals.I.coins.val+=coins;
			Globals.I.a_hoard.val++;
			break;
		case RewardType.HINT:
			HomeUI.ShowReward (TextManager.translate ["res_hint_won"].Replace ("%1s", "1"));
			Globals.I.hint_count.val+=1;
			break;
		}
	}


}
