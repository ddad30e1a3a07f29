/*
 * Checks small parts of the menu and level screens by sampling them across waits, and checks the
 * level generator and shuffler through Game. Playing asks SoundEventManager whether a named clip's
 * source is playing. Generated turns the generator on through Scenes.generate and seeds Unity's
 * random generator once the game scene is up. It then reads back the last line the generator
 * wrote, hands it to a check, and finally turns the generator off and deletes the file whether or
 * not the check passed. The shuffle test replays recorded moves backwards to prove the record
 * matches the board.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The jobs J25 (small screen parts) and J26 (the level generator) of shared/JOBS.md, through the start.</summary>
public class PartsJobs
{
	static bool Playing(string sound) { return SoundEventManager.I.findcfg(new RefAudioClip { name = sound }).isPlaying; }

	[Fact]
	public void J25_MenuPartsTitleVersionStarSunDebugCoinsAndScreenshots()
	{
		using (Play p = new Play(progress: 1))
		{
			Assert.Equal("Road Puzzle", Play.Text("Title"));
			Assert.Equal(Application.version, Play.Text("Version"));
			// The title is given a new template whose tokens are filled from the text keys while
			// the loop below waits, giving the string checked after it.
			ReplaceText title = Play.Find("Title").GetComponent<ReplaceText>();
			title.toReplace = new[] { "%app%", "%like%" };
			title.replaceBy = new[] { "app_name", "res_like_us" };
			title.GetComponent<Text>().text = "%app%: %like%";
			Transform star = Play.Find("Star").transform, sun = Play.Find("Sun").transform;
			// smallest starts at 1 and largest at 0, so the first sample sets both. The 75 samples
			// of 0.03 s cover 2.25 s, long enough for the star's scale to pass both near 0 and
			// near 1.
			float z = sun.eulerAngles.z, smallest = 1, largest = 0;
			for (int i = 0; i < 75; i++)
			{
				p.Run("wait 0.03");
				smallest = Math.Min(smallest, star.localScale.x);
				largest = Math.Max(largest, star.localScale.x);
			}
			Assert.Equal("Road Puzzle: Like us", Play.Text("Title"));
			Assert.True(smallest < 0.01f && largest > 0.9f, "the star twinkles between " + smallest + " and " + largest);
			// Coins jump to 40. The shown count climbs toward it with the coins sound, is between
			// 1 and 39 at 0.5 s, and rests on 40 with the sound stopped by 2 s.
			Globals.I.coins.val = 40;
			p.Run("wait 0.5");
			Assert.InRange(int.Parse(Play.Text("Coins")), 1, 39);
			Assert.True(Playing("coins"));
			p.Run("wait 1.5");
			Assert.Equal("40", Play.Text("Coins"));
			Assert.False(Playing("coins"));
			// After two Space presses and 15 s, the log must hold exactly one CaptureScreenshot
			// line per card, in card order from 0, with debug reported on and the new-card window
			// closed. Tapping Play then reports debug off.
			p.Run("key Space", "wait 2", "key Space", "wait 13");
			Assert.Equal(Enumerable.Range(0, Globals.I.cards.Length).Select(i => "CaptureScreenshot Screenshot" + i + ".png"),
				p.log.ToString().Split('\n').Where(l => l.StartsWith("CaptureScreenshot")));
			Assert.False(Play.Shown("NewCard"));
			Assert.Contains("===Debug has been enabled ===", p.log.ToString());
			p.Run("tap Play");
			Assert.Contains("===Debug has been disabled ===", p.log.ToString());
			// The sun has turned since z was read at the start.
			Assert.NotEqual(z, sun.eulerAngles.z);
		}
	}

	[Fact]
	public void J25_TutorialFadesInDropsTheBlockAndLoops()
	{
		using (Play p = new Play())
		{
			// Times from tapping Play: at 0.4 s the tutorial is fading in; at 1.8 s it is opaque
			// with the block dropped to -106; at 2.9 s it and the OK label are fading; at 3.4 s it
			// is nearly gone, with the block back at -6 for the next loop.
			p.Run("tap Play", "wait 0.4");
			TutoAnim tuto = Play.Find("Tuto").GetComponent<TutoAnim>();
			Assert.InRange(tuto.c.alpha, 0.1f, 0.9f);
			p.Run("wait 1.4");
			Assert.InRange(tuto.c.alpha, 0.99f, 1f);
			Assert.Equal(-106f, tuto.centerBlock.offsetMin.y, 0.01f);
			p.Run("wait 1.1");
			Assert.InRange(tuto.okay.color.a, 0.1f, 0.9f);
			Assert.InRange(tuto.c.alpha, 0.1f, 0.9f);
			p.Run("wait 0.5");
			Assert.InRange(tuto.c.alpha, 0f, 0.3f);
			Assert.Equal(-6f, tuto.centerBlock.offsetMin.y, 0.01f);
		}
	}

	[Fact]
	public void J25_ColorHslConvertsToRgbAndBack()
	{
		// Pure red has hue 0, full saturation and lightness 0.5, printed to three decimals with
		// alpha last.
		Assert.Equal("HSL(0.000, 1.000, 0.500, 1.000)", new ColorHsl(new Color(1, 0, 0)).ToString());
		// For (0.2, 0.6, 0.4) green is largest, so delta = 0.6 - 0.2 = 0.4 and hue = 60 * ((b - r)
		// / delta + 2) = 60 * (0.5 + 2) = 150.
		Assert.Equal(150, new ColorHsl(new Color(0.2f, 0.6f, 0.4f)).h);
		// Hue 360 is a full turn and converts back to red, like hue 0.
		Assert.Equal(new Color(1, 0, 0), new ColorHsl(360, 1, 0.5f).getRGBColor());
		// Each round trip must keep r, g and b within 0.02 and alpha exactly. The first colour
		// checks an alpha of 0.5, and the grey has zero saturation.
		foreach (Color c in new[] { new Color(0.9f, 0.3f, 0.6f, 0.5f), new Color(0.8f, 0.7f, 0.1f), new Color(0.2f, 0.6f, 0.4f), new Color(0.1f, 0.3f, 0.7f), new Color(0.5f, 0.5f, 0.5f) })
		{
			Color back = new ColorHsl(c).getRGBColor();
			Assert.True(Math.Abs(back.r - c.r) < 0.02f && Math.Abs(back.g - c.g) < 0.02f && Math.Abs(back.b - c.b) < 0.02f && back.a == c.a, c + " came back as " + back);
		}
	}

	/// <summary>A seed for which the generator's first board is its widest (6x8), whose search stops at its time bound.</summary>
	public const int Seed = 4;

	/// <summary>Runs the start with the generator on until it has saved its first level into Resources/levels0 beside
	/// the program, and hands the level saved last to check while the generated board is still shown.</summary>
	internal static void Generated(Action<Play, Game.LevelData> check)
	{
		string file = Application.dataPath + "/Resources/levels0.txt";
		// Deleting first means the lines read later were written by this run. The finally block
		// deletes the file again and resets generate, so other tests run without the generator.
		File.Delete(file);
		Scenes.generate = true;
		try
		{
			using (Play p = new Play())
			{
				// seeded once in "Main", where nothing else draws before the generator
				p.Run("tap Play", "wait 0.5");
				UnityEngine.Random.InitState(Seed);
				// The two seconds that follow give the generator time to reach its time bound and
				// save.
				p.Run("wait 2");
				// The last line is the level saved most recently.
				string[] lines = File.ReadAllLines(file);
				check(p, Game.LevelData.fromLine(lines[lines.Length - 1]));
			}
		}
		finally
		{
			Scenes.generate = false;
			File.Delete(file);
		}
	}

	[Fact]
	public void J26_GeneratorSavesAValidLevelOfTheBoardShown()
	{
		Generated((p, level) =>
		{
			Game g = Play.Game;
			Assert.True(Game.LevelData.isValid(level));
			Assert.True(level.solution_color.Count > 1);
			// The saved solved board must be the board on screen, matched road by road and colour
			// by colour through a snapshot.
			Assert.Equal(new Game.SnapShot(g).r, level.s.r);
			Assert.Equal(new Game.SnapShot(g).colors, level.s.colors);
			Assert.Equal(6, level.sizeX);
			Assert.Equal(8, level.sizeY);
			Assert.True(g.goodjob);
		});
	}

	[Fact]
	public void J26_ShuffleRecordsOnlyMovesItPlayed()
	{
		using (Play p = new Play())
		{
			p.Run("tap Play", "wait 0.5");
			Game g = Play.Game;
			Game.SnapShot solved = new Game.SnapShot(g);
			List<int> colors = new List<int>(), directions = new List<int>();
			// A fixed seed keeps the shuffle repeatable. The lists receive the colour and
			// direction of each move Shuffle made.
			UnityEngine.Random.InitState(1);
			g.Shuffle(40, colors, directions);
			Assert.False(g.Equals(solved, new Game.SnapShot(g)));
			// Undoing from the last move, each reversed move must be legal at that point and the
			// board must end solved. This holds only if the lists record the moves played, in
			// order.
			for (int i = colors.Count - 1; i >= 0; i--)
			{
				Assert.True(g.canMoveColor(colors[i], -Play.dx[directions[i]], -Play.dy[directions[i]]));
				g.moveColor(colors[i], -Play.dx[directions[i]], -Play.dy[directions[i]]);
			}
			Assert.True(g.Equals(solved, new Game.SnapShot(g)));
		}
	}
}
