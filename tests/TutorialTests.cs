using System.Linq;
using EvbeNia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class TutorialTests
{
	static GameObject P(int n) => Obj("Player" + (n + 1));
	static ItemPrefab Holding(int n) => P(n).GetComponentInChildren<ItemPrefab>();
	static ItemType Wants(int b) => ItemUtils.RitualBases[b].DesiredItem;
	static GameObject Arrow(int n) => Host.Objects.Where(g => g.name == "TutorialArrow(Clone)").ElementAt(n);
	static ItemPrefab Target(int n) => Arrow(n).GetComponent<TutorialArrow>().TargetObj.GetComponent<ItemPrefab>();
	static Vector3 Tip(int n) => Arrow(n).transform.GetChild(0).GetComponent<LineRenderer>().positions[1];
	static bool[] Ticks() => Enumerable.Range(1, 4).Select(i => Obj("Tick" + i).activeSelf).ToArray();
	static bool Ready(int n) => P(n).transform.Find("Ready").gameObject.activeSelf;
	static string Text(string name) => Get<Text>(name).text;

	// The player steps onto a zone's item of a kind, or onto a base, and a few frames run.
	static void Carry(int n, System.Func<ItemType, bool> kind) => Put(n, ItemUtils.SpawnZones.First(z => z.Occupied && kind(z.ZoneItem.GetComponent<ItemPrefab>().Item.Type)).transform.position);
	static void To(int n, int b) => Put(n, ItemUtils.RitualBases[b].transform.position);
	static void Put(int n, Vector3 at) { P(n).transform.position = at; Run("frames 3"); }
	static readonly Vector3 Door = new Vector3(0, 3.2f, 0);

	// Player n scores at its own base; should nothing on the field match its request (requests
	// change at random), the base is set to ask for what lies in the first zone.
	static void Score(int n)
	{
		if (!ItemUtils.SpawnZones.Any(z => z.Occupied && z.ZoneItem.GetComponent<ItemPrefab>().Item.Type == Wants(n)))
			ItemUtils.RitualBases[n].DesiredItem = ItemUtils.SpawnZones.First(z => z.Occupied).ZoneItem.GetComponent<ItemPrefab>().Item.Type;
		Carry(n, t => t == Wants(n));
		To(n, n);
	}

	// The nearest zone item that base n wants, leaving out those the given players' arrows point at.
	static ItemPrefab Nearest(int n, System.Collections.Generic.IEnumerable<int> others) => ItemUtils.SpawnZones.Where(z => z.Occupied)
		.Select(z => z.ZoneItem.GetComponent<ItemPrefab>())
		.Where(i => i.Item.Type == Wants(n) && !others.Any(k => Arrow(k).activeSelf && Target(k) == i))
		.OrderBy(i => (i.transform.position - ItemUtils.RitualBases[n].transform.position).magnitude).First();

	// Arrows, locked skills, the door and the closing countdown in the tutorial; then the lobby's
	// scoring and sabotage stages and the round.
	[Fact]
	public void TutorialGuidesEachPlayerAndCountsDownThenTheLobbyTeachesScoringAndSabotage()
	{
		Start("menuScene");
		Run("frames 2", "click Tutorial_button", "frames 62");
		Assert.True(Logged("Scene: loaded tutorial"));
		for (int n = 0; n < 4; n++)
		{
			Assert.Equal(Wants(n), Target(n).Item.Type);
			Assert.Equal(P(n).transform.position, Arrow(n).GetComponent<LineRenderer>().positions[0]);
			Assert.Equal(Target(n).transform.position, Tip(n));
		}

		// Picked up, the arrow turns to the base; sabotage is locked, so another base refuses the
		// item; delivered, the arrow goes. Throwing is locked too.
		var round = Get<GameState>("GameMaster");
		Put(3, Target(3).transform.position);
		Assert.NotNull(Holding(3));
		Assert.Equal(ItemUtils.RitualBases[3].transform.position, Tip(3));
		To(3, Enumerable.Range(0, 3).First(b => Wants(b) != Wants(3)));
		Assert.NotNull(Holding(3));
		Assert.Equal(new[] { 0, 0, 0, 0 }, round.Scores);
		To(3, 3);
		Assert.Null(Holding(3));
		Assert.Equal(100, round.Scores[3]);
		Assert.False(Arrow(3).activeSelf);

		// Stealing is locked as well.
		Put(1, Target(1).transform.position);
		Put(0, P(1).transform.position);
		Run("key LeftShift", "frames 10");
		Assert.NotNull(Holding(1));

		Put(0, Target(0).transform.position);
		Run("key LeftControl", "frames 10");
		Assert.NotNull(Holding(0));

		Run("frames 100");
		Assert.Equal("3", Text("DoorTimer"));
		Assert.False(Obj("Arrows").activeSelf);
		Run("frames 180");
		Assert.Equal("", Text("DoorTimer"));
		Assert.True(Obj("Arrows").activeSelf);
		Assert.Equal("DOOR_Open", Get<SpriteRenderer>("Door").sprite.name);
		Put(1, Door);
		Assert.True(Ready(1));
		Assert.False(P(1).GetComponent<Movement>().FreeToMove);
		Run("frames 10");
		Assert.True(P(1).transform.position.y > Door.y + 0.5f);

		// The closing countdown has been running since the door's began.
		Assert.Equal("16", Text("TutorialTimer"));
		// Dashing is locked too, once players walk.
		Run("frames 100", "axis Horizontal_WASD 1", "key Space", "axis Horizontal_WASD 0");
		Assert.True(Get<GameState>("GameMaster").gameStarted);
		Assert.False(Logged("Player/Dash"));
		Run("frames 919");
		Assert.Equal("0", Text("TutorialTimer"));
		Run("frames 200");
		Assert.True(Logged("Scene: loaded Lobby"));
		Assert.False(Logged("Exception"), "the arrows of players still carrying their items");

		Run("frames 160");
		var prompts = Host.Objects.Where(g => g.name == "PROMPT_A_button(Clone)").ToList();
		Assert.Equal(ItemUtils.SpawnZones.Select(z => z.transform.position + new Vector3(0, 0.75f, 0)), prompts.Select(p => p.transform.position));
		Assert.All(prompts, p => Assert.True(p.GetComponent<SpriteRenderer>().enabled));
		Assert.Equal("       to pick up item. Return matching item to your Base", Text("TutorialText"));
		for (int n = 0; n < 4; n++)
		{
			Assert.False(Ticks()[n]);
			Score(n);
			if (n < 3) Assert.True(Ticks()[n]);
		}
		Run("frames 1");
		Assert.Equal("Sabotage by placing a wrong item in another Base", Text("TutorialText"));
		Assert.DoesNotContain(true, Ticks());
		Assert.DoesNotContain(Host.Objects, g => g.name == "A_button");
		for (int n = 0; n < 4; n++)
		{
			int other = (n + 1) % 4;
			Carry(n, t => t != Wants(other));
			To(n, other);
			if (n < 3) Assert.True(Ticks()[n]);
		}
		Run("frames 1");
		Assert.Equal("Tutorial Completed", Text("TutorialText"));
		Run("frames 290");
		Assert.False(Logged("Scene: loaded Linear(Top-Bottom)Layout"));
		Run("frames 20");
		Assert.True(Logged("Scene: loaded Linear(Top-Bottom)Layout"));
	}

	// Each arrow claims the nearest wanted item that no other arrow holds, and keeps it while other
	// items come and go.
	[Fact]
	public void ArrowsClaimTheNearestWantedItemNoOtherArrowHoldsAndKeepItWhenAnotherItemSpawns()
	{
		Start("tutorial");
		Run("frames 2");
		for (int n = 0; n < 4; n++)
		{
			Assert.Equal(Nearest(n, Enumerable.Range(0, n)).transform.position, Target(n).transform.position);
			Assert.Equal(n, Target(n).NeededByArrow);
		}

		// Player 1 delivers, so a new item fills its zone and the other arrows search again.
		Put(0, Target(0).transform.position);
		To(0, 0);
		Assert.Equal(new[] { -1, 0, 0, 0 }, Get<TutorialArrowManager>("GameMaster").TutorialArrowPhase);
		for (int n = 1; n < 4; n++)
		{
			Assert.True(Arrow(n).activeSelf);
			Assert.Equal(Nearest(n, new[] { 1, 2, 3 }.Where(k => k != n)).transform.position, Target(n).transform.position);
		}
	}

	// The shut door lets no one out; once open it needs all four inside, and one who left is not
	// counted until back. Four inside as it opens go at once.
	[Fact]
	public void TheDoorLoadsTheLobbyOnlyOnceOpenWithAllFourStillInside()
	{
		Start("tutorial");
		Run("frames 160");
		Assert.Equal("3", Text("DoorTimer"));
		for (int n = 0; n < 4; n++)
		{
			Put(n, Door);
			Run("frames 15");
		}
		Assert.True(Ready(0) && Ready(1) && Ready(2) && Ready(3));
		To(3, 3);
		Assert.False(Ready(3));
		Run("frames 130");
		Assert.Equal("DOOR_Open", Get<SpriteRenderer>("Door").sprite.name);
		Assert.False(Logged("Scene: loaded Lobby"));
		Put(3, Door);
		Assert.True(Logged("Scene: loaded Lobby"));

		Start("tutorial");
		Run("frames 160");
		for (int n = 0; n < 4; n++) Put(n, Door);
		Assert.False(Logged("Scene: loaded Lobby"));
		Run("frames 200");
		Assert.True(Logged("Scene: loaded Lobby"));
	}

	// In the lobby a sabotage or a wrong item at one's own base is not scoring, an own score is not a
	// sabotage, a taken item's prompt hides, and LeftShift+L skips to the first round.
	[Fact]
	public void LobbyCountsOnlyOwnScoresThenOnlySabotagesOfOtherBases()
	{
		Start("Lobby");
		Run("frames 160");
		Assert.Equal(new Vector2(292, 86), ((RectTransform)Obj("TutorialText").transform).sizeDelta);
		var events = Get<GameState>("GameMaster").LobbyEvents;
		Carry(0, t => t != Wants(1));
		var zone = ItemUtils.SpawnZones.First(z => z.transform.position == P(0).transform.position);
		Assert.False(Host.Objects.Single(g => g.name == "PROMPT_A_button(Clone)" && g.transform.position == zone.transform.position + new Vector3(0, 0.75f, 0)).GetComponent<SpriteRenderer>().enabled);
		To(0, 1);
		Carry(1, t => t != Wants(1));
		To(1, 1);
		Assert.Equal(new[] { 0, -200, 0, 0 }, Get<GameState>("GameMaster").Scores);
		Assert.DoesNotContain(true, events.Scored);
		Assert.DoesNotContain(true, Ticks());

		for (int n = 0; n < 4; n++) Score(n);
		Run("frames 1");
		Score(0);
		Carry(1, t => t != Wants(1));
		To(1, 1);
		Assert.DoesNotContain(true, events.Sabotaged);
		Assert.DoesNotContain(true, Ticks());
		Assert.Equal("Sabotage by placing a wrong item in another Base", Text("TutorialText"));

		Run("axis Horizontal_WASD 1", "key Space", "axis Horizontal_WASD 0");
		Assert.True(Logged("Player/Dash"));
		Run("key L", "frames 1");
		Assert.False(Logged("Scene: loaded (2) Catacombs"));
		Run("hold LeftShift", "key L", "release LeftShift", "frames 1");
		Assert.True(Logged("Scene: loaded (2) Catacombs"));
	}
}
