/*
 * Shows one postcard in the gallery as either locked or revealed, with a buy button priced by
 * PriceManager.
 */
using UnityEngine;

public class PostcardVignette : MonoBehaviour
{
    public UnityEngine.UI.Text number;
    public GameObject hidden;
    public GameObject showing;
    public GameObject buyButton;
    public UnityEngine.UI.Text priceTxt;
    public UnityEngine.UI.Image BG;
    public UnityEngine.UI.Image Char;
    public RefAudioClip buy;
    public RefAudioClip click;
    public AdvancedButton btn;

    int id;
    int price;

    Globals.PostCardSer ref_card;

    public void Set(Globals.PostCardSer pc)
    {
        ref_card = pc;

        id = pc.id;
        number.text = "" + (id + 1);
        BG.sprite = pc.Background;
        BG.color = pc.ColorBG;
        Char.sprite = pc.Char;
        // Unlike NewCardUI, the position here is scaled by fixed factors rather than by the rect's
        // size.
        Char.rectTransform.anchoredPosition = Vector2.Scale(pc.CharPos, new Vector2(0.43535188f, 0.43593314f));
        Char.rectTransform.eulerAngles = pc.CharRot;
        // The buy button appears only for a card that is still locked and marked buyable.
        buyButton.SetActive(!Globals.I.unlocked_postCard[id] && pc.buyable);
        priceTxt.text = "" + PriceManager.PriceCards(id);
        price = PriceManager.PriceCards(id);
        showing.SetActive(Globals.I.unlocked_postCard[id]);
        hidden.SetActive(!Globals.I.unlocked_postCard[id]);
    }

    /// <summary>
    /// Without enough coins, it opens the coin pop-up with the missing amount, uses the plain click
    /// sound, records where the shop visit came from and flags it as card-driven.
    /// </summary>
    public void Buy()
    {
        if (Globals.I.coins.val < price)
        {
            HomeUI.I.PopUpCoins.SetActive(true);

            int missingCoins = price - Globals.I.coins.val;

            HomeUI.I.txtAmountMissing.text = TextManager.translate["res_missing"].Replace("%1s",
                missingCoins.ToString());

            btn.clipSound = click;

			PluginScript.Instance.track ("Card/NotEnoughCoins/" + id.ToString ("000"));
			HomeUI.I.trackToShop = "Card/NotEnoughShop/" + id.ToString ("000");
			Globals.I.boolShopForCard = true;

            return;
        }

        // A purchase unlocks the card, deducts the price, switches the vignette to the revealed
        // state, shows the card and increments a purchase counter.
        btn.clipSound = buy;
        Globals.I.unlocked_postCard[id] = true;
        Globals.I.coins.val -= price;
        buyButton.SetActive(false);
        hidden.SetActive(false);
        showing.SetActive(true);
        HomeUI.I.DisplayNewCard(Globals.I.cards[id]);
        Globals.I.a_postage.val++;
		PluginScript.Instance.track ("Card/Buy/" + id.ToString ("000"));
    }

    /// <summary>
    /// Only unlocked cards open the full card view.
    /// </summary>
    public void Show()
    {
        if (Globals.I.unlocked_postCard[id])
            HomeUI.I.DisplayCard(ref_card);
    }
}
