/*
 * Runs the free-coins offer in the shop, rotating among three social or web links and paying
 * reward_facebook when one is opened.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ShopUI : MonoBehaviour
{
	enum eType { Twitter, Facebook, Web }
	public GameObject BTN;
	public Sprite twitter;
	public Sprite facebook;
	public Sprite web;
	public Image icn;
	public Text txt;
	public Text txtVideo;
	public Text txtFacebook;

	eType current;
	eType last;

	bool visited = false;
	int count = 0;
	System.DateTime last_seen;

	void OnEnable()
	{
		txtVideo.text = "+" + PriceManager.I.reward_video;
		txtFacebook.text = "+" + PriceManager.I.reward_facebook;
		count++;
		// The button shows if nothing was visited yet, or if more than 20 seconds have passed
		// since the last visit and the shop has been opened at least four times since.
		BTN.SetActive (!visited || ((System.DateTime.Now - last_seen) > new System.TimeSpan (0, 0, 20) && count >= 4));
		// The pick always differs from the previous one; since last starts as Twitter, the first
		// pick is never Twitter.
		do
		{
			current = (eType)Random.Range (0, 3);
		}while(current == last);

		switch (current) {
		case eType.Facebook:
			icn.sprite = facebook;
			txt.text = TextManager.translate ["res_like_us"];
			break;
		case eType.Twitter:
			icn.sprite = twitter;
			txt.text = TextManager.translate ["res_follow"];
			break;
		case eType.Web:
			icn.sprite = web;
			txt.text = TextManager.translate ["res_visit"];
			break;
		}

		last = current;
	}

	public void Open()
	{
		switch (current)
		{
		case eType.Facebook:
			Track("Facebook");
			PluginScript.Instance.showDrarevioFacebook();
			break;
		case eType.Twitter:
			Track("Twitter");
			Application.OpenURL("http://twitter.com/studio_example");
			break;
		case eType.Web:
			Track("Web");
			Application.OpenURL("http://m.studio.example/");
			break;
		}
		last_seen = System.DateTime.Now;
		BTN.SetActive (false);
		visited = true;
		// Every link type pays the same reward_facebook amount.
		Globals.I.coins.val += PriceManager.I.reward_facebook;
		Globals.I.a_curious.val++;
		count = 0;
	}

	/// <summary>
	/// The event path depends on the source: the Main scene, or else a card or level-selector shop
	/// visit, chosen by boolShopForCard.
	/// </summary>
	void Track(string s)
	{
		if (SceneManager.GetActiveScene ().name == "Main")
			PluginScript.Instance.track ("ShopInGame/FreenCoins/" + s);
		 else
			PluginScript.Instance.track ((Globals.I.boolShopForCard ? "ShopCards" : "ShopLevelSelector") + "/FreenCoins/" + s);
	}

}
