/*
 * Builds the MyGame scene in code: it creates each object, adds the game's components and fills
 * the public fields they read. Build makes the cameras and the runner first. It then calls
 * BuildPrefabs for the templates that PrefabManager holds, and after that the managers and UI
 * screens. GameManager comes last and is handed objects made before it. Theme and RandomLayer
 * produce the background ScriptableObjects. Make, Text, Button and Blank are the small factories
 * that every step goes through.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The MyGame scene as the editor wires it: each object and the fields that the game's scripts read.
/// Art is blank placeholders; prefabs are kept out of the scene, most of them inactive.
/// </summary>
public static class MyGameScene
{
	/// <summary>
	/// Alias for Constants.BLOCK_WIDTH, used for every block sprite's size and for the runner's
	/// start height.
	/// </summary>
	private const float BLOCK = Constants.BLOCK_WIDTH;

	/// <summary>
	/// Runner x where the tutorial level (src/Resources/TutorialLevel.txt) asks for a jump: before the
	/// two-block step at column 14 (x -115) and before the one-block step at column 21 (x 690).
	/// </summary>
	public static readonly float[] TutorialJumpPositions = { -300f, 480f };

	/// <summary>
	/// Registered under the name MyGame in Shell.Boot; every object sits at the scene root unless a
	/// parent is passed to Make.
	/// </summary>
	public static void Build()
	{
		// Both are only added, not configured; InputManager is what TutorialManager subscribes to
		// in its Init.
		Make("EventSystem").AddComponent<EventSystem>();
		Make("InputManager").AddComponent<InputManager>();

		GameObject backgroundCameraObject = Make("BackgroundCamera");
		backgroundCameraObject.transform.position = new Vector3(0, 960, -10);
		// Same pose as the main camera (y 960, orthographic size 940), and since the size is half
		// the view height, both show world y 20 to 1900.
		backgroundCameraObject.AddComponent<Camera>().orthographicSize = 940;
		// Kept in a local because CameraController and GameManager are both handed this same
		// controller.
		BackgroundCameraController backgroundCamera = backgroundCameraObject.AddComponent<BackgroundCameraController>();

		// The runner, with its sprite and animators on children so that spins and after-images follow it.
		GameObject runner = Make("Runner");
		// Start height is four block widths plus 97.5 units, at x 0.
		runner.transform.position = new Vector3(0, 4 * BLOCK + 57.5f + 40f, 0);
		PlayerController player = runner.AddComponent<PlayerController>();
		player.PlayerSprite = Make("PlayerSprite", runner.transform).AddComponent<SpriteRenderer>();
		// The animator sits on the sprite's own object, while TripleJump gets a separate child
		// with its own animator.
		player.PlayerAnimator = player.PlayerSprite.gameObject.AddComponent<Animator>();
		player.TripleJumpAnimator = Make("TripleJump", runner.transform).AddComponent<Animator>();
		player.WalkingSprites = new[] { Blank("walk_0", 80, 80), Blank("walk_1", 80, 80) };
		// Both fields refer to the same two-element array, so a change to an element through one
		// field shows through the other.
		player.RealSprites = player.WalkingSprites;
		player.Jumping = Blank("jump", 80, 80);
		player.Spinning = Blank("spin", 80, 80);
		player.PlayerSprite.sprite = player.WalkingSprites[0];

		GameObject mainCameraObject = Make("MainCamera");
		// The tag is how Camera.main finds this camera, which Shell's show command reads.
		mainCameraObject.tag = "MainCamera";
		mainCameraObject.transform.position = new Vector3(0, 960, -10);
		mainCameraObject.AddComponent<Camera>().orthographicSize = 940;
		CameraController cameraController = mainCameraObject.AddComponent<CameraController>();
		cameraController.PlayerTransform = runner.transform;
		cameraController.backgroundCameraController = backgroundCamera;
		// Made inactive as a child of the main camera, so it moves with it; the sprite's 1880-unit
		// height is twice the orthographic size of 940, the full view height.
		GameObject fadeInBackground = Make("FadeInBackground", mainCameraObject.transform, false);
		fadeInBackground.AddComponent<SpriteRenderer>().sprite = Blank("powerup_background", 3400, 1880);
		cameraController.FadeInBackground = fadeInBackground;

		BuildPrefabs();

		LevelManager levelManager = Make("LevelManager").AddComponent<LevelManager>();
		// Empty parent that LevelManager is given for the blocks it places.
		levelManager.BlocksParent = Make("Blocks").transform;

		BackgroundManager backgroundManager = Make("BackgroundManager").AddComponent<BackgroundManager>();
		// One Background per BackgroundType value, in the order of their numeric values, each
		// built by Theme.
		backgroundManager.AllBackgrounds = System.Enum.GetValues(typeof(BackgroundType)).Cast<BackgroundType>().Select(Theme).ToArray();
		// One random layer of 40 by 40 sprites spread over y 0 to 1880, with gaps of 40 to 200,
		// speed 0.1 and sort layer -1; unlike the themes it belongs to no BackgroundType.
		backgroundManager.PowerupStars = RandomLayer("powerup_star", 40, 40, 0, 1880, 40, 200, 0.1f, -1);

		// The game's screens.
		ScoreTextManager scoreTextManager = Make("ScoreCanvas").AddComponent<ScoreTextManager>();
		scoreTextManager.ScoreText = Text("ScoreText", "0", scoreTextManager.transform);
		// Made inactive; SetHighscore is what turns it on.
		scoreTextManager.NewBestLabel = Text("NewBestLabel", "New best!", scoreTextManager.transform, false).gameObject;

		PauseManager pauseManager = Make("PauseManager").AddComponent<PauseManager>();
		pauseManager.PauseButton = Button("PauseButton", pauseManager.transform);
		// Inactive, with the Paused text and the resume button inside it, so ShowPauseCanvas
		// reveals both at once.
		pauseManager.PauseCanvas = Make("PauseCanvas", pauseManager.transform, false);
		Text("PauseText", "Paused", pauseManager.PauseCanvas.transform);
		pauseManager.ResumeButton = Button("ResumeButton", pauseManager.PauseCanvas.transform);

		TutorialManager tutorialManager = Make("TutorialManager").AddComponent<TutorialManager>();
		tutorialManager.Player = player;
		// Starts hidden; TutorialManager shows it at each jump point and hides it on the jump.
		tutorialManager.Hint = Text("TutorialHint", "Tap to jump!", tutorialManager.transform, false).gameObject;
		// The same array object as the public static field, so both read the same two positions.
		tutorialManager.JumpPositions = TutorialJumpPositions;

		ContinueCanvasController continueCanvas = Make("ContinueCanvasController").AddComponent<ContinueCanvasController>();
		// Inactive until ContinueCanvasController.Init; its text and both buttons live under it
		// and share its visibility.
		continueCanvas.Canvas = Make("ContinueCanvas", continueCanvas.transform, false);
		Text("ContinueText", "Continue?", continueCanvas.Canvas.transform);
		continueCanvas.ContinueButton = Button("ContinueButton", continueCanvas.Canvas.transform);
		continueCanvas.EndButton = Button("EndButton", continueCanvas.Canvas.transform);

		FadeCanvasController fadeCanvas = Make("FadeCanvas").AddComponent<FadeCanvasController>();
		// Starts inactive; FadeOut sets it transparent, activates it and then raises its alpha.
		fadeCanvas.FadeImage = Make("FadeImage", fadeCanvas.transform, false).AddComponent<Image>();

		Make("MyAdManager").AddComponent<MyAdManager>();

		// Every object handed to GameManager below is made above; the tutorial level text is
		// loaded from Resources by the name TutorialLevel.
		GameManager gameManager = Make("GameManager").AddComponent<GameManager>();
		gameManager.levelManager = levelManager;
		gameManager.playerController = player;
		gameManager.cameraController = cameraController;
		gameManager.backgroundManager = backgroundManager;
		gameManager.scoreTextManager = scoreTextManager;
		gameManager.tutorialManager = tutorialManager;
		gameManager.backgroundCameraController = backgroundCamera;
		gameManager.TutorialLevel = Resources.Load<TextAsset>("TutorialLevel");
	}

	/// <summary>
	/// Makes PrefabManager and the templates it hands out: each is a root object made inactive,
	/// except RandomGroup, and each is then passed to Engine.MakePrefab.
	/// </summary>
	private static void BuildPrefabs()
	{
		PrefabManager prefabs = Make("PrefabManager").AddComponent<PrefabManager>();

		// Inactive root object; BlockController gets one sprite per theme, each a square BLOCK
		// units wide.
		GameObject block = Make("Block", null, false);
		block.AddComponent<SpriteRenderer>();
		BlockController blockController = block.AddComponent<BlockController>();
		blockController.MountainBlock = Blank("block_mountain", BLOCK, BLOCK);
		blockController.DesertBlock = Blank("block_desert", BLOCK, BLOCK);
		blockController.SnowMountainBlock = Blank("block_snow_mountain", BLOCK, BLOCK);
		blockController.CaveBlock = Blank("block_cave", BLOCK, BLOCK);
		blockController.BeachBlock = Blank("block_beach", BLOCK, BLOCK);
		prefabs.BlockPrefab = block;

		// Two child renderers are the template's only content; no sprites are set on them here.
		RepeatingGroupController repeating = Make("RepeatingGroup", null, false).AddComponent<RepeatingGroupController>();
		repeating.Sprite1 = Make("Sprite1", repeating.transform).AddComponent<SpriteRenderer>();
		repeating.Sprite2 = Make("Sprite2", repeating.transform).AddComponent<SpriteRenderer>();
		prefabs.RepeatingGroupPrefab = repeating;

		// Active, since its Init does not activate the copy that holds the layer's sprites.
		RandomGroupController random = Make("RandomGroup").AddComponent<RandomGroupController>();
		// The sprite template is its own inactive root object, not a child of RandomGroup, and is
		// made a prefab separately below.
		random.SpritePrefab = Make("BackgroundSprite", null, false).AddComponent<SpriteRenderer>();
		prefabs.RandomGroupPrefab = random;

		GameObject star = Make("Star", null, false);
		star.AddComponent<SpriteRenderer>().sprite = Blank("star", 100, 100);
		prefabs.StarPrefab = star.AddComponent<StarController>();

		GameObject particles = Make("BrokenBlocks", null, false);
		particles.AddComponent<Renderer>();
		BrokenBlockParticleController particleController = particles.AddComponent<BrokenBlockParticleController>();
		// The materials carry only names, one per theme, as with the block sprites.
		particleController.MountainMaterial = new Material("particles_mountain");
		particleController.DesertMaterial = new Material("particles_desert");
		particleController.SnowMountainMaterial = new Material("particles_snow_mountain");
		particleController.CaveMaterial = new Material("particles_cave");
		particleController.BeachMaterial = new Material("particles_beach");
		prefabs.BrokenBlocksParticle = particleController;

		prefabs.HighscoreLinePrefab = Make("HighscoreLine", null, false).AddComponent<HighscoreLineController>();

		GameObject fireworks = Make("Fireworks", null, false);
		fireworks.AddComponent<Animator>();
		prefabs.FireworksPrefab = fireworks.AddComponent<FireworksController>();

		GameObject shadow = Make("ShadowImage", null, false);
		SpriteRenderer shadowSprite = shadow.AddComponent<SpriteRenderer>();
		shadowSprite.sprite = Blank("spin_shadow", 80, 80);
		ShadowImageController shadowController = shadow.AddComponent<ShadowImageController>();
		// Points the controller at the renderer on its own object, whose sprite is the 80 by 80
		// spin_shadow blank.
		shadowController.spriteRenderer = shadowSprite;
		prefabs.ShadowImagePrefab = shadowController;

		// Nine objects: every template stored in PrefabManager plus RandomGroup's sprite template;
		// the PrefabManager object itself stays in the scene.
		foreach (GameObject prefab in new[] { block, repeating.gameObject, random.gameObject, random.SpritePrefab.gameObject, star, particles, prefabs.HighscoreLinePrefab.gameObject, fireworks, shadow })
		{
			Engine.MakePrefab(prefab);
		}
	}

	/// <summary>One background theme: a far repeating layer, two random layers and its sky colours.</summary>
	private static Background Theme(BackgroundType type)
	{
		// The lower-case enum name prefixes every sprite name of the theme, e.g. a value Foo gives
		// foo, block_foo, foo_far and foo_cloud_0.
		string name = type.ToString().ToLowerInvariant();
		Background theme = ScriptableObject.CreateInstance<Background>();
		theme.name = name;
		theme.BGType = type;
		theme.SpriteBlock = Blank("block_" + name, BLOCK, BLOCK);
		// shade grows by 0.2 with each step of the enum's number: value 3 gives 0.6 and the
		// colours (0.4, 0.8, 1), (1, 0.6, 0.7) and (0.1, 0.1, 0.6), while value 0 keeps the base
		// colours.
		float shade = (int)type / 5f;
		theme.BackgroundColors = new[] { new Color(0.4f, 0.6f + shade / 3, 1f), new Color(1f, 0.6f, 0.4f + shade / 2), new Color(0.1f, 0.1f, 0.3f + shade / 2) };

		// One 2400 by 600 sprite at y 500 moving at 0.8, with sort layer -10, lower than the -8
		// and -6 of the theme's random layers.
		BackgroundRepeating far = ScriptableObject.CreateInstance<BackgroundRepeating>();
		far.Sprite = Blank(name + "_far", 2400, 600);
		far.YPosition = 500;
		far.Speed = 0.8f;
		far.SortLayer = -10;
		theme.RepeatingObjects = new[] { far };

		// Clouds are 300 by 150 at y 1300 to 1750 with gaps of 200 to 700; scenery is 200 by 300
		// at y 200 to 400 with gaps of 100 to 500.
		theme.RandomObjects = new[]
		{
			RandomLayer(name + "_cloud", 300, 150, 1300, 1750, 200, 700, 0.9f, -8),
			RandomLayer(name + "_scenery", 200, 300, 200, 400, 100, 500, 0.5f, -6)
		};
		return theme;
	}

	private static BackgroundRandom RandomLayer(string name, float width, float height, float minY, float maxY, float minGap, float maxGap, float speed, int sortLayer)
	{
		BackgroundRandom layer = ScriptableObject.CreateInstance<BackgroundRandom>();
		layer.name = name;
		// Each layer gets two sprites, the second half again as wide: a 300-wide cloud gives
		// widths 300 and 450.
		layer.SpriteArray = new[] { Blank(name + "_0", width, height), Blank(name + "_1", width * 1.5f, height) };
		layer.MinY = minY;
		layer.MaxY = maxY;
		layer.MinGap = minGap;
		layer.MaxGap = maxGap;
		layer.MoveSpeed = speed;
		layer.SortLayer = sortLayer;
		return layer;
	}

	/// <summary>
	/// A null parent leaves the object at the root; the active flag is set after parenting.
	/// </summary>
	private static GameObject Make(string name, Transform parent = null, bool active = true)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent);
		go.SetActive(active);
		return go;
	}

	private static TextMeshProUGUI Text(string name, string content, Transform parent, bool active = true)
	{
		TextMeshProUGUI text = Make(name, parent, active).AddComponent<TextMeshProUGUI>();
		text.text = content;
		return text;
	}

	private static Button Button(string name, Transform parent)
	{
		// The Image goes on the same object as the Button, and buttons are always made active.
		Button button = Make(name, parent).AddComponent<Button>();
		button.gameObject.AddComponent<Image>();
		return button;
	}

	private static Sprite Blank(string name, float width, float height)
	{
		return new Sprite(name, width, height);
	}
}
