/*
 * Drives the game headless in fixed steps of game time. The constructor clears the engine's shared
 * state, builds one object holding the TOHOPOLY component with an audio source, GUI texture and
 * network view, picks the starting mode and runs a first frame. Click and Drag find a shown sprite
 * and move the mouse to its centre, while Key and Type feed input, and each advances frames
 * through Engine.Step. Run passes each input line to Command and prints the mode and shown sprites
 * after it, until input ends or the game quits.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Plays the engine's host: builds the scene (one object with the game, its audio source, GUI
/// texture and network view), sets what the inspector holds, and runs frames at a fixed step of
/// game time, driven by typed commands.
/// </summary>
public class Host
{
	public const float Step = 0.05f;
	public readonly TOHOPOLY Game;

	public Host(string mode = "GM_LOGO", string persistentDataPath = null)
	{
		// This must come first: it empties the scene, sets time to zero and drops cached prefs, so
		// a second Host in the same process starts fresh.
		Engine.Reset();
		if (persistentDataPath != null) Application.persistentDataPath = persistentDataPath;
		Screen.SetResolution(1024, 576, false);
		GameObject go = new GameObject("TOHOPOLY");
		Game = go.AddComponent<TOHOPOLY>();
		go.AddComponent<AudioSource>();
		go.AddComponent<GUITexture>();
		go.AddComponent<NetworkView>();
		// The fonts are filled before the first frame, which is where the component's Awake and
		// Start run.
		Game.font = new Font[] { new Font(), new Font(), new Font(), new Font() };
		// The mode is parsed ignoring case, so gm_logo works; an unknown name throws
		// ArgumentException.
		Game.initGAMEMODE = (eGAMEMODE)Enum.Parse(typeof(eGAMEMODE), mode, true);
		Frame();
	}

	public bool Quit { get { return Engine.QuitRequested; } }

	public void Frame()
	{
		Engine.Step(Step);
	}

	public void Wait(float seconds)
	{
		// Frames run while t stays below seconds minus half a step, which rounds to whole steps:
		// 0.12 gives 2 frames and 0.13 gives 3.
		for (float t = 0; t < seconds - Step / 2 && !Quit; t += Step) Frame();
	}

	static string BareName(Sprite s)
	{
		int i = s.Info.Name.LastIndexOf('#');
		return i < 0 ? s.Info.Name : s.Info.Name.Substring(0, i);
	}

	static bool Shown(Sprite s)
	{
		return s.Info.Visible && s.ModeVisible;
	}

	/// <summary>The top visible sprite of that name (bare, or with its #MODE suffix), or null.</summary>
	public Sprite Find(string name)
	{
		SortedList order = Game.SM.sprOrder;
		// The scan runs from the last entry down, so a later entry in sprOrder wins over an
		// earlier one with the same name.
		for (int i = order.Count - 1; i >= 0; i--)
		{
			Sprite s = (Sprite)order.GetByIndex(i);
			if (Shown(s) && (BareName(s) == name || s.Info.Name == name)) return s;
		}
		return null;
	}

	void MoveTo(Sprite s, float dx, float dy)
	{
		float x = (s.Info.rx + s.Info.X + s.Info.Width / 2f + dx) * Game.rateW;
		float y = (s.Info.ry + s.Info.Y + s.Info.Height / 2f + dy) * Game.rateH;
		// The mouse counts y from the bottom, so the top-down sprite y is flipped against
		// Screen.height.
		Input.SetMousePosition(x, Screen.height - y);
	}

	Sprite Need(string name)
	{
		Sprite s = Find(name);
		if (s == null) throw new ArgumentException("no visible sprite " + name);
		return s;
	}

	public void Click(string name, float seconds = 0)
	{
		// Moving, pressing and releasing each get their own frame, so the game sees the pointer
		// arrive before the button changes.
		Sprite s = Need(name);
		MoveTo(s, 0, 0);
		Frame();
		Input.SetMouseButton(0, true);
		Frame();
		Wait(seconds);
		Input.SetMouseButton(0, false);
		Frame();
		// what the click started shows on the next frame
		Frame();
	}

	public void Drag(string name, float dx, float dy)
	{
		Sprite s = Need(name);
		MoveTo(s, 0, 0);
		Frame();
		Input.SetMouseButton(0, true);
		Frame();
		// The pointer makes five even moves, one frame each, so dx 100 passes 20, 40, 60, 80 and
		// 100.
		const int steps = 5;
		for (int i = 1; i <= steps; i++)
		{
			MoveTo(s, dx * i / steps, dy * i / steps);
			Frame();
		}
		Input.SetMouseButton(0, false);
		Frame();
	}

	public void Key(string keyCode)
	{
		KeyCode k = (KeyCode)Enum.Parse(typeof(KeyCode), keyCode, true);
		Input.SetKey(k, true);
		Frame();
		Input.SetKey(k, false);
		Frame();
	}

	public void Type(string text)
	{
		Input.TypeText(text);
		Frame();
	}

	/// <summary>The current mode, then one line for each visible sprite.</summary>
	public string Show()
	{
		StringBuilder sb = new StringBuilder();
		sb.AppendLine("mode " + Game.CurrentMode.thisMode);
		foreach (Sprite s in Game.SM.sprOrder.Values)
		{
			if (!Shown(s)) continue;
			sb.Append(BareName(s)).Append(' ').Append(s.Info.Type);
			if (!string.IsNullOrEmpty(s.Info.Text)) sb.Append(" \"").Append(s.Info.Text.Replace("\n", "\\n")).Append('"');
			if (!s.Info.Enabled || s.Info.thruInput) sb.Append(" disabled");
			sb.AppendLine();
		}
		return sb.ToString();
	}

	/// <summary>Runs one command line; false when it is not a command.</summary>
	public bool Command(string line)
	{
		// Only the command word is split off, so rest keeps the text as typed for the type
		// command; a blank line does nothing and counts as known.
		string[] a = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0) return true;
		string rest = a.Length > 1 ? a[1] : string.Empty;
		string[] args = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		switch (a[0])
		{
		case "click":
			Click(args[0], args.Length > 1 ? float.Parse(args[1], CultureInfo.InvariantCulture) : 0);
			return true;
		case "drag":
			Drag(args[0], float.Parse(args[1], CultureInfo.InvariantCulture), float.Parse(args[2], CultureInfo.InvariantCulture));
			return true;
		case "key":
			Key(args[0]);
			return true;
		case "type":
			Type(rest);
			return true;
		case "wait":
			Wait(float.Parse(args[0], CultureInfo.InvariantCulture));
			return true;
		case "show":
			return true;
		}
		return false;
	}

	public void Run(TextReader input, TextWriter output)
	{
		output.Write(Show());
		string line;
		while (!Quit && (line = input.ReadLine()) != null)
		{
			try
			{
				if (!Command(line)) output.WriteLine("unknown command: " + line);
			}
			catch (ArgumentException e)
			{
				// This catches a missing sprite from Need, or an unknown key name from Enum.Parse
				// in Key.
				output.WriteLine(e.Message);
			}
			if (!Quit) output.Write(Show());
		}
	}
}
