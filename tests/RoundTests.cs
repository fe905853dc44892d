/*
 * Plays the rules of a round as a player meets them: controls, the countdown, walking, dashing,
 * picking up, throwing, stealing, delivering, the multiplier, stuns and item spawns. Load starts
 * from menuScene and clicks Play_button, and Round also waits out the countdown, so each test sees
 * the round as a real start does. Players are steered with axis and key commands or by setting
 * positions, and checked through hierarchy parents, states, sprites and logged sounds and rumbles.
 * Helpers number players from 0, object names from 1. Frames are 1/60 s, as PressForTrigger
 * assumes, so 60 frames make a second.
 */
using System.Collections.Generic;
using System.Linq;
using EvbeNia;
using EvbeNia.Abilities;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class RoundTests
{
	// Plays the round from the menu without the tutorial, as the Play button does.
	static void Load(params string[] before)
	{
		Start("menuScene");
		// Commands in before run on the menu, such as connecting a pad before the round assigns
		// controls.
		Run(before);
		Run("frames 2", "click Play_button");
		// Runs single frames until the scene load is logged, at most 120.
		for (int i = 0; i < 120 && !Logged("Scene: loaded (2) Catacombs"); i++) Run("frames 1");
	}

	// ... and runs it until the countdown is over.
	static GameState Round(params string[] before)
	{
		Load(before);
		var game = Get<GameState>("GameMaster");
		// The countdown must end within 600 frames.
		for (int i = 0; i < 600 && !game.gameStarted; i++) Run("frames 1");
		Assert.True(game.gameStarted);
		// One more frame lets the round's first running frame pass.
		Run("frames 1");
		return game;
	}

	static GameObject P(int n) => Obj("Player" + (n + 1));
	static PlayerID Id(int n) => P(n).GetComponent<PentagrabPlayer>().PlayerID;
	static void Place(int n, float x, float y) => P(n).transform.position = new Vector3(x, y, 0);
	static SpawnZone Zone(int i) => Get<SpawnZone>("SpawnZone" + i);
	static RitualBase Base(int n) => Get<RitualBase>("RitualBase_" + (n + 1));
	static ItemType[] Requests() => Enumerable.Range(0, 4).Select(n => Base(n).DesiredItem).ToArray();
	static int Count(string name) => Host.Objects.Count(g => g.name == name);
	/// <summary>
	/// Vector2.Distance drops z, so only x and y are compared.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f) =>
		Assert.True(Vector2.Distance(expected, actual) < tolerance, $"expected {expected}, got {actual}");

	// Stands the player on the zone's item, which it picks up.
	static ItemPrefab PickUp(int n, int zone)
	{
		// Takes the zone's current item; three frames standing on it are enough to pick it up.
		var item = Zone(zone).ZoneItem.GetComponent<ItemPrefab>();
		Place(n, item.transform.position.x, item.transform.position.y);
		Run("frames 3");
		Assert.Equal(P(n).transform, item.transform.parent);
		return item;
	}

	// Gives the player a zone's item, makes the base want it or not, and puts the player on the base.
	static void Deliver(int player, int baseNumber, bool wanted)
	{
		// Uses the first of the six zones whose item still sits in it rather than being carried.
		var item = PickUp(player, Enumerable.Range(0, 6).First(i => Zone(i).ZoneItem != null && Zone(i).ZoneItem.transform.parent == Zone(i).transform));
		// The unwanted type is the next of the six type values, wrapping round: 5 becomes 0.
		Base(baseNumber).DesiredItem = wanted ? item.Item.Type : (ItemType)(((int)item.Item.Type + 1) % 6);
		Place(player, Base(baseNumber).transform.position.x, Base(baseNumber).transform.position.y);
		Run("frames 2");
		// The delivered item is destroyed, which Unity's comparison reports as null.
		Assert.True(item == null);
		// Each player is parked on the bottom row at its own x: player 0 at -3, player 1 at -1.
		Place(player, -3 + 2 * player, -4.6f);
	}

	// Trigger messages come after fixed steps and one frame in six runs none, so a key that a
	// trigger message reads is pressed on a frame that runs a step.
	static void PressForTrigger(string key)
	{
		// If one more 1/60 s frame would not fill the accumulator to a fixed step, the next frame
		// runs none, so that frame is spent first and the key lands on a frame that steps.
		if (Engine.fixedAccumulator + 1f / 60 < Time.fixedDeltaTime - 1e-6f) Run("frames 1");
		Run("key " + key);
	}

	[Fact]
	public void RoundSetUpGivesControlsRevealsRequestsFillsZonesAndCountsDown()
	{
		Load();
		// Without pads the first two players get the keyboard and the others nothing.
		Assert.Equal(new[] { ControlType.Keyboard, ControlType.Keyboard, ControlType.None, ControlType.None }, Enumerable.Range(0, 4).Select(n => Id(n).ControlType));
		Assert.Equal(new[] { "Horizontal_WASD", "Vertical_WASD" }, Id(0).MovementAxesStrings);
		Assert.Equal(new[] { KeyCode.Space, KeyCode.LeftControl, KeyCode.LeftShift }, Id(0).ActionKeys);
		Assert.Equal(new[] { "Horizontal_ARROWS", "Vertical_ARROWS" }, Id(1).MovementAxesStrings);
		Assert.Equal(new[] { KeyCode.Return, KeyCode.RightControl, KeyCode.RightShift }, Id(1).ActionKeys);

		var game = Get<GameState>("GameMaster");
		var requests = Enumerable.Range(0, 4).Select(n => Base(n).transform.Find("RequestedItem")).ToArray();
		var countdown = Get<Image>("CountDownSprite");
		var revealed = new int[4];
		var shown = new List<string>();
		// Frame by frame through the countdown, records when each request's sprite first drops
		// below full opacity, and each countdown sprite while it is fully shown.
		for (int frame = 1; frame < 600 && !game.gameStarted; frame++)
		{
			Run("frames 1");
			for (int i = 0; i < 4; i++)
				if (revealed[i] == 0 && requests[i].GetComponent<SpriteRenderer>().color.a < 1)
				{
					revealed[i] = frame;
					Assert.True(requests[i].localScale.x > 4, "the request pops up when revealed");
				}
			if (countdown.color.a == 1 && countdown.sprite != null && (shown.Count == 0 || shown[^1] != countdown.sprite.name))
				shown.Add(countdown.sprite.name);
			// The clock stays at 120 until the game starts.
			if (!game.gameStarted) Assert.True(game.timer == 120 && Get<Text>("Time").text == "120");
		}
		// Requests are revealed one after another, 29 to 31 frames apart, and settle back near
		// their normal scale.
		Assert.All(new[] { 1, 2, 3 }, i => Assert.InRange(revealed[i] - revealed[i - 1], 29, 31));
		Assert.All(requests, r => Assert.InRange(r.localScale.x, 1, 1.1f));
		Assert.All(Enumerable.Range(0, 4), n => Assert.EndsWith("_" + Base(n).DesiredItem, requests[n].GetComponent<SpriteRenderer>().sprite.name));

		// Each zone holds a stationary item, and every request is among them before any repeats.
		var items = Enumerable.Range(0, 6).Select(i => Zone(i).ZoneItem.GetComponent<ItemPrefab>()).ToArray();
		Assert.All(Enumerable.Range(0, 6), i => Assert.True(Zone(i).Occupied && items[i].transform.parent == Zone(i).transform && items[i].Item.State == ItemState.Stationary));
		// The requested types, without repeats, are the same set as the types lying in the zones.
		Assert.Equal(Requests().Distinct().OrderBy(t => t), items.Select(t => t.Item.Type).Distinct().OrderBy(t => t));

		Assert.Equal(new[] { "COUNTDOWN_3", "COUNTDOWN_2", "COUNTDOWN_1", "COUNTDOWN_GO" }, shown);
		Assert.False(countdown.gameObject.activeSelf);
		Assert.True(Logged("Sound: start event:/Music/Countdown"));
		// 61 frames after the start the clock reads 118.
		Run("frames 61");
		Assert.Equal("118", Get<Text>("Time").text);
	}

	[Fact]
	public void WalkingMovesFacesAnimatesStepsAndRaisesDust()
	{
		Round();
		var p = P(0).transform;
		var animator = P(0).GetComponent<Animator>();
		var dust = p.Find("DustCloud").GetComponent<ParticleSystem>();
		var start = p.position;
		// 30 frames of full vertical input move 2.5 units, 5 units a second; horizontal input
		// moves 3.125, or 6.25 a second.
		Run("axis Vertical_WASD 1", "frames 30");
		Near(start + new Vector3(0, 2.5f, 0), p.position);
		Assert.True(animator.bools["Walking"]);
		Assert.True(Logged("Sound: start event:/Player/Step"));
		Assert.Equal(20f, dust.emissionRate);
		// Facing is the sign of the x scale: 1 before moving right, -1 while moving right, 1 again
		// one frame after turning left, and Alerts carries the same sign.
		Assert.Equal(1f, p.localScale.x);

		Run("axis Vertical_WASD 0", "axis Horizontal_WASD 1", "frames 30");
		Near(start + new Vector3(3.125f, 2.5f, 0), p.position);
		Assert.Equal(-1f, p.localScale.x);
		Assert.Equal(-1f, p.Find("Alerts").localScale.x);
		Run("axis Horizontal_WASD -1", "frames 1");
		Assert.Equal(1f, p.localScale.x);
		Assert.Equal(1f, p.Find("Alerts").localScale.x);

		// Two frames after input stops, walking ends, the step sound stops and the dust emission
		// drops to 0.
		Run("axis Horizontal_WASD 0", "frames 2");
		Assert.False(animator.bools["Walking"]);
		Assert.True(Logged("Sound: stop event:/Player/Step"));
		Assert.Equal(0f, dust.emissionRate);
	}

	[Fact]
	public void DashCoversFourAndAHalfUnitsAtTwentyFourThenCoolsDownForTwoSeconds()
	{
		Round();
		var p = P(0).transform;
		var alert = p.Find("Alerts/BAlert").GetComponent<SpriteRenderer>();
		var clouds = p.Find("DashCloud").GetComponent<ParticleSystem>();
		Assert.Equal("BAlert_Ready", alert.sprite.name);
		// Left input is held only on the frame Space is pressed, and the dash keeps that
		// direction.
		Place(0, -1, -0.7f);
		Run("axis Horizontal_WASD -1", "key Space", "axis Horizontal_WASD 0");
		Assert.True(Logged("Sound: one-shot event:/Player/Dash"));

		var start = p.position;
		var steps = new List<float>();
		bool dashing = false, clouded = false;
		int images = 0;
		Transform copy = null;
		// Frames run until 4.5 units are covered, recording each frame's step, the dashing state,
		// the dash clouds and the after-images.
		for (int i = 0; i < 30 && start.x - p.position.x < 4.5f - 1e-4f; i++)
		{
			float x = p.position.x;
			Run("frames 1");
			steps.Add(x - p.position.x);
			dashing |= Id(0).State == PlayerState.Dashing;
			clouded |= clouds.emissionRate == 20;
			images = System.Math.Max(images, Count("AfterImage"));
			copy ??= Host.Objects.FirstOrDefault(g => g.name == "AfterImage")?.transform;
		}
		Near(start - new Vector3(4.5f, 0, 0), p.position, 1e-4f);
		// One frame in six runs no fixed step, so five steps fill six 1/60 s frames and each step
		// is 0.02 s; 0.48 in one step is 24 units a second.
		Assert.Equal(0.48, steps.Max(), 4);
		Assert.True(dashing && clouded && images > 0);
		// The after-image keeps the parts where they sit on the player: the head above the body.
		Near(p.Find("Head").position - p.position, copy.GetChild(1).position - copy.position);

		// The cooldown starts on arrival.
		Assert.Equal("BAlert_Cooldown", alert.sprite.name);
		// The cooldown's cutoff starts at 0.95 and is 0.45 sixty frames later.
		Assert.Equal(0.95, alert.material.floats["_Cutoff"], 3);
		Run("frames 2");
		Assert.Equal(PlayerState.Normal, Id(0).State);
		Assert.Equal(0f, clouds.emissionRate);
		Run("frames 58");
		Assert.Equal(0.45, alert.material.floats["_Cutoff"], 2);
		Assert.Equal(0, Count("AfterImage"));
		// At 60 frames a press does nothing and at 112 the alert still shows cooldown; at 120, two
		// seconds, it is ready and the next press dashes.
		Run("axis Horizontal_WASD -1", "key Space", "axis Horizontal_WASD 0", "frames 52");
		Assert.Equal(1, Host.Log.Count(l => l.Contains("event:/Player/Dash")));
		Assert.Equal("BAlert_Cooldown", alert.sprite.name);
		Run("frames 8");
		Assert.Equal("BAlert_Ready", alert.sprite.name);
		Run("axis Horizontal_WASD -1", "key Space", "axis Horizontal_WASD 0");
		Assert.Equal(2, Host.Log.Count(l => l.Contains("event:/Player/Dash")));
	}

	[Fact]
	public void WalkingOntoAStationaryItemPicksItUpAndCarriesItAtTheHoldPoint()
	{
		Round();
		var zone = Zone(1);
		var item = zone.ZoneItem.GetComponent<ItemPrefab>();
		// Just beside the item, not yet touching it, so two frames leave it in the zone.
		Place(0, 1.05f, 1);
		Run("frames 2");
		Assert.Equal(zone.transform, item.transform.parent);

		// Walking left reaches it within ten frames.
		Run("axis Horizontal_WASD -1");
		for (int i = 0; i < 10 && item.transform.parent == zone.transform; i++) Run("frames 1");
		Run("axis Horizontal_WASD 0");
		Assert.Equal(P(0).transform, item.transform.parent);
		Assert.Equal(ItemState.Carried, item.Item.State);
		Assert.False(zone.Occupied);
		Assert.True(Logged("Sound: one-shot event:/Items/" + item.Item.Type));
		// Pickup scales the item up, then it settles at 0.48 over 20 frames.
		Assert.True(item.transform.localScale.magnitude > 1.5f, "the item pops");

		Run("frames 20");
		Near(new Vector3(0.48f, 0.48f, 1), item.transform.localScale);
		Assert.True(P(0).GetComponent<Animator>().bools["Carrying"]);
		// Walking down, the item follows the player's ItemHold point.
		Run("axis Vertical_WASD -1", "frames 10", "axis Vertical_WASD 0");
		Assert.True(P(0).transform.position.y < 0.5f);
		Near(P(0).transform.Find("ItemHold").position, item.transform.position);
	}

	[Fact]
	public void ThrowTossesTheItemIntoTheArenaAndAHitStunsAnotherPlayer()
	{
		Round();
		// Facing left with no input: 9 units left of x -2 is past the wall, so it lands at -9.15.
		var item = PickUp(0, 0);
		Place(0, -2, 1);
		Run("key LeftControl");
		Assert.Equal(ItemState.Tossed, item.Item.State);
		Assert.Null(item.transform.parent);
		// -2 minus the range of 9 is -11, beyond the wall, so the target stops at -9.15.
		Near(new Vector3(-9.15f, 1, 0), item.TossTarget);
		Assert.True(Logged("Sound: one-shot event:/Player/Throw"));
		Assert.True(Logged("Sound: start event:/Items/ThrowTrailoff"));
		var speeds = new List<float> { item.Speed };
		// The speed falls every frame until the item lands within 0.25 of its target, turned at an
		// angle.
		for (int i = 0; i < 120 && item.Item.State == ItemState.Tossed; i++)
		{
			Run("frames 1");
			speeds.Add(item.Speed);
		}
		Assert.Equal(ItemState.Stationary, item.Item.State);
		Assert.True(Vector2.Distance(item.transform.position, item.TossTarget) < 0.25f);
		Assert.True(speeds.Zip(speeds.Skip(1), (a, b) => b < a).All(x => x), "it slows");
		Assert.NotEqual(0f, item.transform.rotation.eulerAngles.z);
		Assert.Equal(PlayerState.Normal, Id(0).State);

		// Player 2 throws along the lower row at player 3.
		var thrown = PickUp(1, 4);
		// Facing left from x 1, nine units out is -8.
		Place(1, 1, -2.5f);
		Place(2, -2, -2.5f);
		Run("key RightControl");
		Near(new Vector3(-8, -2.5f, 0), thrown.TossTarget);
		// The hit stuns Player3, rumbles pad 2 at full strength, destroys the item and refills
		// zone 4.
		for (int i = 0; i < 60 && Id(2).State != PlayerState.Stunned; i++) Run("frames 1");
		Assert.Equal(PlayerState.Stunned, Id(2).State);
		Assert.True(Logged("Rumble: pad 2 left 1 right 1"));
		Assert.True(Logged("Sound: one-shot event:/Player/Stunned"));
		Run("frames 1");
		Assert.True(thrown == null, "the item that hit is gone");
		Assert.True(Zone(4).Occupied && Zone(4).ZoneItem.GetComponent<ItemPrefab>().Item.State == ItemState.Stationary);
		// Knocked left; still stunned 41 frames after the hit was seen, and recovered after 10
		// more.
		Run("frames 10");
		Assert.True(P(2).transform.position.x < -2.5f, "knocked back");
		Run("frames 30");
		Assert.Equal(PlayerState.Stunned, Id(2).State);
		Run("frames 10");
		Assert.Equal(PlayerState.Normal, Id(2).State);
		Assert.Equal(PlayerState.Normal, Id(1).State);
	}

	[Fact]
	public void AnEmptyHandedPlayerStealsAndABombHolderSwapsOrHandsOver()
	{
		Round();
		var item = PickUp(1, 2);
		// One unit apart, a fresh LeftShift from Player1 takes Player2's item.
		Place(1, 3, -1);
		Place(0, 4, -1);
		Run("frames 2");
		PressForTrigger("LeftShift");
		Assert.Equal(P(0).transform, item.transform.parent);
		Near(P(0).transform.Find("ItemHold").position, item.transform.position);
		Assert.True(Logged("Sound: one-shot event:/Player/Steal"));
		Assert.True(Logged("Rumble: pad 1 left 0.7 right 0.7"));

		// Player 2 picks up a bomb and swaps it for the item.
		var bomb = ItemUtils.InitialiseBombItem(P(1).transform.position, null);
		Run("frames 3");
		Assert.Equal(P(1).transform, bomb.transform.parent);
		// Holding the bomb, Player2 trades it for Player1's item.
		PressForTrigger("RightShift");
		Assert.Equal(P(1).transform, item.transform.parent);
		Assert.Equal(P(0).transform, bomb.transform.parent);

		// With empty hands on the other side, the bomb is handed over.
		Run("key RightControl");
		Assert.Null(item.transform.parent);
		// Player1, holding the bomb, gives it to the now empty-handed Player2.
		PressForTrigger("LeftShift");
		Assert.Equal(P(1).transform, bomb.transform.parent);
		Run("frames 1");
		Assert.False(P(0).GetComponent<ItemHandling>().HoldingItem);
	}

	[Fact]
	public void DeliveringTheRequestScoresAndAWrongItemSabotagesAnotherBase()
	{
		Round();
		var game = Get<GameState>("GameMaster");
		// The first zone holding Base(0)'s request.
		int zone = Enumerable.Range(0, 6).First(i => Zone(i).ZoneItem.GetComponent<ItemPrefab>().Item.Type == Base(0).DesiredItem);
		var request = Base(0).transform.Find("RequestedItem").GetComponent<SpriteRenderer>();
		request.sprite = null; // to see the new request drawn
		var item = PickUp(0, zone);
		// (-7.5, 2) is RitualBase_1 itself.
		Place(0, -7.5f, 2);
		Run("frames 3");
		Assert.True(item == null);
		// The first correct delivery scores 100 at x1, and the display then offers x1.5.
		Assert.Equal(100, game.Scores[0]);
		Assert.Equal("100", Get<Text>("Score0").text);
		Assert.Equal("x1.5", Get<Text>("Multiplier0").text);
		Assert.Equal("+ 100", Get<Text>("ScorePopUp(Clone)").text);
		Assert.Equal(1, Count("PointsBurst(Clone)"));
		Assert.True(Logged("Sound: one-shot event:/Base/Correct"));
		// Animator layer 4 of the delivering player goes to full weight.
		Assert.Equal(1f, P(0).GetComponent<Animator>().layerWeights[4]);
		Assert.Equal(255f, Base(0).transform.Find("Mist/MainMist").GetComponent<ParticleSystem>().startColor.g);
		Assert.EndsWith("_" + Base(0).DesiredItem, request.sprite.name);
		Assert.True(Zone(zone).Occupied && Zone(zone).ZoneItem.GetComponent<ItemPrefab>() != null);

		// Any zone whose item Base(1) does not want.
		zone = Enumerable.Range(0, 6).First(i => Zone(i).ZoneItem.GetComponent<ItemPrefab>().Item.Type != Base(1).DesiredItem);
		item = PickUp(0, zone);
		// Dropped on RitualBase_2, a wrong item takes 100 from its owner, Player2, and resets that
		// base's multiplier, while Player1 keeps 100.
		Place(0, 7.5f, 2);
		Run("frames 3");
		Assert.True(item == null);
		Assert.Equal(new[] { 100, -100 }, game.Scores.Take(2));
		Assert.Equal("x1", Get<Text>("Multiplier1").text);
		Assert.Contains(Host.Objects, g => g.name == "ScorePopUp(Clone)" && g.GetComponent<Text>().text == "- 100");
		// Lightning, the incorrect sound and Player2's animator layer 5 mark the sabotage.
		Assert.True(Base(1).transform.Find("Lightning/Bolt").GetComponent<ParticleSystem>().isPlaying);
		Assert.True(Logged("Sound: one-shot event:/Base/Incorrect"));
		Assert.Equal(1f, P(1).GetComponent<Animator>().layerWeights[5]);
		Assert.True(Zone(zone).Occupied && Zone(zone).ZoneItem.GetComponent<ItemPrefab>() != null);
	}

	[Fact]
	public void ALooseItemBlinksFromTwoSecondsAndMakesWayForANewOneAtFive()
	{
		Round();
		// The item is thrown and has landed before the watch starts.
		var item = PickUp(0, 0);
		var kept = Zone(1).ZoneItem;
		Place(0, -2, 1);
		Run("key LeftControl");
		for (int i = 0; i < 120 && item.Item.State == ItemState.Tossed; i++) Run("frames 1");
		var renderer = item.GetComponent<SpriteRenderer>();
		bool blinkedEarly = false, blinked = false;
		// 298 frames are watched: no blink in the first 118, about two seconds, at least one
		// later, and the item still exists.
		for (int frame = 1; frame <= 298; frame++)
		{
			Run("frames 1");
			if (renderer.color.a == 0 && frame < 119) blinkedEarly = true;
			else if (renderer.color.a == 0) blinked = true;
		}
		Assert.False(blinkedEarly);
		Assert.True(blinked);
		Assert.True(item != null);
		// Four frames later, about five seconds after landing, it is gone and zone 0 has a new
		// requested item, while zone 1 keeps its own.
		Run("frames 4");
		Assert.True(item == null);
		Assert.True(Zone(0).Occupied);
		Assert.Contains(Zone(0).ZoneItem.GetComponent<ItemPrefab>().Item.Type, Requests());
		Assert.True(kept != null, "an item in an occupied zone stays");
	}

	// The rules behind the round.

	[Fact]
	public void APadMakesAControllerPlayerAndOnlyExactKeyboardDiagonalsAreNormalised()
	{
		// A pad connected on the menu makes Player2 a controller player, and Player3 takes the
		// arrow keys.
		Round("pad 1 connect");
		Assert.Equal(new[] { ControlType.Keyboard, ControlType.Controller, ControlType.Keyboard, ControlType.None }, Enumerable.Range(0, 4).Select(n => Id(n).ControlType));
		Assert.Equal("Horizontal_ARROWS", Id(2).MovementAxesStrings[0]);
		// The stick at (0.8, 0.8) moves Player2 at 0.8 of each axis's speed, 2.5 and 2 units in 30
		// frames, without normalising.
		Run("pad 1 stick 0.8 0.8", "frames 1");
		var start = Enumerable.Range(0, 4).Select(n => P(n).transform.position).ToArray();
		// Player1's full keyboard diagonal is scaled by 0.7071, Player3 moves left only, and
		// Player4, with no controls, stays put.
		Run("axis Horizontal_WASD 1", "axis Vertical_WASD 1", "axis Horizontal_ARROWS -1", "axis Horizontal_J4 1", "axis Horizontal_NumPad 1", "frames 30");
		Near(start[0] + new Vector3(3.125f, 2.5f, 0) * 0.7071f, P(0).transform.position);
		Near(start[1] + new Vector3(2.5f, 2f, 0), P(1).transform.position);
		Near(start[2] - new Vector3(3.125f, 0, 0), P(2).transform.position);
		Near(start[3], P(3).transform.position);
	}

	[Fact]
	public void SpawnRulesPickRequestsNotInPlayFirstAndSkipAFilledZone()
	{
		Round();
		// Requests are Heart, Heart, Skull and Idol, with every zone cleared first.
		var wanted = new[] { ItemType.Heart, ItemType.Heart, ItemType.Skull, ItemType.Idol };
		for (int n = 0; n < 4; n++) Base(n).DesiredItem = wanted[n];
		for (int i = 0; i < 6; i++)
		{
			Object.Destroy(Zone(i).ZoneItem);
			Zone(i).Occupied = false;
		}
		Run("frames 1");
		// The first three spawns give the three distinct requested types in some order, and all
		// six give requested types.
		var types = Enumerable.Range(0, 6).Select(i => ItemUtils.InitialiseItemAlgorithm(Zone(i), ItemState.Stationary).GetComponent<ItemPrefab>().Item.Type).ToArray();
		Assert.Equal(new[] { ItemType.Heart, ItemType.Skull, ItemType.Idol }, types.Take(3).OrderBy(t => t));
		Assert.All(types, t => Assert.Contains(t, wanted));
		// A spawn into a zone that is already filled returns null.
		Assert.Null(ItemUtils.InitialiseItemAlgorithm(Zone(0), ItemState.Stationary));
	}

	[Fact]
	public void TargetsLieAtFullRangeAndHalfAUnitInsideTheArena()
	{
		// The target lies the full range of 9 along the direction whatever its length: (-5, -1)
		// toward (0.2, 0) lands at (4, -1).
		Vector3 Target(float x, float y, float dx, float dy) => Targetting.CalculateTarget(9, new Vector3(x, y, 0), new Vector2(dx, dy));
		Near(new Vector3(4, -1, 0), Target(-5, -1, 0.2f, 0));
		// Past the edges the target stops at x ±9.15, y 2.95 at the top and y -4.8 at the bottom.
		Near(new Vector3(9.15f, 0, 0), Target(5, 0, 1, 0));
		Near(new Vector3(-9.15f, 0, 0), Target(-5, 0, -1, 0));
		Near(new Vector3(0, 2.95f, 0), Target(0, 0, 0, 1));
		Near(new Vector3(0, -4.8f, 0), Target(0, -1, 0, -1));
	}

	[Fact]
	public void AThrowWaitsTwoAndAHalfSecondsForTheNext()
	{
		Round();
		var alert = P(0).transform.Find("Alerts/XAlert").GetComponent<SpriteRenderer>();
		PickUp(0, 0);
		Place(0, -2, 1);
		Run("key LeftControl");
		// The throw puts XAlert into cooldown, and a second throw a few frames later does nothing.
		Assert.Equal("XAlert_Cooldown", alert.sprite.name);
		var second = PickUp(0, 1);
		Run("key LeftControl", "frames 2");
		Assert.NotEqual(ItemState.Tossed, second.Item.State);
		Assert.Equal(1, Host.Log.Count(l => l.Contains("event:/Player/Throw")));
		// After 150 frames, two and a half seconds, it is ready, and a throw with down input aims
		// straight down to y -4.8.
		Run("frames 150");
		Assert.Equal("XAlert_Ready", alert.sprite.name);
		Run("axis Vertical_WASD -1", "key LeftControl", "axis Vertical_WASD 0");
		Assert.Equal(ItemState.Tossed, second.Item.State);
		Near(new Vector3(P(0).transform.position.x, -4.8f, 0), second.TossTarget);
	}

	[Fact]
	public void TheMultiplierStepsToThreeForTheBaseOwnerAndASabotageResetsIt()
	{
		var game = Round();
		var seen = new HashSet<GameObject>();
		var gains = new List<int>();
		var bursts = new List<int>();
		// Deliveries by players 0, 1, 0, 0, 0, 0, all to base 0, each followed by 30 frames in
		// which new bursts are counted.
		foreach (int player in new[] { 0, 1, 0, 0, 0, 0 })
		{
			int before = game.Scores[0], seenBefore = seen.Count;
			Deliver(player, 0, true);
			for (int i = 0; i < 30; i++)
			{
				Run("frames 1");
				seen.UnionWith(Host.Objects.Where(g => g.name == "PointsBurst(Clone)"));
			}
			gains.Add(game.Scores[0] - before);
			bursts.Add(seen.Count - seenBefore);
		}
		// Each scores 100 times x1, x1.5, x2, x2.5, x3, x3; Player2's delivery also goes to base
		// 0's owner and raises the step.
		Assert.Equal(new[] { 100, 150, 200, 250, 300, 300 }, gains);
		Assert.Equal(new[] { 1, 2, 2, 3, 3, 3 }, bursts);
		Assert.Equal(0, game.Scores[1]);
		Assert.Equal("x3", Get<Text>("Multiplier0").text);

		// 1300 after six deliveries; the sabotage takes 100, leaving 1200, and resets to x1.
		Deliver(1, 0, false);
		Assert.Equal(1200, game.Scores[0]);
		Assert.Equal("x1", Get<Text>("Multiplier0").text);
	}

	[Fact]
	public void AStunnedPlayerDropsItsItemIgnoresInputAndItemsThenRecovers()
	{
		Round();
		// Player2 holds zone 4's item and walks right into Player1's throw from x -2.
		var dropped = PickUp(1, 4);
		PickUp(0, 3);
		Place(0, -2, -2.5f);
		Place(1, -5.5f, -2.5f);
		Run("axis Horizontal_ARROWS 1", "key LeftControl");
		for (int i = 0; i < 60 && Id(1).State != PlayerState.Stunned; i++) Run("frames 1");
		Assert.Equal(PlayerState.Stunned, Id(1).State);
		var xs = new List<float> { P(1).transform.position.x };
		for (int i = 0; i < 5; i++)
		{
			Run("frames 1");
			xs.Add(P(1).transform.position.x);
		}
		// While stunned only the knockback moves it: x never rises despite the held right input.
		Assert.True(xs.Zip(xs.Skip(1), (a, b) => b <= a).All(x => x), "only the knockback moves it");
		Assert.Null(dropped.transform.parent);
		Assert.Equal(ItemState.Stationary, dropped.Item.State);

		// Standing on the dropped item while stunned, it neither walks nor picks the item up.
		float x = dropped.transform.position.x;
		// Standing on its dropped item, it neither walks nor picks it up for 20 frames.
		Place(1, x, dropped.transform.position.y);
		Run("frames 20");
		Assert.True(P(1).transform.position.x <= x);
		Assert.Null(dropped.transform.parent);
		x = P(1).transform.position.x;
		// 25 frames on, the rumble stops, the stun ends, the item is picked up and the still-held
		// right input moves it again.
		Run("frames 25");
		Assert.True(Logged("Rumble: pad 1 left 0 right 0"));
		Assert.Equal(PlayerState.Normal, Id(1).State);
		Assert.Equal(P(1).transform, dropped.transform.parent);
		Assert.True(P(1).transform.position.x > x, "it walks again");
	}

	[Fact]
	public void StealingNeedsReachAnEmptyHandAndAFreshPress()
	{
		Round();
		var item = PickUp(1, 2);
		Place(1, 3, -1);
		// 1.5 units apart is out of reach; the steal fails and the player's light range is 3.
		Place(0, 4.5f, -1);
		Run("frames 2");
		PressForTrigger("LeftShift");
		Assert.Equal(P(1).transform, item.transform.parent);
		Assert.Equal(3f, P(0).GetComponentInChildren<Light>().range);

		// Holding LeftShift before coming within one unit does not steal; the light range is 6
		// here.
		Run("hold LeftShift", "frames 1");
		Place(0, 4, -1);
		Run("frames 6");
		Assert.Equal(P(1).transform, item.transform.parent);
		Assert.Equal(6f, P(0).GetComponentInChildren<Light>().range);
		Run("release LeftShift", "frames 1");

		// Holding its own item, Player1 cannot steal even with a fresh press in reach.
		var own = PickUp(0, 1);
		Place(0, 4, -1);
		Run("frames 2");
		PressForTrigger("LeftShift");
		Assert.Equal(P(1).transform, item.transform.parent);
		Assert.Equal(P(0).transform, own.transform.parent);
	}
}
