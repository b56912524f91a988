/*
 * Drives whole runs through the Play helpers. Most tests boot a fresh save folder, mark the
 * tutorial done and reboot so a normal run starts, then feed taps, keys and frame waits and check
 * the scene, columns, runner and printed log. Helpers read the level manager's private column list
 * by reflection and can insert walls straight into it. Static game options that a test switches on
 * are reset in finally blocks, since tests share statics and run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The play jobs through the scene as the start builds it, and the rules they rest on.</summary>
public class PlayTests
{
	/// <summary>
	/// Reads the live private list, so columns added through it take part in the next frames.
	/// </summary>
	private static List<Column> Columns { get { return Play.Get<List<Column>>(LevelManager.Instance, "allColumns"); } }

	/// <summary>
	/// Advances one frame at a time until the named state is reached or the frame budget runs out,
	/// and returns the joined log. It does not fail on timeout, so callers assert the state
	/// afterwards.
	/// </summary>
	private static string RunUntil(string state, int frames = 2000)
	{
		string log = "";
		for (int i = 0; i < frames && Play.State != state; i++)
		{
			log += Play.Do("wait 1");
		}
		return log;
	}

	/// <summary>A column as tall as given, just ahead of the runner.</summary>
	private static void AddWall(float x, int height)
	{
		// Blocks 0 through height are filled, so a height of 8 gives nine blocks at indices 0 to
		// 8.
		Columns.Add(new Column(new ColumnData(0, Enumerable.Range(0, height + 1).ToList()), 0, x, LevelManager.Instance.BlocksParent));
	}

	[Fact]
	public void BootStartsTheServicesAndLoadsMyGame()
	{
		string log = Play.Boot();

		// Each started service prints one line; the lines are looked for in any order.
		foreach (string line in new[] { "tracking: started", "push: registered", "store: products remove_ads", "ads: load Interstitial game_over_interstitial", "remote config: no server", "native audio: pool of 16" })
		{
			Assert.Contains(line, log);
		}
		Assert.Equal("MyGame", SceneManager.GetActiveScene().name);
		// With no remote config server the interval still reads 30.
		Assert.Equal(30, Belravio.FirebaseRemoteConfig.Instance.GetLong(Constants.GAME_OVER_INTERSTITIAL_INTERVAL));
		Assert.NotNull(AndroidAudioManager.Instance);
	}

	[Fact]
	public void ARunZoomsInThenBuildsTheLevelAheadAndDropsItBehind()
	{
		Play.Boot();
		DataManager.Instance.gameData.TutorialCompleted = true;
		DataManager.Instance.SaveData();
		// Second boot on the same save folder, so the saved tutorial flag is read at start.
		Play.Boot(1, Play.SaveDir);
		Play.Do("wait 1");
		Assert.Equal("Initializing", Play.State);
		// One frame in, still in the intro: the 19 columns at or left of 345 are each five blocks
		// tall.
		Assert.Equal(Enumerable.Repeat(5, 19), Columns.Where(c => c.Position <= 345).Select(c => c.AllBlocks.Count));

		Play.Do("wait 60");
		Assert.Equal("Running", Play.State);
		Assert.Equal(940, Camera.main.orthographicSize);

		Play.Do("tap; wait 40; tap; wait 40; tap; wait 40");
		Transform camera = Camera.main.transform;
		Assert.True(Play.Runner.transform.position.x > -500);
		Assert.InRange(camera.position.x - Play.Runner.transform.position.x, 0, 700);
		// Columns reach at least a screen width past the runner and a gap lies ahead. The next
		// check shows none is more than a screen width behind the camera, so old columns were
		// dropped.
		Assert.True(Columns.Max(c => c.Position) - Play.Runner.transform.position.x >= Screen.width);
		Assert.Contains(Columns, c => c.AllBlocks.Count == 0 && c.Position > 345);
		Assert.All(Columns, c => Assert.True(c.Position >= camera.position.x - Screen.width));
	}

	[Fact]
	public void TapsAndSpaceJumpAndTheThirdSpinsWithAfterImages()
	{
		Play.BootRunning();
		float y = Play.Runner.transform.position.y;

		// Five frames after a tap the jump sound has played and the runner is higher.
		string log = Play.Do("tap; wait 5");
		Assert.Contains("sound: se_game_jump", log);
		Assert.True(Play.Runner.transform.position.y > y);
		// Space counts as the second jump; the following tap is the third, which switches to
		// spinning.
		Play.Do("key Space; wait 5; tap");
		Assert.Equal(PlayerController.State.Spinning, Play.Runner.currentState);

		Play.Do("wait 12");
		Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<ShadowImageController>().Length);
	}

	[Fact]
	public void JumpsStopAtThreeUntilTheRunnerLands()
	{
		Play.BootRunning();

		// Three jumps fill the counter; a fourth tap plays no jump sound and the counter stays at
		// 3.
		Play.Do("tap; wait 3; tap; wait 3; tap; wait 3");
		string fourth = Play.Do("tap");
		Assert.DoesNotContain("se_game_jump", fourth);
		Assert.Equal(3, Play.Get<int>(Play.Runner, "jumpCounter"));

		string landing = "";
		// Up to 120 single frames until the runner walks again; landing plays its sound and zeroes
		// the counter.
		for (int i = 0; i < 120 && Play.Runner.currentState != PlayerController.State.Walking; i++)
		{
			landing += Play.Do("wait 1");
		}
		Assert.Contains("sound: se_game_land_wav", landing);
		Assert.Equal(0, Play.Get<int>(Play.Runner, "jumpCounter"));

		// A jump straight after landing keeps its sprite.
		Play.Do("tap; wait 3");
		Assert.Same(Play.Runner.Jumping, Play.Runner.PlayerSprite.sprite);
	}

	[Fact]
	public void AWallStopsTheRunnerAndTheCameraPushesItOffToGameOver()
	{
		Play.BootRunning();
		// A nine-block wall just ahead of the runner, at x -460.
		AddWall(-460, 8);

		Play.Do("wait 30");
		// Within 30 frames the runner is held at -460 - 57.5 - 40 = -557.5, checked to one decimal
		// place.
		Assert.Equal(-460 - 57.5f - 40, Play.Runner.transform.position.x, 1);

		RunUntil("GameOver", 600);
		Assert.Equal("GameOver", Play.State);
		Assert.Contains("text ContinueText: Continue?", Play.Do("show"));
	}

	[Fact]
	public void InvincibleRunnerLeavesTheScreenWithoutGameOver()
	{
		Play.BootRunning();
		AddWall(-460, 8);
		// Static flag, reset in finally so a failure cannot leak it into later tests.
		GameOptions.INVINCIBLE = true;
		try
		{
			Play.Do("wait 400");
		}
		finally
		{
			GameOptions.INVINCIBLE = false;
		}

		// After 400 frames the runner is off screen, yet the state stays Running.
		Assert.True(Play.Game.cameraController.IsOffscreen(Play.Runner.transform.position));
		Assert.Equal("Running", Play.State);
	}

	[Fact]
	public void TimeScaleRisesWithTheScoreToItsCap()
	{
		Play.BootRunning();
		// Calls the private getTimeScale by reflection with a chosen score.
		float Scale(int score) => (float)Play.Call(Play.Game, "getTimeScale", score);

		Assert.Equal(1f, Scale(0));
		Assert.Equal(1.5f, Scale(100), 3);
		Assert.Equal(1.8333f, Scale(300), 3);
		Assert.Equal(2.3333f, Scale(700), 3);
		// 2700 and 9000 both give 4, so the cap is already reached by 2700.
		Assert.Equal(4f, Scale(2700), 3);
		Assert.Equal(4f, Scale(9000), 3);
	}

	[Fact]
	public void NewBestFiresFireworksAndTheHighscoreIsKeptWhenTheAppIsSentAway()
	{
		Play.Boot();
		DataManager.Instance.gameData.TutorialCompleted = true;
		DataManager.Instance.gameData.Highscore = 5;
		DataManager.Instance.SaveData();
		Play.Boot(1, Play.SaveDir);
		Play.Do("wait 62");
		// The highscore line sits at 500, which is the saved 5 times 100; after the reboot below,
		// the same factor is checked.
		Assert.Equal(500, UnityEngine.Object.FindObjectsOfType<HighscoreLineController>().Single().transform.position.x);

		// Key P starts a star flight that passes the old best, giving the best-score sound and six
		// fireworks.
		string log = Play.Do("key P") + RunUntil("Running", 600) + Play.Do("wait 2");
		Assert.Contains("sound: se_best_score", log);
		Assert.Equal(6, UnityEngine.Object.FindObjectsOfType<FireworksController>().Length);
		Assert.Contains("text NewBestLabel: New best!", Play.Do("show"));
		Assert.True(Time.timeScale > 1);

		RunUntil("GameOver");
		int score = Play.Game.GetCurrentScore();
		Assert.Contains("text ScoreText: " + score, Play.Do("show"));
		// Quitting and booting on the same folder shows the new highscore was saved on the way
		// out.
		Play.Capture(Engine.Quit);
		Play.Boot(1, Play.SaveDir);
		Play.Do("wait 1");
		Assert.True(score > 5);
		Assert.Equal(score, DataManager.Instance.gameData.Highscore);
		Assert.Equal(score * 100f, UnityEngine.Object.FindObjectsOfType<HighscoreLineController>().Single().transform.position.x);
	}

	[Fact]
	public void StarFlightSmashesBlocksAndEndsInTheEndingPattern()
	{
		Play.BootRunning();
		float x = Play.Runner.transform.position.x;

		Play.Do("key P; wait 30");
		Assert.Equal("Powerup", Play.State);
		Assert.True(Camera.main.orthographicSize < 940);
		Play.Do("wait 60");
		// Four star groups fill the background and smashed blocks have left particles.
		Assert.Equal(4, Play.Get<List<RandomGroupController>>(BackgroundManager.Instance, "starsGroupControllers").Count);
		Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<BrokenBlockParticleController>());

		RunUntil("Running", 600);
		// The flight carries the runner more than 11500 past its start, and the level ahead has
		// blocks again.
		Assert.True(Play.Runner.transform.position.x > x + 11500);
		Assert.Contains(Columns, c => c.Position > x + 11500 && c.AllBlocks.Count > 0);

		// Key O ends a flight started by key P, returning to Running with no powerup.
		Play.Do("key P; wait 30; key O");
		Assert.Equal("Running", Play.State);
		Assert.False(Play.Runner.IsPowerupState());
	}

	[Fact]
	public void StarsAreCaughtInABoxAroundTheRunnerButNotInFlight()
	{
		Play.BootRunning();
		PlayerController runner = Play.Runner;
		Vector3 at = runner.transform.position;
		StarController star = PrefabManager.Instance.GetStarController();
		// Places the star at an offset from the runner's start and asks the runner for a hit.
		bool Caught(float dx, float dy)
		{
			star.Init(at + new Vector3(dx, dy));
			return runner.IsCollision(star);
		}

		// The box edges lie between 74 and 76 above, between 124 and 126 below, and within 101 to
		// the left.
		Assert.True(Caught(99, 74));
		Assert.False(Caught(0, 76));
		Assert.True(Caught(0, -124));
		Assert.False(Caught(0, -126));
		Assert.False(Caught(-101, 0));
		// In star flight even a star on the runner is not caught.
		runner.currentState = PlayerController.State.Powerup;
		Assert.False(Caught(0, 0));
	}

	[Fact]
	public void TutorialPausesForEachJumpThenSavesItsEnd()
	{
		Play.Boot();
		List<ColumnData> level = LevelParser.ParseLevel(Resources.Load<TextAsset>("TutorialLevel"));
		// After 80 frames the whole tutorial level is loaded and play waits at time scale 0 with
		// the tap hint.
		Play.Do("wait 80");
		Assert.Equal(level.Count, Columns.Count);
		Assert.Equal("Tutorial", Play.State);
		Assert.Equal(0, Time.timeScale);
		Assert.Contains("text TutorialHint: Tap to jump!", Play.Do("show"));

		Play.Do("tap; wait 220");
		Assert.Contains("text TutorialHint", Play.Do("show"));
		// Space answers the second hint; 120 frames on, the hints are gone, a star flight runs and
		// the tutorial is saved as completed.
		Play.Do("key Space; wait 120");
		Assert.DoesNotContain("text TutorialHint", Play.Do("show"));
		Assert.Equal("Powerup", Play.State);
		Assert.True(DataManager.Instance.gameData.TutorialCompleted);

		// Rebooting on the same save starts the normal intro instead of the tutorial.
		Play.Boot(1, Play.SaveDir);
		Play.Do("wait 1");
		Assert.Equal("Initializing", Play.State);
	}

	[Fact]
	public void SceneryScrollsRecyclesAndFollowsTheTheme()
	{
		Play.BootRunning();
		string name = BackgroundManager.Instance.GetCurrentBackground().ToString().ToLowerInvariant();
		RepeatingGroupController far = UnityEngine.Object.FindObjectsOfType<RepeatingGroupController>().Single();
		float farX = far.Sprite1.transform.position.x;
		// Collected before play so later checks can find sprites that have been destroyed.
		List<SpriteRenderer> sprites = UnityEngine.Object.FindObjectsOfType<RandomGroupController>().SelectMany(g => Play.Get<List<SpriteRenderer>>(g, "allSprites")).ToList();
		Color sky = Play.Game.backgroundCameraController.Camera.backgroundColor;

		Play.Do("tap; wait 30; tap; wait 30");
		Assert.True(far.Sprite1.transform.position.x < farX);
		Assert.NotEqual(sky, Play.Game.backgroundCameraController.Camera.backgroundColor);
		Assert.All(Columns.SelectMany(c => c.AllBlocks), b => Assert.Equal("block_" + name, b.GetComponent<SpriteRenderer>().sprite.name));
		Play.Do("key Alpha1");
		Assert.Equal("particles_" + name, UnityEngine.Object.FindObjectsOfType<BrokenBlockParticleController>().Single().GetComponent<Renderer>().material.name);

		// A large direct step makes the far pair swap order, showing the first sprite was moved
		// ahead of the second.
		BackgroundManager.Instance.MyUpdate(45f);
		Assert.True(far.Sprite1.transform.position.x > far.Sprite2.transform.position.x);
		BackgroundManager.Instance.MyUpdate(45f);
		Play.Do("wait 1");
		Assert.Contains(sprites, s => s == null);
	}

	[Fact]
	public void KeyRReloadsTheSceneAndKey1BurstsParticlesForEightSeconds()
	{
		Play.BootRunning();
		GameManager first = Play.Game;

		Play.Do("key Alpha1");
		Assert.Single(UnityEngine.Object.FindObjectsOfType<BrokenBlockParticleController>());
		// 481 frames take the eight seconds at 60 frames a second, and the burst is gone.
		Play.Do("wait 481");
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<BrokenBlockParticleController>());

		// Key R reloads the scene: a new GameManager and the intro again.
		Play.Do("key R; wait 1");
		Assert.NotSame(first, Play.Game);
		Assert.Equal("Initializing", Play.State);
	}

	[Fact]
	public void DebugAutoLevelForcesOnePattern()
	{
		CreateLevelManager.Instance.Initialize();
		GameOptions.DEBUG_AUTO_LEVEL = 1;
		try
		{
			// Pattern 1 at height 8 gives six columns whose tops fall by one, from 8 to 3.
			Assert.Equal(new[] { 8, 7, 6, 5, 4, 3 }, CreateLevelManager.Instance.GetRandomPattern(8, 10).Select(c => c.Blocks.Max()));
		}
		finally
		{
			GameOptions.DEBUG_AUTO_LEVEL = -1;
		}
	}
}
