/*
 * Plays levels of the game scene through drags, taps and waits, and checks the board, rewards and
 * sounds that follow. A level's stored board is its solved state and its stored moves scramble it:
 * Scrambled applies them in order to find the board a level starts from, while Play.SolveByDrags
 * undoes them last first. Boards are compared through snapshots with Game.Equals. Waits of 20
 * seconds after a solve leave room for the walk before the win screen is checked.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The jobs of the scene "Main": load, move, win, pause, retry/next/home, hint, sound.</summary>
public class PlayJobs
{
	static Game.SnapShot Scrambled(Game.LevelData l)
	{
		Game.SnapShot s = l.s;
		// Each step moves the stored colour by its direction's dx and dy, so the result is the
		// board after the whole scramble.
		for (int i = 0; i < l.solution_color.Count; i++) s = new Game.SnapShot(s, l.solution_color[i], Play.dx[l.solution_direction[i]], Play.dy[l.solution_direction[i]]);
		return s;
	}

	/// <summary>
	/// True if any of the manager's sources is playing the named clip; several may be playing at
	/// once.
	/// </summary>
	static bool Playing(string clip) { return SoundEventManager.I.gameObject.GetComponents<AudioSource>().Any(a => a.isPlaying && a.clip.name == clip); }

	[Fact]
	public void J8_FirstLevelShowsTheSolvedBoardAndTutorialThenScrambles()
	{
		using (Play p = new Play())
		{
			p.Run("tap Play", "wait 0.2");
			Game g = Play.Game;
			// Level 0 opens on its solved board with the tutorial over it.
			Assert.True(g.goodjob);
			Assert.True(Play.Shown("Tuto"));
			// Every cell carries a road, exactly two are dead ends and one holds the walker, and
			// cells are square to three decimals.
			Assert.Equal(g.cells.Count, g.cells.Count(c => c.r != Cell.Road.Empty));
			Assert.Equal(2, g.cells.Count(c => c.culDeSac));
			Assert.Single(g.cells, c => c.dude);
			Vector2 size = g.cells[0].rectTransform.offsetMax - g.cells[0].rectTransform.offsetMin;
			Assert.Equal(size.x, size.y, 3);
			// After OK the scramble is animated at 0.6 s per stored move, and the wait adds 2 s of
			// margin: for example, 5 moves take a 5 s wait. Cells then accept input again.
			p.Run("tap TutoOk", "wait " + (Play.Level.solution_color.Count * 0.6f + 2));
			Assert.True(g.Equals(Scrambled(Play.Level), new Game.SnapShot(g)));
			Assert.True(g.cells[0].canvasGroup.blocksRaycasts);
		}
	}

	[Fact]
	public void J8_OtherLevelsLoadScrambled()
	{
		using (Play p = new Play(progress: 1))
		{
			p.StartLevel(1);
			Assert.False(Play.Shown("Tuto"));
			Assert.True(Play.Game.Equals(Scrambled(Play.Level), new Game.SnapShot(Play.Game)));
		}
	}

	[Fact]
	public void J9_DragMovesTheWholeColourOnlyWhereItFits()
	{
		using (Play p = new Play(progress: 1))
		{
			p.StartLevel(1);
			Game g = Play.Game;
			// The first cell whose colour can move in some direction, and the first such
			// direction.
			Cell free = g.cells.First(c => Enumerable.Range(0, 4).Any(d => g.canMoveColor(c.color, Play.dx[d], Play.dy[d])));
			int dir = Enumerable.Range(0, 4).First(d => g.canMoveColor(free.color, Play.dx[d], Play.dy[d]));
			var before = g.cells.Where(c => c.color == free.color).Select(c => new Vector2(c.x, c.y)).ToList();
			p.Run("drag " + free.x + " " + free.y + " " + Play.dx[dir] + " " + Play.dy[dir]);
			// Every cell of that colour moved by exactly one step. The comparison follows the
			// order of g.cells, which the move must keep.
			Assert.Equal(before.Select(v => v + new Vector2(Play.dx[dir], Play.dy[dir])), g.cells.Where(c => c.color == free.color).Select(c => new Vector2(c.x, c.y)));
			Assert.True(Playing("drag_end"));

			// A colour with at least one blocked direction; dragging it that way must leave the
			// whole board as it was.
			Cell stuck = g.cells.First(c => !Enumerable.Range(0, 4).All(d => g.canMoveColor(c.color, Play.dx[d], Play.dy[d])));
			int blocked = Enumerable.Range(0, 4).First(d => !g.canMoveColor(stuck.color, Play.dx[d], Play.dy[d]));
			Game.SnapShot board = new Game.SnapShot(g);
			p.Run("drag " + stuck.x + " " + stuck.y + " " + Play.dx[blocked] + " " + Play.dy[blocked]);
			Assert.True(g.Equals(board, new Game.SnapShot(g)));
		}
	}

	[Fact]
	public void J10_WinPaysUnlocksAndCounts()
	{
		using (Play p = new Play(progress: 1))
		{
			p.StartLevel(1);
			Assert.False(Play.Game.goodjob);
			p.SolveByDrags();
			// One second after the last drag the walker is under way and the win screen is not up
			// yet.
			p.Run("wait 1");
			Assert.True(Playing("walk"));
			Assert.False(Play.Shown("Win"));
			p.Run("wait 20");
			Assert.True(Play.Shown("Win"));
			// Winning level 1 at progress 1 pays 10 coins, raises progress to 2 and counts a fast
			// solve.
			Assert.Equal(10, Globals.I.coins.val);
			Assert.Equal(2, Globals.I.last_unlocked_global.val);
			Assert.Equal(1, Globals.I.a_fast.val);
		}
	}

	[Fact]
	public void J10_SixthLevelGivesAPostcardAndEveryFifthWinAsksForARating()
	{
		using (Play p = new Play(progress: 5))
		{
			// Level index 5 is the sixth level, which awards a level postcard. The card shows
			// before the win screen, which follows when the card is closed.
			p.StartLevel(5);
			p.SolveByDrags();
			p.Run("wait 20");
			Assert.True(Play.Shown("GameCard"));
			Assert.False(Play.Shown("Win"));
			Assert.True(Globals.I.levelCardsUnlock[0]);
			Assert.Equal(1, Globals.I.a_epistolary.val);
			p.Run("tap GameCardClose");
			Assert.True(Play.Shown("Win"));
			Assert.Equal(6, Globals.I.last_unlocked_global.val);
			// With 4 wins counted, the win after Retry is the fifth and brings up the rating
			// prompt. a_sens and a_expert count both wins.
			Globals.I.askcount_game.val = 4;
			p.Run("tap Retry");
			p.SolveByDrags();
			p.Run("wait 20");
			Assert.True(Play.Shown("Win"));
			Assert.True(Play.Shown("GameAsk4Rate"));
			Assert.Equal(2, Globals.I.a_sens.val);
			Assert.Equal(2, Globals.I.a_expert.val);

			// the next sixth level, with every level card already won, is won without one
			for (int i = 0; i < Globals.I.cards.Length; i++)
				if (!Globals.I.cards[i].buyable && !Globals.I.cards[i].gift) Globals.I.unlocked_postCard[i] = true;
			// Level 11 is the next sixth level (5 + 6), and Retry loads it because current_level
			// now points there. With every level card already won it gives no card, yet still
			// unlocks up to 12.
			Globals.I.current_level = 11;
			p.Run("tap Retry");
			p.SolveByDrags();
			p.Run("wait 20");
			Assert.False(Play.Shown("GameCard"));
			Assert.True(Play.Shown("Win"));
			Assert.Equal(12, Globals.I.last_unlocked_global.val);
		}
	}

	[Fact]
	public void J11_PauseLabelsAndDoesNotCountPausedTime()
	{
		using (Play p = new Play(progress: 1))
		{
			p.StartLevel(1);
			p.Run("tap Pause", "wait 1");
			Assert.True(Play.Shown("PauseMenu"));
			// Pack 0, level 1 is shown with both counted from 1 in two digits: 01-02.
			Assert.Equal("Level 01-02", Play.Text("PauseLabel"));
			// The 70 s spent paused do not count: the win that follows is still counted as fast.
			p.Run("wait 70", "tap Resume", "wait 1");
			Assert.False(Play.Shown("PauseMenu"));
			p.SolveByDrags();
			p.Run("wait 20");
			Assert.Equal(1, Globals.I.a_fast.val);
			// Sending the game to the background and back during the next level opens the pause
			// menu by itself.
			p.Run("tap Next", "wait 0.5", "background", "foreground");
			Assert.True(Play.Shown("PauseMenu"));
			// This time 65 s pass unpaused before the solve, and a_fast stays at 1.
			p.Run("wait 1", "tap Resume", "wait 65");
			p.SolveByDrags();
			p.Run("wait 20");
			Assert.Equal(1, Globals.I.a_fast.val);
		}
	}

	[Fact]
	public void J12_RetryNextAndHome()
	{
		using (Play p = new Play(progress: 2))
		{
			p.StartLevel(1);
			// A few drags from the start, then Restart must bring back the level's scrambled
			// start, whatever the drags did.
			p.Run("drag 0 0 0 1", "drag 1 0 0 1", "drag 0 1 1 0", "tap Restart");
			Assert.True(Play.Game.Equals(Scrambled(Play.Level), new Game.SnapShot(Play.Game)), "retry");
			p.Run("tap Pause", "wait 1", "tap LevelSelect", "wait 0.1");
			Assert.True(Play.Shown("LevelSelector"), "home");
			// Level 2 is reachable at progress 2; winning it and tapping Next loads level 3,
			// scrambled.
			p.Run("tap 2", "wait 0.1");
			p.SolveByDrags();
			p.Run("wait 20", "tap Next");
			Assert.Equal(3, Globals.I.current_level);
			Assert.True(Play.Game.Equals(Scrambled(Play.Level), new Game.SnapShot(Play.Game)), "next");

			// Level 9 of pack 1: here Next leads to the level selector instead of the following
			// level, which lies in a locked half.
			Globals.I.current_pack = 1;
			Globals.I.current_level = 9;
			p.Run("tap Restart");
			p.SolveByDrags();
			p.Run("wait 20", "tap Next", "wait 0.1");
			Assert.True(Play.Shown("LevelSelector"), "locked half");

			// Level 24 of pack 1 is launched directly through HomeUI; after it, Next opens the end
			// screen.
			Globals.I.current_level = 24;
			HomeUI.I.LaunchLevel();
			p.Run("wait 0.1");
			p.SolveByDrags();
			p.Run("wait 20", "tap Next", "wait 0.1");
			Assert.True(Play.Shown("EndScreen"), "end");
		}
	}

	[Fact]
	public void J13_HintPlaysTheSolutionWithoutCoins()
	{
		using (Play p = new Play(progress: 1))
		{
			p.StartLevel(1);
			Globals.I.a_sens.val = 4;
			// The hint plays the stored moves at 0.6 s each, and the wait leaves 25 s for the win:
			// for example, 4 moves wait 27.4 s.
			p.Run("tap Hint", "wait " + (Play.Level.solution_color.Count * 0.6f + 25));
			Assert.Equal(2, Globals.I.hint_count.val);
			Assert.True(Play.Shown("Win"));
			// A hinted win pays no coins and resets the a_sens streak set to 4 above, though it
			// still unlocks the next level.
			Assert.Equal(0, Globals.I.coins.val);
			Assert.Equal(0, Globals.I.a_sens.val);
			Assert.Equal(2, Globals.I.last_unlocked_global.val);
		}
	}

	[Fact]
	public void J13_NoHintLeftOpensTheShopAndBuyTradesCoins()
	{
		using (Play p = new Play(progress: 1, coins: 40))
		{
			p.StartLevel(1);
			Globals.I.hint_count.val = 0;
			p.Run("tap Hint");
			Assert.True(Play.Shown("BuyHint"));
			// BuyHint1 costs 30. BuyHint2 reports 35 missing with 40 coins, so it costs 75.
			Assert.Equal("30", Play.Find("BuyHint1").GetComponent<HintBuyButton>().txt.text);
			p.Run("tap BuyHint2");
			Assert.Equal("You need 35 more coins", Play.Text("GameMissing"));
			p.Run("tap GameCoinsClose", "tap BuyHint1");
			// The first offer takes 30 of the 40 coins and raises hints from 0 to 1, counting
			// toward a_customer.
			Assert.Equal(10, Globals.I.coins.val);
			Assert.Equal(1, Globals.I.hint_count.val);
			Assert.Equal(1, Globals.I.a_customer.val);
		}
	}

	[Fact]
	public void J14_SoundTogglesAndGameMusic()
	{
		using (Play p = new Play(progress: 1))
		{
			p.StartLevel(1);
			Assert.True(Playing("music_ambiance"));
			// Ambience plays from the start, and by 11 s a second track has joined it.
			p.Run("wait 11");
			Assert.True(Playing("music_sometimes"));
			p.Run("tap Pause", "wait 2");
			Assert.False(Playing("music_ambiance"));
			// GameSound mutes both effects and music. After Resume the ambience plays again, but
			// every playing source is at volume 0.
			p.Run("tap GameSound");
			Assert.Equal(0f, Globals.I.volume_sfx.val);
			Assert.Equal(0f, Globals.I.volume_music.val);
			p.Run("tap Resume", "wait 0.1");
			Assert.True(Playing("music_ambiance"));
			Assert.All(SoundEventManager.I.gameObject.GetComponents<AudioSource>().Where(a => a.isPlaying), a => Assert.Equal(0f, a.volume));
		}
	}
}
