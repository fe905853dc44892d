// The build's scenes in build order, and the project's prefabs and physics settings.
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static partial class Scenes
{
	public static void Register()
	{
		PhysicsSettings();
		RoundPrefabs();
		TutorialPrefabs();
		Host.Scene("menuScene", MenuScene);
		Host.Scene("Lobby", Lobby);
		Host.Scene("tutorial", Tutorial);
		Host.Scene("(2) Catacombs", Catacombs);
		Host.Scene("Linear(Top-Bottom)Layout", LinearLayout);
		Host.Scene("ScoreChart", ScoreChart);
		Host.Scene("Instructions", Instructions);
	}

	static readonly Vector2[] CatacombsBases = { new Vector2(-7.5f, 2), new Vector2(7.5f, 2), new Vector2(-7.5f, -3.8f), new Vector2(7.5f, -3.8f) };
	static readonly Vector2[] LinearBases = { new Vector2(-4.5f, 2.5f), new Vector2(4.5f, 2.5f), new Vector2(-4.5f, -4.2f), new Vector2(4.5f, -4.2f) };

	static int Index(string scene) => System.Linq.Enumerable.ToList(Host.Scenes).IndexOf(scene);

	static void MenuScene()
	{
		Add<FixAspectRatio>(Camera(false));
		Add<FPSDisplay>(Obj("FPSDisplay"));
		var pig = Obj("PigExplosion", Obj("Pig", null, 3, -2));
		Add<PigExplode>(pig);
		for (int i = 0; i < 2; i++) Particles("Burst" + i, pig, loop: false, duration: 1 + i);
		var store = Obj("StoreData");
		store.tag = "StoreData";
		Add<StoreData>(store);

		var canvas = UI("Canvas", null);
		Add<Canvas>(canvas);
		var tutorial = UI("MenuTutorial", canvas);
		Add<Image>(tutorial);
		var menu = Add<Menu>(Obj("Menu"), "highlightAud", "event:/UI/Highlight", "selectAud", "event:/UI/Select",
			"menuSoundtrackAud", "event:/Music/Menu", "tutorial", tutorial, "tutorialSprites", Sprites("TUT_1", "TUT_2", "TUT_3"));
		tutorial.SetActive(false);
		MenuButton(tutorial, "Skip_button", menu, menu.SkipTutorial);

		MenuButton(canvas, "Play_button", menu, () => menu.LoadSceneWrapper(Index("(2) Catacombs")));
		MenuButton(canvas, "PlayTutorial_button", menu, () => menu.LoadSceneWrapperTutorial(Index("(2) Catacombs")));
		MenuButton(canvas, "Tutorial_button", menu, () => menu.LoadSceneWrapperTutorial(Index("tutorial")));
		MenuButton(canvas, "Lobby_button", menu, () => menu.LoadSceneWrapperTutorial(Index("Lobby")));
		MenuButton(canvas, "Instructions_button", menu, () => menu.LoadSceneWrapper(Index("Instructions")));
		MenuButton(canvas, "Quit_button", menu, menu.CloseGame);

		var options = UI("Options_panel", canvas);
		MenuButton(canvas, "Options_button", menu, () => menu.ToggleUIDisplay(options));
		MenuButton(options, "Res720_button", menu, () => menu.SetResolution(1280, 720));
		MenuButton(options, "Res1080_button", menu, () => menu.SetResolution(1920, 1080));
		options.SetActive(false);
		var credits = UI("Credits_panel", canvas);
		MenuButton(canvas, "Credits_button", menu, () => menu.ShowUIDisplay(credits));
		MenuButton(credits, "CreditsBack_button", menu, () => menu.HideUIDisplay(credits));
		credits.SetActive(false);

		var controlMenu = UI("ControlMenu", canvas);
		for (int i = 0; i < 4; i++)
		{
			var widget = UI("P" + (i + 1) + "_Control", controlMenu, -300 + 200 * i, 0);
			var config = Add<ChangeControlConfig>(widget, "player", (EvbeNia.PlayerType)i, "controlTypeSprites", Sprites("ICON_Controller", "ICON_Keyboard"));
			Add<Image>(UI("ControlTypeDisplay", widget));
			Add<Button>(widget).onClick.AddListener(config.ToggleControlConfig);
		}
		Add<BackButton>(UI("Back_button", controlMenu));
		var controls = UI("Controls_button", canvas);
		Add<Image>(controls);
		Add<ButtonPulsate>(controls);
		Add<ControlsButton>(controls).ControlMenu = controlMenu;

		var loading = UI("LoadingAnim", canvas);
		Add<Image>(loading);
		Add<RotateUI>(loading, "rotationSpeed", 180f);
	}

	// A menu button: it pulses while hovered or selected, plays the highlight sound on hover, and
	// its click plays the select sound and then does its job.
	static Button MenuButton(GameObject parent, string name, Menu menu, UnityEngine.Events.UnityAction click)
	{
		var g = UI(name, parent);
		Add<Image>(g);
		Add<ButtonPulsate>(g);
		Add<PointerEvents>(g).pointerEnter.AddListener(menu.Highlighted);
		var button = Add<Button>(g);
		button.onClick.AddListener(menu.Selected);
		button.onClick.AddListener(click);
		return button;
	}

	static void Instructions()
	{
		Camera(false);
		var canvas = UI("Canvas", null);
		Add<Canvas>(canvas);
		var sprite = Sprite("INSTRUCTIONS_1");
		sprite.texture = new Texture2D { name = "INSTRUCTIONS_1", texWidth = 1920, texHeight = 1080 };
		var section = UI("Section1", canvas);
		((RectTransform)section.transform).sizeDelta = new Vector2(1600, 1000);
		Add<Image>(section, "sprite", sprite);
		Add<AnchorToPreservedAspect>(UI("Bar", section), "sizeRect", new Rect(-400, -100, 800, 200));
		Add<Image>(UI("Section2", canvas));
		Add<TutorialManager>(Obj("TutorialManager")).nextLevel = "(2) Catacombs";
		Add<MoviePlay>(Obj("Movie"), "movie", new MovieTexture { name = "INSTRUCTIONS_MOVIE" });
		Add<SpriteRenderer>(Obj("CountDownSprite", null, 0, 2));
		Add<OnGameLoad>(Obj("GameLoad"), "countdownSprites", Sprites("COUNTDOWN_1", "COUNTDOWN_2", "COUNTDOWN_3", "COUNTDOWN_GO"));
	}
}
