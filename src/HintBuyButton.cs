/*
 * Sells qt hints at the price from PriceManager.PriceHint. When coins fall short it opens the coin
 * popup with the missing amount and plays the plain click sound; otherwise it deducts the coins
 * and adds the hints.
 */
using UnityEngine;
using UnityEngine.UI;
public class HintBuyButton : MonoBehaviour {

	public Text txt;
	public int price;
	public int qt;
	public RefAudioClip clic;
	public RefAudioClip buy;

	void OnEnable () {
		txt.text = "" + PriceManager.PriceHint (price);
	}

	public void Buy () {
		if (Globals.I.coins.val < PriceManager.PriceHint (price)) {
			GameUI.I.PopUpCoins.SetActive (true);
			// A price of 30 with 12 coins shows 18 missing.
			int amount = PriceManager.PriceHint (price) - Globals.I.coins.val;
			GameUI.I.txtAmountMissing.text = TextManager.translate ["res_missing"].Replace ("%1s", amount.ToString());
			GetComponent<AdvancedButton> ().clipSound = clic;
			return;
		}
		GetComponent<AdvancedButton> ().clipSound = buy;
		Globals.I.coins.val -= PriceManager.PriceHint (price);
		Globals.I.hint_count.val += qt;
		Globals.I.a_customer.val++;
	}
}
