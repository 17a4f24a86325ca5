using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// The host's part, for the example and the tests: starts the game's scene, runs frames, hands the game the
/// finger, the back key and the answers to popups, and tells what the screen and the phone show.
/// Each call returns what it printed: new popups ("popup: ...") and what the phone was asked to show ("phone: ...").
/// </summary>
public class Driver
{
	static readonly Vector3 centre = new Vector3(640f, 360f, 0f);
	static readonly HashSet<AndroidPopup> seenPopups = new HashSet<AndroidPopup>();
	static int seenShown;
	static bool quitSent;
	// The app is put away: the phone runs none of its frames until it comes back.
	static bool away;

	/// <summary>Launches the game (a fresh engine, the saved data of prefsFile, default "game.prefs" here) and runs
	/// frames until the track has loaded.</summary>
	public static string Start(string platform = "Android", string prefsFile = null, int? seed = null)
	{
		Host.Reset();
		AlleTro.Bridge.Reset();
		AndroidPopup.open.Clear();
		seenPopups.Clear();
		seenShown = 0;
		quitSent = false;
		away = false;
		Host.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), platform, true);
		Host.prefsFile = prefsFile ?? Path.Combine(Directory.GetCurrentDirectory(), "game.prefs");
		if (seed.HasValue) Host.Seed(seed.Value);
		GameScene.Build();
		Host.Frame();
		for (int i = 0; i < 600 && !PatternSystem.instance.GetLoadingComplete(); i++) Host.Frame();
		return News();
	}

	public static string Execute(string commandLine)
	{
		string[] w = commandLine.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return "";
		string arg = string.Join(" ", w.Skip(1));
		switch (w[0])
		{
			case "tap": return Tap(arg);
			case "swipe": return Swipe(arg);
			case "key": return Key(arg);
			case "wait":
				float s;
				if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out s)) return "wait SECONDS\n";
				return Wait(s);
			case "answer": return Answer(arg);
			case "background": away = true; Host.SendApplicationPause(true); return News();
			case "foreground": away = false; Host.SendApplicationPause(false); Host.Frame(); return News();
			case "screen": return Screen();
			case "quit":
				if (!quitSent) { quitSent = true; Host.SendApplicationQuit(); }
				return News();
		}
		return "unknown command: " + w[0] + "\n";
	}

	/// <summary>Taps the button NAME if it is on screen.</summary>
	public static string Tap(string name)
	{
		UIButton b = Host.ActiveObjects().Where(o => o.name == name).Select(o => o.GetComponent<UIButton>()).FirstOrDefault(c => c != null);
		if (b == null) return name + " is not on screen\n";
		if (!b.enabled || !b.isEnabled) return name + " is disabled\n";
		b.Click();
		Host.Frame();
		return News();
	}

	/// <summary>A finger drag of 200 px from the screen's centre, over four frames.</summary>
	public static string Swipe(string direction)
	{
		Vector3 d;
		switch (direction)
		{
			case "left": d = new Vector3(-1f, 0f, 0f); break;
			case "right": d = new Vector3(1f, 0f, 0f); break;
			case "up": d = new Vector3(0f, 1f, 0f); break;
			case "down": d = new Vector3(0f, -1f, 0f); break;
			default: return "swipe left|right|up|down\n";
		}
		Host.SetMouse(true, centre);
		Host.Frame();
		for (int i = 1; i <= 4; i++)
		{
			Host.SetMouse(true, centre + d * (50f * i));
			Host.Frame();
		}
		Host.SetMouse(false, centre + d * 200f);
		Host.Frame();
		return News();
	}

	/// <summary>The phone's back key: down for a frame, then up for a frame.</summary>
	public static string Key(string name)
	{
		if (name != "escape") return "key escape\n";
		Host.SetKey(KeyCode.Escape, true);
		Host.Frame();
		Host.SetKey(KeyCode.Escape, false);
		Host.Frame();
		return News();
	}

	public static string Wait(float seconds)
	{
		if (!away) Host.Run(seconds);
		return News();
	}

	/// <summary>Answers the newest popup: yes and ok are its positive button, no the negative one.</summary>
	public static string Answer(string word)
	{
		if (word != "yes" && word != "no" && word != "ok") return "answer yes|no|ok\n";
		if (AndroidPopup.open.Count == 0) return "no popup is open\n";
		AndroidPopup.open[AndroidPopup.open.Count - 1].Answer(word != "no");
		Host.Frame();
		return News();
	}

	/// <summary>Each visible panel (an active child of "GUI") with its visible labels and buttons, then the open popups.</summary>
	public static string Screen()
	{
		var sb = new StringBuilder();
		List<GameObject> active = Host.ActiveObjects().ToList();
		GameObject gui = active.FirstOrDefault(o => o.name == "GUI");
		foreach (GameObject panel in active.Where(o => gui != null && o.transform.parent == gui.transform))
		{
			List<GameObject> inside = active.Where(o => Under(o.transform, panel.transform)).ToList();
			sb.AppendLine("[" + panel.name + "]");
			foreach (GameObject o in inside)
			{
				UILabel l = o.GetComponent<UILabel>();
				if (l != null && l.enabled) sb.AppendLine("  " + o.name + ": " + l.text.Replace("\n", " "));
				UISprite s = o.GetComponent<UISprite>();
				if (s != null && s.enabled) sb.AppendLine("  " + o.name + ": sprite " + s.spriteName + (s.flip == UIBasicSprite.Flip.Horizontally ? ", mirrored" : ""));
			}
			IEnumerable<string> buttons = inside.Select(o => o.GetComponent<UIButton>())
				.Where(b => b != null && b.enabled && b.isEnabled).Select(b => b.name);
			if (buttons.Any()) sb.AppendLine("  buttons: " + string.Join(" ", buttons));
		}
		foreach (AndroidPopup p in AndroidPopup.open) sb.AppendLine("popup: " + Describe(p));
		return sb.ToString() + News();
	}

	static bool Under(Transform t, Transform panel)
	{
		for (; t != null; t = t.parent) if (t == panel) return true;
		return false;
	}

	static string Describe(AndroidPopup p)
	{
		return p.title + " | " + p.message + " [" + string.Join(" / ", p.buttons) + "]";
	}

	/// <summary>What appeared since the last call: new popups, what the phone showed, and whether the game quit.</summary>
	static string News()
	{
		var sb = new StringBuilder();
		foreach (AndroidPopup p in AndroidPopup.open)
			if (seenPopups.Add(p)) sb.AppendLine("popup: " + Describe(p));
		for (; seenShown < AlleTro.Bridge.shown.Count; seenShown++) sb.AppendLine("phone: " + AlleTro.Bridge.shown[seenShown]);
		if (Host.quitCalled && !quitSent)
		{
			// The game called Application.Quit: the app closes (its behaviours get OnApplicationQuit).
			quitSent = true;
			Host.SendApplicationQuit();
			sb.AppendLine("the game has quit");
		}
		return sb.ToString();
	}
}
