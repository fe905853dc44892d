// The round scenes for four players and the prefabs they spawn, laid out as the scripts look
// them up. The canvas is in world space and fills the camera's view, as a camera-space canvas
// would: 1080 canvas units span the camera's 10 units of height.
using EvbeNia;
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static partial class Scenes
{
	static readonly Color[] PlayerColours = { new Color(0.2f, 0.8f, 0.2f), new Color(0.9f, 0.2f, 0.2f), new Color(0.2f, 0.4f, 0.9f), new Color(0.6f, 0.2f, 0.8f) };

	// The project's layer collision matrix: a base's or the door's trigger meets only the players'
	// deposit boxes.
	static void PhysicsSettings()
	{
		foreach (var layer in new[] { "Default", "Player", "Steal", "Item", "Base" })
		{
			Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Base"), LayerMask.NameToLayer(layer));
			Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Door"), LayerMask.NameToLayer(layer));
		}
		Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Door"), LayerMask.NameToLayer("Door"));
	}

	static void RoundPrefabs()
	{
		Host.Prefab("Prefabs/Gameplay/Item", () =>
		{
			var item = Obj("Item");
			item.layer = LayerMask.NameToLayer("Item");
			Add<SpriteRenderer>(item);
			Add<ItemPrefab>(item, "snitchAmbientAud", "event:/Items/SnitchAmbient", "snitchPickupAud", "event:/Items/SnitchPickup",
				"snitchScoreAud", "event:/Items/SnitchScore", "bombPickUpAud", "event:/Items/BombPickup", "bombExplosionAud", "event:/Items/BombExplosion",
				"bombCountdownAud", "event:/Items/BombCountdown", "bombSpawnAud", "event:/Items/BombSpawn", "chickenAud", "event:/Items/Chicken",
				"throwTrailoffAud", "event:/Items/ThrowTrailoff", "snitchAC", new RuntimeAnimatorController { name = "Snitch_AC" },
				"pickupAuds", new[] { "event:/Items/Heart", "event:/Items/Dummies", "event:/Items/Kittens", "event:/Items/Skull", "event:/Items/Idol", "event:/Items/Eyes" });
			Add<CircleCollider2D>(item, "radius", 0.4f, "isTrigger", true);
			return item;
		});
		Host.Prefab("Prefabs/VisualEffects/Explosion/Explosion(More)", () =>
		{
			var explosion = Obj("Explosion(More)");
			Add<Explode>(explosion);
			var effects = Obj("Effects", explosion);
			Particles("Fuse", effects);
			Particles("Blast", effects, loop: false, duration: 1);
			Particles("Smoke", effects, loop: false, duration: 1.5f);
			Add<Light>(Obj("ExplosionLight", explosion), "intensity", 7f, "enabled", false);
			return explosion;
		});
		Host.Prefab("Prefabs/Prefabs/AfterImage", () =>
		{
			var image = Obj("AfterImage");
			Add<SpriteRenderer>(image);
			Add<AfterImageScript>(image);
			return image;
		});
		Host.Prefab("Prefabs/UI/ScorePopUp", () =>
		{
			var popUp = UI("ScorePopUp", null);
			Add<Text>(popUp);
			Add<PopUp>(popUp, "colors", PlayerColours);
			return popUp;
		});
		Host.Prefab("Prefabs/VisualEffects/PointsBurst", () =>
		{
			var burst = Obj("PointsBurst");
			Add<PointsUI>(burst, "ambienceAud", "event:/UI/PointsAmbience", "impactAud", "event:/UI/PointsImpact");
			Add<RotatePointParticles>(Particles("Flight", burst).gameObject, "speed", 720f);
			Particles("Impact", burst, loop: false, duration: 0.5f);
			Add<TrailRenderer>(Obj("Trail", burst));
			return burst;
		});
		Host.Prefab("Prefabs/Gameplay/SpecialSpawnZone", () =>
		{
			var zone = Obj("SpecialSpawnZone");
			Add<SpriteRenderer>(zone);
			Add<TrailRenderer>(zone);
			Add<SpecialSpawnZone>(zone);
			Add<CircleCollider2D>(zone, "radius", 0.5f, "isTrigger", true);
			return zone;
		});
	}

	static ParticleSystem Particles(string name, GameObject parent, bool loop = true, float duration = 5)
	{
		var g = Obj(name, parent);
		var system = Add<ParticleSystem>(g, "loop", loop, "duration", duration, "emissionRate", 20f);
		Add<Renderer>(g);
		return system;
	}

	// The main camera, and the scene fade that every scene has.
	static GameObject Camera(bool roundCamera)
	{
		var camera = Obj("MainCamera");
		camera.tag = "MainCamera";
		camera.transform.localPosition = new Vector3(0, 0, -10);
		Add<Camera>(camera);
		Add<SceneFade>(Obj("SceneFade"), "fadeTexture", Texture("FadeTexture"));
		if (roundCamera)
		{
			Add<UnityStandardAssets.ImageEffects.Grayscale>(camera).enabled = false;
			Add<Camera>(Obj("SecondaryCamera", camera));
			Add<CameraFunctionality>(camera);
			Add<AspectUtility>(camera);
		}
		return camera;
	}

	// A round for four players. The bases stand at the given positions, player i beside base i.
	static void Round(Vector2[] bases, bool roundSystem, bool inLobby = false, bool tutorialPanel = true)
	{
		var master = Obj("GameMaster");
		Add<GameState>(master, "startCountdownAud", "event:/Music/Countdown", "gameMusicAud", "event:/Music/Game",
			"victoryChantAud", "event:/VO/VictoryChant", "victoryMusicAud", "event:/Music/Victory", "introAud", "event:/VO/Intro",
			"introWithTutorialAud", "event:/VO/IntroTutorial", "countdownSprites", Sprites("COUNTDOWN_3", "COUNTDOWN_2", "COUNTDOWN_1", "COUNTDOWN_GO"),
			"spawnBombsFromMultiplier", true, "inLobby", inLobby);
		Add<ControllerRumble>(master);
		Camera(true);

		var lights = Obj("Lights");
		Add<ChangeLightColour>(lights, "_potentialColours", PlayerColours);
		for (int i = 0; i < 3; i++) Add<Light>(Obj("Light" + i, lights, -6 + 6 * i, 0));

		var stage = Obj("StageRect");
		Obj("Top", stage, 0, 3.45f);
		Obj("BottomLeft", stage, -9.65f, -5.3f);
		Obj("Right", stage, 9.65f, 0);
		var walls = Obj("Walls");
		foreach (var (name, x, y, w, h) in new[] { ("WallTop", 0f, 4f, 21f, 1f), ("WallBottom", 0f, -5.8f, 21f, 1f), ("WallLeft", -10.2f, 0f, 1f, 12f), ("WallRight", 10.2f, 0f, 1f, 12f) })
		{
			var wall = Obj(name, walls, x, y);
			wall.layer = LayerMask.NameToLayer("Wall");
			Add<BoxCollider2D>(wall, "size", new Vector2(w, h));
		}

		var players = new PentagrabPlayer[4];
		for (int i = 0; i < 4; i++) players[i] = Player(i, bases[i] + new Vector2(bases[i].x < 0 ? 2.5f : -2.5f, 0));

		var canvas = UI("Canvas", null);
		canvas.transform.localScale = new Vector3(10f / 1080, 10f / 1080, 1);
		((RectTransform)canvas.transform).sizeDelta = new Vector2(1920, 1080);
		Add<Canvas>(canvas);
		var scores = UI("ScoreDisplays", canvas, 0, 500);
		var bar = UI("ScoreBarDisplay", canvas, 0, 460);
		((RectTransform)bar.transform).sizeDelta = new Vector2(800, 40);
		Add<Image>(bar);
		var multipliers = UI("MultiplierDisplays", canvas);
		var discs = UI("VictoryDiscs", canvas);
		var texts = UI("VictoryTexts", canvas);
		for (int i = 0; i < 4; i++)
		{
			Add<Text>(UI("Score" + i, scores, -300 + 200 * i, 0), "text", "0");
			// Each bar spans the strip by its anchors and is narrowed to its share by its size; it is
			// placed by its left edge.
			var part = (RectTransform)UI("Bar" + i, bar).transform;
			part.anchorMin = Vector2.zero;
			part.anchorMax = new Vector2(1, 1);
			part.sizeDelta = new Vector2(-600, 0);
			part.localPosition = new Vector3(-400 + 200 * i, 0, 0);
			Add<Image>(part.gameObject, "color", PlayerColours[i]);
			Add<Text>(UI("Multiplier" + i, multipliers, bases[i].x * 100, bases[i].y * 100 - 120), "text", "x1");
			Add<Image>(UI("VictoryDisc" + i, discs), "enabled", false, "color", PlayerColours[i]);
			var text = UI("VictoryText" + i, texts, -400, -200);
			Add<Image>(text, "enabled", false);
			Add<SlowScroll>(text);
		}
		Add<Text>(UI("Time", canvas, 0, 520), "text", "120");
		Add<Image>(UI("CountDownSprite", canvas));
		Add<Image>(UI("LoadingAnim", canvas));

		var popUp = Resources.Load("Prefabs/UI/ScorePopUp") as GameObject;
		var burst = Resources.Load("Prefabs/VisualEffects/PointsBurst") as GameObject;
		var basesParent = Obj("RitualBases");
		for (int i = 0; i < 4; i++) Base(i, basesParent, bases[i], players[i], popUp, burst);

		var zones = Obj("SpawnZones");
		float[] xs = { -3, 0, 3 };
		for (int i = 0; i < 6; i++)
		{
			var zone = Obj("SpawnZone" + i, zones, xs[i % 3], i < 3 ? 1 : -2.5f);
			Add<SpriteRenderer>(zone, "sprite", Sprite("SPAWNZONE"));
			Add<SpawnZone>(zone);
		}
		Add<SpawnItems>(Obj("ItemSpawner"));
		Add<ScoreUI>(Obj("ScoreUI"));

		var confetti = Obj("Confetti");
		Add<EndRoundConfetti>(confetti, "fireMat", new Material { name = "Fire" }, "fireTextures", new[] { Texture("FIRE_Green"), Texture("FIRE_Red"), Texture("FIRE_Blue"), Texture("FIRE_Purple") });
		for (int i = 0; i < 2; i++) Particles("Confetti" + i, confetti, loop: false, duration: 3);

		if (tutorialPanel) TutorialPanel(canvas);
		if (roundSystem)
			Add<RoundSystem>(Obj("RoundSystem"), "scenes", new[] { "(2) Catacombs", "Linear(Top-Bottom)Layout", "ScoreChart", "menuScene" });
	}

	static PentagrabPlayer Player(int number, Vector2 position)
	{
		var player = Obj("Player" + (number + 1), null, position.x, position.y);
		player.tag = "Player";
		player.layer = LayerMask.NameToLayer("Player");
		var id = Add<PentagrabPlayer>(player, "colour", (PlayerType)number, "number", number);
		Add<Movement>(player, "dashAud", "event:/Player/Dash", "stepAud", "event:/Player/Step");
		Add<ItemHandling>(player, "throwAud", "event:/Player/Throw", "stealAud", "event:/Player/Steal", "stunnedAud", "event:/Player/Stunned");
		Add<Animator>(player);
		Add<Rigidbody2D>(player, "isKinematic", true);
		Add<BoxCollider2D>(player, "size", new Vector2(1, 1.2f), "isTrigger", true);
		Add<BoxCollider2D>(player, "size", new Vector2(0.8f, 1f), "isTrigger", true);
		SpriteRenderer body = null;
		foreach (var part in SyrovanNames.BodyParts)
		{
			var sr = Add<SpriteRenderer>(Obj(part, player, 0, part == "Head" ? 0.4f : 0), "sortingOrder", 5);
			body ??= sr;
		}
		id.UpdateGraphics();
		var alerts = Obj("Alerts", player);
		foreach (var alert in new[] { "BAlert", "XAlert" })
		{
			var g = Obj(alert, alerts, alert == "BAlert" ? -0.4f : 0.4f, 1.2f);
			Add<SpriteRenderer>(g);
			Add<SpriteSwapper>(g, "sprites", Sprites(alert + "_Cooldown", alert + "_Ready"));
		}
		Add<BoxCollider2D>(Child("Deposit", player, "Deposit"), "size", new Vector2(1.2f, 1.2f), "isTrigger", true);
		Add<BoxCollider2D>(Child("StealBox", player, "Player"), "size", new Vector2(1.6f, 1.4f), "isTrigger", true);
		Add<BoxCollider2D>(Child("StealCollider", player, "Steal"), "size", new Vector2(1f, 1.2f), "isTrigger", true);
		Obj("ItemHold", player, 0, 0.9f);
		Add<SpriteRenderer>(Obj("Ready", player, 0, 1.5f), "sprite", Sprite("READY")).gameObject.SetActive(false);
		Add<Light>(Obj("PlayerLight", player), "range", 3f, "color", PlayerColours[number]);
		Add<ZLayering>(player);
		var dust = Particles("DustCloud", player);
		Add<DustCloud>(dust.gameObject, "bodySprite", body);
		Add<DashCloud>(Particles("DashCloud", player).gameObject);
		return player.GetComponent<PentagrabPlayer>();
	}

	static GameObject Child(string name, GameObject parent, string layer)
	{
		var g = Obj(name, parent);
		g.layer = LayerMask.NameToLayer(layer);
		return g;
	}

	static void Base(int i, GameObject parent, Vector2 position, PentagrabPlayer player, GameObject popUp, GameObject burst)
	{
		var rb = Obj("RitualBase_" + (i + 1), parent, position.x, position.y);
		rb.layer = LayerMask.NameToLayer("Base");
		var altar = Add<RitualBase>(rb, "player", player, "scorePopUp", popUp, "pointsBurst", burst, "colors", PlayerColours,
			"correctSacrificeAud", "event:/Base/Correct", "incorrectSacrificeAud", "event:/Base/Incorrect",
			"burstMat", new Material { name = "Burst_" + (PlayerType)i }, "burstTrailMat", new Material { name = "BurstTrail_" + (PlayerType)i });
		Add<CircleCollider2D>(rb, "radius", 1.2f, "isTrigger", true);
		foreach (var part in new[] { "Pentagram", "ScoreBox", "Indicator", "RequestedItem" })
			Add<SpriteRenderer>(Obj(part, rb, 0, part == "RequestedItem" ? 0.3f : 0));
		altar.UpdateGraphics();
		Obj("BombSpawn", rb, 0, -1.5f);
		Obj("PopUpSpawn", rb, 0, 1.5f);
		var lightning = Obj("Lightning", rb);
		Add<Lightning>(lightning);
		Particles("Bolt", lightning, loop: false, duration: 0.5f);
		var mist = Obj("Mist", rb);
		Add<Mist>(mist, "winningMistAud", "event:/Base/WinningMist");
		Particles("MainMist", mist).Play();
		Particles("WinningMist", mist).Play();
	}
}

public static partial class Scenes
{
	// The in-game tutorial: paused panels with a check per player and a countdown.
	static void TutorialPanel(GameObject canvas)
	{
		var panel = UI("TutorialPanel", canvas);
		var panels = new GameObject[3];
		for (int i = 0; i < panels.Length; i++)
		{
			panels[i] = UI("Panel" + (i + 1), panel);
			Add<Image>(panels[i], "sprite", Sprite("TUTORIAL_PANEL_" + (i + 1)));
			panels[i].SetActive(false);
		}
		var checks = UI("CheckSprites", panel);
		for (int i = 0; i < 4; i++)
		{
			var tick = UI("Tick", UI("Check" + (i + 1), checks, -300 + 200 * i, -300));
			Add<Image>(tick);
			Add<SpriteSwapper>(tick, "sprites", Sprites("CHECK_Empty", "CHECK_Ticked"));
		}
		Add<Text>(UI("Label", checks), "text", "Press A");
		Add<Text>(UI("Countdown", checks, 0, -400));
		Add<TutorialPanel>(panel, "panels", panels, "acceptAud", "event:/UI/Accept", "newPanelAud", "event:/UI/NewPanel", "endAud", "event:/UI/TutorialEnd");
	}
}

public static partial class Scenes
{
	static void Catacombs()
	{
		Round(CatacombsBases, roundSystem: true);
		Add<Light>(Obj("CandleFlame", Add<CandleLight>(Obj("Candle", null, -9, 3)).gameObject));
	}

	// The top and bottom layout: its bases and zones go round, a goat chases the leader, and a
	// label hangs over the first player.
	static void LinearLayout()
	{
		Round(LinearBases, roundSystem: false);
		Add<RotateItemBase>(GameObject.Find("SpawnZones"), "rotateBases", true, "xRadius", 3.5f, "yRadius", 1.5f);
		Add<BaseRotation>(Obj("BaseRotation"));
		var goat = Obj("ExplosiveGoat", null, 0, -1);
		Add<SpriteRenderer>(goat, "sprite", Sprite("GOAT"));
		Add<ExplosiveGoat>(goat);
		Add<AnchorToScreenObject>(UI("Player1Label", GameObject.Find("Canvas")), "anchor", GameObject.Find("Player1"), "offset", new Vector2(0, 1.5f));
	}
}
