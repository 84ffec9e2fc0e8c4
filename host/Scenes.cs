// The host's part: the content of the game's two scenes and its prefabs, built in code as the
// scene files would hold them (objects, tags, components and serialized values).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using static SceneBuilding;

public static class Scenes
{
	// Assets shared by both scenes, as Unity shares them: one material for the frog.
	static readonly Material frogMaterial = new Material("Frog");
	static readonly Material waterMaterial = new Material("Water"), floatingMaterial = new Material("Floating"),
		foamMaterial = new Material("Foam"), batterySaverMaterial = new Material("Battery Saver"), cubeMaterial = new Material("Cube");
	static readonly Sprite arrowSprite = new Sprite("Arrow"), jumpSprite = new Sprite("Jump"), rewindSprite = new Sprite("Rewind"), uturnSprite = new Sprite("U-turn"),
		teleportSprite = new Sprite("Teleport"), soundOnSprite = new Sprite("Sound On"), soundOffSprite = new Sprite("Sound Off"),
		groupStartedSprite = new Sprite("Group Started"), groupNotStartedSprite = new Sprite("Group Not Started"), groupClearedSprite = new Sprite("Group Cleared");

	public static string LevelsFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Levels.txt");

	public static void Build(int index)
	{
		if(index == 0) MainMenu();
		else Level();
	}

	static GameObject CubePrefab()
	{
		GameObject cube = Obj("Cube", null, "Cube");
		Animator(cube, silent: true);
		MeshRenderer renderer = cube.AddComponent<MeshRenderer>();
		renderer.material = cubeMaterial;
		MeshRenderer foam = Obj("Foam", cube.transform).AddComponent<MeshRenderer>();
		foam.material = foamMaterial;
		Add<Cube>(cube, "cubeRenderer", renderer, "foamRenderer", foam);
		SpriteRenderer top = Obj("Top", cube.transform).AddComponent<SpriteRenderer>();

		GameObject canvas = Obj("Instructions Canvas", cube.transform);
		Animator(canvas, silent: true);
		canvas.AddComponent<CanvasScaler>().enabled = false;
		Transform buttons = Obj("Buttons", canvas.transform, active: false).transform;
		Instruction instruction = Add<Instruction>(cube, "arrowSprite", arrowSprite, "jumpSprite", jumpSprite, "rewindSprite", rewindSprite, "uturnSprite", uturnSprite,
			"teleportSprite", teleportSprite, "instructionColor", new Color(1, 0.6f, 0.2f), "topSpriteRenderer", top, "instructionsCanvas", canvas);
		foreach(string direction in new[] { "Up", "Down", "Right", "Left" })
			Button(direction + " Button", buttons, instruction, "Set" + direction + "Instruction");
		SpriteRenderer jump = Obj("Sprite", Button("Jump Button", buttons, instruction, "SetJumpInstruction").transform).AddComponent<SpriteRenderer>();
		SpriteRenderer rewind = Obj("Sprite", Button("Rewind Button", buttons, instruction, "SetRewindInstruction").transform).AddComponent<SpriteRenderer>();
		SpriteRenderer remove = Obj("Sprite", Button("Remove Button", buttons, instruction, "RemoveInstruction").transform).AddComponent<SpriteRenderer>();
		Set(instruction, "jumpButtonSprite", jump, "rewindButtonSprite", rewind, "noInstructionButtonSprite", remove);
		return MarkAsset(cube);
	}

	static LevelPanelUI LevelPanel(string name, Transform parent)
	{
		GameObject panel = Obj(name, parent);
		Animator(panel, silent: true);
		Transform t = panel.transform;
		LevelPanelUI ui = Add<LevelPanelUI>(panel,
			"levelTitleText", Text(name + " Title", t), "levelAuthorText", Text(name + " Author", t),
			"teleportImage", Image("Teleport", t), "jumpImage", Image("Jump", t), "fallingCubeImage", Image("Falling Cube", t), "rewindImage", Image("Rewind", t),
			"waterBackground", Image("Water", t), "waterLilyLittleImage", Image("Little Lily", t), "waterLilyLargeImage", Image("Large Lily", t),
			"cubeStartImage", Image("Start Cube", t), "cubeEndImage", Image("End Cube", t),
			"cubeImages", new List<Image> { Image("Cube", t) }, "fallingCubeImages", new List<Image> { Image("Falling Cube Image", t) },
			"teleportersImages", new List<Image> { Image("Teleporter", t) },
			"backgroundImage", Image("Background", t), "roundBackground", Image("Round Background", t),
			"levelClearedColor", new Color(0.55f, 0.8f, 0.3f), "levelLockedColor", new Color(0.5f, 0.5f, 0.5f),
			"levelUnlockedColor", new Color(0.2f, 0.4f, 0.6f), "levelUnlockedWaterColor", new Color(0.3f, 0.7f, 0.9f));
		Set(ui, "deleteButton", Button(name + " Delete", t, ui, "DeleteButtonClicked"), "shareButton", Button(name + " Share", t, ui, "ShareButtonClicked"));
		Wire(panel, ui, "LoadLevel");
		return ui;
	}

	static PlayerMove Player(Transform parent)
	{
		GameObject player = Obj("Player", parent, "Player");
		GameObject model = Obj("Frog Model", player.transform);
		Animator modelAnimator = Animator(model, silent: true);
		SkinnedMeshRenderer skin = model.AddComponent<SkinnedMeshRenderer>();
		skin.material = skin.sharedMaterial = frogMaterial;
		Obj("Splash", player.transform, active: false).AddComponent<ParticleSystem>();
		player.AddComponent<PlayerRewind>();
		Add<PlayerJump>(player, "playerModelAnim", modelAnimator);
		return Add<PlayerMove>(player, "playerModelAnim", modelAnimator);
	}

	static Camera MainCamera()
	{
		GameObject camera = Obj("Main Camera", null, "MainCamera");
		camera.transform.localRotation = Quaternion.Euler(60, -14, 0);
		camera.transform.position = -8.5f * (camera.transform.rotation * Vector3.forward);
		Camera component = camera.AddComponent<Camera>();
		camera.AddComponent<LevelArea>();
		camera.AddComponent<CameraController>();
		return component;
	}

	static GameObject[] Environment()
	{
		Obj("Water", null, "Water").AddComponent<MeshRenderer>().material = waterMaterial;
		var lilies = new GameObject[2];
		for(int i = 0; i < 2; i++)
		{
			GameObject lily = Obj(i == 0 ? "Water Lily Large" : "Water Lily Little", null, new Vector3(i == 0 ? -2.5f : 3f, 0, i == 0 ? 2.5f : -1f), "WaterLily");
			lily.transform.localScale = (i == 0 ? 1.2f : 0.7f) * Vector3.one;
			GameObject pad = Obj("Pad", lily.transform);
			pad.transform.localRotation = Quaternion.Euler(8, 0, 0);
			pad.AddComponent<MeshRenderer>().material = floatingMaterial;
			Obj("Foam", lily.transform).AddComponent<MeshRenderer>().material = foamMaterial;
			lilies[i] = lily;
		}
		return lilies;
	}

	static InputManager Input(Transform parent)
	{
		GameObject input = Obj("Input Manager", parent);
		TrailRenderer trail = Obj("Trail", input.transform).AddComponent<TrailRenderer>();
		return Add<InputManager>(input, "drawTrajectoryTrail", trail);
	}

	static void Managers()
	{
		GameObject sound = Obj("Sound Manager");
		Func<string, bool, AudioSource> source = (clip, loop) =>
		{
			AudioSource s = sound.AddComponent<AudioSource>();
			s.clip = new AudioClip(clip);
			s.loop = loop;
			return s;
		};
		var fields = new List<object> { "musicSource", source("main menu theme", true), "wavesSource", source("waves", true), "effectsSource", source("effects", false) };
		foreach(string clip in new[] { "button", "levelIntro", "titleEntrance", "titleMovement", "instruction", "frog", "success", "failed",
			"shortJump", "longJump", "inWater", "teleportIn", "teleportOut", "rewind", "levelCreation" })
		{
			fields.Add(clip + "Clip");
			fields.Add(new AudioClip(clip));
		}
		Add<SoundManager>(sound, fields.ToArray());

		Add<IAPManager>(Obj("IAP Manager"), "colorPacksIDs", new[] { "color_pack_1", "color_pack_2", "color_pack_3" });
		GameObject rate = Obj("Rate Manager");
		Add<RateManager>(rate, "minLevelForPrompt", 3, "ratePanelAnimator", Animator(Obj("Rate Panel", rate.transform)));
		Add<BatteryModeManager>(Obj("Battery Mode Manager"), "normalWaterMaterial", waterMaterial, "normalFloatingMaterial", floatingMaterial,
			"normalFloatingFoamMaterial", foamMaterial, "batterySaverMaterial", batterySaverMaterial);
		Obj("Game Manager").AddComponent<GameManager>();
	}

	static void MainMenu()
	{
		Managers();
		Camera camera = MainCamera();
		GameObject[] lilies = Environment();

		// The background level that plays by itself
		GameObject background = Obj("Background Level And Canvas");
		GameObject cubePrefab = CubePrefab();
		Transform cubes = Obj("Cubes", background.transform).transform;
		var layout = new[] { new { x = 0, z = 0, i = CubeInstruction.None }, new { x = 0, z = 1, i = CubeInstruction.Right },
			new { x = 1, z = 1, i = CubeInstruction.None }, new { x = 2, z = 1, i = CubeInstruction.Up }, new { x = 2, z = 2, i = CubeInstruction.None } };
		foreach(var c in layout)
		{
			GameObject cube = UnityEngine.Object.Instantiate(cubePrefab);
			cube.transform.SetParent(cubes, false);
			cube.transform.localPosition = new Vector3(c.x, 0, c.z);
			Set(cube.GetComponent<Cube>(), "isStart", c == layout[0], "isEnd", c == layout[layout.Length - 1]);
			cube.GetComponent<Instruction>().instruction = c.i;
		}
		PlayerMove player = Player(background.transform);
		Add<LevelManager>(Obj("Level Manager", background.transform), "cubePrefab", cubePrefab, "cubesParent", cubes, "player", player,
			"waterLilyLarge", lilies[0], "waterLilyLittle", lilies[1]);
		Input(background.transform);
		camera.GetComponent<LevelArea>().CalculateHullPointsCenterAndRadius();

		// The menus
		GameObject canvas = Obj("Main Canvas");
		GameObject mainMenu = Obj("Main Menu", canvas.transform);
		Animator mainMenuAnimator = Animator(mainMenu);
		Add<MainMenuTitlesSoundsManager>(mainMenu, "playOnPage", MainUIManager.Page.MainMenu);
		GameObject menus = Obj("Levels Menus", canvas.transform);
		Animator menusAnimator = Animator(menus);
		menus.AddComponent<RectMask2D>().enabled = false;
		Transform m = menus.transform;
		Add<MainUIManager>(canvas, "mainMenuAnimator", mainMenuAnimator, "levelsMenusAnimator", menusAnimator,
			"scanFailedAdditionalCommentText", Text("Scan Failed Comment", m), "batterySaverMode", Text("Battery Saver Button", m),
			"backgroundLevelAndCanvas", background, "soundOnColor", Color.white, "soundOffColor", new Color(1, 1, 1, 0.4f),
			"soundOnSprite", soundOnSprite, "soundOffSprite", soundOffSprite, "soundSpriteImage", Image("Sound Button", m));

		// Standard levels: two groups, three level panels
		Transform standard = Obj("Standard Levels", m).transform;
		var groups = new LevelsGroupPanelUI[2];
		for(int g = 0; g < groups.Length; g++)
		{
			GameObject group = Obj("Group " + (g + 1), standard);
			groups[g] = Add<LevelsGroupPanelUI>(group, "groupNumber", g + 1, "started", groupStartedSprite, "notStarted", groupNotStartedSprite,
				"allLevelsCleared", groupClearedSprite, "background", Image("Group " + (g + 1) + " Background", group.transform),
				"selected", Image("Group " + (g + 1) + " Selected", group.transform));
			Wire(group, groups[g], "SetGroupSelected");
		}
		var levelPanels = new[] { LevelPanel("Level 1", standard), LevelPanel("Level 2", standard), LevelPanel("Level 3", standard) };

		// Created and scanned levels, and their panels
		Transform createOrScan = Obj("Create Or Scan Levels", m).transform;
		GameObject newLevel = Obj("New Level", createOrScan);
		Transform createOrScanLevels = Obj("Levels", createOrScan).transform;
		LevelPanelUI deletePanel = LevelPanel("Delete Level Panel", m), sharePanel = LevelPanel("Share Level Panel", m), scannedPanel = LevelPanel("Scanned Level Panel", m);
		RawImage qrCode = Obj("Share QR Code", sharePanel.transform).AddComponent<RawImage>();

		// Shop
		GameObject shop = Obj("Shop", m);
		var packs = new ColorPack[3];
		for(int p = 0; p < packs.Length; p++)
		{
			GameObject pack = Obj("Color Pack " + (p + 1), shop.transform);
			var images = new Image[4];
			for(int c = 0; c < images.Length; c++)
				images[c] = Image("Color " + (c + 1), pack.transform, new Color(0.2f * (p + 1), 0.25f * c, 1 - 0.2f * (p + 1)));
			Text unlock = Text("Color Pack " + (p + 1) + " Unlock", pack.transform);
			packs[p] = Add<ColorPack>(pack, "googlePlayID", "color_pack_" + (p + 1), "colorsImages", images, "border", Image("Border", pack.transform), "unlockText", unlock);
			Wire(unlock.gameObject, packs[p], "UnlockColors");
		}
		Text unlockAll = Text("Unlock All", shop.transform);
		Image defaultColor = Image("Default Color", shop.transform);
		ShopUIManager shopUI = Add<ShopUIManager>(shop, "filmingFrogForShop", Obj("Filming Frog For Shop", shop.transform), "shopUnlockAllText", unlockAll,
			"defaultColorImage", defaultColor, "colorPacks", packs);
		Set(shopUI, "shopColorsLockedColor", new Color(0.9f, 0.5f, 0.1f), "shopColorsUnlockedColor", new Color(0.3f, 0.8f, 0.3f), "shopNonInitializedColor", new Color(0.6f, 0.6f, 0.6f));
		Wire(unlockAll.gameObject, shopUI, "UnlockAllColors");
		Wire(defaultColor.gameObject, shopUI, "ResetPlayerColor");

		GameObject info = Obj("Levels Info Manager");
		LevelsInfoManager levelsInfo = Add<LevelsInfoManager>(info, "standardLevelsFile", new TextAsset("Levels", File.ReadAllText(LevelsFile)),
			"levelsGroupPanels", groups, "standardLevelPanels", levelPanels, "createOrScanLevelsParent", createOrScanLevels,
			"levelPanelPrefab", MarkAsset(LevelPanel("Level Panel", null).gameObject), "createNewLevelButton", newLevel,
			"deleteLevelPanel", deletePanel, "shareLevelPanel", sharePanel, "scannedLevelPanel", scannedPanel, "shareLevelQRCodeImage", qrCode);
		Wire(newLevel, canvas.GetComponent<MainUIManager>(), "CreateNewLevelButtonClicked");

		Obj("Android Activities").AddComponent<AndroidActivities>();
		Obj("FPS Display").AddComponent<FPSDisplay>();
	}

	static void Level()
	{
		Camera camera = MainCamera();
		GameObject[] lilies = Environment();
		GameObject cubePrefab = CubePrefab();

		GameObject level = Obj("Level");
		GameObject startCube = UnityEngine.Object.Instantiate(cubePrefab);
		startCube.name = "Start Cube";
		startCube.transform.SetParent(level.transform, false);
		Set(startCube.GetComponent<Cube>(), "isStart", true);
		Transform cubes = Obj("Cubes", level.transform).transform;
		PlayerMove player = Player(null);
		Add<LevelManager>(Obj("Level Manager"), "cubePrefab", cubePrefab, "cubesParent", cubes, "player", player,
			"waterLilyLarge", lilies[0], "waterLilyLittle", lilies[1]);
		Input(null);

		// The level's UI
		GameObject levelUI = Obj("Level UI");
		Animator levelUIAnimator = Animator(levelUI);
		Transform u = levelUI.transform;
		Text title = Text("Level Title", u), author = Text("Level Author", u);
		title.gameObject.AddComponent<InputField>();
		author.gameObject.AddComponent<InputField>();
		LevelUIManager levelUIManager = Add<LevelUIManager>(levelUI, "upperText", Text("Upper Text", u), "shareButton", Image("Share Button", u),
			"levelTitleText", title, "levelAuthorText", author, "byText", Text("By", u, "BY"),
			"upperTextPositiveColor", new Color(0.3f, 0.8f, 0.3f), "upperTextNegativeColor", new Color(0.9f, 0.3f, 0.2f));
		// Shown once a created level is solved
		Wire(levelUIManager.GetComponentInChildren<Image>().gameObject, levelUIManager, "ShareLevel").gameObject.SetActive(false);

		// The editor: its UI first, since the editor shows its counters when it wakes
		GameObject editorUI = Obj("Level Editor UI");
		Animator editorUIAnimator = Animator(editorUI);
		editorUI.AddComponent<RectMask2D>().enabled = false;
		Transform e = editorUI.transform;
		Image shareBackground = Image("Share Panel Background", e);
		shareBackground.enabled = false;
		// What the share panel's animation does with its background
		editorUIAnimator.BoolChanged = (parameter, value) => { if(parameter == "ShareLevelVisible") shareBackground.enabled = value; };
		LevelPanelUI sharePanel = LevelPanel("Share Level Panel", e);
		Add<LevelEditorUIManager>(editorUI, "teleportersNumberText", Text("Teleporters Left", e), "cubesNumberText", Text("Cubes Left", e),
			"fallingCubesNumberText", Text("Falling Cubes Left", e), "shareLevelPanelBackground", shareBackground, "shareLevelPanelUI", sharePanel,
			"qrCodeImage", Obj("Share QR Code", sharePanel.transform).AddComponent<RawImage>(), "levelUIcanvasAnimator", levelUIAnimator);

		GameObject editor = Obj("Level Editor");
		GameObject grid = Obj("Grid", editor.transform, new Vector3(0, 0, 2));
		grid.transform.localScale = new Vector3(11, 11, 1);
		grid.AddComponent<MeshRenderer>();
		Animator(grid);
		Add<LevelEditorManager>(editor, "cubesParent", cubes);

		Add<TeleportsColorizer>(Obj("Teleports Colorizer"), "colors", new[] { new Color(0.9f, 0.2f, 0.2f), new Color(0.2f, 0.5f, 0.9f),
			new Color(0.95f, 0.8f, 0.1f), new Color(0.6f, 0.3f, 0.8f), new Color(0.1f, 0.8f, 0.7f) });
		Obj("FPS Display").AddComponent<FPSDisplay>();
	}
}
