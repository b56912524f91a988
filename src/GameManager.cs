/*
 * Runs one play session as a per-frame state machine. Start picks either the tutorial or a normal
 * run, and Update then dispatches on the current State to the level, player, camera, background
 * and score helpers in a fixed order. Jump, debug-key and pause input arrive as events from
 * InputManager and PauseManager, which Start subscribes to. Game speed is set through
 * Time.timeScale from the distance-based score. Powerups, a single continue and game over move the
 * state machine along. The static Instance lets LevelManager and UI code call back in, for example
 * to start a powerup when a star is collected.
 */
using UnityEngine;
using Belravio;

public class GameManager : MonoBehaviour {
    public static GameManager Instance;
    
    public LevelManager levelManager;
    public PlayerController playerController;
    public CameraController cameraController;
    public BackgroundManager backgroundManager;
    public ScoreTextManager scoreTextManager;
    public TutorialManager tutorialManager;
    public BackgroundCameraController backgroundCameraController;
    public TextAsset SampleLevel;
    public TextAsset TutorialLevel;
    
    private State currentState;
    /// <summary>
    /// Powerup phase, advanced by incrementPowerupSubstate in the order PowerupZoomIn,
    /// PowerupZoomOut, PowerupFlying, None.
    /// </summary>
    private PowerupSubstate powerupState;
    private bool highscorePassed;
    /// <summary>
    /// Stays true until ContinueGame runs. The first game over therefore offers a continue, and the
    /// next one ends the run.
    /// </summary>
    private bool continueAvailable;
    /// <summary>
    /// Number of powerups started in this scene. updateTimeScale takes 100 score points off the
    /// speed calculation for each one.
    /// </summary>
    private int powerupCounter;
    private float initializingTimer;
    private int currentScore;
    private bool tutorialPaused;
    private bool gamePaused;
    private float powerupTimer;
    private float preGameOverTimer;
    private bool playFireworks;
    private enum State {Tutorial, Initializing, Running, Powerup, PreGameOver, GameOver}
    
    /// <summary>
    /// Set by TutorialFinished and subtracted in getScore, so distance covered before that point
    /// does not count toward the score.
    /// </summary>
    private float tutorialScoreOffsetXDistance;
    private float playTimer = 0;
    /// <summary>
    /// Score at the first game over, logged with the final score once the continue has been used.
    /// </summary>
    private int firstScore;

	// Use this for initialization
	private void Awake () {
        Application.targetFrameRate = 60;
        // Unity runs Awake before any Start in the scene, so other objects can use Instance from
        // their own Start.
        Instance = this;
        continueAvailable = true;
        tutorialPaused = false;
	}
    private void Start() {
        backgroundManager.Init(false);
        powerupCounter = 0;
        initializingTimer = 0f;
        currentScore = 0;
        highscorePassed = false;
        
        // add highscore line
        if (DataManager.Instance.gameData.Highscore >= 1) {
            // The highscore line goes at Highscore × 100 in x. getScore uses the same scale,
            // dividing distance by 100 per point.
            PrefabManager.Instance.GetHighscoreLine().Init(DataManager.Instance.gameData.Highscore * 100f);
        }
        
        // The tutorial runs when GameOptions forces it or it has never been completed. It enters
        // Tutorial directly, skipping Initializing. The pause button stays hidden until
        // TutorialFinished shows it.
        if (GameOptions.TUTORIAL_MODE || !DataManager.Instance.gameData.TutorialCompleted) {
            LevelManager.Instance.AddNewBlocks(TutorialLevel);
            LevelManager.Instance.AddTutorialStar();
            currentState = State.Tutorial;
            tutorialManager.Init();
            playerController.InitTutorial();
            cameraController.InitTutorial();
            PauseManager.Instance.HidePauseButton();
        } else {
            LevelManager.Instance.AddNewStartingBlocks();
            currentState = State.Initializing;
            playerController.InitGame();
            cameraController.InitGame();
            AudioManager.Instance.PlaySE(Audio.SE.se_game_start);
        }
        
        // Random.Range with ints excludes the upper bound, so one of the first four BGM values
        // (0–3) is chosen. Volume is set and music starts only when sound is enabled.
        Audio.BGM bgmIndex = (Audio.BGM)Random.Range(0, 4);
        if (DataManager.Instance.gameData.SoundEnabled) {
            AudioManager.Instance.SetVolume(1.0f, AudioManager.Type.BGM);
            AudioManager.Instance.SetVolume(1.0f, AudioManager.Type.SE);
            AudioManager.Instance.PlayBGM(bgmIndex);
        }
        
        // subscribe to events
        InputManager.Instance.TouchEventHandler += touchEvent;
        InputManager.Instance.InputEventHandler += inputHandler;
        PauseManager.Instance.PauseEventHandler += pauseHandler;
        PauseManager.Instance.ResumeEventHandler += resumeHandler;
    }

    private void Update() {
        // While either pause flag is set, nothing advances, not even playTimer.
        if (tutorialPaused || gamePaused) {
            return;
        }
        
        // Unscaled time makes play time count real seconds regardless of the speed-up in
        // Time.timeScale.
        playTimer += Time.unscaledDeltaTime;

        switch (currentState) {
            case State.Tutorial:
                playerController.MyUpdate();
                cameraController.MyUpdate();
                break;
            case State.Initializing:
                updateInitializing();
                break;
            // The player moves first. The level is then extended, collisions are checked, columns
            // are trimmed, and speed and score are computed from the new position. The camera
            // updates last so it follows this frame's player position.
            case State.Running:
                playerController.MyUpdate();
                updateBackground();
                appendLevel();
                checkCollisions();
                updatePowerupCollisions();
                removeOffscreenColumns();
                updateTimeScale();
                updateScore();
                checkFireworksQueue();
                checkPlayerOffscreen();
                cameraController.MyUpdate();
                break;
            case State.Powerup:
                updatePowerup();
                break;
            case State.PreGameOver:
                updatePreGameOver();
                break;
            case State.GameOver:
                // nothing necessary
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Only the tutorial uses the fixed-step update.
    /// </summary>
    private void FixedUpdate() {
        switch (currentState) {
            case State.Tutorial:
                tutorialManager.MyFixedUpdate();
                break;
        }
    }
    
    /*
     * Updates
     */
    private void updateInitializing() {
        
        appendLevel();
        // The timer reaches 1 after one second of scaled time. The camera and player receive it as
        // progress, which can pass 1 slightly on the final frame.
        initializingTimer += Time.deltaTime / 1f;
        cameraController.UpdateInitializing(initializingTimer);
        playerController.updateInitializing(initializingTimer);

        if (initializingTimer >= 1f) {
            if (GameOptions.TUTORIAL_MODE || !DataManager.Instance.gameData.TutorialCompleted) {
                tutorialManager.Init();
                currentState = State.Tutorial;
            } else {
                currentState = State.Running;
            }
        }
    }

    /// <summary>
    /// Every call here uses the default, so the starting-blocks branch is not taken.
    /// </summary>
    private void appendLevel(bool startingLevels = false) {
        Column lastColumn = levelManager.GetLastColumn();

        // A pattern is added when the last column lies less than one screen width ahead of the
        // player. Only one pattern is added per call, so a large shortfall is closed over several
        // frames.
        if (lastColumn.Position - playerController.gameObject.transform.position.x < Screen.width) {
            if (startingLevels) {
                levelManager.AddNewStartingBlocks();
            } else {
                levelManager.AddNewBlocks();
            }
        }
    }
    
    private void updatePowerup() {
        // powerupTimer advances in scaled time, so phases get shorter as the game speeds up. At
        // timeScale 2, the 5-second flying phase lasts 2.5 real seconds.
        powerupTimer += Time.deltaTime;
        float percentComplete = 0;

        // get completion percentage
        switch (powerupState) {
            case PowerupSubstate.PowerupZoomIn:
                percentComplete = powerupTimer / 1f;
                break;
            case PowerupSubstate.PowerupZoomOut:
                percentComplete = powerupTimer / 0.5f;
                break;
            case PowerupSubstate.PowerupFlying:
                percentComplete = powerupTimer / 5f;
                break;
            default:
                break;
        }
        percentComplete = Mathf.Clamp(percentComplete, 0, 1f);

        playerController.MyUpdatePowerup(powerupState, percentComplete);
        updateBackground();
        appendLevel();
        updatePowerupCollisions();
        removeOffscreenColumns();
        updateTimeScale();
        updateScore();
        cameraController.MyUpdatePowerup(powerupState, percentComplete);

        // When a phase completes, the timer restarts and the next phase begins. The end of flying
        // calls PlayerPowerupEnd, which returns the game to Running.
        if (percentComplete >= 1f) {
            powerupTimer = 0f;
            incrementPowerupSubstate(powerupState);
        }
    }

    private void incrementPowerupSubstate(PowerupSubstate current) {
        switch (current) {
            case PowerupSubstate.PowerupZoomIn:
                powerupState = PowerupSubstate.PowerupZoomOut;
                playerController.PowerupGo();
                break;
            case PowerupSubstate.PowerupZoomOut:
                Debug.Log("powerup substate zoom out. REaltImeSinceSTartup: " + Time.realtimeSinceStartup);
                powerupState = PowerupSubstate.PowerupFlying;
                
                break;
            case PowerupSubstate.PowerupFlying:
                powerupState = PowerupSubstate.None;
                PlayerPowerupEnd();
                break;
            default:
                break;
        }
    }

    private void updateBackground() {
        backgroundManager.MyUpdate(Time.deltaTime);
        // The background camera gets unscaled time, so it is not sped up with the game.
        backgroundCameraController.MyUpdate(Time.unscaledDeltaTime);
    }

    private void checkCollisions() {
        // Collecting a star calls PlayerPowerup, which switches the state to Powerup. The
        // remaining Running steps still run for that frame.
        levelManager.CheckPowerupCollisions(playerController);
    }
    
    /// <summary>
    /// Checks if the player is offscreen. Transitions to pregame over if so.
    /// </summary>
    private void checkPlayerOffscreen() {
        Vector3 playerPos = playerController.transform.position;
        bool isOffscreen = cameraController.IsOffscreen(playerPos);

        // GameOptions.INVINCIBLE skips the whole game-over path. Otherwise the player is hidden,
        // the highscore is raised in gameData if beaten, and the PreGameOver fade starts.
        if (isOffscreen && !GameOptions.INVINCIBLE) {
            playerController.Hide();

            // check if highscore was exceeded
            if (currentScore > DataManager.Instance.gameData.Highscore) {
                DataManager.Instance.gameData.Highscore = currentScore;
            }
            transitionToPregameOver();
        }
    }

    private void updatePowerupCollisions() {
        // Walls are broken only while the player reports being in its powerup state.
        if (playerController.IsPowerupState()) {
            // get collisions between walls and player
            levelManager.CheckPowerupWallCollisions(playerController);
        }
    }
    
    /// <summary>
    /// All columns that are more than the threshold are removed from the level.
    /// </summary>
    private void removeOffscreenColumns() {
        // A column is removed once its position is more than one screen width left of the camera's
        // x.
        levelManager.RemoveOffscreenColumns(cameraController.transform.position.x - Screen.width);
    }
    
    /// <summary>
    /// Updates the time scale.
    /// </summary>
    private void updateTimeScale() {
        // The speed score discounts powerups. A distance score of 250 with one powerup gives 150,
        // which gives timeScale 1 + 0.5 + 50/600 ≈ 1.583.
        int score = getScore(playerController.transform.position.x);
        
        // powerups are faster. don't want it to count the same as a regular jump.
        score -= powerupCounter * 100;
        score = Mathf.Max(score, 0);
        
        float timeScale = getTimeScale(score);
        Time.timeScale = timeScale;
    }

    private float getTimeScale(int score) {
        float timeScale = 1f;

        // game gets faster every 100 score
        timeScale = 1f + (Mathf.Clamp(score, 0, 100) / (200f))
            + (Mathf.Clamp(score - 100, 0, 200) / (600f))
            + (Mathf.Clamp(score - 300, 0, 400) / 800f)
            + (Mathf.Clamp(score - 700, 0, 2000) / 1200f);

        timeScale = Mathf.Max(timeScale, 1f);

        return timeScale;
    }
    
    private void updateScore() {
        currentScore = getScore(playerController.transform.position.x);

        // With an existing highscore, the celebration fires when it is beaten. With none, it fires
        // at 30 points. highscorePassed limits it to once per scene load.
        if ((currentScore > DataManager.Instance.gameData.Highscore && DataManager.Instance.gameData.Highscore > 0)
            || (currentScore >= 30 && DataManager.Instance.gameData.Highscore <= 0)) {
            if (!highscorePassed) {
                scoreTextManager.SetHighscore();
                playFireworks = true;
                highscorePassed = true;
            }
        }
        scoreTextManager.SetScore(currentScore);
    }

    private void checkFireworksQueue() {
        // Six fireworks are spread from the player's x up to 1.2 screen widths ahead, at different
        // heights with start delays of 0–2. The flag is then cleared so they fire only once.
        if (playFireworks) {
            FireworksController firework1 = PrefabManager.Instance.GetFireworksController();
            firework1.Init(new Vector3(playerController.transform.position.x,
                1500f), 0f);
            
            FireworksController firework2 = PrefabManager.Instance.GetFireworksController();
            firework2.Init(new Vector3(playerController.transform.position.x + Screen.width * 0.22f,
                1800f), 0.7f);
            
            FireworksController firework3 = PrefabManager.Instance.GetFireworksController();
            firework3.Init(new Vector3(playerController.transform.position.x + Screen.width / 3f,
                1350f), 0.5f);
            
            FireworksController firework4 = PrefabManager.Instance.GetFireworksController();
            firework4.Init(new Vector3(playerController.transform.position.x + Screen.width * 0.6f,
                1200f), 1f);
            
            FireworksController firework5 = PrefabManager.Instance.GetFireworksController();
            firework5.Init(new Vector3(playerController.transform.position.x + Screen.width,
                1550f), 1.5f);
            
            FireworksController firework6 = PrefabManager.Instance.GetFireworksController();
            firework6.Init(new Vector3(playerController.transform.position.x + Screen.width * 1.2f,
                1300f), 2f);

            playFireworks = false;
            
            AudioManager.Instance.PlaySE(Audio.SE.se_best_score);
        }
    }
    
    
    /*
     * Getters
     */
    private int getScore(float xPosition) {
        // Distance past the start x, minus the tutorial offset, counts one point per 100 units and
        // never goes below 0. A player 2350 units past the start with no offset scores 23.
        return Mathf.Max((int)((xPosition - playerController.GetPlayerStartXPos() - tutorialScoreOffsetXDistance) / 100f), 0);
    }

    /*
     * End game
     */
    private void updatePreGameOver() {
        // Unscaled time keeps the fade at one real second whatever the current speed. The BGM
        // volume falls linearly, for example to 0.75 at 0.25 s, before game over.
        preGameOverTimer += Time.unscaledDeltaTime;
        cameraController.UpdatePreGameOver(preGameOverTimer / 1f);
        if (DataManager.Instance.gameData.SoundEnabled) {
            AudioManager.Instance.SetVolume((1f - (preGameOverTimer / 1f)), AudioManager.Type.BGM);
        }
        
        if (preGameOverTimer >= 1f) {
            transitionToGameOver();
        }
    }
    
    private void transitionToPregameOver() {
        // Triggers a haptic error notification when the player dies.
        TapticPlugin.TapticManager.Notification(TapticPlugin.NotificationFeedback.Error);
        preGameOverTimer = 0f;
        currentState = State.PreGameOver;
    }
    
    private void transitionToGameOver() {
        // On the first game over, speed returns to normal, the score is kept as firstScore, and
        // the continue screen opens.
        if (continueAvailable) {
            Time.timeScale = 1;
            firstScore = currentScore;
            ContinueCanvasController.Instance.Init();
            currentState = State.GameOver;
        }
        else {
            // The analytics event name joins the play-day string with a fixed suffix. It records
            // the final score and the score before the continue.
            string name = DataManager.Instance.GetPlayDayAsString(2) + "_2nd_result";
            AnalyticsManager.Instance.LogEvent(name,
                new AnalyticsParameter("total_score", currentScore),
                new AnalyticsParameter("first_score", firstScore),
                new AnalyticsParameter("retry", "false")
            );
            
            currentState = State.GameOver;

            // An interstitial is shown only when ads are enabled, enough time has passed since the
            // last one (the interval comes from remote config), and an ad is loaded.
            if (DataManager.Instance.gameData.AdsEnabled
            && MyAdManager.InterstitialTimer >= FirebaseRemoteConfig.Instance.GetLong("game_over_interstitial_interval")
            && AdManager.Instance.IsInterstitialAdLoaded(AdCategory.game_over_interstitial)) {
                AudioManager.Instance.Mute = true;
                
                // When the ad finishes, its timer resets and muting goes back to whatever the
                // sound setting requires.
                AdManager.Instance.ShowInterstitial(AdCategory.game_over_interstitial, (AdCategory arg1, bool arg2) => {
                    MyAdManager.InterstitialTimer = 0f;
                    AudioManager.Instance.Mute = !DataManager.Instance.gameData.SoundEnabled;
                });
                
                // The fade and scene load start straight away rather than waiting for the ad
                // callback.
                FadeCanvasController.Instance.FadeOut(() => {
                    UnityEngine.SceneManagement.SceneManager.LoadScene("MyTop");
                });
            } else {
                FadeCanvasController.Instance.FadeOut(() => {
                    // The BGM volume, faded to zero by updatePreGameOver, is set back to full here
                    // only when ads are enabled.
                    if (DataManager.Instance.gameData.AdsEnabled) {
                        AudioManager.Instance.SetVolume(1.0f, AudioManager.Type.BGM);
                    }
                    
                    UnityEngine.SceneManagement.SceneManager.LoadScene("MyTop");
                });
                
            }
        }
    }
    
    /*
     * Unity events
     */
    private void OnApplicationPause(bool pauseStatus) {
        // Data is saved on both pause and resume, because pauseStatus is not checked.
        DataManager.Instance.SaveData();
    }
    /*
     * Input
     */
    private void inputHandler(KeyCode key) {
        // Space jumps only while Running and not paused. R reloads the scene, 1 spawns
        // broken-block particles at the player, and P and O force a powerup to start or end in any
        // state.
        if (key == KeyCode.Space) {
            if (currentState == State.Running && !gamePaused) {
                playerController.Jump(false);
            }
        } else if (key == KeyCode.R) {
            ResetGame();
        } else if (key == KeyCode.Alpha1) {
            BrokenBlockParticleController blocks = PrefabManager.Instance.GetBrokenBlocksParticle();
            blocks.Init(playerController.gameObject.transform.position, 
                BackgroundManager.Instance.GetCurrentBackground());
        } else if (key == KeyCode.P) {
            PlayerPowerup();
        } else if (key == KeyCode.O) {
            PlayerPowerupEnd();
        }
    }
    
    private void touchEvent() {
        // A touch jumps only in Running and not while paused. Tutorial jumps go through
        // TutorialJump instead.
        if (currentState == State.Running && !gamePaused) {
            playerController.Jump(false);
        }
    }

    private void pauseHandler() {
        // Pausing is allowed only in Running or Powerup. Setting timeScale to 0 freezes scaled
        // time, and gamePaused makes Update return early.
        if (currentState == State.Powerup || currentState == State.Running) {
            gamePaused = true;
            Time.timeScale = 0f;
            PauseManager.Instance.ShowPauseCanvas();
            PauseManager.Instance.HidePauseButton();
            if (DataManager.Instance.gameData.SoundEnabled) {
                AudioManager.Instance.PauseBGM();
            }
        }
    }

    private void resumeHandler() {
        // Resume sets timeScale to 1. The next Running frame's updateTimeScale then restores the
        // score-based speed.
        gamePaused = false;
        PauseManager.Instance.HidePauseCanvas();
        PauseManager.Instance.ShowPauseButton();
        Time.timeScale = 1f;
        if (DataManager.Instance.gameData.SoundEnabled) {
            AudioManager.Instance.ResumeBGM();
        }
    }
    
    public void ContinueGame() {
        // Using the continue places the player half of MyScreen.Width left of the camera centre,
        // at camera height, then starts a regular powerup.
        continueAvailable = false;
        // Move player right to fill screen once
        playerController.transform.position = new Vector3(cameraController.transform.position.x - MyScreen.Width / 2,
            cameraController.transform.position.y, 0f);
        
        
        currentState = State.Running;

        PlayerPowerup();
    }

    public void PlayerPowerup(bool instantPowerup = false) {
        powerupCounter++;
        
        // The powerup ends 11500 units ahead. LevelManager uses that point to generate the ending
        // pattern and to push back the next star.
        float endPowerupLocation = playerController.transform.position.x + 11500f;
        levelManager.SetEndPowerupPosition(new Vector2(endPowerupLocation,
            playerController.transform.position.y));
        
        playerController.Powerup(endPowerupLocation, instantPowerup);
        cameraController.SetPowerup(instantPowerup, playerController.transform.position);
        // An instant powerup skips both zoom phases and starts in PowerupFlying.
        powerupState = instantPowerup ? PowerupSubstate.PowerupFlying : PowerupSubstate.PowerupZoomIn;
        powerupTimer = 0f;
        currentState = State.Powerup;
        TapticPlugin.TapticManager.Notification(TapticPlugin.NotificationFeedback.Warning);
        AudioManager.Instance.PlaySE(Audio.SE.se_get_star);
    }

    public void PlayerPowerupEnd() {
        backgroundManager.StopPowerupStars();
        cameraController.SetFadeInBackground(false);
        playerController.EndPowerup();
        powerupState = PowerupSubstate.None;
        currentState = State.Running;
    }
    
    public void SetTutorialPaused(bool paused) {
        tutorialPaused = paused;
        // The tutorial pause freezes scaled time as well as setting the flag that stops Update.
        Time.timeScale = paused ? 0 : 1;
    }
    
    /*
     * Tutorial
     */
    public void TutorialFinished() {
        // The score baseline is set 500 units past where the tutorial ended. The state becomes
        // Running and completion is saved.
        tutorialScoreOffsetXDistance = playerController.transform.position.x + 500f;
        currentState = State.Running;
        DataManager.Instance.gameData.TutorialCompleted = true;
        DataManager.Instance.SaveData();
        PauseManager.Instance.ShowPauseButton();
    }

    public void TutorialJump() {
        playerController.Jump(true);
    }

    public int GetCurrentScore() {
        return currentScore;
    }

    public float GetPlayTime() {
        return playTimer;
    }
    
    public void ResetGame() {
        // Time.timeScale is global and survives scene loads, so it is reset before reloading.
        Time.timeScale = 1f;
        UnityEngine.SceneManagement.SceneManager.LoadScene("MyGame");
    }
    
    public void TogglePowerup() {
        
        // Chooses between starting and ending a powerup based on the player's current powerup
        // state.
        if (playerController.IsPowerupState()) {
            PlayerPowerupEnd();
        } else {
            PlayerPowerup();
        }
    }
    public void HideContinueScreen() {
        ContinueCanvasController.Instance.Hide();
    }
}
