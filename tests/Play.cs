using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh run of the game through the start (example/), in its own save folder, with what it prints kept in log.
/// </summary>
public sealed class Play : IDisposable
{
	/// <summary>The moves' directions, as Game numbers them.</summary>
	public static readonly int[] dx = { -1, 1, 0, 0 }, dy = { 0, 0, -1, 1 };

	public readonly string save = Path.Combine(Path.GetTempPath(), "play-" + Guid.NewGuid().ToString("N"));
	public readonly StringWriter log = new StringWriter();
	public Host host;

	/// <summary>Launches with the progress and coins stored before, and waits until the loading screen has gone
	/// (the menu on a first launch).</summary>
	public Play(int progress = 0, int coins = 0)
	{
		Console.SetOut(log);
		Application.persistentDataPath = save;
		PlayerPrefs.SetInt("last_unlocked_global", progress);
		PlayerPrefs.SetInt("coins", coins);
		PlayerPrefs.Save();
		Launch();
	}

	public void Launch()
	{
		host = new Host(save);
		Run("wait 4");
	}

	public string Run(params string[] commands)
	{
		string output = string.Empty;
		foreach (string c in commands) output += host.Run(c);
		return output;
	}

	public static GameObject Find(string name) { return Host.Find(name); }

	public static bool Shown(string name) { return Find(name) != null; }

	public static string Text(string name) { return Find(name).GetComponent<UnityEngine.UI.Text>().text; }

	public static Game Game { get { return UnityEngine.Object.FindObjectOfType<Game>(); } }

	/// <summary>The level being played, as stored.</summary>
	public static Game.LevelData Level { get { return Game.LevelData.fromFile("levels")[Globals.I.current_level + Globals.I.current_pack * 25]; } }

	/// <summary>Leaves the menu for the level given, through the level selector's button.</summary>
	public void StartLevel(int level)
	{
		Run("tap Play", "wait 1.1", "tap " + level, "wait 0.5");
	}

	/// <summary>Undoes the level's stored moves by dragging, last first, as a player would solve it.</summary>
	public void SolveByDrags()
	{
		Game.LevelData l = Level;
		for (int i = l.solution_color.Count - 1; i >= 0; i--)
		{
			Cell cell = Game.cells.Find(c => c.color == l.solution_color[i]);
			int d = l.solution_direction[i];
			Assert.Equal(string.Empty, Run("drag " + cell.x + " " + cell.y + " " + -dx[d] + " " + -dy[d]));
		}
	}

	public void Dispose()
	{
		Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
		if (Directory.Exists(save)) Directory.Delete(save, true);
	}
}
