/*
 * These xUnit tests load a scene with Start, advance it with Run commands, and check scene objects
 * fetched by Obj and Get, along with Host's screen output and the log. Each test calls Start
 * before anything else. Frame counts assume 60 frames a second: 300 frames make five seconds, and
 * one frame moves the goat speed/60. The helpers Target and Chase are shared by the goat tests,
 * and Chase needs a target to be set first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EvbeNia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class SceneryTests
{
	/// <summary>
	/// Reads the private instance field "target" through reflection; it is null until the goat has
	/// picked someone. If the field is renamed, GetField returns null and the call throws.
	/// </summary>
	static PentagrabPlayer Target() =>
		(PentagrabPlayer)typeof(ExplosiveGoat).GetField("target", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Get<ExplosiveGoat>("ExplosiveGoat"));

	// One frame of the chase: the goat moves speed/60 straight at its target. Gives the way it faces.
	static float Chase(float speed)
	{
		// The start point and the target's position are taken before the frame runs, so the step
		// is checked against where the target stood.
		var goat = Obj("ExplosiveGoat").transform;
		Vector3 from = goat.position, to = Target().transform.position;
		Run("frames 1");
		Vector3 step = goat.position - from;
		// At speed 2 one frame covers about 0.0333 units.
		Assert.Equal(speed / 60, step.magnitude, 0.0005);
		// Comparing unit vectors checks only the direction, so the step length cannot affect this
		// assertion.
		Assert.True((step.normalized - (to - from).normalized).magnitude < 0.001f);
		// The sprite faces left: it is mirrored while the goat moves right.
		Assert.Equal(step.x < 0 ? 1 : -1, Mathf.Sign(goat.localScale.x));
		// Returns the x scale so the caller can compare how the goat faced in two separate chases.
		return goat.localScale.x;
	}

	[Fact]
	public void GoatPicksATargetEveryFiveSecondsSpeedsUpAndChasesItFacingItsWay()
	{
		Start("Linear(Top-Bottom)Layout");
		// Turns the tutorial flag off before any frame runs.
		UseTutorial.withTutorial = false;
		// 299 frames is one frame short of five seconds, so there is no target yet and the goat
		// still stands at its starting point.
		Run("frames 299");
		Assert.Null(Target());
		Assert.Equal(new Vector3(0, -1, 0), Obj("ExplosiveGoat").transform.position);

		// The 300th frame makes the first pick.
		Run("frames 1");
		var first = Target();
		Assert.NotNull(first);
		float facing = Chase(2);
		// After 300 + 1 + 297 = 598 frames the next five-second mark has not been reached, so the
		// target must be unchanged.
		Run("frames 297");
		Assert.Same(first, Target());

		// These frames carry the count to 601, past the 600-frame mark, so a second pick is made.
		Run("frames 3");
		Assert.NotNull(Target());
		Assert.NotSame(first, Target());
		// The second chase moves at 3 a second, and its x scale differs from the first chase's.
		Assert.NotEqual(facing, Chase(3));
	}

	/// <summary>
	/// Calls GetNextTarget directly n times and records each chosen name. It relies on Target being
	/// non-null after every call.
	/// </summary>
	static List<string> Picks(int n) => Enumerable.Range(0, n).Select(_ => { Run("call ExplosiveGoat ExplosiveGoat GetNextTarget"); return Target().name; }).ToList();

	[Fact]
	public void GoatPicksAnyoneWhileScoresAreEqualElseMostlyTheLeadersNeverTheSameTwiceAndTopsOutAtSeven()
	{
		Start("Linear(Top-Bottom)Layout");
		Run("frames 1");
		var equal = Picks(100);
		Assert.All(equal.Zip(equal.Skip(1)), pair => Assert.NotEqual(pair.First, pair.Second));
		// With four equal scores each player expects 25 of 100 picks; 13 to 37 allows for the
		// randomness.
		Assert.All(equal.GroupBy(p => p), g => Assert.InRange(g.Count(), 13, 37));
		Assert.Equal(4, equal.Distinct().Count());

		// Player2 leads and Player3 is second: the leader gets 70% of a pick (80% when the last
		// target is left out), so the order of picks follows the order of scores.
		Run("call GameMaster GameState AlterScore 1 100", "call GameMaster GameState AlterScore 2 50");
		var ranked = Picks(300);
		Assert.All(ranked.Zip(ranked.Skip(1)), pair => Assert.NotEqual(pair.First, pair.Second));
		int Count(string name) => ranked.Count(p => p == name);
		Assert.True(Count("Player2") > Count("Player3"));
		// Player3 must be picked more than twice as often as the more-picked of the two trailing
		// players.
		Assert.True(Count("Player3") > 2 * System.Math.Max(Count("Player1"), Count("Player4")));

		// After 400 direct picks the chase runs at 7 a second.
		Chase(7);
	}

	[Fact]
	public void RoundCameraKeepsTheWidthOnNarrowScreensAndDrawsTheSecondaryCameraOver()
	{
		Start("(2) Catacombs");
		// The camera size at the starting resolution is the baseline for the checks below.
		float size = Get<Camera>("MainCamera").orthographicSize;
		// Within 1% of 16:9 and wider screens keep the size; 4:3 shows the width of 16:9.
		foreach (var (width, factor) in new[] { (1910, 1f), (2560, 1f), (1440, (16f / 9) / (4f / 3)) })
		{
			// The height stays 1080. A width of 1910 gives about 1.769, within 1% of 16:9.
			Screen.SetResolution(width, 1080, false);
			// The scene is reloaded so the camera works out its size again for the new resolution.
			Run("load (2) Catacombs");
			Assert.Equal(size * factor, Get<Camera>("MainCamera").orthographicSize, 0.001);
		}
		// The last resolution set, 1440x1080, is still in effect here.
		Run("frames 1");
		var texture = Get<Camera>("SecondaryCamera").targetTexture;
		Assert.Equal((1440, 1080), (texture.width, texture.height));
		// The secondary camera's texture is drawn at the origin at depth -1001.
		Assert.Contains(Host.ScreenShows, s => s.StartsWith("texture  at (x:0.00, y:0.00, width:1440.00, height:1080.00)") && s.EndsWith("depth -1001"));

		Obj("SecondaryCamera").SetActive(false);
		Run("frames 1");
		// Once the camera is inactive, nothing is drawn at that depth.
		Assert.DoesNotContain(Host.ScreenShows, s => s.EndsWith("depth -1001"));
	}

	[Fact]
	public void MenuLogsTheRatioShowsSmoothedFrameTimesSpinsTheLoaderAndThePigBurstsThenGoes()
	{
		Start("menuScene");
		var pig = Obj("PigExplosion");
		var bursts = pig.GetComponentsInChildren<ParticleSystem>();
		// The pig starts with no parent.
		Assert.Null(pig.transform.parent);
		Assert.All(bursts, b => Assert.True(b.isPlaying));

		Run("frames 1");
		// 1920/1080 gives 1.7777778.
		Assert.True(Logged("Debug: 1.7777778"));
		// The first frame shows a low frame time. After 90 frames in all, the shown value reaches
		// 16.7 ms.
		Assert.Contains("label '1.7 ms (600 fps)' at (x:0.00, y:0.00, width:1920.00, height:21.00) size 21", Host.ScreenShows);
		Run("frames 89");
		Assert.Contains("label '16.7 ms (60 fps)' at (x:0.00, y:0.00, width:1920.00, height:21.00) size 21", Host.ScreenShows);
		// By then the first burst has stopped while the second is still playing.
		Assert.Equal(new[] { false, true }, bursts.Select(b => b.isPlaying));
		Assert.True(pig != null);
		Run("frames 36");
		// After 126 frames the pig has been destroyed, which Unity's overloaded == reports as
		// null.
		Assert.True(pig == null);

		Time.timeScale = 0;
		Run("frames 1");
		// With the time scale at 0, no label is drawn.
		Assert.DoesNotContain(Host.ScreenShows, s => s.StartsWith("label"));
		Time.timeScale = 1;

		Run("click Play_button", "frames 29");
		// 29 frames after Play is clicked, the loader has turned to 90 degrees.
		Assert.Contains("localRot=(0.00, 0.00, 90.00)", Run("show LoadingAnim"));
	}

	[Fact]
	public void MenuButtonsPulseBetweenTheirBoundsWhileHoveredOrSelected()
	{
		Start("menuScene");
		Run("frames 1", "hover Play_button");
		var play = Obj("Play_button").transform;
		// Records the button's x scale on each of 90 hovered frames.
		var seen = Enumerable.Range(0, 90).Select(_ => { Run("frames 1"); return play.localScale.x; }).ToList();
		// Heading for 1.25 it turns back within 0.045 of it, heading for 1 within 0.1 of it.
		Assert.InRange(seen.Max(), 1.2f, 1.21f);
		// Keeps the samples from the peak onward, so the minimum is the low point after the peak.
		var afterTop = seen.Skip(seen.IndexOf(seen.Max())).ToList();
		Assert.InRange(afterTop.Min(), 1.09f, 1.1f);
		// A last sample above that minimum shows the scale has turned back upward.
		Assert.True(afterTop.Last() > afterTop.Min());

		Get<Button>("Options_button").Select();
		Run("frames 5");
		Assert.True(Obj("Options_button").transform.localScale.x > 1.05f);
		Get<Button>("Credits_button").Select();
		// Selecting another button resets Options to full scale at once, without running a frame.
		Assert.Equal(Vector3.one, Obj("Options_button").transform.localScale);
	}

	[Fact]
	public void InstructionsAnchorTheBarInTheImagePlayTheMovieAndCountDown()
	{
		Start("Instructions");
		var countdown = Get<SpriteRenderer>("CountDownSprite");
		var game = Get<OnGameLoad>("GameLoad");
		var shown = new List<string>();
		// The cumulative frames are 30, 90, 150 and 204, which show 3, 2, 1 and GO.
		foreach (int frames in new[] { 30, 60, 60, 54 })
		{
			Run("frames " + frames);
			shown.Add(countdown.sprite.name);
		}
		Assert.Equal(new[] { "COUNTDOWN_3", "COUNTDOWN_2", "COUNTDOWN_1", "COUNTDOWN_GO" }, shown);
		Assert.False(game.gameStarted);
		// At 240 frames the game starts and the countdown sprite is cleared.
		Run("frames 36");
		Assert.True(game.gameStarted);
		Assert.Null(countdown.sprite);

		Assert.True(Get<MoviePlay>("Movie").movie.playing);
		// Section1 (1600x1000) is narrower than its 16:9 image: the bar's rect becomes anchors.
		var bar = (RectTransform)Obj("Bar").transform;
		Assert.Equal((new Vector2(0.25f, 0.4f), new Vector2(0.75f, 0.6f)), (bar.anchorMin, bar.anchorMax));

		// Reloads the scene so the bar is laid out again for the new section size.
		Start("Instructions");
		((RectTransform)Obj("Section1").transform).sizeDelta = new Vector2(2000, 1000);
		Run("frames 1");
		bar = (RectTransform)Obj("Bar").transform;
		// A 2000x1000 section is wider than 16:9, so the anchors stay centred.
		Assert.Equal((new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f)), (bar.anchorMin, bar.anchorMax));
	}

	[Fact]
	public void LinearLayoutBasesGoRoundTheirLoopZonesRoundTheEllipseAndTheLabelHangsOverPlayer1()
	{
		Start("Linear(Top-Bottom)Layout");
		// The loop runs through the bases' starting places: 1, 2, 4, 3 and back to 1.
		var bases = new[] { "RitualBase_1", "RitualBase_2", "RitualBase_4", "RitualBase_3" }.Select(n => Obj(n).transform).ToArray();
		// Node positions are recorded before any frame runs.
		var nodes = bases.Select(b => b.position).ToArray();
		// Base i starts on node i, so it heads for node i+1 first.
		int[] next = { 1, 2, 3, 0 }, reached = new int[4];
		// 240 frames are four seconds; each base must reach four nodes, which is one full lap.
		for (int f = 0; f < 240; f++)
		{
			Run("frames 1");
			for (int i = 0; i < 4; i++)
				if ((bases[i].position - nodes[next[i]]).magnitude < 0.5f) { next[i] = (next[i] + 1) % 4; reached[i]++; }
		}
		Assert.Equal(new[] { 4, 4, 4, 4 }, reached);

		for (int i = 0; i < 6; i++)
		{
			// Zone i lags by i·π/3, so the six zones sit 60 degrees apart on an ellipse with radii
			// 3.5 and 1.5.
			float phase = Time.time - i * Mathf.PI / 3;
			var zone = Obj("SpawnZone" + i).transform.position;
			Assert.Equal(3.5f * Mathf.Sin(phase), zone.x, 0.02);
			Assert.Equal(1.5f * Mathf.Cos(phase), zone.y, 0.02);
		}

		var camera = Camera.main;
		Vector2 over = camera.WorldToScreenPoint(Obj("Player1").transform.position + new Vector3(0, 1.5f, 0));
		Vector2 label = camera.WorldToScreenPoint(Obj("Player1Label").transform.position);
		// The label must land within one pixel of the point 1.5 units above Player1.
		Assert.True((over - label).magnitude < 1, $"label drawn at {label}, its point at {over}");
	}

	[Fact]
	public void PlayersSortByHeightLowerInFront()
	{
		Start("(2) Catacombs");
		var player = Obj("Player1").transform;
		var body = player.Find("Body").GetComponent<SpriteRenderer>();
		var alert = player.Find("Alerts/BAlert").GetComponent<SpriteRenderer>();
		player.position = new Vector3(-5, 1.234f, 0);
		Run("frames 1");
		// At height 1.234 the alert's order is -123 and the body's is five above it.
		Assert.Equal((5 - 123, -123), (body.sortingOrder, alert.sortingOrder));
		player.position = new Vector3(-5, -2.345f, 0);
		Run("frames 1");
		// At height -2.345 the order is 235, so the lower player is drawn in front.
		Assert.Equal((5 + 235, 235), (body.sortingOrder, alert.sortingOrder));
	}

	[Fact]
	public void CandleFlickersBetweenFourAndFive()
	{
		Start("(2) Catacombs");
		var flame = Get<Light>("CandleFlame");
		// Intensity and range must match on every frame.
		var seen = Enumerable.Range(0, 60).Select(_ => { Run("frames 1"); Assert.Equal(flame.intensity, flame.range); return flame.intensity; }).ToList();
		Assert.InRange(seen.Min(), 4, 4.1f);
		Assert.InRange(seen.Max(), 4.9f, 5);
	}

	[Fact]
	public void PlayersAndBasesHoldTheirColoursSpritesAndAnimators()
	{
		Start("(2) Catacombs");
		string[] Sprites(string name, params string[] parts) => parts.Select(p => Obj(name).transform.Find(p).GetComponent<SpriteRenderer>().sprite.name).ToArray();
		Assert.Equal(new[] { "SPR_Idle_Green_Body_1024x1024", "SPR_Idle_Green_Head_1024x1024", "SPR_Idle_Green_Icon_1024x1024", "SPR_Idle_Green_Arm_1024x1024", "SPR_Idle_Eyes_1024x1024" },
			Sprites("Player1", SyrovanNames.BodyParts));
		Assert.Equal(new[] { "SPR_Idle_Purple_Body_1024x1024", "SPR_Purple_Idle_Eyes_1024x1024" }, Sprites("Player4", "Body", "Eyes"));
		Assert.Equal(("GreenPlayer_AC", "PurplePlayer_AC"), (Get<Animator>("Player1").runtimeAnimatorController.name, Get<Animator>("Player4").runtimeAnimatorController.name));
		Assert.Equal(new[] { "BASE_Blue_Pentagram", "BASE_Blue_ScoreBox", "BASE_Blue_Indicator" }, Sprites("RitualBase_3", "Pentagram", "ScoreBox", "Indicator"));
	}

	[Fact]
	public void TheWinnersTextScrollsSlowlyRightAfterItSlidesIn()
	{
		Start("(2) Catacombs");
		UseTutorial.withTutorial = false;
		// Player index 2 wins. The 250 frames let the victory text finish sliding in.
		Run("frames 1", "call GameMaster GameState AlterScore 2 100", "call GameMaster GameState EndGame", "frames 250");
		Transform winner = Obj("VictoryText2").transform, other = Obj("VictoryText0").transform;
		Vector3 from = winner.position, otherFrom = other.position;
		Run("frames 60");
		// 0.25 units a second.
		Assert.Equal(0.25f, winner.position.x - from.x, 0.0001);
		Assert.Equal(from.y, winner.position.y);
		// Texts of players who did not win stay still.
		Assert.Equal(otherFrom, other.position);
	}

	[Fact]
	public void DeliveryBurstsSpin()
	{
		Start("(2) Catacombs");
		Run("frames 2");
		var items = Host.Objects.Select(g => g.GetComponent<ItemPrefab>()).Where(i => i != null).ToList();
		// Picks the first altar whose wanted item is on the field.
		var altar = Enumerable.Range(1, 4).Select(i => Get<RitualBase>("RitualBase_" + i)).First(b => items.Any(i => i.Item.Type == b.DesiredItem));
		var player = altar.Player.transform;
		// Stepping onto the item picks it up; stepping onto the altar then delivers it.
		player.position = items.First(i => i.Item.Type == altar.DesiredItem).transform.position;
		Run("frames 2");
		player.position = altar.transform.position;
		Run("frames 1");
		var flight = Obj("Flight").transform;
		float from = flight.rotation.eulerAngles.z;
		// Ten frames are a sixth of a second, so at 720 degrees a second the burst turns 120
		// degrees. The modulo is needed because eulerAngles wraps to 0–360.
		Run("frames 10");
		// 720 degrees a second.
		Assert.Equal((from + 120) % 360, flight.rotation.eulerAngles.z, 0.01);
	}
}
