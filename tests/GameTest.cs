using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty world with saves of its own, and plays the game as the host does.
/// </summary>
public abstract class GameTest : IDisposable {
	readonly TextWriter console = Console.Out;
	readonly StringWriter output = new StringWriter();
	protected readonly string saves = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	protected GameTest() {
		Directory.CreateDirectory(saves);
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", saves);
		Environment.SetEnvironmentVariable("CONFIG_URL", null);
		Console.SetOut(output);
		Engine.Reset();
	}

	public void Dispose() {
		Console.SetOut(console);
		Engine.Reset();
		Directory.Delete(saves, true);
	}

	protected string printed { get { return output.ToString(); } }

	/// <summary>A new start of the host on the same saves, up to the title.</summary>
	protected void launch() {
		Engine.Reset();
		Scenes.register();
		Engine.LoadScene(Scenes.SPLASH);
		type("wait 2.5");
	}

	protected void play(string mode) {
		launch();
		type("tap " + mode, "wait 0.1");
	}

	protected static void type(params string[] lines) {
		foreach (string line in lines) Program.execute(line);
	}

	protected static T find<T>(string name) where T : class {
		return Engine.objects.First(g => g.name == name).GetComponent<T>();
	}

	/// <summary>Puts the finger on a point of the world; the trigger comes a frame later.</summary>
	protected static void touch(Vector3 world) {
		Vector3 p = Camera.main.WorldToScreenPoint(world);
		type(string.Format(CultureInfo.InvariantCulture, "touch {0} {1}", p.x, p.y));
		Engine.Frame();
	}
}
