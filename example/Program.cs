// The host program: starts the game and reads commands from standard input, one a line.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
	const string Help = "commands: click NAME | toggle NAME on/off | wait SECONDS | show | background | quit";

	public static int Main(string[] args)
	{
		// The data folder defaults to ".battle-rpg" under the user's home folder, and "--data DIR"
		// replaces it.
		string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".battle-rpg");
		for (int i = 0; i < args.Length; i++)
		{
			// "--data" only counts when a value follows it; a trailing "--data" or any other
			// argument falls to the usage branch and exits with code 2 before the game is set up.
			if (args[i] == "--data" && i + 1 < args.Length)
			{
				data = args[++i];
			}
			else if (args[i] == "--verbose")
			{
				EngineHost.verbose = true;
			}
			else
			{
				Console.WriteLine("usage: Example [--data DIR] [--verbose]");
				return 2;
			}
		}
		Console.WriteLine("data folder: " + Path.GetFullPath(data));
		// The game gets its data folder before the scene name is read or any command runs.
		Game.Setup(data);
		Console.WriteLine("scene: " + Game.Scene + " (" + Help + ")");
		string line;
		// Input is read until it ends, so a script can be piped in; blank lines and lines starting
		// with "#" are skipped.
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
			{
				continue;
			}
			// The command is split at the first space, so "toggle Music Volume on" gives cmd
			// "toggle" and arg "Music Volume on".
			int sp = line.IndexOf(' ');
			string cmd = sp < 0 ? line : line.Substring(0, sp);
			string arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
			if (cmd == "quit")
			{
				break;
			}
			// A failing command only prints its error, with the full exception on standard error,
			// and the loop goes on to the next line.
			try
			{
				if (Run(cmd, arg))
				{
					EngineHost.Run(1f); // a player's beat: what a click starts gets under way
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
				Console.Error.WriteLine(e);
			}
		}
		// This is reached both on "quit" and at the end of input.
		EngineHost.Quit();
		Console.WriteLine("bye");
		return 0;
	}

	/// <summary>
	/// Returns true only when the command changed the game, and only then does Main advance the
	/// engine by one second.
	/// </summary>
	static bool Run(string cmd, string arg)
	{
		switch (cmd)
		{
			case "click":
				if (Game.Click(arg))
				{
					return true;
				}
				Console.WriteLine("no active object named '" + arg + "'");
				return false;
			case "toggle":
				// The state is the last word, so names may contain spaces: "Music Volume off"
				// gives name "Music Volume" and false; with no space sp is -1, state is "" and the
				// usage branch returns before Substring(0, sp) is reached.
				int sp = arg.LastIndexOf(' ');
				string state = sp < 0 ? "" : arg.Substring(sp + 1);
				if (state != "on" && state != "off")
				{
					Console.WriteLine("usage: toggle NAME on/off");
					return false;
				}
				if (Game.Toggle(arg.Substring(0, sp).Trim(), state == "on"))
				{
					return true;
				}
				Console.WriteLine("no active toggle named '" + arg.Substring(0, sp).Trim() + "'");
				return false;
			case "wait":
				float s;
				// The invariant culture makes "0.5" parse the same under any locale; negative or
				// non-numeric values are refused.
				if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out s) || s < 0)
				{
					Console.WriteLine("usage: wait SECONDS");
					return false;
				}
				Game.Wait(s);
				return true;
			case "show":
				Console.Write(Game.Show());
				return false;
			case "background":
				// Pausing and resuming at once stands for a trip to the background and back.
				EngineHost.Pause(true);
				EngineHost.Pause(false);
				Console.WriteLine("the game went to the background and came back");
				return true;
			default:
				Console.WriteLine("unknown command '" + cmd + "' (" + Help + ")");
				return false;
		}
	}
}
