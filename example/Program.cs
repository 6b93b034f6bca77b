// The example program: opens MainScene, runs the frames, turns typed commands into the player's input and prints what changed as plain text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	public static void Main()
	{
		Console.Write(Host.Start());
		string line;
		while (!Host.Done && (line = Console.ReadLine()) != null)
		{
			if (Console.IsInputRedirected) Console.WriteLine("> " + line);
			Console.Write(Host.Command(line));
		}
	}
}

// What the tests drive too: Start, then one Command per typed line; each returns the text printed.
public static class Host
{
	const string Usage = "commands: press <name> | drag <up|down|left|right> <tiles> | tap <x> <y> | type <text> | back | wait <seconds> | look | quit";

	static readonly StringBuilder printed = new StringBuilder();
	static Dictionary<tk2dTextMesh, string> shownTexts = new Dictionary<tk2dTextMesh, string>();
	static string shownScene, shownButtons, shownMusic, shownBoard;
	static bool quit, sceneBuilt;

	public static bool Done => quit || EngineHost.QuitRequested;

	// Registers the scenes, makes the pool and opens MainScene (after EngineHost.Reset in a test).
	public static string Start()
	{
		quit = false;
		printed.Clear();
		shownTexts.Clear();
		shownScene = shownButtons = shownMusic = shownBoard = null;
		EngineHost.Echo = false;
		EngineHost.Printed -= OnPrinted;
		EngineHost.Printed += OnPrinted;
		Register("MainScene", MenuScenes.BuildMainScene);
		Register("GameScene", GameSceneBuilder.Build);
		Register("HelpScene", MenuScenes.BuildHelpScene);
		Register("TrophyScene", MenuScenes.BuildTrophyScene);
		MenuScenes.Restart();
		GameSceneBuilder.CreatePool();
		EngineHost.LoadScene("MainScene");
		return RunUntilWaiting(1f);
	}

	// A scene just built has not started yet: its scripts' Start runs in the next frame.
	static void Register(string scene, Action build)
	{
		EngineHost.RegisterScene(scene, () => { sceneBuilt = true; build(); });
	}

	static void OnPrinted(string line) { printed.AppendLine(line); }

	public static string Command(string line)
	{
		string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return "";
		string rest = line.Trim().Substring(words[0].Length).Trim();
		string error = null;
		float seconds = 1f;
		int a = 0, b = 0;
		switch (words[0])
		{
			case "press": error = Press(rest); break;
			case "drag": error = words.Length == 3 && int.TryParse(words[2], out a) ? GameSceneBuilder.Drag(words[1], a) : "drag <up|down|left|right> <tiles>"; break;
			case "tap": error = words.Length == 3 && int.TryParse(words[1], out a) && int.TryParse(words[2], out b) ? GameSceneBuilder.Tap(a, b) : "tap <x> <y>"; break;
			case "type": error = Type(rest); break;
			case "back": EngineHost.PressKey(KeyCode.Escape); break;
			case "wait":
				if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0) error = "wait <seconds>";
				break;
			case "look": return Report(true);
			case "quit": quit = true; return "";
			default: error = Usage; break;
		}
		if (error != null) return error + "\n";
		return RunUntilWaiting(Math.Max(seconds, 1f));
	}

	// Clicks the visible button of that name, as a finger on it would; rated, remind or declined
	// answers the rate pop-up.
	static string Press(string name)
	{
		if (AndroidRateUsPopUp.Shown != null && Enum.TryParse(name, true, out AndroidDialogResult choice))
		{
			AndroidRateUsPopUp.Shown.Choose(choice);
			return null;
		}
		bool seen = false;
		foreach (GameObject go in ActiveObjects())
		{
			tk2dUIItem item = go.name == name ? go.GetComponent<tk2dUIItem>() : null;
			if (item == null || OffScreen(go)) continue;
			if (item.Click()) return null;
			seen = true;
		}
		return seen ? name + " does not click (its collider is off)" : "no visible button " + name;
	}

	static string Type(string text)
	{
		foreach (GameObject go in ActiveObjects())
		{
			tk2dUITextInput input = go.GetComponent<tk2dUITextInput>();
			if (input == null) continue;
			input.EnterText(text);
			return null;
		}
		return "no visible text field";
	}

	// Game time passes (at least minSeconds) until the game waits for the player, the scene is
	// settled, or 60 more seconds went by. A web request in flight holds the game time.
	static string RunUntilWaiting(float minSeconds)
	{
		float start = Time.time;
		while (!EngineHost.QuitRequested)
		{
			for (int i = 0; i < 3000 && EngineHost.RequestsInFlight > 0; i++) Thread.Sleep(10);
			float passed = Time.time - start;
			if (passed >= minSeconds && !sceneBuilt && GameSceneBuilder.WaitingForInput() && !MenuScenes.SceneChangePending() || passed >= minSeconds + 60f) break;
			sceneBuilt = false;
			EngineHost.Frame();
			NoteBubbles();
		}
		return Report(false);
	}

	// A text bubble of the tutorial can come and go within one command: it is printed as it shows.
	static void NoteBubbles()
	{
		foreach (tk2dTextMesh t in GameSceneBuilder.TutorialBubbleTexts())
		{
			if (t.color.a <= 0 || shownTexts.TryGetValue(t, out string was) && was == t.text) continue;
			shownTexts[t] = t.text;
			printed.AppendLine(t.name + ": " + t.text.Replace("\n", " | "));
		}
	}

	// The game hides some buttons by moving them far out of the camera's view (at the origin).
	static bool OffScreen(GameObject go)
	{
		Vector3 p = go.transform.position;
		return Mathf.Abs(p.x) > UIUtility.GetScreenWidth() || Mathf.Abs(p.y) > UIUtility.GetScreenHeight();
	}

	// Every active object: all carry one of the tags in use.
	static IEnumerable<GameObject> ActiveObjects()
	{
		return new[] { "Untagged", "button", "resultMenuButton" }.SelectMany(GameObject.FindGameObjectsWithTag);
	}

	// What the game printed, then what is visible and changed since the last report (all of it
	// for look): the scene, texts, clickable buttons, music, the board.
	static string Report(bool all)
	{
		var sb = new StringBuilder(printed.ToString());
		printed.Clear();
		string scene = "[" + SceneManager.GetActiveScene().name + "]";
		if (all || scene != shownScene) sb.AppendLine(scene);
		shownScene = scene;

		var texts = new Dictionary<tk2dTextMesh, string>();
		var buttons = new List<string>();
		foreach (GameObject go in ActiveObjects())
		{
			tk2dTextMesh t = go.GetComponent<tk2dTextMesh>();
			if (t && t.color.a > 0 && !string.IsNullOrEmpty(t.text))
			{
				texts[t] = t.text;
				if (all || !shownTexts.TryGetValue(t, out string was) || was != t.text) sb.AppendLine(go.name + ": " + t.text.Replace("\n", " | "));
			}
			BoxCollider box = go.GetComponent<BoxCollider>();
			if (go.GetComponent<tk2dUIItem>() && box && box.enabled && !OffScreen(go)) buttons.Add(go.name);
		}
		shownTexts = texts;
		Line(sb, all, "buttons: " + string.Join(" ", buttons), ref shownButtons);
		string music = string.Join(" ", AudioController.Playing.Where(id => id.EndsWith("Music")).Distinct());
		if (music != "" && AudioController.GetCategoryVolume("Music") == 0) music += " (muted)";
		Line(sb, all, "music: " + music, ref shownMusic);
		string board = GameSceneBuilder.DescribeBoard();
		if (board != null) Line(sb, all, board + "\n", ref shownBoard);
		else shownBoard = null;
		if (EngineHost.QuitRequested) sb.AppendLine("[quit]");
		return sb.ToString();
	}

	static void Line(StringBuilder sb, bool all, string line, ref string shown)
	{
		if (all || line != shown) sb.AppendLine(line.TrimEnd('\n'));
		shown = line;
	}
}
