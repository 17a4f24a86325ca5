using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

// The tests share one engine world, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Launches the game as the example does (the start, the engine's host side, the Driver's commands), on a
/// saved-data file of the test's own.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string prefs = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N") + ".prefs");

	/// <summary>Writes saved data before the launch (as an earlier session of the game would have).</summary>
	protected void Saved(Action write)
	{
		Host.Reset();
		Host.prefsFile = prefs;
		write();
		PlayerPrefs.Save();
	}

	/// <summary>Saved data of a player past the first play and the tutorial, plus the test's own.</summary>
	protected void Played(Action more = null)
	{
		Saved(() => { GameData.SaveFirstPlay(false); GameData.SaveTutorial(false); more?.Invoke(); });
	}

	protected string Launch(int seed = 1, string platform = "Android")
	{
		return Driver.Start(platform, prefs, seed);
	}

	/// <summary>Runs the example's commands, one a line; returns all they printed.</summary>
	protected static string Do(params string[] commands)
	{
		var sb = new StringBuilder();
		foreach (string c in commands) sb.Append(Driver.Execute(c));
		return sb.ToString();
	}

	/// <summary>The text of the visible label NAME, or null when none is on screen.</summary>
	protected static string Label(string name)
	{
		GameObject o = Host.ActiveObjects().FirstOrDefault(g => g.name == name && g.GetComponent<UILabel>() != null);
		return o == null ? null : o.GetComponent<UILabel>().text;
	}

	/// <summary>Whether the GUI object NAME (a panel, a button, a label) is on screen.</summary>
	protected static bool Visible(string name)
	{
		return Host.ActiveObjects().Any(g => g.name == name && g.GetComponentInParent<GUIControllerGP>() != null);
	}

	public void Dispose()
	{
		File.Delete(prefs);
	}
}
