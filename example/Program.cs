// The example: does the host's part for the game. It starts the game's scene, reads commands from standard input
// (one a line) and prints what the screen and the phone show.
using System;
using UnityEngine;

static class Program
{
	static int Main(string[] args)
	{
		string platform = "Android", prefs = null;
		int? seed = null;
		for (int i = 0; i < args.Length; i += 2)
		{
			string value = i + 1 < args.Length ? args[i + 1] : null;
			if (args[i] == "--platform" && (value == "Android" || value == "LinuxPlayer")) platform = value;
			else if (args[i] == "--prefs" && value != null) prefs = value;
			else if (args[i] == "--seed" && int.TryParse(value, out int n)) seed = n;
			else
			{
				Console.Error.WriteLine("usage: example [--platform Android|LinuxPlayer] [--prefs FILE] [--seed N]");
				return 2;
			}
		}

		Console.Write(Driver.Start(platform, prefs, seed));
		Console.WriteLine("The game is running on " + platform + " (saved data: " + Host.prefsFile + ").");
		Console.WriteLine("Commands: tap NAME | swipe left|right|up|down | key escape | wait SECONDS | answer yes|no|ok |");
		Console.WriteLine("          background | foreground | screen | quit");
		while (true)
		{
			if (!Console.IsInputRedirected) Console.Write("> ");
			string line = Console.ReadLine();
			if (line == null) break;
			if (Console.IsInputRedirected) Console.WriteLine("> " + line);
			if (line.Trim() == "quit") break;
			Console.Write(Driver.Execute(line));
			if (Host.quitCalled) return 0;
		}
		Console.Write(Driver.Execute("quit"));
		return 0;
	}
}
