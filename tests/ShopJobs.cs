/*
 * Tests the shop, ads, free coins, the more-games curtain, the app of the day and tracked events
 * through the Play harness. PluginScript.Instance records tracked events and ad visibility, and
 * StoreAnswer hands it the store's reply. A purchase has two steps: the test taps a Buy button,
 * then StoreAnswer delivers the reply that completes it. Tests that change shared process state,
 * such as Advertisement.nextResult, HttpClient.DefaultProxy or the cache file in the save folder,
 * put it back in a finally block because other tests read the same state.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

/// <summary>One short test a job of shared/JOBS.md (shop, ads and promotion, J19-J24), then the rules they rest on.</summary>
public class ShopJobs
{
	/// <summary>
	/// The product id that the Buy2 tap asks for and that the store's reply names.
	/// </summary>
	const string Coins2 = "com.renrivan.game.findtheroad.coins2";

	/// <summary>
	/// Fetches a component from the PopUpShop object, which carries both InAppManager and ShopUI.
	/// </summary>
	static T Shop<T>() where T : Component { return Play.Find("PopUpShop").GetComponent<T>(); }

	/// <summary>
	/// The tests treat the first entry of listAds as whether the ad is currently shown.
	/// </summary>
	static bool Ad { get { return PluginScript.Instance.listAds[0]; } }

	[Fact]
	public void J19_ShopShowsPricesAndAPurchasePaysAndRemovesAds()
	{
		using (Play p = new Play())
		{
			// The ad is shown before the purchase so the test can see the purchase remove it.
			HomeUI.I.ShowPub();
			p.Run("tap Shop", "wait 0.1");
			Assert.Equal("+5000", Shop<InAppManager>().InAppAmount[1].text);
			Assert.Equal("$2.99", Shop<InAppManager>().InAppPrice[1].text);
			p.Run("tap Buy2");
			// Only this reply completes the purchase; it must pay 5000 coins, set the purchase
			// flag, hide the ad and track the amount padded to five digits.
			PluginScript.Instance.StoreAnswer(true, PluginProps.InAppType.InAppBuyed, Coins2);
			Assert.Equal(5000, Globals.I.coins.val);
			Assert.True(Globals.I.pref_inAppBuyed.val);
			Assert.False(Ad);
			Assert.Contains("ShopLevelSelector/Coins/buyOK/05000", PluginScript.Instance.tracked);
		}
	}

	[Fact]
	public void J19_NoPurchaseBeforeThePricesAndAFailureOnlyTracked()
	{
		using (Play p = new Play())
		{
			// A Buy2 tap 0.03 s after opening comes before the prices are loaded and must not
			// reach the store.
			p.Run("tap Shop", "wait 0.03", "tap Buy2");
			Assert.DoesNotContain("store: buy", p.log.ToString());
			// The second tap reaches the store, and with no reply fed in it must log the product
			// as not paid and track buyFailed, leaving coins and the purchase flag unchanged.
			p.Run("wait 0.1", "tap Buy2", "wait 0.1");
			Assert.Contains("store: " + Coins2 + " not paid", p.log.ToString());
			Assert.Contains("ShopLevelSelector/Coins/buyFailed/05000", PluginScript.Instance.tracked);
			Assert.Equal(0, Globals.I.coins.val);
			Assert.False(Globals.I.pref_inAppBuyed.val);
		}
	}

	[Fact]
	public void J20_FreeCoinsForALinkAndForAVideo()
	{
		using (Play p = new Play())
		{
			p.Run("tap Shop", "wait 0.1");
			Assert.Equal("+20", Shop<ShopUI>().txtFacebook.text);
			Assert.Equal("+15", Shop<ShopUI>().txtVideo.text);
			// The link pays 20 coins, counts toward the curious achievement and hides its button;
			// the video then adds 15, for 35.
			p.Run("tap FreeCoins");
			Assert.Contains("OpenURL http", p.log.ToString());
			Assert.Equal(20, Globals.I.coins.val);
			Assert.Equal(1, Globals.I.a_curious.val);
			Assert.False(Play.Shown("FreeCoins"));
			Assert.Equal(string.Empty, p.Run("tap VideoCoins"));
			Assert.Equal(35, Globals.I.coins.val);
		}
	}

	[Fact]
	public void J20_AnotherNetworkEachTimeNoLinkAgainSoonAndAFailedVideoPaysNothing()
	{
		using (Play p = new Play())
		{
			try
			{
				p.Run("tap Shop");
				string network = Shop<ShopUI>().icn.sprite.name;
				// Using the link switches the offered network for the next opening of the shop.
				p.Run("tap FreeCoins", "tap ShopClose", "tap Shop");
				Assert.NotEqual(network, Shop<ShopUI>().icn.sprite.name);
				// After three more closes and openings the link button is still hidden.
				p.Run("tap ShopClose", "tap Shop", "tap ShopClose", "tap Shop", "tap ShopClose", "tap Shop");
				Assert.False(Play.Shown("FreeCoins"));
				// A failed video pays nothing, so coins stay at the 20 from the link, and a
				// message and a Failed event follow.
				Advertisement.nextResult = ShowResult.Failed;
				p.Run("tap VideoCoins", "wait 2.1");
				Assert.Equal(20, Globals.I.coins.val);
				Assert.Equal("The video could not be played. Please try again later.", Play.Text("Message"));
				Assert.Contains("ShopLevelSelector/UnityAds/Failed", PluginScript.Instance.tracked);
			}
			finally
			{
				// nextResult is static, so it is put back to Finished for the videos of other
				// tests.
				Advertisement.nextResult = ShowResult.Finished;
			}
		}
	}

	[Fact]
	public void J21_AdsShownAndHiddenAndGoneAfterAPurchase()
	{
		using (Play p = new Play(progress: 1))
		{
			HomeUI.I.DisplayPub();
			Assert.True(Ad);
			HomeUI.I.HidePub();
			Assert.False(Ad);
			p.StartLevel(0);
			GameUI.I.ShowPub();
			Assert.True(Ad);
			p.Run("tap Pause", "wait 1", "tap LevelSelect", "wait 0.1");
			Assert.False(Ad);
			Assert.True(Play.Shown("NoAds"));
			// Setting the purchase flag alone hides NoAds within 0.1 s, with no other step.
			Globals.I.pref_inAppBuyed.val = true;
			p.Run("wait 0.1");
			Assert.False(Play.Shown("NoAds"));
		}
	}

	[Fact]
	public void J21_NoAdOverTheLevelSelectorTheHintShopNorAfterAPurchase()
	{
		using (Play p = new Play(progress: 1))
		{
			p.Run("tap Play", "wait 1.1");
			HomeUI.I.DisplayPub();
			Assert.False(Ad);
			// Each ad request below must be refused: over the level selector, over the hint shop
			// (hint_count 0 makes Hint open it) and after the purchase flag is set.
			p.Run("tap 0", "wait 0.5");
			Globals.I.hint_count.val = 0;
			p.Run("tap Hint");
			GameUI.I.ShowPub();
			Assert.False(Ad);
			p.Run("tap BuyHintClose");
			Globals.I.pref_inAppBuyed.val = true;
			GameUI.I.ShowPub();
			Assert.False(Ad);
			p.Run("tap Pause", "wait 1", "tap LevelSelect", "wait 0.1");
			HomeUI.I.ShowPub();
			Assert.False(Ad);
		}
	}

	/// <summary>A more-games list of that many records, each with its own one-byte banner.</summary>
	static string Apps(string folder, int count = 4)
	{
		// The JSON is built by hand with a comma after each record, so count 2 gives
		// "[{...},{...},]".
		string list = "[";
		for (int i = 0; i < count; i++)
		{
			string banner = Path.Combine(folder, "banner" + i);
			// Byte i is the banner's only content, which later lets the test tell which record a
			// banner shows.
			File.WriteAllBytes(banner, new[] { (byte)i });
			// Each feature field holds the file URI of that record's banner, with every slash
			// escaped as \/.
			list += "{\"id\":\"" + i + "\",\"package\":\"com.example.game" + i + "\",\"publish\":\"1\",\"feature\":\"" + new Uri(banner).AbsoluteUri.Replace("/", "\\/") + "\",\"category\":\"puzzle\"},";
		}
		return list + "]";
	}

	static MoreGamesCurtain Curtain { get { return UnityEngine.Object.FindObjectOfType<MoreGamesCurtain>(); } }

	/// <summary>
	/// The tests read 520 for the curtain resting visible, 0 for open and 670 for hidden.
	/// </summary>
	static float CurtainY { get { return ((RectTransform)Curtain.transform.GetChild(0)).anchoredPosition.y; } }

	/// <summary>
	/// The first byte of EncodeToPNG is read as the record index that Apps wrote into the banner.
	/// </summary>
	static int Banner { get { return ((Texture2D)Curtain.banner1.texture).EncodeToPNG()[0]; } }

	[Fact]
	public void J22_MoreGamesFromTheCacheSlidesPagesAndOpensAGame()
	{
		using (Play p = new Play())
		{
			string cache = p.save + "cache.txt";
			try
			{
				// A fresh cache file lets the launch fill the curtain with no server.
				File.WriteAllText(cache, Apps(p.save));
				p.Launch();
				p.Run("tap ToMenu", "wait 1");
				Assert.Equal(520, CurtainY, 1);
				p.Run("tap MoreGamesOpen", "wait 1");
				Assert.Equal(0, CurtainY, 1);
				Assert.True(Play.Shown("MoreGamesVeil"));
				int first = Banner;
				// A swipe of 200 moves to the next page, so the second Banner1 tap opens a
				// different game's store page, and a_more_games counts both taps.
				p.Run("tap Banner1", "swipe MoreGames 200 0", "wait 1", "tap Banner1");
				Assert.NotEqual(first, Banner);
				Assert.Contains("OpenURL http://play.google.com/store/apps/details?id=com.example.game" + first, p.log.ToString());
				Assert.Contains("OpenURL http://play.google.com/store/apps/details?id=com.example.game" + Banner, p.log.ToString());
				Assert.Equal(2, Globals.I.a_more_games.val);
				p.Run("tap MoreGamesOpen", "wait 1", "tap MoreGamesHide", "wait 1");
				Assert.Equal(670, CurtainY, 1);
				p.Run("tap MoreGamesShow", "wait 1");
				Assert.Equal(520, CurtainY, 1);
				// Hiding while the swipe is still sliding must still end at 670.
				p.Run("swipe MoreGames 200 0", "tap MoreGamesHide");
				Assert.Equal(670, CurtainY, 1);
				p.Run("tap MoreGamesShow", "wait 1");
				Assert.Equal(520, CurtainY, 1);

				// a list of one game offers it, and a curtain opened while it settles opens again
				File.WriteAllText(cache, Apps(p.save, 1));
				p.Launch();
				p.Run("tap ToMenu", "wait 0.1", "tap MoreGamesOpen", "wait 1");
				Assert.False(MoreGamesCurtain.InAnim);
				// The log is cleared so the next assert sees only the URL from this tap.
				p.log.GetStringBuilder().Clear();
				p.Run("tap Banner1");
				Assert.Contains("OpenURL http://play.google.com/store/apps/details?id=com.example.game0", p.log.ToString());
			}
			finally
			{
				File.Delete(cache);
			}
		}
	}

	[Fact]
	public void J22_NoBannersFromAStaleCacheOrAFailedServer()
	{
		using (Play p = new Play())
		{
			string cache = p.save + "cache.txt";
			try
			{
				// With no cache and no server the banner stays empty, and no cache file is
				// written.
				p.Run("tap Banner1");
				Assert.Null(Curtain.banner1.texture);
				Assert.False(File.Exists(cache));
				File.WriteAllText(cache, Apps(p.save));
				// A cache written 25 hours ago must be ignored: no banner is loaded and no URL
				// opens.
				File.SetLastWriteTime(cache, DateTime.Now.AddHours(-25));
				p.Launch();
				p.Run("tap ToMenu", "wait 1", "tap Banner1");
				Assert.Null(Curtain.banner1.texture);
				Assert.DoesNotContain("OpenURL", p.log.ToString());
			}
			finally
			{
				File.Delete(cache);
			}
		}
	}

	[Fact]
	public void J22_ServerListGzippedIsReadAndCached()
	{
		// Port 0 lets the system pick a free port, which the proxy address below reads back.
		TcpListener server = new TcpListener(IPAddress.Loopback, 0);
		server.Start();
		IWebProxy proxy = HttpClient.DefaultProxy;
		using (Play p = new Play())
		{
			string cache = p.save + "cache.txt";
			byte[] body = Ionic.Zlib.GZipStream.CompressString(Apps(p.save));
			Task answer = Task.Run(() =>
			{
				using (TcpClient c = server.AcceptTcpClient())
				using (NetworkStream s = c.GetStream())
				{
					// The request is read once and not parsed, and the reply is a fixed
					// gzip-encoded 200 that closes the connection.
					s.Read(new byte[4096], 0, 4096);
					byte[] head = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Encoding: gzip\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
					s.Write(head, 0, head.Length);
					s.Write(body, 0, body.Length);
				}
			});
			try
			{
				// Sending HttpClient through this proxy makes the game's request for the list
				// reach the local listener.
				HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port);
				p.Launch();
				p.Run("tap ToMenu", "wait 1");
				Assert.True(answer.Wait(5000));
				Assert.NotNull(Curtain.banner1.texture);
				// The cache must hold the uncompressed list text, exactly as Apps built it.
				Assert.Equal(Apps(p.save), File.ReadAllText(cache));
			}
			finally
			{
				HttpClient.DefaultProxy = proxy;
				server.Stop();
				File.Delete(cache);
			}
		}
	}

	static RawImage AppOfDay { get { return Play.Find("AppOfDay").GetComponent<RawImage>(); } }

	[Fact]
	public void J23_AppOfTheDayShowsItsIconAndOpensItsLink()
	{
		using (Play p = new Play())
		{
			Assert.True(AppOfDay.enabled);
			Assert.NotNull(AppOfDay.texture);
			p.Run("tap AppOfDay");
			// The pattern accepts any one of the ids 1, 2 or 3 after the clicked message.
			Assert.Matches("app of the day clicked: [123]", p.log.ToString());
			Assert.Contains("OpenURL http://play.google.com/store/apps/details?id=com.renrivan.game.", p.log.ToString());
		}
	}

	[Fact]
	public void J23_IconCachedUnderTheHashOfItsAddress()
	{
		using (Play p = new Play())
		{
			// The cached icon sits under imgcache and is named by the ToHash of its file URL.
			string cached = p.save + "/imgcache/" + Utils.ToHash("file://" + p.save + "/appofday_blank.png");
			Assert.True(File.Exists(cached));
			// Overwriting the cached file with the single byte 7 shows that the next launch takes
			// the icon from the cache and not from its source.
			File.WriteAllBytes(cached, new byte[] { 7 });
			p.Launch();
			p.Run("tap ToMenu", "wait 0.1");
			Assert.Equal(new byte[] { 7 }, ((Texture2D)AppOfDay.texture).EncodeToPNG());
		}
	}

	[Fact]
	public void J24_ScreensTrackAndTheGroupIsDrawn()
	{
		using (Play p = new Play(progress: 1))
		{
			p.Run("tap Play", "wait 1.1", "tap UnlockBot", "tap CoinsToShop", "tap 0", "wait 0.5", "tap Pause");
			// The group drawn at launch is kept in PlayerPrefs under abtesting_group; pack and
			// level numbers in event names are padded to three digits, so pack 1 reads "001".
			Assert.Contains("ABTesting/group" + PlayerPrefs.GetInt("abtesting_group") + "/version1.0", PluginScript.Instance.tracked);
			Assert.Contains("LevelSelector/NotEnoughCoins/001", PluginScript.Instance.tracked);
			Assert.Contains("LevelSelector/NotEnoughShop/001", PluginScript.Instance.tracked);
			Assert.Contains("StartLevel/000/000", PluginScript.Instance.tracked);
			Assert.Contains("Pause/000/000", PluginScript.Instance.tracked);
		}
	}

	[Fact]
	public void J24_ShopEventsNameTheScreenTheShopCameFrom()
	{
		using (Play p = new Play(progress: 1))
		{
			// The same video action is tracked under the screen the shop was opened from:
			// ShopCards from the gallery, ShopLevelSelector from the selector and ShopInGame from
			// the hint shop.
			p.Run("tap Gallery", "wait 1.1", "tap GalleryRight", "tap BuyCard3", "tap CoinsToShop", "wait 0.6", "tap VideoCoins");
			Assert.Contains("ShopCards/UnityAds/Yes", PluginScript.Instance.tracked);
			p.Run("tap ShopClose", "tap GalleryBack", "wait 1.1", "tap Play", "wait 1.1", "tap UnlockBot", "tap CoinsToShop", "wait 0.6", "tap VideoCoins");
			Assert.Contains("ShopLevelSelector/UnityAds/Yes", PluginScript.Instance.tracked);
			Globals.I.hint_count.val = 0;
			p.Run("tap ShopClose", "tap 0", "wait 0.5", "tap Hint", "tap BuyHint3", "tap GameCoinsToShop", "wait 0.6", "tap GameVideoCoins");
			Assert.Contains("ShopInGame/UnityAds/Yes", PluginScript.Instance.tracked);
		}
	}

	[Fact]
	public void J24_DrawnGroupIsKeptAcrossLaunches()
	{
		// The stand-in's first draws: seed 1 gives group 0 (24 of 100), seed 2 group 1 (77).
		UnityEngine.Random.InitState(1);
		using (Play p = new Play())
		{
			Assert.Contains("ABTesting/group0/version1.0", PluginScript.Instance.tracked);
			// Reseeding before the second launch would draw the other group, so seeing group0
			// again shows that the first draw was kept.
			UnityEngine.Random.InitState(2);
			p.Launch();
			Assert.Contains("ABTesting/group0/version1.0", PluginScript.Instance.tracked);
		}
	}
}
