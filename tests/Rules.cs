/*
 * Tests levels, saved preferences, sound and UI through the Play harness. Most tests create a Play
 * in a using block, send it scripted steps such as "tap Name" and "wait seconds" through Run, and
 * then read state back from singletons such as Globals.I, Play.Game and SoundEventManager.I. The
 * level tests cover reading and writing level lines, checking a level's moves, the road generator,
 * and replaying solutions forward and backward. The other tests check saved preferences and their
 * change events, achievement messages, muting and pause fades, animation timing, the coin
 * count-up, and which sound an unlock tap plays. Because these singletons and UnityEngine.Random
 * are shared, a test must set a value such as the seed before the code that reads it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules that the project's issues name, beside the jobs' own tests.</summary>
public class Rules
{
	/// <summary>
	/// Finds the config that SoundEventManager holds for a clip name, so a test can read isPlaying
	/// and the source volume of a single sound.
	/// </summary>
	static AudioClipConfig Sound(string name) { return SoundEventManager.I.findcfg(new RefAudioClip { name = name }); }

	// ---- levels ----

	[Fact]
	public void Level_LineWrittenIsReadBackAndACutLineThrows()
	{
		// A 2 by 3 board with a three-move solution, where solution_color[i] and
		// solution_direction[i] together form move i.
		Game.LevelData l = new Game.LevelData { sizeX = 2, sizeY = 3, s = new Game.SnapShot(2, 3), solution_color = new List<int> { 1, 0, 1 }, solution_direction = new List<int> { 3, 1, 2 } };
		for (int i = 0; i < 6; i++)
		{
			// i/3 and i%3 fill the 2x3 arrays in row order, so i=4 goes to [1,1]; each of the six
			// cells gets a different Road value from 0 to 5.
			l.s.r[i / 3, i % 3] = (Cell.Road)i;
			// Even i gives -1, an empty cell, and odd i gives i/2, so i=1, 3 and 5 get colours 0,
			// 1 and 2.
			l.s.colors[i / 3, i % 3] = i % 2 == 0 ? -1 : i / 2;
		}
		string line = Game.LevelData.toLine(l);
		Game.LevelData back = Game.LevelData.fromLine(line);
		Assert.Equal(new[] { 2, 3 }, new[] { back.sizeX, back.sizeY });
		Assert.Equal(l.s.r, back.s.r);
		Assert.Equal(l.s.colors, back.s.colors);
		Assert.Equal(l.solution_color, back.solution_color);
		Assert.Equal(l.solution_direction, back.solution_direction);
		// Dropping the last two tokens cuts the end off the move lists, and fromLine must throw on
		// such a line rather than return a level.
		string cut = string.Join(" ", line.Split(' ', StringSplitOptions.RemoveEmptyEntries).SkipLast(2));
		Assert.ThrowsAny<Exception>(() => Game.LevelData.fromLine(cut));
	}

	[Fact]
	public void Level_IsValidRefusesOneMoveAndMovesThatCannotBePlayed()
	{
		// a 1x2 column: a road piece of colour 0 below an empty cell
		Assert.False(Game.LevelData.isValid(Game.LevelData.fromLine("1 2 1 0 6 -1 1 0 3")));
		// With the same two moves in the opposite order the level must be refused, so isValid
		// checks that the moves can be played in turn, not only how many there are.
		Assert.True(Game.LevelData.isValid(Game.LevelData.fromLine("1 2 1 0 6 -1 2 0 3 0 2")));
		Assert.False(Game.LevelData.isValid(Game.LevelData.fromLine("1 2 1 0 6 -1 2 0 2 0 3")));
	}

	[Fact]
	public void Level_GeneratorTriesEveryRoadShapeOnce()
	{
		// Seeding first makes the generator's order repeatable, and the enumerator must then yield
		// six distinct road shapes.
		UnityEngine.Random.InitState(PartsJobs.Seed);
		List<Cell.Road> roads = new List<Cell.Road>();
		for (IEnumerator<Cell.Road> e = Cell.ieRandRoads(); e.MoveNext(); ) roads.Add(e.Current);
		Assert.Equal(6, roads.Distinct().Count());
	}

	[Fact]
	public void Level_HowLongMovesForwardThenBackwardGiveTheSolvedBoard()
	{
		PartsJobs.Generated((p, level) =>
		{
			Game g = Play.Game;
			// The board as the callback receives it is kept as the solved state to compare against
			// at the end.
			Game.SnapShot solved = new Game.SnapShot(g);
			for (int i = 0; i < level.solution_color.Count; i++)
			{
				// Each move is checked with canMoveColor before it is played, so an illegal step
				// fails at its own index instead of leaving a wrong board for the later asserts.
				Assert.True(g.canMoveColor(level.solution_color[i], Play.dx[level.solution_direction[i]], Play.dy[level.solution_direction[i]]));
				g.moveColor(level.solution_color[i], Play.dx[level.solution_direction[i]], Play.dy[level.solution_direction[i]]);
			}
			Assert.False(g.goodjob);
			// Moves are undone from last to first with dx and dy negated, which must give back the
			// exact starting snapshot and set goodjob again.
			for (int i = level.solution_color.Count - 1; i >= 0; i--)
			{
				g.moveColor(level.solution_color[i], -Play.dx[level.solution_direction[i]], -Play.dy[level.solution_direction[i]]);
			}
			Assert.True(g.Equals(solved, new Game.SnapShot(g)));
			Assert.True(g.goodjob);
		});
	}

	[Fact]
	public void Level_EveryShippedLevelIsSolvedByItsMovesBackward()
	{
		using (Play p = new Play(progress: 1))
		{
			p.StartLevel(1);
			Game g = Play.Game;
			Assert.Equal(50, Game.LevelData.fromFile("levels").Count);
			for (int n = 0; n < 50; n++)
			{
				// n/25 picks the pack and n%25 the level within it, so n=27 is pack 1, level 2;
				// the Restart tap then reloads from these globals.
				Globals.I.current_pack = n / 25;
				Globals.I.current_level = n % 25;
				p.Run("tap Restart", "wait 0.1");
				Game.LevelData l = Play.Level;
				Assert.True(Game.LevelData.isValid(l), "level " + n);
				// A shipped level is solved by playing its solution backward, from the last move
				// to the first with each direction negated.
				for (int i = l.solution_color.Count - 1; i >= 0; i--)
				{
					Assert.True(g.canMoveColor(l.solution_color[i], -Play.dx[l.solution_direction[i]], -Play.dy[l.solution_direction[i]]), "level " + n + " move " + i);
					g.moveColor(l.solution_color[i], -Play.dx[l.solution_direction[i]], -Play.dy[l.solution_direction[i]]);
				}
				Assert.True(g.goodjob, "level " + n);
			}
		}
	}

	[Fact]
	public void Level_SecondPackSelectorShowsTheLevelReachedSelected()
	{
		// With 25 levels per pack, progress 30 reaches index 30-25=5 of the second pack, so button
		// 5 must be the only one selected, with 4 available before it and 6 locked after it.
		using (Play p = new Play(progress: 30))
		{
			// the first pack wholly open, the second's top half bought, its bottom half not yet
			Globals.I.unlockedPack[1] = true;
			Globals.I.unlockedPack[2] = true;
			p.Launch();
			// The wait of 1.1 seconds lets the menu-to-selector transition finish before the
			// buttons are read.
			p.Run("tap ToMenu", "wait 0.1", "tap Play", "wait 1.1");
			Assert.Equal("Pack 2", Play.Text("Pack"));
			LevelButton[] buttons = HomeUI.I.levelButtons;
			Assert.Equal(LevelButton.ButtonState.AVAILABLE, buttons[4].state);
			Assert.Equal(LevelButton.ButtonState.SELECTED, buttons[5].state);
			Assert.Single(buttons, b => b.state == LevelButton.ButtonState.SELECTED);
			Assert.Equal(LevelButton.ButtonState.LOCKED, buttons[6].state);
		}
	}

	// ---- preferences ----

	[Fact]
	public void Prefs_ValuesSavedAreReadBackAfterAReload()
	{
		using (Play p = new Play())
		{
			DateTime when = new DateTime(2024, 5, 6, 7, 8, 9);
			Action[] sets =
			{
				() => Globals.I.hint_count.val = 7,
				() => Globals.I.volume_music.val = 0.25f,
				() => Globals.I.last_gift.val = when,
				() => Globals.I.pref_inAppBuyed.val = true,
				() => Globals.I.unlockedPack[3] = true,
				() => Globals.I.last_unlocked_perPack[2] = 4
			};
			// After each value is set, persistentDataPath is assigned the save folder; the asserts
			// then need every kind of value (int, float, DateTime, bool and array element) to read
			// back.
			foreach (Action set in sets)
			{
				set();
				Application.persistentDataPath = p.save;
			}
			Assert.Equal(7, Globals.I.hint_count.val);
			Assert.Equal(0.25f, Globals.I.volume_music.val);
			Assert.Equal(when, Globals.I.last_gift.val);
			Assert.True(Globals.I.pref_inAppBuyed.val);
			Assert.True(Globals.I.unlockedPack[3]);
			Assert.Equal(4, Globals.I.last_unlocked_perPack[2]);
		}
	}

	[Fact]
	public void Prefs_ArrayChangeTellsItsListenerIndexAndValue()
	{
		using (Play p = new Play())
		{
			List<string> told = new List<string>();
			// The listener gets the index and the new value, and writing one element must fire it
			// exactly once.
			Globals.I.last_unlocked_perPack.onchange += (i, v) => told.Add(i + "=" + v);
			Globals.I.last_unlocked_perPack[3] = 12;
			Assert.Equal(new[] { "3=12" }, told);
		}
	}

	[Fact]
	public void Prefs_AchievementReachedShowsItsMessageOnce()
	{
		using (Play p = new Play())
		{
			// The first Facebook tap reaches the social achievement and shows its message; after
			// 2.5 s the message is gone, and a second tap raises the counter to 2 without showing
			// it or tracking the unlock again.
			p.Run("tap Facebook", "wait 0.1");
			Assert.True(Play.Shown("FishMessage"));
			Assert.Equal("Achievement unlocked: Social", Play.Text("Message"));
			p.Run("wait 2.5");
			Assert.False(Play.Shown("FishPan"));
			p.Run("tap Facebook", "wait 0.1");
			Assert.Equal(2, Globals.I.a_social.val);
			Assert.False(Play.Shown("FishPan"));
			Assert.Single(PluginScript.Instance.tracked, t => t == "UnlockAchievement/res_achiev_social");
		}
	}

	// ---- sound ----

	[Fact]
	public void Sound_MutingEffectsLeavesTheMusicPlaying()
	{
		using (Play p = new Play())
		{
			// Muting effects sets their volume to 0 but leaves them playing, while the music keeps
			// a volume of 1.
			p.Run("tap SoundToggle", "wait 0.1");
			Assert.True(Sound("music_menu").isPlaying);
			Assert.Equal(1f, Sound("music_menu").source.volume);
			Assert.True(Sound("click").isPlaying);
			Assert.Equal(0f, Sound("click").source.volume);
		}
	}

	[Fact]
	public void Sound_PauseFadesTheMusicOutAndResumePlaysItAgain()
	{
		using (Play p = new Play(progress: 1))
		{
			p.StartLevel(1);
			AudioClipConfig ambiance = Sound("music_ambiance");
			Assert.True(ambiance.isPlaying);
			// Half a second into the pause the ambiance is still playing at a volume between 0.3
			// and 0.7; after 1.1 s it has stopped.
			p.Run("tap Pause", "wait 0.5");
			Assert.True(ambiance.isPlaying);
			Assert.InRange(ambiance.source.volume, 0.3f, 0.7f);
			p.Run("wait 0.6");
			Assert.False(ambiance.isPlaying);
			p.Run("tap Resume", "wait 0.1");
			// The search covers every AudioSource on the manager, not only the config's source, so
			// a resume that plays the ambiance on another source also passes.
			Assert.Contains(SoundEventManager.I.gameObject.GetComponents<AudioSource>(), s => s.isPlaying && s.clip.name == "music_ambiance" && s.volume == 1f);
		}
	}

	// ---- UI ----

	[Fact]
	public void UI_InAnimLastsUntilTheLongerOfTwoOverlappingAnimations()
	{
		using (Play p = new Play())
		{
			UI ui = UnityEngine.Object.FindObjectOfType<UI>();
			// The first call ends at t=1.0 and the second, made at t=0.5, at t=0.7; at t=0.8 the
			// longer one still holds inAnim, and at t=1.1 both are over.
			ui.animateFor(1);
			p.Run("wait 0.5");
			ui.animateFor(0.2f);
			p.Run("wait 0.3");
			Assert.True(ui.inAnim);
			p.Run("wait 0.3");
			Assert.False(ui.inAnim);
		}
	}

	[Fact]
	public void UI_CoinCountUpEndsOnTheNewestValueWithBothEvents()
	{
		using (Play p = new Play(coins: 10))
		{
			TextPlayerPreferenceTransaction count = Play.Find("Coins").GetComponent<TextPlayerPreferenceTransaction>();
			List<int[]> starts = new List<int[]>();
			int ends = 0;
			count.onStartAnim += (from, to) => starts.Add(new[] { from, to });
			count.onEndAnim += () => ends++;
			// The rise from 10 to 50 is still counting when coins jump to 80, so the second count
			// starts from the shown value, between 11 and 49; the interrupted first count raises
			// no end event.
			Globals.I.coins.val = 50;
			p.Run("wait 0.5");
			Globals.I.coins.val = 80;
			p.Run("wait 1.5");
			Assert.Equal("80", Play.Text("Coins"));
			Assert.Equal(2, starts.Count);
			Assert.Equal(new[] { 10, 50 }, starts[0]);
			Assert.InRange(starts[1][0], 11, 49);
			Assert.Equal(80, starts[1][1]);
			Assert.Equal(1, ends);
		}
	}

	[Fact]
	public void UI_UnlockClickPlaysTheSoundItsHandlerChose()
	{
		using (Play p = new Play(progress: 25))
		{
			p.Run("tap Play", "wait 1.1");
			// Coins exactly equal to the price of pack 2 let the top unlock buy, which plays only
			// the buy sound; the bottom unlock then lacks coins, opens PopUpCoins and plays only
			// the click.
			Globals.I.coins.val = PriceManager.PricePack(2);
			p.Run("tap UnlockTop");
			Assert.True(Sound("buy").isPlaying);
			Assert.False(Sound("click").isPlaying);
			p.Run("wait 1.1", "tap UnlockBot");
			Assert.True(Play.Shown("PopUpCoins"));
			Assert.True(Sound("click").isPlaying);
			Assert.False(Sound("buy").isPlaying);
		}
	}
}
