/*
 * Checks the timed and scored events of a round in the Catacombs scene: the bomb queue and bombs,
 * snitch zones, the multiplier, the score strip, lights and mist, the round's end with overtime,
 * and pause and escape. Each test loads the scene with Round or Start, jumps the clock by writing
 * GameState.timer, and runs frames to reach the next event. Players and items are moved by setting
 * transforms rather than by input. Results are read from Host.Log lines, hierarchy parents and
 * component fields. The engine and the static registries are shared between tests, which the
 * assembly runs one at a time.
 */
using System.Linq;
using System.Reflection;
using EvbeNia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class RoundEventsTests
{
	// The round as the menu's Play button starts it: no tutorial, so bombs and snitches are on and
	// the round lasts 120 s. The countdown ends and the game timer starts about 380 frames in.
	static GameState Round()
	{
		Start("(2) Catacombs");
		// The switch is static and is written after the load, before any frame of the round has
		// run.
		UseTutorial.withTutorial = false;
		return Get<GameState>("GameMaster");
	}

	/// <summary>
	/// Moves a named object to (x, y) on the z = 0 plane and returns its transform so a test can
	/// keep moving it.
	/// </summary>
	static Transform Put(string name, float x, float y)
	{
		var t = Obj(name).transform;
		t.position = new Vector3(x, y, 0);
		return t;
	}

	// Player p takes the item of the zone, which its base is made to want, and walks it into the
	// base from the side, then goes back where it stood.
	static void Deliver(int p, string zone)
	{
		// Player p counts from 0, while player and base names count from 1.
		var player = Obj("Player" + (p + 1)).transform;
		var home = player.position;
		var ritualBase = Get<RitualBase>("RitualBase_" + (p + 1));
		var item = Obj(zone).GetComponentInChildren<ItemPrefab>();
		// Setting the request to the item's own type makes the delivery a correct one.
		ritualBase.DesiredItem = item.Item.Type;
		// Four frames standing on the item are enough to pick it up.
		player.position = item.transform.position;
		Run("frames 4");
		var at = ritualBase.transform.position;
		// 1.7 units beside the base on the side toward x = 0: a base at x = 7.5 is entered from x
		// = 5.8.
		player.position = at + new Vector3(at.x < 0 ? 1.7f : -1.7f, 0, 0);
		Run("frames 4");
		// Going back leaves the base clear and lets repeated deliveries start from the same spot.
		player.position = home;
		Run("frames 2");
	}

	static GameObject[] Bombs() => Host.Objects.Where(g => g.name == "Bomb").ToArray();
	/// <summary>
	/// Each start of the snitch's ambient sound is counted as one snitch made.
	/// </summary>
	static int SnitchesMade() => Host.Log.Count(l => l == "Sound: start event:/Items/SnitchAmbient");
	static PlayerState State(string player) => Get<PentagrabPlayer>(player).PlayerID.State;
	/// <summary>
	/// A base counts as winning when its winning mist plays and its main mist does not.
	/// </summary>
	static bool Winning(string ritualBase) => Obj(ritualBase).transform.Find("Mist/WinningMist").GetComponent<ParticleSystem>().isPlaying
		&& !Obj(ritualBase).transform.Find("Mist/MainMist").GetComponent<ParticleSystem>().isPlaying;

	// Each bar's width over the bars' total width.
	static float[] Shares()
	{
		// Bar0 to Bar3, read from their RectTransforms.
		var widths = Enumerable.Range(0, 4).Select(i => ((RectTransform)Obj("Bar" + i).transform).rect.width).ToArray();
		return widths.Select(w => w / widths.Sum()).ToArray();
	}

	static void AssertColour(Color expected, string light)
	{
		var c = Get<Light>(light).color;
		// Each colour channel may differ by under 0.02; alpha is not compared.
		Assert.True(Mathf.Abs(c.r - expected.r) < 0.02f && Mathf.Abs(c.g - expected.g) < 0.02f && Mathf.Abs(c.b - expected.b) < 0.02f, light + " is " + c);
	}

	[Fact]
	public void BombQueuedOnTheTimerWaitsInItsZoneThenExplodesOnTheBaseItIsCarriedTo()
	{
		var game = Round();
		// After 200 frames the countdown is still running; the next 240 frames carry the round
		// past its start.
		Run("frames 200");
		// 100 s left is twenty seconds into the 120 s round, where the bomb queue opens.
		game.timer = 100;
		Run("frames 240");
		Assert.Single(game.BombQueue);

		// Taking the zone's item frees the zone, and the queued bomb fills it.
		Deliver(0, "SpawnZone0");
		Assert.Empty(game.BombQueue);
		var bomb = Obj("SpawnZone0").GetComponentInChildren<Bomb>();
		Assert.NotNull(bomb);
		Assert.Same(bomb.gameObject, Get<SpawnZone>("SpawnZone0").ZoneItem);
		game.timer = 17; // no more bombs or snitch zones while this one runs
		Run("frames 120");
		// A bomb lying in its zone does not count down.
		Assert.False(Logged("Sound: start event:/Items/BombCountdown"));

		// Gives the second player 301 points so the halving by the explosion can be seen.
		Run("call GameMaster GameState AlterScore 1 301");
		// Walking onto the bomb picks it up and starts its countdown.
		Put("Player1", -3, 1);
		Run("frames 4");
		Assert.Equal(Obj("Player1").transform, bomb.transform.parent);
		Assert.True(Logged("Sound: start event:/Items/BombCountdown"));
		// (5.8, 2) is beside RitualBase_2, so the bomb is placed on that base.
		Put("Player1", 5.8f, 2);
		Run("frames 4");
		Assert.Equal(Obj("RitualBase_2").transform, bomb.transform.parent);
		// The zone stays empty while its bomb is out.
		Assert.Null(Obj("SpawnZone0").GetComponentInChildren<ItemPrefab>());

		// Player1 waits far off and Player2 right next to the base, to see whom the blast reaches.
		Put("Player1", 0, -1);
		var player2 = Put("Player2", 6, 2);
		// The fuse ends between 338 and 368 frames after pickup.
		Run("frames 330");
		Assert.False(bomb.Explode);
		Run("frames 30");
		Assert.True(Logged("Sound: one-shot event:/Items/BombExplosion"));
		Assert.NotEqual(new Vector3(0, 0, -10), Obj("MainCamera").transform.localPosition);
		// Halving 301 gives 150.5, kept as 151.
		Assert.Equal(151, game.Scores[1]);
		Assert.Equal(PlayerState.Stunned, State("Player2"));
		Assert.Equal(PlayerState.Normal, State("Player1"));
		// The blast stuns Player2 and pushes it left of x 5.5, away from the base; Player1 is
		// untouched.
		Assert.True(player2.position.x < 5.5f);
		// The explosion frees the zone, which gets a new item.
		Assert.NotNull(Obj("SpawnZone0").GetComponentInChildren<ItemPrefab>());
		Run("frames 60");
		// A destroyed object compares as false: within 60 frames the bomb is gone and Player2's
		// stun is over.
		Assert.False(bomb);
		Assert.Equal(PlayerState.Normal, State("Player2"));
	}

	[Fact]
	public void BombQueueOpensTwentySecondsInClosesForTheLastTenAndTakesOneBombASecond()
	{
		var game = Round();
		// 400 frames put the round past its countdown.
		Run("frames 400");
		// 108 s left is before the queue opens and 9 s left is within the last ten, so neither run
		// queues a bomb.
		game.timer = 108;
		Run("frames 30");
		game.timer = 9;
		Run("frames 30");
		Assert.Empty(game.BombQueue);
		game.timer = 99;
		// 50 frames from 99 s is under a second, so exactly one bomb joins the queue.
		Run("frames 50");
		Assert.Single(game.BombQueue);
	}

	[Fact]
	public void DebugBombsThrownOrCarriedOntoABaseOnlyTheFirstThereCanBeTaken()
	{
		Round();
		// Shift+B drops one bomb at each base's BombSpawn, in base order.
		Run("frames 400", "hold LeftShift", "key B", "release LeftShift");
		var bombs = Bombs();
		Assert.Equal(4, bombs.Length);
		for (int i = 0; i < 4; i++)
			Assert.Equal((Vector2)Obj("RitualBase_" + (i + 1)).transform.Find("BombSpawn").position, (Vector2)bombs[i].transform.position);

		// Player3 picks up bombs[2] and carries it onto RitualBase_1 from x -5.8; Player1 ends at
		// (-5, 2) and throws with LeftControl, landing bombs[0] on the same base.
		Put("Player1", -6, 4);
		Put("Player3", -7.5f, -5.3f);
		Run("frames 4");
		Put("Player3", -5.8f, 2);
		Run("frames 4");
		Put("Player3", -5, -3.8f);
		Put("Player1", -7.5f, 0);
		Run("frames 4");
		Put("Player1", -5, 2);
		Run("frames 2", "key LeftControl", "frames 30");
		var onBase = Obj("RitualBase_1").GetComponentsInChildren<Bomb>().Select(b => b.gameObject).ToArray();
		// Children come in sibling order, so the carried bomb, placed first, is listed before the
		// thrown one.
		Assert.Equal(new[] { bombs[2], bombs[0] }, onBase);

		// Player2 touches both; the one thrown last is found first but is not the first on the base.
		Put("Player2", -7.5f, 2);
		Run("frames 4");
		Assert.Equal(Obj("Player2").transform, bombs[2].transform.parent);
		Assert.Equal(Obj("RitualBase_1").transform, bombs[0].transform.parent);
	}

	[Fact]
	public void ExplosionHalvesOnlyAPositiveScoreOfTheBaseItLiesOn()
	{
		var game = Round();
		// Scores are 250, 200, -100 and 0 when Shift+B drops the four bombs.
		Run("frames 400", "call GameMaster GameState AlterScore 0 250", "call GameMaster GameState AlterScore 1 200",
			"call GameMaster GameState AlterScore 2 -100", "hold LeftShift", "key B", "release LeftShift");
		var bombs = Bombs();
		// Two bombs on RitualBase_1 halve 250 twice: 125, then 62.5 kept as 63; the -100 under the
		// bomb on RitualBase_3 is not halved, bombs[1] is never placed so 200 stays, and the
		// fourth score stays 0.
		Get<RitualBase>("RitualBase_1").PlaceBomb(bombs[0], false);
		Get<RitualBase>("RitualBase_1").PlaceBomb(bombs[3], false);
		Get<RitualBase>("RitualBase_3").PlaceBomb(bombs[2], false);
		// 380 frames cover every fuse, so four explosions are logged.
		Run("frames 380");
		Assert.Equal(4, Host.Log.Count(l => l == "Sound: one-shot event:/Items/BombExplosion"));
		Assert.Equal(new[] { 63, 200, -100, 0 }, game.Scores);
	}

	[Fact]
	public void MultiplierReachingX3DropsABombAtTheBaseOnlyWithBothBombSwitchesOn()
	{
		var game = Round();
		Run("frames 400");
		// After three deliveries the multiplier is x2.5 and no bomb exists yet.
		for (int i = 0; i < 3; i++) Deliver(0, "SpawnZone0");
		Assert.Empty(Bombs());
		// The fourth delivery raises it to x3 and drops one bomb at RitualBase_1's BombSpawn.
		Deliver(0, "SpawnZone0");
		Assert.Equal("x3", Get<Text>("Multiplier0").text);
		Assert.Equal((Vector2)Obj("RitualBase_1").transform.Find("BombSpawn").position, (Vector2)Assert.Single(Bombs()).transform.position);

		// With this switch off, Player2 reaching x3 drops no further bomb.
		game.spawnBombsFromMultiplier = false;
		for (int i = 0; i < 4; i++) Deliver(1, "SpawnZone2");
		Assert.Equal("x3", Get<Text>("Multiplier1").text);
		Assert.Single(Bombs());
	}

	[Fact]
	public void SnitchZoneAppearsAtNinetySecondsAndItsSnitchScoresFiveHundredAtABase()
	{
		var game = Round();
		Run("frames 200");
		// 91 s left; the snitch zone is due at 90 s.
		game.timer = 91;
		// The players wait in the corners, clear of the zone.
		Put("Player1", -9, 3);
		Put("Player2", 9, 3);
		Put("Player3", -9, -4.8f);
		Put("Player4", 9, -4.8f);
		Run("frames 240");
		var zone = Host.Objects.Single(g => g.GetComponent<SpecialSpawnZone>() != null);
		var snitch = zone.GetComponentInChildren<ItemPrefab>();
		Assert.Equal(ItemType.Snitch, snitch.Item.Type);
		Assert.True(Logged("Sound: start event:/Items/SnitchAmbient"));

		// The zone is moved onto Player1, who takes the snitch; the zone is then destroyed and its
		// ambience stops.
		zone.transform.position = new Vector3(0, -4.3f, 0);
		Put("Player1", 0, -4.3f);
		Run("frames 4");
		Assert.Equal(Obj("Player1").transform, snitch.transform.parent);
		Assert.True(Logged("Sound: stop event:/Items/SnitchAmbient"));
		Assert.False(zone);

		// Beside RitualBase_1 the snitch scores 500 and is removed.
		Put("Player1", -5.8f, 2);
		Run("frames 4");
		Assert.Equal(500, game.Scores[0]);
		Assert.True(Logged("Sound: one-shot event:/Items/SnitchScore"));
		Assert.False(snitch);
	}

	[Fact]
	public void SnitchZonesOfANinetySecondRoundComeAtSeventyFiveAndFifty()
	{
		// A round whose scene sets a 90 s timer and snitches on, played without the tutorial panels.
		Start("(2) Catacombs");
		var game = Get<GameState>("GameMaster");
		// The timer is set before the first frame, so the round runs from 90 s; skipPreGame and
		// the private spawnSnitches are set directly.
		game.timer = 90;
		game.skipPreGame = true;
		typeof(GameState).GetField("spawnSnitches", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(game, true);
		Put("Player1", -9, 3);
		Put("Player2", 9, 3);
		Put("Player3", -9, -4.8f);
		Put("Player4", 9, -4.8f);
		Run("frames 400");
		// From 76 s, 70 frames pass 75 s: one snitch.
		game.timer = 76;
		Run("frames 70");
		Assert.Equal(1, SnitchesMade());
		// From 61 s, 150 frames pass 60 s with no new snitch; from 51 s the second one comes at 50
		// s.
		game.timer = 61;
		Run("frames 150");
		Assert.Equal(1, SnitchesMade());
		game.timer = 51;
		Run("frames 70");
		Assert.Equal(2, SnitchesMade());
	}

	[Fact]
	public void DebugSnitchZoneFleesNearPlayersAndTurnsOffTheWall()
	{
		Round();
		// Shift+Return spawns a snitch zone.
		Run("frames 400", "hold LeftShift", "key Return", "release LeftShift");
		var zone = Host.Objects.Single(g => g.GetComponent<SpecialSpawnZone>() != null).transform;
		zone.position = new Vector3(0, -1, 0);
		// All four players within 1.5 units on its left: it flees them without wandering.
		Put("Player1", -1.4f, -1);
		Put("Player2", -1, 0);
		var chaser = Put("Player3", -1, -2);
		Put("Player4", -0.4f, -2.4f);
		Run("frames 30");
		// Fleeing them carries it more than two units to the right.
		Assert.True(zone.position.x > 2);

		// The chaser, 2.5 units to its left, drives it toward the right wall.
		chaser.position = new Vector3(6.5f, -1, 0);
		zone.position = new Vector3(9, -1, 0);
		// Pushed at the right wall (9.7 to 10.7), it turns back before it is through a third of it.
		for (int i = 0; i < 30; i++)
		{
			Run("frames 1");
			Assert.True(zone.position.x < 10, "into the wall at " + zone.position);
		}
		// Chased from just below for ten seconds, it keeps out of the top wall (3.5 to 4.5), and
		// the near chaser keeps it from wandering though the others are far off.
		foreach (var other in new[] { "Player1", "Player2", "Player4" }) Put(other, -8, -4);
		// Each frame the chaser is put 1.4 units below the zone, driving it upward.
		for (int i = 0; i < 600; i++)
		{
			chaser.position = zone.position + new Vector3(0, -1.4f, 0);
			Run("frames 1");
			Assert.True(zone.position.y < 3.5f, "into the wall at " + zone.position);
		}
		// After 600 frames the zone still exists and its startWander is still false.
		Assert.True(zone);
		Assert.False((bool)typeof(SpecialSpawnZone).GetField("startWander", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(zone.GetComponent<SpecialSpawnZone>()));
	}

	[Fact]
	public void ADeliveryShowsInScoreTextMultiplierBarsLightsAndWinningMist()
	{
		var game = Round();
		Run("frames 400");
		// Player2 delivers and leads with 100.
		Deliver(1, "SpawnZone2");
		Assert.Equal("100", Get<Text>("Score1").text);
		Assert.Equal("0", Get<Text>("Score0").text);
		Assert.Equal("x1.5", Get<Text>("Multiplier1").text);
		// The multiplier text pops above 1.5 scale and is back at 1 after 180 frames.
		Assert.True(Obj("Multiplier1").transform.localScale.x > 1.5f);
		Assert.True(Winning("RitualBase_2"));
		// The winning mist's sound plays once for the new leader.
		Assert.Single(Host.Log, l => l == "Sound: one-shot event:/Base/WinningMist");

		Run("frames 180");
		// By then the points ambience instance has ended.
		Assert.DoesNotContain(FMODUnity.RuntimeManager.instances, i => i.path == "event:/UI/PointsAmbience");
		Assert.Equal(1f, Obj("Multiplier1").transform.localScale.x);
		// Each bar gets a twentieth of the 100 total on top, 5, so Player2's bar is 105 of 120, or
		// 0.875.
		Assert.Equal(0.875f, Shares()[1], 3);
		AssertColour(new Color(0.9f, 0.2f, 0.2f), "Light0");
		AssertColour(new Color(0.9f, 0.2f, 0.2f), "Light2");

		// Player3 at 200 passes Player2, so the winning mist moves to RitualBase_3.
		Run("call GameMaster GameState AlterScore 2 200", "frames 2");
		Assert.False(Winning("RitualBase_2"));
		Assert.True(Winning("RitualBase_3"));

		// The bars share out the whole strip.
		var bars = Enumerable.Range(0, 4).Sum(i => ((RectTransform)Obj("Bar" + i).transform).rect.width);
		// The widths are compared to one decimal place.
		Assert.Equal(((RectTransform)Obj("ScoreBarDisplay").transform).rect.width, bars, 1);
	}

	// A scene without the multiplier texts still raises the multiplier: the second item scores 150.
	[Fact]
	public void WithoutMultiplierTextsDeliveriesStillRaiseTheMultiplier()
	{
		var game = Round();
		// Turned off before any frame runs; the scores are read from GameState, and no exception
		// may be logged.
		Obj("MultiplierDisplays").SetActive(false);
		Run("frames 400");
		Deliver(1, "SpawnZone2");
		Deliver(1, "SpawnZone3");
		Assert.Equal(250, game.Scores[1]);
		Assert.False(Logged("Exception"));
	}

	[Fact]
	public void ScoreBarSharesGiveEachATwentiethOfTheTotalOnTopAndLiftNegativeScores()
	{
		Round();
		Run("frames 400");
		// With every score 0 each bar takes a quarter.
		Assert.All(Shares(), s => Assert.Equal(0.25f, s, 3));

		// Scores become 300, 100, 0, 0: the total is 400, a twentieth is 20, so the widths are
		// 320, 120, 20 and 20 of 480.
		Run("call GameMaster GameState AlterScore 0 400", "call GameMaster GameState AlterScore 1 100", "call GameMaster GameState AlterScore 0 -100", "frames 30");
		Assert.Equal(new[] { 320 / 480f, 120 / 480f, 20 / 480f, 20 / 480f }, Shares(), new FloatNear());

		// Scores 300, 100, -200, 0 are all lifted by 200 to 500, 300, 0, 200, total 1000; adding
		// 50 to each gives 550, 350, 50, 250 of 1200.
		Run("call GameMaster GameState AlterScore 2 -200", "frames 30");
		Assert.Equal(new[] { 550 / 1200f, 350 / 1200f, 50 / 1200f, 250 / 1200f }, Shares(), new FloatNear());
	}

	class FloatNear : System.Collections.Generic.IEqualityComparer<float>
	{
		/// <summary>
		/// Two floats match within 0.001.
		/// </summary>
		public bool Equals(float a, float b) => Mathf.Abs(a - b) < 0.001f;
		/// <summary>
		/// Every value hashes alike, so equality is left to the tolerance check.
		/// </summary>
		public int GetHashCode(float f) => 0;
	}

	[Fact]
	public void LightsAndMistFollowASoleLeaderButNotATieForFirst()
	{
		Round();
		// Scores 300, 100, 100, 0: Player1 leads alone, Light1 turns green and RitualBase_1 shows
		// the winning mist.
		Run("frames 400", "call GameMaster GameState AlterScore 0 400", "call GameMaster GameState AlterScore 1 100",
			"call GameMaster GameState AlterScore 2 100", "call GameMaster GameState AlterScore 0 -100", "frames 240");
		AssertColour(new Color(0.2f, 0.8f, 0.2f), "Light1");
		Assert.True(Winning("RitualBase_1"));

		// Player3 reaches 300 too; a tie for first leaves Light1 white and neither base winning.
		Run("call GameMaster GameState AlterScore 2 250", "call GameMaster GameState AlterScore 2 -50", "frames 240");
		AssertColour(Color.white, "Light1");
		Assert.False(Winning("RitualBase_1"));
		Assert.False(Winning("RitualBase_3"));
	}

	[Fact]
	public void RoundEndCelebratesTheWinnerAndLoadsTheRoundSystemsNextScene()
	{
		var game = Round();
		Run("frames 200");
		// 2 s left, with Player2 on 300 ahead of 200, 200 and 100.
		game.timer = 2;
		Run("call GameMaster GameState AlterScore 0 100", "call GameMaster GameState AlterScore 1 300",
			"call GameMaster GameState AlterScore 2 200", "call GameMaster GameState AlterScore 3 200");
		Run("frames 330");
		Assert.True(Logged("Sound: one-shot event:/VO/VictoryChant"));
		// The victory chant plays while time is slowed.
		Assert.True(Time.timeScale < 0.9f);

		Run("frames 150");
		var winner = Obj("Player2");
		// Time runs normally again; Player2 is shown enlarged at (1, 0, 0) on the ForegroundUI
		// layer, while the others cannot move.
		Assert.Equal(1f, Time.timeScale);
		Assert.True(winner.GetComponent<PentagrabPlayer>().Victorious);
		Assert.Equal(1f, winner.GetComponent<Animator>().layerWeights[4]);
		Assert.True(Vector3.Distance(new Vector3(10, 10, 1), winner.transform.localScale) < 0.05f);
		Assert.True(Vector3.Distance(new Vector3(1, 0, 0), winner.transform.position) < 0.05f);
		Assert.All(SyrovanNames.BodyParts, part => Assert.Equal("ForegroundUI", winner.transform.Find(part).GetComponent<SpriteRenderer>().sortingLayerName));
		Assert.All(new[] { "Player1", "Player3", "Player4" }, p => Assert.False(Get<Movement>(p).FreeToMove));

		Run("frames 80");
		// VictoryDisc1 and VictoryText1 belong to the winner, Player2; the text slides more than
		// 20 units in 60 frames.
		Assert.True(Get<Image>("VictoryDisc1").enabled);
		Assert.False(Get<Image>("VictoryDisc0").enabled);
		Assert.Equal(32f, Obj("VictoryDiscs").transform.localScale.x, 1);
		Assert.True(Obj("Confetti0").GetComponent<ParticleSystem>().isPlaying);
		Assert.True(Get<Image>("VictoryText1").enabled);
		float x = Obj("VictoryText1").transform.localPosition.x;
		Assert.True(x > -5);
		Run("frames 60");
		Assert.True(Obj("VictoryText1").transform.localPosition.x > x + 20);

		Run("frames 200");
		Assert.True(Obj("LoadingAnim").activeSelf);
		// The fade texture's line carries its alpha after " alpha "; a comma decimal is turned
		// into a point before the invariant parse.
		var fade = Host.ScreenShows.Single(l => l.StartsWith("texture FadeTexture"));
		float alpha = float.Parse(fade.Split(" alpha ")[1].Split(' ')[0].Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
		Assert.InRange(alpha, 0.1f, 0.99f);
		// The next scene loads only after the fade, within 80 further frames.
		Assert.False(Logged("Scene: loaded Linear(Top-Bottom)Layout"));
		Run("frames 80");
		Assert.True(Logged("Scene: loaded Linear(Top-Bottom)Layout"));
	}

	[Fact]
	public void ATieForFirstAddsOvertimeAndARoundWithoutRoundSystemEndsInSceneZero()
	{
		var game = Round();
		Run("frames 200");
		// RoundSystem is destroyed, so no next scene is set; Player1 and Player3 tie at 200 as
		// time runs out.
		game.timer = 1;
		Object.Destroy(Obj("RoundSystem"));
		Run("call GameMaster GameState AlterScore 0 200", "call GameMaster GameState AlterScore 2 200", "frames 300");
		// The tie sets the music's Sudden Death parameter and adds time: 8 to 9 s remain after 300
		// frames, and 120 frames later 2 s less.
		Assert.True(Logged("Sound: event:/Music/Countdown parameter 'Sudden Death' = 1"));
		Assert.False(Logged("VictoryChant"));
		Assert.InRange(game.timer, 8, 9);
		Run("frames 120");
		Assert.InRange(game.timer, 6, 7);

		// Player3 at 250 leads alone and wins, and the round ends in menuScene.
		Run("call GameMaster GameState AlterScore 2 50", "frames 1200");
		Assert.True(Logged("Sound: one-shot event:/VO/VictoryChant"));
		// Substring(14) drops the "Scene: loaded " prefix.
		Assert.Equal("menuScene", Host.Log.Last(l => l.StartsWith("Scene: loaded")).Substring(14));
	}

	[Fact]
	public void PPausesAndResumesKey8SlowsTimeAndEscapeLeavesForTheMenu()
	{
		var game = Round();
		// P pauses: grey camera, sound bus paused, timeScale 0, and the timer stands still for 120
		// frames.
		Run("frames 400", "key P");
		Assert.True(Get<UnityStandardAssets.ImageEffects.Grayscale>("MainCamera").enabled);
		Assert.True(Logged("Sound: bus 1f264a2b-0e9c-4e88-9cc3-d384225b5544 paused"));
		Assert.Equal(0f, Time.timeScale);
		float timer = game.timer;
		Run("frames 120");
		Assert.Equal(timer, game.timer);

		// P again undoes each of these.
		Run("key P");
		Assert.False(Get<UnityStandardAssets.ImageEffects.Grayscale>("MainCamera").enabled);
		Assert.True(Logged("Sound: bus 1f264a2b-0e9c-4e88-9cc3-d384225b5544 resumed"));
		Assert.Equal(1f, Time.timeScale);

		// Alpha8 slows time below 1 without stopping it.
		Run("key Alpha8", "frames 10");
		Assert.InRange(Time.timeScale, 0.1f, 0.99f);

		// Six spawn zones are registered statically; leaving for the menu clears them and the
		// ritual bases.
		Assert.Equal(6, ItemUtils.SpawnZones.Count);
		Run("key Escape");
		Assert.True(Logged("Scene: loaded menuScene"));
		Assert.Empty(ItemUtils.SpawnZones);
		Assert.Empty(ItemUtils.RitualBases);
	}

	[Fact]
	public void EscapeWhilePausedResumesBeforeTheMenuWhosePlayThenLoadsTheRound()
	{
		Round();
		Run("frames 400");
		Deliver(0, "SpawnZone0");
		// Escape while paused first resumes time and the sound bus.
		Run("key P", "key Escape");
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Logged("Sound: bus 1f264a2b-0e9c-4e88-9cc3-d384225b5544 resumed"));
		// The round's music and the ambience of its points still in flight stop, and only the
		// menu's sound instance is left.
		Assert.True(Logged("Sound: stop event:/Music/Countdown"));
		Assert.True(Logged("Sound: stop event:/UI/PointsAmbience"));
		Assert.All(FMODUnity.RuntimeManager.instances, i => Assert.Equal("event:/Music/Menu", i.path));
		// The menu's Play button then reloads the Catacombs round.
		Run("frames 2", "click Play_button", "frames 120");
		Assert.Equal("(2) Catacombs", Host.Log.Last(l => l.StartsWith("Scene: loaded")).Substring(14));
	}
}
