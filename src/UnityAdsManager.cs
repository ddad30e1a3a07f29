/*
 * Runs rewarded Unity Ads videos for coins or for a gift, routing the outcome through handlers
 * chosen per request and logging each step to analytics.
 */
using UnityEngine;

using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;

public class UnityAdsManager : MonoBehaviour
{
    static UnityAdsManager _I;
    public UI ui;
    public RefAudioClip buyed;
    static public UnityAdsManager I
    {
        get
        {
            if (_I == null)
                _I = FindObjectOfType<UnityAdsManager>();
            return _I;
        }
    }

    public void initUnityAds(bool test)
    {
        // Initialization is skipped on platforms where Advertisement is not supported.
        if (!Advertisement.isSupported)
        { return; }

        Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", test);
    }

    void Start()
    {
        initUnityAds(false);
    }

    public bool isUnityAdsReady()
    {
        // Ready only if an ad is loaded and videoAvailable, which starts at 3, is above zero.
        return Advertisement.IsReady() && videoAvailable > 0;
    }

    public enum AskFor { COINS, GIFT }
    AskFor asked;

    /// <summary>
    /// Both handlers start as empty lambdas, so continueAds can invoke them before any request
    /// without a null check.
    /// </summary>
    event System.Action videoOK = () => { };
    event System.Action videoNOK = () => { };
    int videoAvailable = 3;

    public void AskForCoins()
    {
        asked = AskFor.COINS;
        // Assigning to the events replaces the previous request's handlers rather than adding to
        // them.
        videoOK = () => { AddCoins(); SoundEventManager.I.Play(buyed); };
        videoNOK = () => { FishScroll.DisplayMessage(TextManager.translate["res_error"]); };
		if (SceneManager.GetActiveScene ().name == "Main")
			PluginScript.Instance.track ("ShopInGame/UnityAds/Yes");
		else
			PluginScript.Instance.track ((Globals.I.boolShopForCard ? "ShopCards" : "ShopLevelSelector") + "/UnityAds/Yes");
        ShowOptions o = new ShowOptions();
        o.pause = true;
        // continueAds receives the result; asked, set above, decides which tracking path and
        // reward apply.
        o.resultCallback = continueAds;
        Advertisement.Show("rewardedVideoZone", o);
    }

    public void AskForGift()
    {
        asked = AskFor.GIFT;
        videoOK = () => { AddGift(); };
        videoNOK = () => { FishScroll.DisplayMessage(TextManager.translate["res_error"]); };
		PluginScript.Instance.track ("UnityAds/Gift/Yes");
        ShowOptions o = new ShowOptions();
        o.pause = true;
        o.resultCallback = continueAds;
        Advertisement.Show("rewardedVideoZone", o);
    }

    public void AddCoins()
    {
        Globals.I.coins.val += PriceManager.I.reward_video;
    }

    public void AddGift()
    {
        // Marking the video as watched also makes UnityAdDisable hide its second object.
        HomeUI.I.videoWatched = true;
        HomeUI.I.toOpen++;
    }

    public void continueAds(ShowResult result)
    {
        // A finished video runs videoOK, which grants the reward; skipped or failed runs videoNOK,
        // which shows an error message; any other result does nothing.
        ui.animateFor(1f);
        switch (result)
        {
            case ShowResult.Finished:
                if (asked == AskFor.COINS)
                {
					PluginScript.Instance.track ((SceneManager.GetActiveScene ().name == "Main") ? "ShopInGame/UnityAds/Finished" : 
						(Globals.I.boolShopForCard ? "ShopCards" : "ShopLevelSelector") + "/UnityAds/Finished");
                }
                else
                {
					PluginScript.Instance.track("UnityAds/Gift/Finished");
                }
                videoOK();
                break;
            case ShowResult.Skipped:
                if (asked == AskFor.COINS)
                {
					PluginScript.Instance.track ((SceneManager.GetActiveScene ().name == "Main") ? "ShopInGame/UnityAds/Skipped" : 
						(Globals.I.boolShopForCard ? "ShopCards" : "ShopLevelSelector") + "/UnityAds/Skipped");
                }
                else
                {
					PluginScript.Instance.track("UnityAds/Gift/Dkiped");
                }
                videoNOK();
                break;
            case ShowResult.Failed:
                if (asked == AskFor.COINS)
                {
					PluginScript.Instance.track ((SceneManager.GetActiveScene ().name == "Main") ? "ShopInGame/UnityAds/Failed" : 
						(Globals.I.boolShopForCard ? "ShopCards" : "ShopLevelSelector") + "/UnityAds/Failed");
                }
                else
                {
					PluginScript.Instance.track("UnityAds/Gift/Failed");
                }
                videoNOK();
                break;
            default:
                break;
        }
    }
}
