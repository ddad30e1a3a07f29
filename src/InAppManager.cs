/*
 * Sells three coin packs: it shows each pack's amount and store price, starts a purchase on a
 * button press, and credits coins when the plugin reports the result. Start requests product
 * details and subscribes to the price and transaction callbacks. Prices that arrive later redraw
 * the buttons, and purchases stay blocked until all three are known. OnDestroy removes the same
 * subscriptions.
 */
using UnityEngine;
using AndroidPlugin;
using System;
using UnityEngine.SceneManagement;

public class InAppManager : MonoBehaviour 
{
	public UnityEngine.UI.Text[] InAppAmount;
	public UnityEngine.UI.Text[] InAppPrice;
	public int inapp1 = 1000;
	public int inapp2 = 5000;
	public int inapp3 = 12000;
	private bool inAppReady = false;
	public RefAudioClip buy_sound;
	private int _aToTrack;

	void Start()
	{
		// On Start WE FETCH PRICE
		if (Core.IsAmazon()) {
			// Returning here skips the price request and every subscription, so inAppReady stays
			// false and clickInApp does nothing.
			return;
		}

		Inapp.loadProductDetails ();	


		PluginScript.Instance.InAppTransaction += inApp_CallBack;
		PluginScript.Instance.InAppPrice += inAppPrice_CallBack;
		
		Globals.I.pref_inAppBuyed.onchange += RemovePub;

		// On affiche le prix par défaut
		InitButtons();
	}
	
	void OnDestroy()
	{
		if(PluginScript.Instance)
		{
			PluginScript.Instance.InAppTransaction -= inApp_CallBack;
			PluginScript.Instance.InAppPrice -= inAppPrice_CallBack;
		}

		if(Globals.I)
		{
			Globals.I.pref_inAppBuyed.onchange -= RemovePub;
		}
	}
	
	void InitButtons()
	{
        InAppAmount[0].text = "+" + inapp1;
        InAppAmount[1].text = "+" + inapp2;
        InAppAmount[2].text = "+" + inapp3;

		var price1 = PluginScript.Instance.listInApp[0].price;
		var price2 = PluginScript.Instance.listInApp[1].price;
		var price3 = PluginScript.Instance.listInApp[2].price;

		// A missing price hides its label and keeps purchases blocked; each price callback reruns
		// this, so the shop unlocks once the third price is present.
		bool ready = true;
		if (String.IsNullOrEmpty(price1))
		{
			InAppPrice[0].gameObject.SetActive(false);
			ready = false;
		}
		else
		{
			InAppPrice[0].gameObject.SetActive(true);
			InAppPrice[0].text = price1;
		}
		if (String.IsNullOrEmpty(price2))	
		{
			InAppPrice[1].gameObject.SetActive(false);
			ready = false;
		}
		else
		{
			InAppPrice[1].gameObject.SetActive(true);
			InAppPrice[1].text = price2;
		}
		if (String.IsNullOrEmpty(price3))	
		{
			InAppPrice[2].gameObject.SetActive(false);
			ready = false;
		}
		else
		{
			InAppPrice[2].gameObject.SetActive(true);
			InAppPrice[2].text = price3;
		}
		inAppReady = ready;
	}
	
	/// <summary>
	/// btnID runs from 1 to 3 and maps to listInApp[btnID-1]. The amount is kept in _aToTrack so
	/// the later transaction callback can tag its event, padded to five digits: 1000 becomes 01000.
	/// </summary>
	public void clickInApp(int btnID)
	{
		// pas de prix récupéré => on clique pas parce que on aura pas le bon nom
		if (!inAppReady)
			return ;
		int buyAmount = 0;
		switch (btnID)
		{
		default:
			Debug.LogError("WRONG BUTTON ID");
			return;
		case 1:
			buyAmount = inapp1;
			break;
		case 2:
			buyAmount = inapp2;
			break;
		case 3:
			buyAmount = inapp3;
			break;
		}
		var inappID = PluginScript.Instance.listInApp[btnID-1].identifier;
		var title = PluginScript.Instance.listInApp[btnID-1].title;
		var description =  PluginScript.Instance.listInApp[btnID-1].description;
		var devPayload = "purchase : " + inappID;
		_aToTrack = buyAmount;
		PluginScript.Instance.showBuyFeature(inappID , title, description, devPayload);
		Track("tryBuy"+buyAmount.ToString("00000"));
	}
	
	private void inAppPrice_CallBack(string inAppID, string price)
	{
		// Maps the store product ID to its 0-based button slot, stores the price and redraws all
		// three buttons.
		int realBtn = -1;
		if (inAppID == "com.renrivan.game.findtheroad.coins1")
			realBtn = 0;
		else if (inAppID == "com.renrivan.game.findtheroad.coins2")
			realBtn = 1;
		else if (inAppID == "com.renrivan.game.findtheroad.coins3")
			realBtn = 2;
		if (realBtn == -1)
		{
			Debug.LogError("WRONG IN APP ID !!");
			return;
		}
		PluginScript.Instance.listInApp[realBtn].price = price;
		InitButtons();
	}

	private void inApp_CallBack(bool buy, PluginProps.InAppType type, string inAppID)
	{

		 // Only failed and unrecognised results stop here; bought, restored and refunded results
		 // are tracked and go on to crediting when buy is true.
		 switch (type) {
		 case PluginProps.InAppType.InAppFailed:
				Track("buyFailed/"+_aToTrack.ToString("00000"));
             	return;
         case PluginProps.InAppType.InAppBuyed:
			Track("buyOK/"+_aToTrack.ToString("00000"));
			SoundEventManager.I.Play(buy_sound, 0f);
             break;
         case PluginProps.InAppType.InAppRestored:
			Track("buyRestored/"+_aToTrack.ToString("00000"));
             break;
         case PluginProps.InAppType.InAppRefound:
			Track("buyRefounded/"+_aToTrack.ToString("00000"));
             break;
		 default:
             return;
         }

		if (!buy) // we dont have to unlock item
			return ;
		if (inAppID == "com.renrivan.game.findtheroad.coins1")
		{
			AddCoins(inapp1);
		}
		else if (inAppID == "com.renrivan.game.findtheroad.coins2")
		{
			AddCoins(inapp2);			
		}
		else if (inAppID == "com.renrivan.game.findtheroad.coins3")
		{
			AddCoins(inapp3);			
		}
		else
		{
			Debug.LogError("WRONG IN APP ID !!");
		}
	}
	
	/// <summary>
	/// Globals registered CheckAchievCoins on coins, and Start subscribed RemovePub to
	/// pref_inAppBuyed, so these two writes are what those handlers listen to.
	/// </summary>
	private void AddCoins(int coinsAmount)
	{
		Globals.I.coins.val += coinsAmount;
		Globals.I.pref_inAppBuyed.val = true;
	}
	
	private void RemovePub(bool needToRemove)
	{
		if (!needToRemove)
			return ;

		// Hides every ad slot by index once the flag is true.
		for (int i=0 ; i< PluginScript.Instance.listAds.Count ; ++i )
		{
			PluginScript.Instance.hidePub(i);
		}
	}

	void Track(string s){
		// Purchases in the Main scene are tracked as in-game; elsewhere boolShopForCard chooses
		// the card shop or the level selector path.
		if(SceneManager.GetActiveScene().name == "Main")
		{
			PluginScript.Instance.track("ShopInGame/Coins/"+s);
		}
		else
		{
			PluginScript.Instance.track((Globals.I.boolShopForCard ? "ShopCards" : "ShopLevelSelector") + "/Coins/"+s);
		}
	}

}
