using System;

// Starts the game at scene 0 with the save folder given (default: ./save) and reads one command a line from standard input.
// A second argument "generate" turns the level generator on in the scene "Main" (the level designer's run).
public static class Program
{
	public static void Main(string[] args)
	{
		Scenes.generate = args.Length > 1 && args[1] == "generate";
		Host host = new Host(args.Length > 0 ? args[0] : "save");
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			Console.Write(host.Run(line));
		}
	}
}
