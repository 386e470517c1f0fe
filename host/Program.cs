/*
 * Registers the scenes, loads the splash scene, then reads commands from standard input until it
 * ends, echoing each one and driving Engine. touch, drag, release and back set Input and then step
 * frames, wait runs frames for a span of game time, and pause and resume set Engine's pause flag.
 * tap works a Button or Toggle found by name, and look prints what is on screen. The one shared
 * state is finger, the last point touched, which is where the next drag starts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Starts the game in scene_splash and turns typed lines into touches, taps and waits (see README).
/// </summary>
public static class Program {
	/// <summary>
	/// The centre of the screen until the first touch. Only touch and drag move it; release leaves
	/// it where it was.
	/// </summary>
	static Vector2 finger = new Vector2(Screen.width / 2f, Screen.height / 2f);

	public static void Main() {
		Scenes.register();
		Engine.LoadScene(Scenes.SPLASH);
		string line;
		while ((line = Console.ReadLine()) != null) execute(line);
	}

	/// <summary>One typed line: blank lines and lines starting with # are skipped.</summary>
	public static void execute(string line) {
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#")) return;
		Console.WriteLine("> " + line);
		// The line is not empty after trimming, so words[0] always exists. Runs of spaces count as
		// one separator.
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		try {
			// A missing argument throws IndexOutOfRangeException and a bad number or unknown
			// command throws FormatException; both print the usage line. Any other exception
			// leaves execute uncaught.
			run(words[0], words.Skip(1).ToArray());
		} catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) {
			Console.WriteLine("usage: wait S | touch X Y | drag X Y S | release | back | tap NAME | pause | resume | look");
		}
	}

	/// <summary>
	/// The invariant culture makes "0.5" parse the same whatever the machine's locale is.
	/// </summary>
	static float number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }

	static void run(string command, string[] args) {
		switch (command) {
		case "wait": Engine.Run(number(args[0])); break;
		case "touch":
			finger = new Vector2(number(args[0]), number(args[1]));
			Input.Touch(finger.x, finger.y);
			Engine.Frame();
			break;
		case "drag":
			Vector2 from = finger, to = new Vector2(number(args[0]), number(args[1]));
			// The drag lasts about S seconds of frames and is never fewer than one. For example,
			// "drag 100 100 0.5" gives 0.5 / (1/60) = 30 steps, and each frame moves the finger
			// 1/30 of the way. With S of 0 there is one step, straight to the target.
			int steps = Math.Max(1, (int)Math.Round(number(args[2]) / Engine.FrameTime));
			for (int i = 1; i <= steps; i++) {
				finger = from + (to - from) * ((float)i / steps);
				Input.Touch(finger.x, finger.y);
				Engine.Frame();
			}
			break;
		case "release": Input.Release(); Engine.Frame(); break;
		case "back": Input.Back(); Engine.Frame(); break;
		// The remaining words are joined again, so names that contain spaces still match.
		case "tap": tap(string.Join(" ", args)); break;
		case "pause": Engine.Pause(true); break;
		case "resume": Engine.Pause(false); break;
		case "look": look(); break;
		default: throw new FormatException();
		}
	}

	static void tap(string name) {
		// Only an active object with exactly this name and a Button or Toggle counts. When several
		// match, the first in Engine.objects is used.
		GameObject target = Engine.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy && (g.GetComponent<Button>() != null || g.GetComponent<Toggle>() != null));
		if (target == null) {
			Console.WriteLine("nothing to tap named " + name);
			return;
		}
		Toggle toggle = target.GetComponent<Toggle>();
		if (toggle != null) {
			// A Toggle is flipped rather than clicked. An object with both components is treated
			// as a Toggle.
			toggle.isOn = !toggle.isOn;
		} else {
			target.GetComponent<Button>().onClick.Invoke();
		}
		Engine.Frame();
	}

	/// <summary>Each active object a player would see or hear, with what shows of it.</summary>
	static void look() {
		Console.WriteLine("scene " + Engine.sceneName);
		Camera cam = Camera.main;
		foreach (GameObject g in Engine.objects.Where(o => o.activeInHierarchy).ToList()) {
			var parts = new List<string>();
			SpriteRenderer sprite = g.GetComponent<SpriteRenderer>();
			TextMesh mesh = g.GetComponent<TextMesh>();
			if (sprite != null && sprite.enabled) parts.Add(hex(sprite.color));
			if (mesh != null && mesh.text.Length > 0) parts.Add("\"" + mesh.text + "\"");
			if (parts.Count > 0 && cam != null) {
				Vector3 p = cam.WorldToScreenPoint(g.transform.position);
				// An object with a sprite or mesh text whose centre is off screen is skipped
				// entirely, including any UI parts it has. Objects with neither are never placed,
				// so they are always listed.
				if (p.x < 0 || p.x > Screen.width || p.y < 0 || p.y > Screen.height) continue;
				parts.Insert(0, string.Format(CultureInfo.InvariantCulture, "at {0:F0} {1:F0}", p.x, p.y));
			}
			Text text = g.GetComponent<Text>();
			Image image = g.GetComponent<Image>();
			Button button = g.GetComponent<Button>();
			Toggle toggle = g.GetComponent<Toggle>();
			AudioSource audio = g.GetComponent<AudioSource>();
			if (text != null && text.text.Length > 0) parts.Add("\"" + text.text + "\"");
			if (image != null && image.enabled) parts.Add("image " + hex(image.color));
			// The colour is printed only when the normal colour has some alpha, so a ColorBlock
			// left at its default prints just "button".
			if (button != null) parts.Add("button" + (button.colors.normalColor.a > 0 ? " " + hex(button.colors.normalColor) : ""));
			if (toggle != null) parts.Add(toggle.isOn ? "on" : "off");
			if (audio != null && audio.isPlaying) parts.Add(audio.mute || AudioListener.volume == 0 ? "playing, muted" : "playing");
			if (parts.Count > 0) Console.WriteLine("  " + g.name + ": " + string.Join(", ", parts));
		}
		if (cam != null) Console.WriteLine("  background " + hex(cam.backgroundColor));
	}

	static string hex(Color c) {
		Func<float, int> b = v => (int)Math.Round(Mathf.Clamp01(v) * 255);
		// Each channel is clamped and scaled to 0–255. Alpha is added only when it is below 1. For
		// example, Color(0, 0, 0, 0.5) gives "#00000080", because 127.5 rounds to the even 128,
		// and opaque white gives "#FFFFFF".
		return string.Format("#{0:X2}{1:X2}{2:X2}{3}", b(c.r), b(c.g), b(c.b), c.a < 1 ? b(c.a).ToString("X2") : "");
	}
}
