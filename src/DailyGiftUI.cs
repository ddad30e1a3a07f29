/*
 * Deals random rewards to three chests each time the screen is enabled. It draws from a weighted
 * pool of 97 entries, plus 3 card entries while a gift card is still locked.
 */
using UnityEngine;
using System.Collections.Generic;

public class DailyGiftUI : MonoBehaviour {

	public Chest[] chests;

	void OnEnable () {
		List<Chest.RewardType> l = new List<Chest.RewardType> ();

		//	Adding Coins
		for (int i = 0; i < 10; i++)
			l.Add (Chest.RewardType.COINS12);
		for (int i = 0; i < 5; i++)
			l.Add (Chest.RewardType.COINS20);
		for (int i = 0; i < 35; i++)
			l.Add (Chest.RewardType.COINS4);
		//	Adding Hint
		for (int i = 0; i < 7; i++)
			l.Add (Chest.RewardType.HINT);
		//	Adding Empty
		for (int i = 0; i < 40; i++)
			l.Add (Chest.RewardType.EMPTY);
		//	Adding Card
		if(CheckIfCardAvailable())
			for (int i = 0; i < 3; i++)
				l.Add (Chest.RewardType.CARD);
		int r;
		//	Displaying stuff
		for (int i = 0; i < 3; i++) {
			r = Random.Range (0, l.Count);
			chests [i].Set (l[r]);
			// Drawing a card or an empty result removes every entry of that kind, so at most one
			// chest gets each; other draws remove only the drawn entry.
			if (l [r] == Chest.RewardType.CARD) {
				l.RemoveAll (_r => _r==Chest.RewardType.CARD);
			} else if (l [r] == Chest.RewardType.EMPTY) {
				l.RemoveAll (_r => _r==Chest.RewardType.EMPTY);
			} else {
				l.RemoveAt (r);
			}
		}
			
	}

	public bool CheckIfCardAvailable(){
		List<int> toUnlock = new List<int> ();
		for (int i = 0; i < Globals.I.cards.Length; i++) {
			if (!Globals.I.unlocked_postCard [i]&&Globals.I.cards [i].gift){
				toUnlock.Add (i);
			}
		}
		return toUnlock.Count > 0;
	}
}
