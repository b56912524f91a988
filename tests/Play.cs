using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The game keeps its state in statics: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the game as the start does: boot, then typed commands; returns what it printed.</summary>
public static class Play
{
	public static string SaveDir { get; private set; }

	/// <summary>Boots on a fixed seed; a fresh save folder unless one is given.</summary>
	public static string Boot(int seed = 1, string saveDir = null)
	{
		SaveDir = saveDir ?? Directory.CreateTempSubdirectory("save").FullName;
		Environment.SetEnvironmentVariable("SAVE_DIR", SaveDir);
		// As at a new app start: the theme and the loaded settings are picked again.
		typeof(BackgroundManager).GetField("currentBackground", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		typeof(Belravio.AppConfig).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		return Capture(() => Shell.Boot(seed));
	}

	/// <summary>Boots with the tutorial done, as a second run starts, and runs the one-second intro.</summary>
	public static string BootRunning(int seed = 1)
	{
		Boot(seed);
		DataManager.Instance.gameData.TutorialCompleted = true;
		DataManager.Instance.SaveData();
		return Boot(seed, SaveDir) + Do("wait 61");
	}

	/// <summary>Commands separated by ';'.</summary>
	public static string Do(string commands)
	{
		return Capture(() =>
		{
			foreach (string command in commands.Split(';'))
			{
				Shell.Run(command, Console.Out);
			}
		});
	}

	public static string Capture(Action action)
	{
		TextWriter old = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try
		{
			action();
		}
		finally
		{
			Console.SetOut(old);
		}
		return output.ToString();
	}

	public static T Get<T>(object target, string field)
	{
		return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
	}

	public static object Call(object target, string method, params object[] args)
	{
		return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
	}

	public static GameManager Game { get { return GameManager.Instance; } }
	public static PlayerController Runner { get { return GameManager.Instance.playerController; } }
	public static string State { get { return Get<object>(Game, "currentState").ToString(); } }
}
