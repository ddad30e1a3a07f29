/*
 * Checks the daily gift, the postcard gallery, achievements and the message banner by driving the
 * menu, then reading Globals, PluginScript, LocalNotif and the objects on screen. Back prepares a
 * returning player: it stores the last gift time and, if asked, a home visit count, then
 * relaunches so the game reads them and leaves the intro for the menu. Chest contents are fixed
 * with Chest.Set before opening, so each test knows the reward. Advertisement.nextResult decides
 * how the next video ends, so a test that changes it sets it back in finally for the tests after
 * it.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

/// <summary>One short test a job of shared/JOBS.md (rewards and collections, J15-J18), then the rules they rest on.</summary>
public class RewardJobs
{
	/// <summary>A player with one level done, back in the menu (through the intro) with the last gift given then.</summary>
	static Play Back(DateTime lastGift, bool ratePrompt = false)
	{
		Play p = new Play(progress: 1);
		// Stored after the constructor's launch so the relaunch below reads them. Nine home visits
		// make the next visit the tenth, which brings the rate prompt (see Jobs).
		PlayerPrefs.SetString("last_gift", lastGift.Ticks.ToString());
		if (ratePrompt) PlayerPrefs.SetInt("askcount_home", 9);
		PlayerPrefs.Save();
		p.Launch();
		p.Run("tap ToMenu", "wait 0.1");
		return p;
	}

	static Chest[] Chests { get { return HomeUI.I.DailyGift.GetComponent<DailyGiftUI>().chests; } }

	[Fact]
	public void J15_DailyGiftPaysAChestAndAVideoOneMore()
	{
		using (Play p = Back(DateTime.Now.AddDays(-2)))
		{
			Assert.True(Play.Shown("DailyGift"));
			// Opening the menu schedules exactly one local notification, more than 23 hours ahead.
			Assert.True(Assert.Single(LocalNotif.I.notifs).date > DateTime.Now.AddHours(23));
			Chests[0].Set(Chest.RewardType.COINS12);
			Chests[1].Set(Chest.RewardType.CARD);
			// The first chest opens on a tap; the second needs a watched video first.
			p.Run("tap Chest1");
			Assert.Equal(12, Globals.I.coins.val);
			Assert.Equal("+12", Play.Text("Reward"));
			p.Run("tap GiftVideo", "tap Chest2");
			// Exactly one card is now won, and it is a gift card.
			int[] won = Enumerable.Range(0, Globals.I.cards.Length).Where(i => Globals.I.unlocked_postCard[i]).ToArray();
			Assert.True(Globals.I.cards[Assert.Single(won)].gift);
			Assert.True(Play.Shown("NewCard"));
			Assert.Equal(1, Globals.I.a_lost.val);
		}
	}

	[Fact]
	public void J15_OneChestUnlessAFinishedVideo()
	{
		using (Play p = Back(DateTime.Now.AddDays(-2)))
		{
			try
			{
				// a_regular counts one opening per gift: 2 becomes 3 on the first chest and stays
				// at 3 when the empty chest opens later.
				Globals.I.a_regular.val = 2;
				Chests[0].Set(Chest.RewardType.HINT);
				Chests[1].Set(Chest.RewardType.EMPTY);
				// Without a video, the tap on Chest2 does not open it: it stays closed and plays
				// the cancel sound.
				p.Run("tap Chest1", "tap Chest2");
				Assert.Equal(4, Globals.I.hint_count.val);
				Assert.Equal(3, Globals.I.a_regular.val);
				Assert.True(Chests[1].CloseChest.activeSelf);
				Assert.Equal("cancel", Chests[1].GetComponent<AdvancedButton>().clipSound.name);
				// A skipped video grants nothing and shows an error. A finished one lets Chest2
				// open, while a further tap on the opened Chest1 pays nothing.
				Advertisement.nextResult = ShowResult.Skipped;
				p.Run("tap GiftVideo", "tap Chest2");
				Assert.True(Chests[1].CloseChest.activeSelf);
				Assert.Equal("The video could not be played. Please try again later.", Play.Text("Message"));
				Advertisement.nextResult = ShowResult.Finished;
				p.Run("tap GiftVideo", "tap Chest1", "tap Chest2", "wait 0.1");
				Assert.Equal(4, Globals.I.hint_count.val);
				Assert.Equal(1, Globals.I.a_toobad.val);
				Assert.Equal("Too bad, this chest is empty!", Play.Text("Reward"));
				Assert.Equal(3, Globals.I.a_regular.val);
				// Once both chests are open the video button is gone.
				Assert.False(Play.Shown("GiftVideo"));
			}
			finally
			{
				Advertisement.nextResult = ShowResult.Finished;
			}
		}
	}

	[Fact]
	public void J15_AnEmptyChestOpenedTakesNoOtherOpen()
	{
		using (Play p = Back(DateTime.Now.AddDays(-2)))
		{
			Chests[0].Set(Chest.RewardType.EMPTY);
			Chests[1].Set(Chest.RewardType.COINS4);
			// Chest1 is empty. After the video, tapping it again pays nothing and does not use up
			// the extra open, so Chest2 still pays its 4 coins.
			p.Run("tap Chest1", "tap GiftVideo", "tap Chest1", "tap Chest2");
			Assert.Equal(1, Globals.I.a_toobad.val);
			Assert.Equal(4, Globals.I.coins.val);
		}
	}

	[Fact]
	public void J15_NoGiftBeforeALevelNorWithin12HoursNorOverTheRatePrompt()
	{
		using (Play p = new Play())
		{
			// A fresh player with no level done gets no gift.
			Assert.False(Play.Shown("DailyGift"));
		}
		// 11 hours ago is the same day, or another day under 12 hours.
		using (Play p = Back(DateTime.Now.AddHours(-11)))
		{
			Assert.False(Play.Shown("DailyGift"));
		}
		// The rate prompt takes the gift's turn: the gift shows only after RateLater closes the
		// prompt.
		using (Play p = Back(DateTime.Now.AddDays(-2), ratePrompt: true))
		{
			Assert.True(Play.Shown("Ask4Rate"));
			Assert.False(Play.Shown("DailyGift"));
			p.Run("tap RateLater");
			Assert.True(Play.Shown("DailyGift"));
		}
	}

	[Fact]
	public void J15_GiftAfterAYearAway()
	{
		DateTime now = DateTime.Now;
		// The same day of the year, one year ago: on day 40, for example, this is 1 January of
		// last year plus 39 days. The gift must show even though the day number matches today's.
		using (Play p = Back(new DateTime(now.Year - 1, 1, 1).AddDays(now.DayOfYear - 1)))
		{
			Assert.True(Play.Shown("DailyGift"));
		}
	}

	static PostcardVignette Card(int i) { return Play.Find("Card" + i).GetComponent<PostcardVignette>(); }

	[Fact]
	public void J16_GalleryPagesSixCardsAndSellsOne()
	{
		using (Play p = new Play(coins: 30))
		{
			p.Run("tap Gallery", "wait 1.1");
			// Six cards to a page: slot 1 of the first page is card 1, still hidden and with no
			// buy button.
			Assert.Equal("1", Card(1).number.text);
			Assert.True(Card(1).hidden.activeSelf);
			Assert.False(Play.Shown("BuyCard1"));
			p.Run("tap GalleryRight");
			// Slot 3 of the second page is card 9, which is index 8 in unlocked_postCard.
			Assert.Equal("9", Card(3).number.text);
			// Prices of slots 3 to 6 on the second page. Its right arrow is off, so it is the last
			// page.
			Assert.Equal(new[] { "20", "25", "40", "40" }, Enumerable.Range(3, 4).Select(i => Card(i).priceTxt.text));
			Assert.False(Play.Find("GalleryRightArrow").GetComponent<UnityEngine.UI.Image>().enabled);
			// Card 9 costs 20, so 30 coins leave 10.
			p.Run("tap BuyCard3");
			Assert.Equal(10, Globals.I.coins.val);
			Assert.True(Globals.I.unlocked_postCard[8]);
			Assert.True(Card(3).showing.activeSelf);
			Assert.Equal("New postcard!", Play.Text("NewCardText"));
			Assert.Equal(1, Globals.I.a_postage.val);
			// Reopening an owned card shows it with an empty caption instead of the new-card text.
			p.Run("tap NewCardClose", "tap Card3");
			Assert.True(Play.Shown("NewCard"));
			Assert.Equal(string.Empty, Play.Text("NewCardText"));
		}
	}

	[Fact]
	public void J16_LockedCardNeitherShowsNorSellsWithoutCoins()
	{
		using (Play p = new Play(coins: 10))
		{
			// A locked card does not open when tapped. With 10 coins, the 20-coin card reports 10
			// missing and leaves coins and card as they were.
			p.Run("tap Gallery", "wait 1.1", "tap GalleryRight", "tap Card3", "tap BuyCard3");
			Assert.False(Play.Shown("NewCard"));
			Assert.Equal("You need 10 more coins", Play.Text("Missing"));
			Assert.Equal(10, Globals.I.coins.val);
			Assert.False(Globals.I.unlocked_postCard[8]);
			// boolShopForCard records that the coins popup came from a card.
			Assert.True(Globals.I.boolShopForCard);
			// Leaving and reopening the gallery starts it on page one again.
			p.Run("tap CoinsClose", "tap GalleryBack", "wait 1.1", "tap Gallery", "wait 1.1");
			Assert.Equal("1", Card(1).number.text);
		}
	}

	[Fact]
	public void J17_AchievementShowsReportsAndIsSentAfterSync()
	{
		using (Play p = new Play())
		{
			// The Facebook tap unlocks Social at once: a banner shows, and the unlock is reported
			// to the plugin.
			p.Run("tap Facebook");
			Assert.Equal("Achievement unlocked: Social", Play.Text("Message"));
			Assert.Contains("UnlockAchievement/res_achiev_social", PluginScript.Instance.tracked);
			// Sending to the platform is delayed: nothing is sent at 2 s, and the one achievement
			// is sent by 7 s.
			p.Run("wait 2");
			Assert.Empty(PluginScript.Instance.achievmentsSent);
			p.Run("wait 5");
			Assert.Equal(new[] { "submitAchievement/a_social" }, PluginScript.Instance.achievmentsSent);
			p.Run("tap AchievementsButton", "wait 1.1");
			AchievementUI ui = UnityEngine.Object.FindObjectOfType<AchievementUI>();
			// Page one shows the unlocked achievement first and the next as unknown.
			Assert.True(ui.vignettes[0].Unlocked.activeSelf);
			Assert.True(ui.vignettes[1].Unkown.activeSelf);
			p.Run("tap AchievementsRight");
			Assert.Equal("Open gift chests in a row without finding an empty one.", ui.vignettes[0].desc.text);
			Assert.True(ui.LeftArrow.enabled);
		}
	}

	[Fact]
	public void J17_MessageOnlyAtTheTargetAndOnce()
	{
		using (Play p = new Play())
		{
			// The target for a_toobad is 3: 2 shows no banner, while 3 shows one at once.
			Globals.I.a_toobad.val = 2;
			Assert.False(Play.Shown("FishPan"));
			Globals.I.a_toobad.val = 3;
			Assert.Equal("Achievement unlocked: Too Bad", Play.Text("Message"));
			p.Run("wait 2.1");
			// Past the target, and again after a relaunch, no banner shows, so each achievement is
			// announced once.
			Globals.I.a_toobad.val = 4;
			Assert.False(Play.Shown("FishPan"));
			p.Launch();
			p.Run("tap ToMenu", "wait 0.1");
			Globals.I.a_toobad.val = 5;
			Assert.False(Play.Shown("FishPan"));
		}
	}

	[Fact]
	public void J18_MessagesQueueWhileOneShows()
	{
		using (Play p = new Play())
		{
			// The coins message shows first and the achievement waits behind it. Each is gone
			// within 2.1 s, and the next one takes its place.
			FishScroll.DisplayCoinsMSG(15);
			p.Run("tap Facebook");
			Assert.Equal("+15", Play.Text("Amount"));
			Assert.False(Play.Shown("FishMessage"));
			p.Run("wait 2.1");
			Assert.False(Play.Shown("FishCoins"));
			Assert.Equal("Achievement unlocked: Social", Play.Text("Message"));
			p.Run("wait 2.1");
			Assert.False(Play.Shown("FishPan"));
		}
	}

	[Fact]
	public void J18_AdBesideAMessageOnlyOverTheGalleryBeforeAPurchase()
	{
		using (Play p = new Play())
		{
			// Over the menu a message comes without an ad. Over the gallery it brings one, until a
			// purchase is recorded.
			FishScroll.DisplayMessage("a");
			Assert.False(Play.Shown("FishAd"));
			p.Run("wait 2.1", "tap Gallery", "wait 1.1");
			FishScroll.DisplayMessage("b");
			Assert.True(Play.Shown("FishAd"));
			p.Launch();
			p.Run("tap ToMenu", "wait 0.1", "tap Gallery", "wait 1.1");
			Globals.I.pref_inAppBuyed.val = true;
			FishScroll.DisplayMessage("c");
			Assert.False(Play.Shown("FishAd"));
		}
	}
}
