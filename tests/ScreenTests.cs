/*
 * Drives pause, game over, continue, ads, analytics, audio, store and debug calls through the Play
 * helpers, clicking named buttons and reading the printed screen with show. Fall ends a run by
 * moving the runner below the screen. SecondGameOver clears the one continue first, so the game
 * over goes straight on to the result, ads and the top scene. SaveAndReboot writes a change to the
 * save and boots on the same folder so the next start reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belravio;
using Belravio.Audio;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The screens and services from the start: pause, game over and continue, saved data, audio, the purchase, debug.</summary>
public class ScreenTests
{
	/// <summary>
	/// Same stepping as in the play tests with a smaller default budget; it returns the log and
	/// never fails by itself.
	/// </summary>
	private static string RunUntil(string state, int frames = 1500)
	{
		string log = "";
		for (int i = 0; i < frames && Play.State != state; i++)
		{
			log += Play.Do("wait 1");
		}
		return log;
	}

	/// <summary>The runner drops below the screen; returns what the frames up to the game over printed.</summary>
	private static string Fall()
	{
		Play.Runner.transform.position = new Vector3(Play.Runner.transform.position.x, -200);
		return RunUntil("GameOver");
	}

	/// <summary>A game over after the one continue has been used, as a second game over is.</summary>
	private static string SecondGameOver()
	{
		// Private flag cleared by reflection, as if the continue had been used.
		typeof(GameManager).GetField("continueAvailable", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(Play.Game, false);
		// Forty more frames let the result and what follows it run.
		return Fall() + Play.Do("wait 40");
	}

	private static void SaveAndReboot(Action<GameData> change)
	{
		change(DataManager.Instance.gameData);
		DataManager.Instance.SaveData();
		// The boot comes after the save so the new start loads the change.
		Play.Boot(1, Play.SaveDir);
	}

	[Fact]
	public void PauseStopsTimeAndMusicUntilResume()
	{
		Play.BootRunning();
		float x = Play.Runner.transform.position.x;

		// Pausing stops music and time: thirty frames later the runner has not moved.
		Assert.Contains("music: paused", Play.Do("click PauseButton; wait 30"));
		Assert.Equal(0, Time.timeScale);
		Assert.Equal(x, Play.Runner.transform.position.x, 0);
		string screen = Play.Do("show");
		Assert.Contains("button ResumeButton", screen);
		Assert.DoesNotContain("button PauseButton", screen);

		// Resume restarts music, brings the pause button back and runs time at 1 or faster.
		Assert.Contains("music: resumed", Play.Do("click ResumeButton; wait 5"));
		Assert.Contains("button PauseButton", Play.Do("show"));
		Assert.True(Time.timeScale >= 1);
		Assert.True(Play.Runner.transform.position.x > x);
	}

	[Fact]
	public void PauseIsRefusedDuringTheIntroAndAfterGameOver()
	{
		Play.Boot();
		SaveAndReboot(data => data.TutorialCompleted = true);

		// During the intro the click is ignored: still Initializing at time scale 1.
		Play.Do("wait 1; click PauseButton");
		Assert.Equal("Initializing", Play.State);
		Assert.Equal(1, Time.timeScale);
		Play.Do("wait 60");
		Fall();
		Play.Do("click PauseButton");
		Assert.DoesNotContain("PauseText", Play.Do("show"));
	}

	[Fact]
	public void ContinueFliesOnAndTheSecondGameOverShowsTheInterstitialThenMyTop()
	{
		Play.BootRunning();
		Fall();
		Assert.Contains("button ContinueButton", Play.Do("show"));

		// Continuing starts a star flight and removes the continue screen.
		Play.Do("click ContinueButton; wait 1");
		Assert.Equal("Powerup", Play.State);
		Assert.DoesNotContain("ContinueButton", Play.Do("show"));
		RunUntil("Running");

		// A timer of 30 lets the interstitial show; showing it sets the timer back to 0.
		MyAdManager.InterstitialTimer = 30;
		string log = Fall();
		Assert.Matches("analytics: day_00_2nd_result total_score=\\d+ first_score=\\d+ retry=false", log);
		Assert.Contains("ads: show Interstitial game_over_interstitial", log);
		Assert.Equal(0, MyAdManager.InterstitialTimer, 1);
		Assert.False(AudioManager.Instance.Mute);
		// 32 frames later the top scene is loaded.
		Play.Do("wait 32");
		Assert.Equal("MyTop", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void EndButtonFadesOutIntoMyTop()
	{
		Play.BootRunning();
		Fall();

		// After 20 frames the fade is still running; by 32 the top scene is up.
		Play.Do("click EndButton; wait 20");
		Assert.Equal("MyGame", SceneManager.GetActiveScene().name);
		Play.Do("wait 12");
		Assert.Equal("MyTop", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void OneContinueASceneLoad()
	{
		Play.BootRunning();
		// Uses the continue directly; key O ends the flight it starts.
		Play.Game.ContinueGame();
		Play.Do("key O");

		Assert.Contains("_2nd_result", Fall());
		// The reload gives back the continue, so the next game over is a first one again.
		Play.Do("key R; wait 62");
		Assert.DoesNotContain("_2nd_result", Fall());
	}

	[Theory]
	[InlineData("ads off")]
	[InlineData("interval not passed")]
	[InlineData("none loaded")]
	public void NoInterstitialUnlessAdsAreOnTheIntervalHasPassedAndOneIsLoaded(string missing)
	{
		Play.BootRunning();
		if (missing == "none loaded")
		{
			// Started with ads off, so nothing was loaded at boot.
			SaveAndReboot(data => data.AdsEnabled = false);
			Play.Do("wait 62");
		}
		DataManager.Instance.gameData.AdsEnabled = missing != "ads off";
		// 25 is below the 30 that lets an ad show in the continue test.
		MyAdManager.InterstitialTimer = missing == "interval not passed" ? 25 : 30;

		string log = SecondGameOver();
		Assert.Contains("_2nd_result", log);
		Assert.DoesNotContain("ads: show", log);
		Assert.Equal("MyTop", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void LaunchIsLoggedOncePerNewPlayDay()
	{
		Play.Boot();
		DataManager.Instance.gameData.FirstLoginDateTime = DateTime.Now.AddDays(-2).AddMinutes(-1).ToBinary();
		DataManager.Instance.SaveData();

		// A first login two days ago logs launch as day_002; booting again after quitting the same
		// day logs none.
		Assert.Contains("analytics: launch day=day_002", Play.Boot(1, Play.SaveDir));
		Play.Capture(Engine.Quit);
		Assert.DoesNotContain("launch", Play.Boot(1, Play.SaveDir));
	}

	[Fact]
	public void AudioPlaysWhatTheGameAsksWithItsVolumesAndMute()
	{
		string log = Play.BootRunning();
		Assert.Matches("music: bgm_game_0[1-4]", log);
		Assert.Contains("sound: se_game_start", log);
		AudioSource music = UnityEngine.Object.FindObjectsOfType<AudioSource>().First();

		Play.Runner.transform.position = new Vector3(0, -200);
		// 31 frames below the screen reach PreGameOver with the music lowered to about half.
		Play.Do("wait 31");
		Assert.Equal("PreGameOver", Play.State);
		Assert.InRange(music.volume, 0.4f, 0.6f);

		AudioManager.Instance.Mute = true;
		// Muted, a sound effect prints nothing; with sound off in the save, the next start plays
		// no music.
		Assert.Empty(Play.Capture(() => AudioManager.Instance.PlaySE(SE.se_game_jump)));
		SaveAndReboot(data => data.SoundEnabled = false);
		Assert.DoesNotContain("music:", Play.Do("wait 62"));
	}

	[Fact]
	public void AndroidAudioPlaysEveryLoadedClipAndRefusesOthers()
	{
		Play.Boot();
		// Reloads first so the native pool is checked after a scene change.
		Play.Do("key R; wait 2");
		Assert.True(AndroidAudioManager.Instance != null, "native audio survives a scene load");
		string log = Play.Capture(() =>
		{
			foreach (SE se in Enum.GetValues<SE>())
			{
				AndroidAudioManager.Instance.PlaySE(se);
			}
			foreach (BGM bgm in Enum.GetValues<BGM>())
			{
				AndroidAudioManager.Instance.PlayBGM(bgm);
			}
		});

		Assert.Contains("native audio: SE/se_game_land_wav.wav", log);
		Assert.Contains("native audio: SE/se_game_jump.ogg", log);
		Assert.Contains("native audio: BGM/bgm_game_04.ogg", log);
		Assert.DoesNotContain("never loaded", log);
		// An enum value with no loaded clip logs an error naming its number.
		Assert.Contains("error: Key: 99 was never loaded", Play.Capture(() => AndroidAudioManager.Instance.PlaySE((SE)99)));
	}

	[Fact]
	public void StoreRestoresAndDescribesTheProductAndRemovedAdsStayOff()
	{
		Play.Boot();
		bool? restored = null;
		IAPManager.Instance.Restore(ok => restored = ok);
		Assert.True(restored);
		Assert.Equal("remove_ads", IAPManager.Instance.GetMetadata(IAPProduct.remove_ads).LocalizedTitle);

		MyAdManager.Instance.RemoveAllAds();
		// After ads are removed, the next start loads none.
		string boot = Play.Boot(1, Play.SaveDir);
		Assert.DoesNotContain("ads: load", boot);
	}

	[Fact]
	public void PurchaseResultsReachTheCallbackAndTheListenerAndNoneIsValid()
	{
		Play.Boot();
		List<IAPResult> heard = new List<IAPResult>();
		IAPManager.Instance.GetListener().Purchased += (product, result) => heard.Add(result);
		IAPResult Buy(StoreAnswer answer)
		{
			IAPResult answered = IAPResult.Success;
			// Sets how the store answers the next purchase only.
			UnityPurchasing.AnswerNextPurchase(answer);
			Play.Capture(() => IAPManager.Instance.Purchase(IAPProduct.remove_ads, (product, result) => answered = result));
			return answered;
		}

		// Even a delivered purchase ends Failed; the listener hears every result in the same order
		// and ads stay on.
		Assert.Equal(IAPResult.Failed, Buy(StoreAnswer.Deliver));
		Assert.Equal(IAPResult.Failed, Buy(StoreAnswer.Unpaid));
		Assert.Equal(IAPResult.Canceled, Buy(StoreAnswer.Cancel));
		Assert.Equal(new[] { IAPResult.Failed, IAPResult.Failed, IAPResult.Canceled }, heard);
		Assert.True(DataManager.Instance.gameData.AdsEnabled);
	}

	[Fact]
	public void DebugCalls()
	{
		Play.BootRunning();
		// Each toggle flips between star flight and running.
		Play.Game.TogglePowerup();
		Assert.Equal("Powerup", Play.State);
		Play.Game.TogglePowerup();
		Assert.Equal("Running", Play.State);

		Fall();
		Play.Game.HideContinueScreen();
		Assert.DoesNotContain("ContinueButton", Play.Do("show"));
		GameManager before = Play.Game;
		// Reset gives a new GameManager after one frame.
		Play.Game.ResetGame();
		Play.Do("wait 1");
		Assert.NotSame(before, Play.Game);

		// Static flag forcing the tutorial on reload; reset in finally.
		GameOptions.TUTORIAL_MODE = true;
		try
		{
			Play.Do("key R; wait 1");
			Assert.Equal("Tutorial", Play.State);
		}
		finally
		{
			GameOptions.TUTORIAL_MODE = false;
		}

		SceneManager.LoadScene("LevelEditor");
		string log = Play.Do("wait 1");
		foreach (string option in new[] { "PowerupToggle", "ContinueToggle", "ResetGame", "AutoLevel", "Invincible" })
		{
			// The level editor scene unpins each of these debug options from its panel.
			Assert.Contains("debug panel: unpin " + option, log);
		}
	}
}
