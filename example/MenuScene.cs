using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	// ---- 2: "Menu" ----

	static void Menu()
	{
		Canvas c = Root("MenuCanvas");
		Transform t = c.transform;
		HomeUI home = c.gameObject.AddComponent<HomeUI>();
		home.music = Sound("music_menu");
		home.click = Sound("click");
		home.buy = Sound("buy");

		Text coins = Label(t, "Coins");
		coins.gameObject.AddComponent<TextPlayerPreferenceTransaction>();
		SoundForTextPlayerPreferenceTransaction coinSound = coins.gameObject.AddComponent<SoundForTextPlayerPreferenceTransaction>();
		coinSound.boundTo = coins.GetComponent<TextPlayerPreferenceTransaction>();
		coinSound.sfx = Sound("coins");
		Label(t, "Version").gameObject.AddComponent<VersionNumber>();
		ReplaceText title = Label(t, "Title", "%app%").gameObject.AddComponent<ReplaceText>();
		title.toReplace = new[] { "%app%" };
		title.replaceBy = new[] { "app_name" };

		// home
		home.Home = Hidden(t, "Home");
		Transform h = home.Home.transform;
		home.LevelSelector = Hidden(t, "LevelSelector");
		home.CardGallery = Hidden(t, "CardGallery");
		GameObject achievements = Hidden(t, "Achievements");
		home.PopUpShop = Hidden(t, "PopUpShop");
		Button(h, "Play", () => { home.GoTo(home.LevelSelector); home.HidePub(); });
		Button(h, "Gallery", () => home.GoTo(home.CardGallery));
		Button(h, "AchievementsButton", () => home.GoTo(achievements));
		Button(h, "Shop", () => home.PopUpShop.SetActive(true));
		Button(h, "Facebook", () => { PluginScript.Instance.showDrarevioFacebook(); home.UnlockFacebook(); });
		Button(h, "Quit", home.OnQuit);
		Button(h, "ResetAll", home.ResetAll);
		Button(h, "MoreGamesShow", home.ShowMoreGames);
		Button(h, "MoreGamesHide", home.HideMoreGames);
		home.toggleSound = Toggle(h, "SoundToggle", on => home.ChangeSFX());
		home.toggleMusic = Toggle(h, "MusicToggle", on => home.ChangeMusic());
		Add<LusterTwinkle>(h, "Star");
		InfiniteRotate sun = Add<InfiniteRotate>(h, "Sun");
		sun.RotateZ = true;
		sun.speed = 1;
		Add<testenable>(h, "Debug");
		Add<ButtonAnim>(h, "PlayAnim");
		home.MoreGamesVeil = Hidden(t, "MoreGamesVeil");
		home.EndScreen = Hidden(t, "EndScreen");
		Button(home.EndScreen.transform, "EndBack", () => home.GoTo(home.Home));

		// level selector
		Transform s = home.LevelSelector.transform;
		home.txtPack = Label(s, "Pack");
		home.vignettePack = new[] { Add<Toggle>(s, "PackVignette1"), Add<Toggle>(s, "PackVignette2"), Add<Toggle>(s, "PackVignette3") };
		home.leftArrow = Picture(Button(s, "PreviousPack", home.PreviousPack).transform, "LeftArrow", "arrow_left");
		home.rightArrow = Picture(Button(s, "NextPack", home.NextPack).transform, "RightArrow", "arrow_right");
		Button(s, "Back", () => { home.GoTo(home.Home); home.DisplayPub(); });
		Transform levels = Add<RectTransform>(s, "Levels");
		home.levelButtons = new LevelButton[25];
		for (int i = 0; i < 25; i++)
		{
			LevelButton b = Add<LevelButton>(levels, "Level");
			b.gameObject.AddComponent<AdvancedButton>().clipSound = Sound("click");
			Set(b, "_Background_normal", b.gameObject.AddComponent<Image>());
			Set(b, "_Level", Label(b.transform, "Number"));
			Set(b, "Sprites_Off", Arts("level_button", 3));
			Set(b, "_tColors", new[] { Color.black, Color.white, new Color(1, 0.8f, 0) });
			Set(b, "_outlines", new[] { b.gameObject.AddComponent<Outline>() });
			// A shake: 0.5 is upright, 0 and 1 the two tilts.
			b.giggle_curve = new AnimationCurve(new Keyframe(0, 0.5f), new Keyframe(0.25f, 0), new Keyframe(0.5f, 1), new Keyframe(0.75f, 0), new Keyframe(1, 0.5f));
			home.levelButtons[i] = b;
		}
		home.topLock = Panel(s, "TopLock");
		home.topBtn = Button(home.topLock.transform, "UnlockTop", home.UnlockTop);
		home.topLabel = Label(home.topBtn.transform, "TopPrice");
		home.botLock = Panel(s, "BotLock");
		home.botBtn = Button(home.botLock.transform, "UnlockBot", home.UnlockBot);
		home.botLabel = Label(home.botBtn.transform, "BotPrice");

		// daily gift
		home.DailyGift = Hidden(t, "DailyGift");
		DailyGiftUI gift = home.DailyGift.AddComponent<DailyGiftUI>();
		gift.chests = new Chest[3];
		for (int i = 0; i < 3; i++)
		{
			Chest chest = Add<Chest>(home.DailyGift.transform, "Chest" + (i + 1));
			AdvancedButton b = chest.gameObject.AddComponent<AdvancedButton>();
			b.onClick.AddListener(chest.OpenMe);
			chest.CloseChest = Panel(chest.transform, "Closed");
			chest.OpenChest = Hidden(chest.transform, "Opened");
			chest.EmptyChest = Hidden(chest.transform, "Empty");
			chest.RayGO = Hidden(chest.transform, "Ray");
			chest.open = Sound("open");
			chest.cancel = Sound("cancel");
			gift.chests[i] = chest;
		}
		foreach (Chest chest in gift.chests) chest.otherChest = System.Array.FindAll(gift.chests, x => x != chest);
		home.reward = Label(home.DailyGift.transform, "Reward");
		home.reward.gameObject.SetActive(false);
		GameObject giftVideo = Button(home.DailyGift.transform, "GiftVideo", () => UnityAdsManager.I.AskForGift()).gameObject;
		Button(home.DailyGift.transform, "GiftClose", () => { home.DailyGift.SetActive(false); MoreGamesCurtain.Show(); });

		// rate prompt
		home.Ask4Rate = Hidden(t, "Ask4Rate");
		Button(home.Ask4Rate.transform, "RateYes", () => { home.Ask4Rate.SetActive(false); Application.OpenURL("http://play.google.com/store/apps/details?id=" + PluginScript.Instance.getPName()); home.AskNeverAgain(); PluginUtils.shared.Ask4RateYesEvent.Invoke(); });
		Button(home.Ask4Rate.transform, "RateLater", () => { home.Ask4Rate.SetActive(false); PluginUtils.shared.Ask4RateNoEvent.Invoke(); });
		Button(home.Ask4Rate.transform, "RateNever", () => { home.Ask4Rate.SetActive(false); home.AskNeverAgain(); PluginUtils.shared.Ask4RateNoEvent.Invoke(); });

		// coin popup and shop
		home.PopUpCoins = Hidden(t, "PopUpCoins");
		home.txtAmountMissing = Label(home.PopUpCoins.transform, "Missing");
		Button(home.PopUpCoins.transform, "CoinsToShop", home.FromPopupToShop);
		Button(home.PopUpCoins.transform, "CoinsClose", () => home.PopUpCoins.SetActive(false));
		GameObject videoCoins = Shop(home.PopUpShop.transform, "");
		UnityAdDisable adDisable = c.gameObject.AddComponent<UnityAdDisable>();
		Set(adDisable, "toDisable", new[] { videoCoins, giftVideo });

		// postcards
		Transform gallery = home.CardGallery.transform;
		PostcardGalleryUI galleryUI = home.CardGallery.AddComponent<PostcardGalleryUI>();
		galleryUI.vignettes = new PostcardVignette[6];
		for (int i = 0; i < 6; i++)
		{
			PostcardVignette v = Add<PostcardVignette>(gallery, "Card" + (i + 1));
			v.gameObject.AddComponent<Button>().onClick.AddListener(v.Show);
			v.number = Label(v.transform, "Number");
			v.hidden = Panel(v.transform, "Locked");
			v.showing = Panel(v.transform, "Unlocked");
			v.BG = Picture(v.showing.transform, "BG");
			v.Char = Picture(v.showing.transform, "Char");
			v.btn = Button(v.transform, "BuyCard" + (i + 1), v.Buy);
			v.buyButton = v.btn.gameObject;
			v.priceTxt = Label(v.btn.transform, "Price");
			v.buy = Sound("buy");
			v.click = Sound("click");
			galleryUI.vignettes[i] = v;
		}
		galleryUI.LeftArrow = Picture(Button(gallery, "GalleryLeft", galleryUI.PreviousSet).transform, "GalleryLeftArrow", "arrow_left");
		galleryUI.RightArrow = Picture(Button(gallery, "GalleryRight", galleryUI.NextSet).transform, "GalleryRightArrow", "arrow_right");
		Button(gallery, "GalleryBack", () => home.GoTo(home.Home));
		home.NewCard = Hidden(t, "NewCard");
		NewCardUI card = Card(home.NewCard.transform);
		home.newCardTxt = Label(home.NewCard.transform, "NewCardText");
		Button(home.NewCard.transform, "NewCardClose", () => home.NewCard.SetActive(false));
		ScreenshotCards screenshots = Add<ScreenshotCards>(t, "Screenshots");
		screenshots.nc = card;
		screenshots.o = home.NewCard;

		// achievements
		AchievementUI achievementUI = achievements.AddComponent<AchievementUI>();
		achievementUI.vignettes = new AchievementVignette[4];
		for (int i = 0; i < 4; i++)
		{
			AchievementVignette v = Add<AchievementVignette>(achievements.transform, "Achievement" + (i + 1));
			v.Unkown = Panel(v.transform, "Unknown");
			v.Unlocked = Picture(v.transform, "Unlocked").gameObject;
			v.icn = Picture(Add<RectTransform>(v.transform, "IconFrame"), "Icon");
			v.desc = Label(v.transform, "Description");
			achievementUI.vignettes[i] = v;
		}
		achievementUI.LeftArrow = Picture(Button(achievements.transform, "AchievementsLeft", achievementUI.PreviousSet).transform, "AchievementsLeftArrow", "arrow_left");
		achievementUI.RightArrow = Picture(Button(achievements.transform, "AchievementsRight", achievementUI.NextSet).transform, "AchievementsRightArrow", "arrow_right");
		Button(achievements.transform, "AchievementsBack", () => home.GoTo(home.Home));

		// app of the day, ads, messages
		RawImage appOfDay = Add<Button>(t, "AppOfDay").gameObject.AddComponent<RawImage>();
		appOfDay.enabled = false;
		appOfDay.gameObject.AddComponent<AppOfTheDayTexture>();
		Panel(t, "NoAds").AddComponent<DeleteIfInapp>();
		Fish(t);

		// more games: its own root, kept across scenes
		MoreGamesCurtain curtain = Single<MoreGamesCurtain>("MoreGames");
		RectTransform inner = Add<RectTransform>(curtain.transform, "Curtain");
		curtain.OpenButton = Picture(Button(inner, "MoreGamesOpen", curtain.ShowMoreGames).transform, "MoreGamesOpenIcon", "plus");
		curtain.spMinus = Art("minus");
		curtain.spPlus = curtain.OpenButton.sprite;
		RectTransform banners = Add<RectTransform>(inner, "Banners");
		banners.sizeDelta = new Vector2(960, 0);
		curtain.bannerHolder = banners.gameObject;
		curtain.bannerLayout = banners.gameObject.AddComponent<LayoutElement>();
		curtain.marginLayout = 20;
		curtain.openingCurve = Curve();
		curtain.inCurve = Curve();
		curtain.banner1 = Button(banners, "Banner1", curtain.OpenFile).gameObject.AddComponent<RawImage>();
		curtain.banner2 = Button(banners, "Banner2", curtain.OpenFile).gameObject.AddComponent<RawImage>();
		curtain.banner1Transform = curtain.banner1.rectTransform;
		curtain.banner2Transform = curtain.banner2.rectTransform;
		curtain.click = Sound("click");
		Button(home.MoreGamesVeil.transform, "Veil", curtain.ShowMoreGames);
	}

	/// <summary>The shop popup (coin packs, free coins, a video for coins); returns the video button.</summary>
	static GameObject Shop(Transform shop, string prefix)
	{
		InAppManager inApp = shop.gameObject.AddComponent<InAppManager>();
		inApp.InAppAmount = new Text[3];
		inApp.InAppPrice = new Text[3];
		for (int i = 0; i < 3; i++)
		{
			int pack = i + 1;
			AdvancedButton b = Button(shop, prefix + "Buy" + pack, () => inApp.clickInApp(pack));
			inApp.InAppAmount[i] = Label(b.transform, "Amount");
			inApp.InAppPrice[i] = Label(b.transform, "Price");
		}
		inApp.buy_sound = Sound("buy");
		ShopUI free = shop.gameObject.AddComponent<ShopUI>();
		free.BTN = Button(shop, prefix + "FreeCoins", free.Open).gameObject;
		free.icn = Picture(free.BTN.transform, "Network");
		free.txt = Label(free.BTN.transform, "Text");
		free.txtFacebook = Label(free.BTN.transform, "Reward");
		free.twitter = Art("twitter");
		free.facebook = Art("facebook");
		free.web = Art("web");
		GameObject video = Button(shop, prefix + "VideoCoins", () => UnityAdsManager.I.AskForCoins()).gameObject;
		free.txtVideo = Label(video.transform, "Reward");
		Button(shop, prefix + "ShopClose", () => shop.gameObject.SetActive(false));
		return video;
	}

	static NewCardUI Card(Transform parent)
	{
		NewCardUI card = parent.gameObject.AddComponent<NewCardUI>();
		card.BG = Picture(card.transform, "BG");
		card.Char = Picture(card.transform, "Char");
		card.Stamp = Panel(card.transform, "Stamp");
		card.Scribble = Panel(card.transform, "Scribble");
		return card;
	}

	static void Fish(Transform parent)
	{
		FishScroll fish = Add<FishScroll>(parent, "Fish");
		fish.pan = Hidden(fish.transform, "FishPan");
		fish.pnlCoins = Panel(fish.pan.transform, "FishCoins");
		fish.moneyAmount = Label(fish.pnlCoins.transform, "Amount");
		fish.coins = Panel(fish.pnlCoins.transform, "CoinIcon");
		fish.pnlMessage = Panel(fish.pan.transform, "FishMessage");
		fish.message = Label(fish.pnlMessage.transform, "Message");
		fish.adSprite = Hidden(fish.pan.transform, "FishAd");
		fish.pan.AddComponent<ScrollAway>().done = fish.LaunchNext;
	}
}
