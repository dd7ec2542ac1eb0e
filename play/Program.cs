// The start: does the engine's part on the stand-in in stubs/. It lays out the scenes in code, runs
// frames and turns typed commands into mouse clicks and key presses.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Game
{
	public static readonly Color White = new Color(1, 1, 1), Red = new Color(1, 0, 0), Green = new Color(0, 1, 0), Blue = new Color(0, 0, 1);

	public static readonly (string name, Action layout)[] Scenes = { ("Start", StartScreen), ("Level1", Level1), ("Level2", Level2) };

	public static void Main()
	{
		Engine.Start(Scenes);
		Console.WriteLine(Status());
		for (string line; (line = Console.ReadLine()) != null;)
		{
			Console.WriteLine(Command(line));
		}
	}

	/// <summary>
	/// click NAME [SECONDS], key KEYCODE or wait SECONDS; returns what the scene shows after it.
	/// </summary>
	public static string Command(string line)
	{
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		float seconds = 0;
		if (words.Length == 2 && words[0] == "wait" && Seconds(words[1], out seconds))
		{
			Engine.Run(seconds);
		}
		else if (words.Length == 2 && words[0] == "key" && Enum.TryParse(words[1], out KeyCode key))
		{
			Engine.Frame(key);
		}
		else if (words.Length > 1 && words[0] == "click" && (words.Length == 2 || words.Length == 3 && Seconds(words[2], out seconds)))
		{
			GameObject target = GameObject.Find(words[1]);
			if (!target)
			{
				return "No active object named " + words[1];
			}
			Engine.Frame(down: target);
			Engine.Run(seconds);
			Engine.Frame(up: target);
		}
		else
		{
			return "Cannot read: " + line;
		}
		return Status();
	}

	static bool Seconds(string word, out float seconds) =>
		float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds);

	static string Status()
	{
		Scene scene = SceneManager.GetActiveScene();
		Canvas canvas = UnityEngine.Object.FindObjectOfType<Canvas>();
		string shown = !canvas ? "" : string.Join(", ", Enumerable.Range(0, canvas.transform.childCount)
			.Select(canvas.transform.GetChild).Where(child => child.gameObject.activeSelf).Select(child =>
			{
				Text text = child.GetComponent<Text>();
				return text && text.enabled ? child.gameObject.name + " \"" + text.text + "\"" : child.gameObject.name;
			}));
		return scene.buildIndex + " " + scene.name + ": " + shown;
	}

	static GameObject Make(string name, float x, float y, float angle = 0, string tag = "Untagged", GameObject parent = null)
	{
		GameObject o = new GameObject(name) { tag = tag };
		o.transform.position = new Vector3(x, y, 0);
		o.transform.Rotate(0, 0, angle);
		o.transform.parent = parent ? parent.transform : null;
		return o;
	}

	static BoxCollider2D Box(GameObject o, float width, float height)
	{
		BoxCollider2D box = o.AddComponent<BoxCollider2D>();
		box.size = new Vector2(width, height);
		return box;
	}

	static Text AddText(GameObject canvas, string name, string text, bool active = true)
	{
		Text t = Make(name, 0, 0, parent: canvas).AddComponent<Text>();
		t.text = text;
		t.gameObject.SetActive(active);
		return t;
	}

	static void StartScreen()
	{
		Make("GlobalManager", 0, 0).AddComponent<GlobalManager>();
		GameObject canvas = Make("Canvas", 0, 0);
		canvas.AddComponent<Canvas>();
		AddText(canvas, "Title", "Light puzzle: click to start");
	}

	// The level Canvas, and a white light at (0, 0) shining right, with its beam templates.
	static void Level()
	{
		GameObject canvas = Make("Canvas", 0, 0);
		canvas.AddComponent<Canvas>();
		StatsUI stats = canvas.AddComponent<StatsUI>();
		stats.levelNameUI = AddText(canvas, "LevelName", "");
		stats.helpText = AddText(canvas, "HelpText", "Click or hold a mirror to turn it. F1: help, Return: next level");
		foreach (string name in new[] { "ContinueButton", "RestartButton" })
		{
			GameObject button = Make(name, 0, 0, parent: canvas);
			button.AddComponent<Button>().onClick = button.AddComponent<UI>().KLICK;
			button.SetActive(false);
		}
		AddText(canvas, "ClearText", "Level clear!", false);
		AddText(canvas, "FinishedText", "All levels done!", false);

		LightSource light = Make("LightSource", 0, 0).AddComponent<LightSource>();
		light.color = White;
		light.lineTemplates = new[] { White, Red, Green, Blue }.Select(color =>
		{
			GameObject template = Make("Beam", 0, 0);
			template.AddComponent<LineRenderer>();
			template.AddComponent<DrawLine>().color = color;
			template.SetActive(false);
			return template;
		}).ToArray();
	}

	// At 30 degrees it sends a beam from the left up at 60 degrees; one click (15) sends it straight up.
	static void Mirror(float x)
	{
		GameObject mirror = Make("Mirror", x, 0, 30, "Mirror");
		Box(mirror, 2, 0.2f);
		mirror.AddComponent<Reflector>();
		mirror.AddComponent<AudioSource>();
		mirror.AddComponent<RotateOnClick>();
	}

	static GameObject Goal(float x)
	{
		GameObject goal = Make("Goal", x, 5, 0, "Goal");
		Box(goal, 2, 1);
		return goal;
	}

	static void Level1()
	{
		Level();
		Mirror(5);
		Goal(5);
	}

	static void Level2()
	{
		Level();
		PrismScript prism = Make("Prism", 5, 0).AddComponent<PrismScript>();
		prism.lineColor = White;
		prism.outputColors = new[] { Red, Green, Blue };
		// edges left, top, right and bottom of a 2 by 2 square, each turned so that up points out
		prism.edges = new[] { (4f, 0f, 90f), (5f, 1f, 0f), (6f, 0f, -90f), (5f, -1f, 180f) }
			.Select(e => (Collider2D)Box(Make("Edge", e.Item1, e.Item2, e.Item3, "Prism", prism.gameObject), 2, 0.1f)).ToArray();
		// the green beam leaves the right edge towards the mirror
		Mirror(10);
		Goal(10).AddComponent<InputColorRestriction>().lineColor = Green;
	}
}
