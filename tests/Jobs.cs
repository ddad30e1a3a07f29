/*
 * Drives the game's start and menu as a player would, one test per flow. Each test builds a Play,
 * which launches the game in a fresh save folder with chosen progress and coins, then sends it
 * text commands: taps on objects by name, waits in seconds, key presses. Checks read what is on
 * screen by object name, and the state the game keeps in PlayerPrefs, Globals and other
 * singletons. That state is shared, so the tests depend on Play running them one at a time. Waits
 * are sized to the game's transitions, and some checks land inside a transition to show it is
 * still running.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>One short test a job of shared/JOBS.md (start, menu, level selector, playing), each through the start.</summary>
public class Jobs
{
	[Fact]
	public void J1_LaunchCountsAndLoadsMenuThenIntro()
	{
		using (Play p = new Play())
		{
			// The constructor has already launched once and waited four seconds, so the launch
			// count stands at 1 and this first launch lands on the menu.
			Assert.Equal(1, PlayerPrefs.GetInt("MMUSIA_PreHomeCount"));
			Assert.True(Play.Shown("Home"));
			Assert.False(Play.Shown("Loading"));
			// A second launch made by hand, without Launch's four-second wait, so the loading
			// screen can be caught: it shows by the first second and is gone by the fourth,
			// leaving the intro that later launches show instead of the menu.
			p.host = new Host(p.save);
			p.Run("wait 1");
			Assert.True(Play.Shown("Loading"));
			p.Run("wait 3");
			Assert.False(Play.Shown("Loading"));
			Assert.True(Play.Shown("IntroApp1"));
			// Each launch adds one to the count, including this one made without Launch.
			Assert.Equal(2, PlayerPrefs.GetInt("MMUSIA_PreHomeCount"));
		}
	}

	[Fact]
	public void J2_IntroButtonsShowTheirAppAndOpenTheStore()
	{
		using (Play p = new Play())
		{
			// A second launch, which stops on the intro rather than the menu.
			p.Launch();
			Assert.Equal("App 1", Play.Find("IntroApp1").GetComponent<IntroScreenButton>().label.text);
			Assert.NotNull(Play.Find("IntroApp2").GetComponent<IntroScreenButton>()._text.texture);
			// The cache folder lies in this run's own save path, so the count of 2 covers only
			// files written by this run.
			Assert.Equal(2, System.IO.Directory.GetFiles(p.save + "/imgcache").Length);
			p.Run("tap IntroApp1");
			Assert.Contains("OpenURL http://play.google.com/store/apps/details?id=com.renrivan.game.app1", p.log.ToString());
			// Besides being logged as an OpenURL, the tap is recorded once on the intro's
			// singleton.
			Assert.Single(DrarevioIntroScreen.Instance.clicks);
			p.Run("tap ToMenu", "wait 0.1");
			Assert.True(Play.Shown("Home"));
		}
	}

	[Fact]
	public void J3_HomeShowsVolumesMusicAndProgress()
	{
		// Progress 27 stands for pack 1, level 2: the stored level is current_level + current_pack
		// * 25 (as Play.Level reads it), and 27 = 1 * 25 + 2. The home label counts packs from 1.
		using (Play p = new Play(progress: 27))
		{
			Assert.True(SoundEventManager.I.findcfg(new RefAudioClip { name = "music_menu" }).isPlaying);
			Assert.Equal(1, Globals.I.current_pack);
			Assert.Equal(2, Globals.I.current_level);
			Assert.Equal("Pack 2", HomeUI.I.txtPack.text);
			// Tapping both toggles turns sound and music off, and music volume reads 0.
			p.Run("tap SoundToggle", "tap MusicToggle");
			Assert.Equal(0f, Globals.I.volume_music.val);
			// Relaunching and leaving the intro rebuilds the menu, so the toggles checked below
			// show what the taps above stored rather than what the old objects held.
			p.Launch();
			p.Run("tap ToMenu", "wait 0.1");
			Assert.True(Play.Find("SoundToggle").GetComponent<UnityEngine.UI.Toggle>().isOn);
			Assert.True(Play.Find("MusicToggle").GetComponent<UnityEngine.UI.Toggle>().isOn);
		}
	}

	[Fact]
	public void J3_RatePromptEveryTenthHomeLaunchUntilNever()
	{
		using (Play p = new Play())
		{
			// The constructor's launch is the first home visit. Each pass adds one more through
			// the intro, with i numbering visits 2 to 10, and the prompt must stay hidden before
			// each.
			for (int i = 2; i <= 10; i++)
			{
				Assert.False(Play.Shown("Ask4Rate"));
				p.Launch();
				p.Run("tap ToMenu", "wait 0.1");
			}
			Assert.True(Play.Shown("Ask4Rate"));
			// Never both stops later prompts and resets the home visit counter to 0.
			p.Run("tap RateNever");
			Assert.True(PluginUtils.shared.ask4Rate_never.val);
			Assert.Equal(0, Globals.I.askcount_home.val);
		}
	}

	[Fact]
	public void J3_EndScreenAfterTheLastLevelAndSelectorBackFromALevel()
	{
		using (Play p = new Play(progress: 1))
		{
			p.StartLevel(0);
			p.Run("tap Pause", "wait 1", "tap LevelSelect", "wait 0.1");
			Assert.True(Play.Shown("LevelSelector"));
			// Sets by hand the flags that send the menu to the end screen, as after the last
			// level, then loads the menu straight through SceneManager instead of finishing a
			// level.
			Globals.I.to_level = false;
			Globals.I.to_endscreen = true;
			UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");
			p.Run("wait 0.1");
			Assert.True(Play.Shown("EndScreen"));
		}
	}

	[Fact]
	public void J4_NavigationButtons()
	{
		using (Play p = new Play())
		{
			// Halfway through the transition neither home nor the gallery is shown; by 1.1 seconds
			// the gallery is.
			p.Run("tap Gallery", "wait 0.5");
			Assert.False(Play.Shown("Home"));
			Assert.False(Play.Shown("CardGallery"));
			p.Run("wait 0.6");
			Assert.True(Play.Shown("CardGallery"));
			// Returns from the gallery, then taps buttons whose effects follow: a_social counts
			// the Facebook tap, Quit is only logged, and the more-games veil opens.
			p.Run("tap GalleryBack", "wait 1.1", "tap Facebook", "tap Quit", "tap MoreGamesOpen", "wait 1");
			Assert.Equal(1, Globals.I.a_social.val);
			Assert.Contains("Application.Quit", p.log.ToString());
			Assert.True(Play.Shown("MoreGamesVeil"));
			p.Run("tap Veil", "wait 1");
			Assert.False(Play.Shown("MoreGamesVeil"));
			// Progress and a pack unlock are set by hand so that ResetAll has something to clear.
			Globals.I.last_unlocked_global.val = 12;
			Globals.I.unlockedPack[1] = true;
			p.Run("tap ResetAll");
			Assert.Equal(0, Globals.I.last_unlocked_global.val);
			Assert.False(Globals.I.unlockedPack[1]);
			p.Run("tap Play", "wait 0.1");
			Assert.Equal("Main", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		}
	}

	/// <summary>
	/// Level buttons are named by their index in the pack shown, so State(3) reads the fourth
	/// button.
	/// </summary>
	static LevelButton.ButtonState State(int i) { return Play.Find(i.ToString()).GetComponent<LevelButton>().state; }

	[Fact]
	public void J5_PacksAndLevelButtons()
	{
		// Progress 3 makes level 3 the selected button, leaves level 2 available and keeps level 4
		// onward locked. Level 10 also sits behind the bottom lock that J7 buys.
		using (Play p = new Play(progress: 3))
		{
			p.Run("tap Play", "wait 1.1");
			Assert.Equal(LevelButton.ButtonState.AVAILABLE, State(2));
			Assert.Equal(LevelButton.ButtonState.SELECTED, State(3));
			Assert.Equal(LevelButton.ButtonState.LOCKED, State(4));
			Assert.Equal(LevelButton.ButtonState.LOCKED, State(10));
			Assert.Equal("150", Play.Text("BotPrice"));
			// The first pack has nothing before it, so the left arrow is off. After NextPack the
			// right arrow is off, with only two pack vignettes present.
			Assert.False(Play.Find("LeftArrow").GetComponent<UnityEngine.UI.Image>().enabled);
			p.Run("tap NextPack");
			Assert.Equal("Pack 2", Play.Text("Pack"));
			Assert.True(Play.Find("PackVignette2").GetComponent<UnityEngine.UI.Toggle>().isOn);
			Assert.False(Play.Shown("PackVignette3"));
			Assert.False(Play.Find("RightArrow").GetComponent<UnityEngine.UI.Image>().enabled);
			// Pack 2 is locked at progress 3, so its top lock shows and even its level 0 is
			// locked.
			Assert.True(Play.Shown("TopLock"));
			Assert.Equal(LevelButton.ButtonState.LOCKED, State(0));
			p.Run("tap PreviousPack");
			Assert.Equal("Pack 1", Play.Text("Pack"));
		}
	}

	[Fact]
	public void J6_LevelButtonLaunchesOrShakes()
	{
		using (Play p = new Play(progress: 3))
		{
			// Level 5 is locked at progress 3, so tapping it shakes the button instead of starting
			// a level: its z rotation is off zero at 0.5 s and back to 0 by 1.1 s.
			p.Run("tap Play", "wait 1.1", "tap 5", "wait 0.5");
			Assert.NotEqual(0f, Play.Find("5").transform.eulerAngles.z);
			p.Run("wait 0.6");
			Assert.Equal(0f, Play.Find("5").transform.eulerAngles.z);
			// Level 2 is unlocked, so tapping it opens the game scene with current_level set to 2.
			p.Run("tap 2", "wait 0.1");
			Assert.Equal("Main", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			Assert.Equal(2, Globals.I.current_level);
		}
	}

	[Fact]
	public void J7_UnlockHalfPackWithAndWithoutCoins()
	{
		using (Play p = new Play(progress: 10, coins: 100))
		{
			p.Run("tap Play", "wait 1.1", "tap UnlockBot");
			Assert.True(Play.Shown("PopUpCoins"));
			// The bottom half costs 150 coins (BotPrice in J5), so with 100 coins the popup
			// reports 150 - 100 = 50 missing.
			Assert.Equal("You need 50 more coins", Play.Text("Missing"));
			p.Run("tap CoinsToShop", "wait 0.6");
			Assert.True(Play.Shown("PopUpShop"));
			p.Run("tap ShopClose");
			// With 200 coins the same tap pays 150, leaving 50. It also removes the bottom lock,
			// selects level 10 and counts toward a_unstoppable.
			Globals.I.coins.val = 200;
			p.Run("tap UnlockBot");
			Assert.Equal(50, Globals.I.coins.val);
			Assert.False(Play.Shown("BotLock"));
			Assert.Equal(LevelButton.ButtonState.SELECTED, State(10));
			Assert.Equal(1, Globals.I.a_unstoppable.val);
		}
	}
}
