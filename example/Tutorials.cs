// The tutorial round (arrows, door, closing countdown) and the lobby (score, then sabotage).
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static partial class Scenes
{
	static void TutorialPrefabs()
	{
		Host.Prefab("Prefabs/Tutorial/TutorialArrow", () =>
		{
			var arrow = Obj("TutorialArrow");
			Add<LineRenderer>(arrow);
			Add<LineRenderer>(Obj("Head", arrow));
			Add<TutorialArrow>(arrow);
			return arrow;
		});
		Host.Prefab("Prefabs/UIPrefabs/PROMPT_A_button", () =>
		{
			var prompt = Obj("PROMPT_A_button");
			Add<SpriteRenderer>(prompt, "sprite", Sprite("PROMPT_A"));
			return prompt;
		});
	}

	static void Tutorial()
	{
		Round(CatacombsBases, roundSystem: false, tutorialPanel: false);
		Add<TutorialArrowManager>(GameObject.Find("GameMaster"), "arrowPrefab", Resources.Load("Prefabs/Tutorial/TutorialArrow"));
		Set(GameObject.Find("ItemSpawner").GetComponent<SpawnItems>(), "oneOfEach", true);
		var canvas = GameObject.Find("Canvas");
		Add<Text>(UI("DoorTimer", canvas, 0, 380));
		var door = Obj("Door", null, 0, 3.2f);
		door.layer = LayerMask.NameToLayer("Door");
		Add<SpriteRenderer>(door, "sprite", Sprite("DOOR_Closed"));
		Add<BoxCollider2D>(door, "size", new Vector2(2, 8), "offset", new Vector2(0, 3.5f), "isTrigger", true);
		var arrows = Obj("Arrows", door);
		Add<SpriteRenderer>(Obj("ArrowLeft", arrows, -0.6f, 0));
		Add<SpriteRenderer>(Obj("ArrowRight", arrows, 0.6f, 0));
		Add<Door>(door, "timer", 3, "openSprite", Sprite("DOOR_Open"), "nextLevel", "Lobby");
		Add<TutorialState>(Obj("TutorialState"), "timerText", Add<Text>(UI("TutorialTimer", canvas, 700, 500)), "nextLevel", "Lobby");
		Add<TutorialSettings>(Obj("TutorialSettings"));
	}

	static void Lobby()
	{
		Round(CatacombsBases, roundSystem: false, inLobby: true, tutorialPanel: false);
		var ticks = new GameObject[4];
		for (int i = 0; i < 4; i++)
			Add<SpriteRenderer>(ticks[i] = Obj("Tick" + (i + 1), GameObject.Find("RitualBase_" + (i + 1)), 0, 1.2f), "sprite", Sprite("TICK"));
		Set(GameObject.Find("GameMaster").GetComponent<GameState>(), "tickObjects", ticks);
		var parent = UI("TutorialTextParent", GameObject.Find("Canvas"), 0, 300);
		Add<Text>(UI("TutorialText", parent));
		Add<SpriteRenderer>(Obj("A_button", null, -2.2f, 3), "sprite", Sprite("BUTTON_A"));
	}
}
