// The player: loads a scene built in code, then reads commands from standard input, one a line,
// and runs the engine's frames (see README for the commands).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		// The scene name is whatever args[0] holds. A flag placed first is taken as the scene, so
		// Load rejects it and the usage line is printed, with exit code 2.
		string scene = args.Length > 0 ? args[0] : "run";
		int seedAt = Array.IndexOf(args, "--seed");
		// Each flag's value is the next argument; a flag given last, with no value, throws.
		if (seedAt >= 0) UnityEngine.Random.seed = int.Parse(args[seedAt + 1]);
		int prefsAt = Array.IndexOf(args, "--prefs");
		// Preferences are opened before the scene loads and default to "player.prefs".
		PlayerPrefs.Open(prefsAt >= 0 ? args[prefsAt + 1] : "player.prefs");
		int screenAt = Array.IndexOf(args, "--screen");
		if (screenAt >= 0)
		{
			// "--screen 800x480" sets width 800 and height 480.
			string[] size = args[screenAt + 1].Split('x');
			UnityEngine.Screen.width = int.Parse(size[0]);
			UnityEngine.Screen.height = int.Parse(size[1]);
		}
		if (!Load(scene)) { Console.Error.WriteLine("usage: run|menu|editor [--seed N] [--prefs FILE] [--screen WxH]"); return 2; }
		string line;
		// The loop stops at end of input or once the application is quitting; either way End runs
		// afterwards.
		while (!Application.isQuitting && (line = Console.ReadLine()) != null)
		{
			string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			// Blank lines and lines starting with "#" are skipped.
			if (w.Length == 0 || w[0].StartsWith("#")) continue;
			// A failing command prints "? " and its message, and the session goes on.
			try { Console.Write(Command(w)); }
			catch (Exception e) { Console.WriteLine("? " + e.Message); }
		}
		End();
		return 0;
	}

	/// <summary>The end of a session: the engine's quitting, then the preferences saved. The engine
	/// quits only after a first frame, so Starts still pending run before it.</summary>
	public static void End()
	{
		Engine.StartPending();
		Engine.Quit();
		PlayerPrefs.Save();
	}

	public static bool Load(string scene)
	{
		switch (scene)
		{
			case "run": Engine.Load("run_scene", RunScene.Create); return true;
			case "menu": Engine.Load("menu", MenuScene.Create); return true;
			case "editor": Engine.Load("editor", EditorScene.Create, true); return true;
		}
		return false;
	}

	/// <summary>Carries out one command and returns what it prints.</summary>
	public static string Command(params string[] w)
	{
		// N falls back to d when the argument is absent, so "frames" runs one frame and "frames
		// 30" runs thirty.
		int N(int i, int d) => w.Length > i ? int.Parse(w[i]) : d;
		float F(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
		Engine.StartPending();
		switch (w[0])
		{
			case "frames":
				Engine.Frame(N(1, 1));
				return "";
			case "key":
				// Key names are matched without regard to case. "key space 3" holds the key for
				// three frames, then releases it.
				KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), w[1], true);
				Input.SetKey(key, true);
				Engine.Frame(N(2, 1));
				Input.SetKey(key, false);
				return "";
			case "swipe":
				// A swipe takes three frames: Began at the first point, then Moved and Ended at
				// the second.
				Touches(new Touch { position = new Vector2(F(1), F(2)), phase = TouchPhase.Began, tapCount = 1 },
					new Touch { position = new Vector2(F(3), F(4)), phase = TouchPhase.Moved, tapCount = 1 },
					new Touch { position = new Vector2(F(3), F(4)), phase = TouchPhase.Ended, tapCount = 1 });
				return "";
			case "tap":
				int count = N(1, 1);
				// A tap always lands at (100,100) and takes two frames, with tapCount taken from
				// the optional argument.
				Touches(new Touch { position = new Vector2(100, 100), phase = TouchPhase.Began, tapCount = count },
					new Touch { position = new Vector2(100, 100), phase = TouchPhase.Ended, tapCount = count });
				return "";
			case "press":
				// The last word is the message and the words between form the object name, so
				// "press Button - Play OnClick" sends OnClick to "Button - Play".
				Object(string.Join(" ", w.Skip(1).Take(w.Length - 2))).SendMessage(w[w.Length - 1]);
				return "";
			case "click":
				Object(Rest(w)).SendMessage("OnClick");
				return "";
			case "show":
			case "hide":
				Object(Rest(w)).SetActive(w[0] == "show");
				return "";
			case "answer":
				if (AndroidDialog.current == null) return "no dialog\n";
				// "yes" gives YES; any other word gives NO.
				AndroidDialog.current.dispatch("complete", w[1] == "yes" ? AndroidDialogResult.YES : AndroidDialogResult.NO);
				return "";
			case "set":
				// Here the object name must be a single word, while the value may contain spaces.
				Set(Object(w[1]), w[2], w[3], string.Join(" ", w.Skip(4)));
				return "";
			case "print":
				return Screen();
			case "tree":
				return Tree(Object(Rest(w)).transform, "");
		}
		return "? unknown command " + w[0] + "\n";
	}

	static string Rest(string[] w) => string.Join(" ", w.Skip(1));

	static GameObject Object(string name) => Engine.FindAny(name) ?? throw new ArgumentException("no object " + name);

	static void Touches(params Touch[] frames)
	{
		foreach (Touch touch in frames)
		{
			Input.SetTouches(touch);
			Engine.Frame();
		}
		Input.SetTouches();
	}

	static void Set(GameObject go, string component, string member, string value)
	{
		// The component is matched by its short type name, and the first match on the object wins.
		Component c = go.GetComponents<Component>().FirstOrDefault(x => x.GetType().Name == component)
			?? throw new ArgumentException("no component " + component);
		FieldInfo field = c.GetType().GetField(member);
		// A public field is preferred; a property is looked up only when no field has that name.
		PropertyInfo property = field == null ? c.GetType().GetProperty(member) : null;
		Type type = field?.FieldType ?? property?.PropertyType ?? throw new ArgumentException("no member " + member);
		object parsed;
		if (type == typeof(Vector3))
		{
			// Both "(1,2,3)" and "(1, 2, 3)" are accepted, since the parentheses are trimmed and
			// float.Parse allows surrounding spaces; the decimal point is always ".".
			float[] v = value.Trim('(', ')').Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
			parsed = new Vector3(v[0], v[1], v[2]);
		}
		else if (type.IsEnum) parsed = Enum.Parse(type, value, true);
		else parsed = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		if (field != null) field.SetValue(c, parsed); else property.SetValue(c, parsed);
	}

	/// <summary>What the screen shows: texts of active labels, slider values, OnGUI labels.</summary>
	public static string Screen()
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		foreach (GameObject g in Engine.Scene.Where(g => g.activeInHierarchy))
		{
			UILabel label = g.GetComponent<UILabel>();
			// Each label line carries its parent's name, as in "Panel - GUI/Label - Stars: 12".
			if (label != null && label.text != "") sb.Append(g.transform.parent.name + "/" + g.name + ": " + label.text + "\n");
			UISlider slider = g.GetComponent<UISlider>();
			// A slider value shows at most two decimals: 0.5 prints "0.5" and 0.333 prints "0.33".
			if (slider != null) sb.Append(g.name + " = " + slider.sliderValue.ToString("0.##", CultureInfo.InvariantCulture) + "\n");
		}
		foreach (string text in Engine.GuiLabels) sb.Append("GUI: " + text + "\n");
		return sb.ToString();
	}

	static string Tree(Transform t, string indent)
	{
		UISprite sprite = t.GetComponent<UISprite>();
		// Position and rotation are world values, and the inactive mark reflects only the object's
		// own flag.
		string s = indent + t.name + (t.gameObject.activeSelf ? "" : " (inactive)") + " " + t.position
			+ (sprite != null ? " size " + sprite.width + " x " + sprite.height : "") + " rotation " + t.eulerAngles + "\n";
		// Children are indented two more spaces per level.
		foreach (Transform child in t) s += Tree(child, indent + "  ");
		return s;
	}
}
