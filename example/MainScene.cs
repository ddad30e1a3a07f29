using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>The level designer's switch: Game generates levels into Resources/levels0 instead of loading one.</summary>
	public static bool generate;

	// ---- 3: "Main" ----

	static void Main()
	{
		Canvas c = Root("GameCanvas");
		Transform t = c.transform;
		UI ui = c.gameObject.AddComponent<UI>();
		GameUI gameUI = c.gameObject.AddComponent<GameUI>();
		gameUI.ui = ui;
		gameUI.click = Sound("click");
		gameUI.OutBackCurve = Curve();

		Image background = Picture(t, "Background");
		GameObject board = Panel(t, "Board");
		Game game = Add<Game>(board.transform, "Grid");
		game.me = (RectTransform)game.transform;
		game.me.anchorMin = Vector2.zero;
		game.me.anchorMax = Vector2.one;
		game.me.sizeDelta = Vector2.zero;
		game.draganddropRoot = (RectTransform)Panel(board.transform, "DragRoot").transform;
		game.ui = ui;
		game.bg_img = background;
		game.bg_sprites = Arts("background", 3);
		game.OnBeginDragSFX = Sound("drag_begin");
		game.OnEndDragSFX = Sound("drag_end");
		game.OnGoodJobSFX = Sound("goodjob");
		game.OnMoveHintSFX = Sound("hint_move");
		game.spritesBuddy = new[] { Picture(t, "Buddy1"), Picture(t, "Buddy2") };
		game.onGoodJob.AddListener(() => { gameUI.Win(false); gameUI.AddMoney(); gameUI.ShowPub(); });
		game.cellModel = CellModel();
		game.generate = generate;
		gameUI.GameScript = game;

		// tutorial
		game.tuto = Hidden(t, "Tuto");
		TutoAnim tuto = game.tuto.AddComponent<TutoAnim>();
		tuto.c = game.tuto.AddComponent<CanvasGroup>();
		tuto.centerBlock = Add<RectTransform>(game.tuto.transform, "Block");
		tuto.okay = Picture(game.tuto.transform, "Okay", "okay");
		Button(game.tuto.transform, "TutoOk", () => { game.tuto.SetActive(false); game.AfterTuto(); });
		gameUI.tutoUI = game.tuto;

		// in game, pause and win
		gameUI.InGameUI = Panel(t, "InGame");
		Button(gameUI.InGameUI.transform, "Pause", () => { gameUI.Pause(true); game.OnPause(); });
		Button(gameUI.InGameUI.transform, "Hint", gameUI.PlaySolution);
		Button(gameUI.InGameUI.transform, "Restart", gameUI.DirtyRestart);
		gameUI.PauseUI = Hidden(t, "PauseMenu");
		gameUI.pauseLabel = Label(gameUI.PauseUI.transform, "PauseLabel");
		Button(gameUI.PauseUI.transform, "Resume", () => { gameUI.Pause(false); game.OnResume(); });
		gameUI.rtLevelSelector = (RectTransform)Button(gameUI.PauseUI.transform, "LevelSelect", gameUI.ReturnHome).transform;
		gameUI.toggleSound = Toggle(gameUI.PauseUI.transform, "GameSound", on => gameUI.ChangeSFX());
		gameUI.rtSound = (RectTransform)gameUI.toggleSound.transform;
		gameUI.WinUI = Hidden(t, "Win");
		Button(gameUI.WinUI.transform, "Next", () => { gameUI.HidePub(); gameUI.NextLevel(); });
		Button(gameUI.WinUI.transform, "Retry", () => { gameUI.HidePub(); gameUI.DirtyRestart(); });
		Button(gameUI.WinUI.transform, "WinHome", gameUI.ReturnHome);
		gameUI.coinsAmount = Label(gameUI.WinUI.transform, "CoinsWon").gameObject;
		Label(t, "GameCoins").gameObject.AddComponent<TextPlayerPreferenceTransaction>();

		// popups
		gameUI.Ask4Rate = Hidden(t, "GameAsk4Rate");
		Button(gameUI.Ask4Rate.transform, "GameRateYes", () => { gameUI.Ask4Rate.SetActive(false); Application.OpenURL("http://play.google.com/store/apps/details?id=" + PluginScript.Instance.getPName()); gameUI.AskNeverAgain(); });
		Button(gameUI.Ask4Rate.transform, "GameRateLater", () => gameUI.Ask4Rate.SetActive(false));
		Button(gameUI.Ask4Rate.transform, "GameRateNever", () => { gameUI.Ask4Rate.SetActive(false); gameUI.AskNeverAgain(); });
		gameUI.BuyHintUI = Hidden(t, "BuyHint");
		int[] quantities = { 1, 3, 7 };
		for (int i = 0; i < 3; i++)
		{
			HintBuyButton hint = Add<HintBuyButton>(gameUI.BuyHintUI.transform, "BuyHint" + (i + 1));
			hint.gameObject.AddComponent<AdvancedButton>().onClick.AddListener(hint.Buy);
			hint.txt = Label(hint.transform, "Price");
			hint.price = i;
			hint.qt = quantities[i];
			hint.clic = Sound("click");
			hint.buy = Sound("buy");
		}
		Button(gameUI.BuyHintUI.transform, "BuyHintClose", () => gameUI.BuyHintUI.SetActive(false));
		gameUI.CardUI = Hidden(t, "GameCard");
		Card(gameUI.CardUI.transform);
		Button(gameUI.CardUI.transform, "GameCardClose", () => { gameUI.CardUI.SetActive(false); gameUI.Win(true); });
		gameUI.PopUpCoins = Hidden(t, "GamePopUpCoins");
		gameUI.txtAmountMissing = Label(gameUI.PopUpCoins.transform, "GameMissing");
		Button(gameUI.PopUpCoins.transform, "GameCoinsToShop", gameUI.FromPopupToShop);
		Button(gameUI.PopUpCoins.transform, "GameCoinsClose", () => gameUI.PopUpCoins.SetActive(false));
		gameUI.PopUpShop = Hidden(t, "GamePopUpShop");
		GameObject videoCoins = Shop(gameUI.PopUpShop.transform, "Game");
		Set(c.gameObject.AddComponent<UnityAdDisable>(), "toDisable", new[] { videoCoins });

		IngameMusic music = c.gameObject.AddComponent<IngameMusic>();
		music.music_ambiance = Sound("music_ambiance");
		music.music_sometimes = Sound("music_sometimes");
		Fish(t);
	}

	/// <summary>The cell prefab, kept under an inactive holder as an asset would be.</summary>
	static Cell CellModel()
	{
		GameObject prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		Cell cell = Add<Cell>(prefabs.transform, "Cell");
		cell.rectTransform = (RectTransform)cell.transform;
		cell.rectTransform.anchorMin = cell.rectTransform.anchorMax = Vector2.zero;
		cell.rectTransform.pivot = Vector2.zero;
		cell.bloc = cell.gameObject.AddComponent<Image>();
		cell.road = Picture(cell.transform, "Road");
		cell.culDeSacSprite = Picture(cell.transform, "End", "road_end_mark");
		cell.colors = new[] { new Color(0.9f, 0.3f, 0.3f), new Color(0.3f, 0.7f, 0.3f), new Color(0.3f, 0.4f, 0.9f), new Color(0.9f, 0.8f, 0.2f), new Color(0.7f, 0.3f, 0.8f), new Color(0.2f, 0.8f, 0.8f) };
		cell.roads = Arts("road_", 6);
		cell.roads_End = Arts("road_end", 4);
		cell.dudewalk = Add<DudeWalk>(cell.transform, "Dude");
		cell.dudewalk.img = cell.dudewalk.gameObject.AddComponent<Image>();
		cell.dudewalk.sfx_walk = Sound("walk");
		cell.dudewalk.spriteSets = new[] { new DudeWalk.DudeWalkSpriteSet { animations = Arts("buddyA", 4) }, new DudeWalk.DudeWalkSpriteSet { animations = Arts("buddyB", 4) } };
		return cell;
	}
}
