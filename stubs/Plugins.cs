// Stand-ins for the device plugins: TapticPlugin (haptics), AndroidNativeAudio (the native sound pool) and
// SRDebug (the debug panel). Each prints one line when used.
using System;
using System.Collections.Generic;

namespace TapticPlugin
{
	public enum NotificationFeedback { Success, Warning, Error }
	public enum ImpactFeedback { Light, Medium, Heavy }

	public static class TapticManager
	{
		public static void Notification(NotificationFeedback feedback) { Console.WriteLine("haptic: " + feedback); }
		public static void Impact(ImpactFeedback feedback) { Console.WriteLine("haptic: " + feedback); }
	}
}

public static class AndroidNativeAudio
{
	private static readonly List<string> files = new List<string>();

	public static void makePool(int maxStreams) { Console.WriteLine("native audio: pool of " + maxStreams); }

	/// <summary>Returns the id that play takes.</summary>
	public static int load(string audioFile)
	{
		files.Add(audioFile);
		return files.Count - 1;
	}

	public static void play(int fileID) { Console.WriteLine("native audio: " + files[fileID]); }
}

public sealed class SRDebug
{
	public static readonly SRDebug Instance = new SRDebug();

	public void UnpinOption(string name) { Console.WriteLine("debug panel: unpin " + name); }
}
