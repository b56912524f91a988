/*
 * Runs the game from the console. Main takes the number after --seed, or else the tick count, as
 * the random seed. Shell.Boot seeds UnityEngine.Random and boots the engine with its two scenes,
 * starting at MyGame. Each line read from standard input goes to Shell.Run until Run returns false
 * or input ends, and then Engine.Quit is called. Run steps one engine frame right after each tap,
 * key or click it accepts, and wait steps N frames. show prints the frame, scene, time scale,
 * runners, main camera, texts and buttons.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: boots the game as Unity would, then reads one command a line from standard input
/// (tap, key K, click NAME, wait N, show, quit). The end of input is quit.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		int seed = Environment.TickCount;
		int seedAt = Array.IndexOf(args, "--seed");
		if (seedAt >= 0 && seedAt + 1 < args.Length)
		{
			// A value that is not an integer makes int.Parse throw before boot; --seed given as
			// the last argument is ignored and the tick count kept.
			seed = int.Parse(args[seedAt + 1], CultureInfo.InvariantCulture);
		}
		Shell.Boot(seed);
		string line;
		// The body is empty: reading and running happen in the condition, which stops at end of
		// input or when Run returns false.
		while ((line = Console.ReadLine()) != null && Shell.Run(line, Console.Out))
		{
		}
		Engine.Quit();
		return 0;
	}
}

public static class Shell
{
	public static void Boot(int seed)
	{
		// Seeded before Engine.Boot, so everything after boot draws from a sequence fixed by the
		// seed.
		UnityEngine.Random.InitState(seed);
		// MyTop's scripts are not in the project: it loads as an empty scene.
		Engine.Boot(typeof(GameManager).Assembly, new Dictionary<string, Action>
		{
			{ "MyGame", MyGameScene.Build },
			{ "LevelEditor", () => new GameObject("LevelEditorManager").AddComponent<LevelEditorManager>() }
		}, "MyGame");
	}

	/// <summary>Carries out one command; false for quit. Input commands act in the frame they run.</summary>
	public static bool Run(string line, TextWriter output)
	{
		// With a count of 2, everything after the first word stays in one piece, so a click NAME
		// may hold spaces; the rest may still start with spaces, hence the Trim below.
		string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		string argument = words.Length > 1 ? words[1].Trim() : "";
		switch (words.Length == 0 ? "" : words[0])
		{
			case "":
				break;
			case "tap":
				Engine.Tap();
				Engine.Frame();
				break;
			case "key":
				// Enum.TryParse is case-sensitive here and also accepts a numeric string.
				if (Enum.TryParse(argument, out KeyCode key))
				{
					Engine.Key(key);
					Engine.Frame();
				}
				else
				{
					output.WriteLine("no key " + argument + "; keys: Space, R, Alpha1, P, O");
				}
				break;
			case "click":
				if (Engine.Click(argument))
				{
					Engine.Frame();
				}
				else
				{
					output.WriteLine("no button " + argument + " shown");
				}
				break;
			case "wait":
				// No argument or a non-number runs one frame; zero or a negative number runs none.
				int frames = int.TryParse(argument, out int n) ? n : 1;
				for (int i = 0; i < frames; i++)
				{
					Engine.Frame();
				}
				break;
			case "show":
				Show(output);
				break;
			case "quit":
				return false;
			default:
				output.WriteLine("commands: tap, key K, click NAME, wait N, show, quit");
				break;
		}
		return true;
	}

	private static void Show(TextWriter output)
	{
		output.WriteLine("frame " + Time.frameCount);
		output.WriteLine("scene " + SceneManager.GetActiveScene().name);
		output.WriteLine("timeScale " + Number(Time.timeScale));
		foreach (PlayerController runner in UnityEngine.Object.FindObjectsOfType<PlayerController>())
		{
			output.WriteLine("runner " + Number(runner.transform.position.x) + " " + Number(runner.transform.position.y));
		}
		if (Camera.main != null)
		{
			output.WriteLine("camera " + Number(Camera.main.transform.position.x) + " " + Number(Camera.main.transform.position.y));
		}
		foreach (TextMeshProUGUI text in UnityEngine.Object.FindObjectsOfType<TextMeshProUGUI>())
		{
			output.WriteLine("text " + text.gameObject.name + ": " + text.text);
		}
		foreach (Button button in UnityEngine.Object.FindObjectsOfType<Button>())
		{
			output.WriteLine("button " + button.gameObject.name);
		}
	}

	private static string Number(float value)
	{
		// Up to two decimals with a dot whatever the locale: 960 gives 960, 1.5 gives 1.5 and one
		// third gives 0.33.
		return value.ToString("0.##", CultureInfo.InvariantCulture);
	}
}
