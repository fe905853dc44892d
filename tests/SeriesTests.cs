using System.Linq;
using EvbeNia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class SeriesTests
{
	static RectTransform Bar(int i) => (RectTransform)Obj("Column" + (i + 1)).transform.Find("Bar");
	static string Label(int i) => Obj("Column" + (i + 1)).transform.Find("Label").GetComponent<Text>().text;
	static string Tick(int i) => Obj("Check" + (i + 1)).transform.Find("Tick").GetComponent<Image>().sprite?.name;
	static bool Shown(string name) => Host.Objects.Any(g => g.name == name && g.activeInHierarchy);

	// Two rounds go into the totals, the chart shows them, and its button ends the series.
	[Fact]
	public void ASeriesAddsUpItsRoundsAndTheChartShowsTheTotalsThenGoesBackToTheMenu()
	{
		Start("menuScene");
		Run("frames 2", "click Play_button", "frames 260");
		var series = Get<RoundSystem>("RoundSystem");
		var round = Get<GameState>("GameMaster");
		round.timer = 2; // two seconds left once the round's timer starts
		series.TotalScores[1] = 999; // whatever the totals hold, the first round replaces them
		Run("call GameMaster GameState AlterScore 0 300", "call GameMaster GameState AlterScore 1 -100", "call GameMaster GameState AlterScore 2 200");
		var first = round.Scores; // as they stand when the round ends
		Run("frames 900");
		Assert.True(Logged("Scene: loaded Linear(Top-Bottom)Layout"));
		Assert.Same(series, Get<RoundSystem>("RoundSystem"));
		Assert.Equal(new[] { 300, -100, 200, 0 }, series.TotalScores);

		var second = Get<GameState>("GameMaster").Scores;
		Run("call GameMaster GameState AlterScore 1 450", "call GameMaster GameState AlterScore 3 -50", "key L");
		Assert.True(Logged("Scene: loaded ScoreChart"));
		var totals = first.Zip(second, (a, b) => a + b).ToArray();
		Assert.Equal(totals, series.TotalScores);
		int winner = System.Array.IndexOf(totals, totals.Max());

		// The bars start empty (caps only) and grow while the labels count up under the drum roll.
		Run("frames 1");
		Assert.Equal(-360f, Bar(winner).offsetMax.y, 2);
		Run("frames 30");
		Assert.True(Logged("Sound: start event:/UI/DrumRoll"));
		Assert.InRange(Bar(winner).offsetMax.y, -359f, -1f);
		Assert.InRange(int.Parse(Label(winner)), 1, totals[winner] - 1);
		Run("frames 40");
		Assert.Equal(0f, Bar(winner).offsetMax.y, 2);
		Assert.Equal(totals.Select(t => t.ToString()), Enumerable.Range(0, 4).Select(Label));
		Assert.True(Logged("Sound: stop event:/UI/DrumRoll"));
		Assert.True(Logged("Sound: one-shot event:/UI/Victory"));
		Assert.Equal("DISC_" + (PlayerType)winner, Get<Image>("WinnerDisc").sprite.name);

		Run("frames 30");
		Assert.Equal(1f, Get<Image>("GrayDisc").material.floats["_Cutoff"]);
		Assert.False(Get<Button>("Menu_button").interactable);
		Run("frames 130");
		Assert.True(Get<Button>("Menu_button").interactable);
		Assert.Same(Obj("Menu_button"), Button.selected);

		Run("click Menu_button", "frames 1");
		Assert.True(Logged("Scene: loaded menuScene"));
		Assert.DoesNotContain(Host.Objects, g => g.name == "RoundSystem");
	}

	// Totals below zero lift every bar by the lowest total, and a tie for the lead goes to the
	// first player; the highest total wins even below zero, and totals all at 0 show only caps.
	[Fact]
	public void ChartBarsAreShiftedByTheLowestTotalAndTheFirstOfTiedLeadersWins()
	{
		Start("(2) Catacombs");
		var totals = Get<RoundSystem>("RoundSystem").TotalScores;
		new[] { -50, 150, 150, 0 }.CopyTo(totals, 0);
		Run("load ScoreChart", "frames 70");
		Assert.Equal(new[] { -360f, 0f, 0f, -270f }, Enumerable.Range(0, 4).Select(i => Bar(i).offsetMax.y));
		Assert.Equal(new[] { "-50", "150", "150", "0" }, Enumerable.Range(0, 4).Select(Label));
		Assert.Equal("DISC_Red", Get<Image>("WinnerDisc").sprite.name);

		// With no total above 0 the highest still wins and tops the chart; all at 0 show the caps.
		new[] { -50, -20, -80, -30 }.CopyTo(totals, 0);
		Run("load ScoreChart", "frames 70");
		Assert.Equal(new[] { -180f, 0f, -360f, -60f }, Enumerable.Range(0, 4).Select(i => Bar(i).offsetMax.y));
		Assert.Equal("DISC_Red", Get<Image>("WinnerDisc").sprite.name);
		new[] { 0, 0, 0, 0 }.CopyTo(totals, 0);
		Run("load ScoreChart", "frames 70");
		Assert.Equal(new[] { -360f, -360f, -360f, -360f }, Enumerable.Range(0, 4).Select(i => Bar(i).offsetMax.y));
	}

	// The chart's button is wired once a round system turns up after the chart's first frames.
	[Fact]
	public void TheChartsButtonWaitsForTheRoundSystem()
	{
		Start("(2) Catacombs");
		var series = Obj("RoundSystem");
		series.SetActive(false);
		Run("load ScoreChart", "frames 2");
		series.SetActive(true);
		Run("frames 240", "click Menu_button", "frames 1");
		Assert.True(Logged("Scene: loaded Linear(Top-Bottom)Layout"));
	}

	// The paused panels advance on all four A presses, on S, and on the countdown; then the round
	// resumes and counts down.
	[Fact]
	public void WithTheTutorialPausedPanelsAdvanceOnEveryPlayersAOrSOrTheCountdownThenTheRoundStarts()
	{
		Start("menuScene");
		Run("pad 0 connect", "pad 1 connect", "pad 2 connect", "pad 3 connect");
		Run("frames 2", "click PlayTutorial_button", "frames 200");
		var round = Get<GameState>("GameMaster");
		Assert.Equal(2, round.TutorialState);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(Shown("Panel1") && Shown("CheckSprites"));
		Assert.Equal("10", Get<Text>("Countdown").text);

		Run("pad 0 A pressed", "pad 1 A pressed", "pad 2 A pressed", "frames 1");
		Assert.Equal(new[] { "CHECK_Ticked", "CHECK_Ticked", "CHECK_Ticked", null }, Enumerable.Range(0, 4).Select(Tick));
		Assert.Equal(3, Host.Log.Count(l => l == "Sound: one-shot event:/UI/Accept"));
		Assert.True(Shown("Panel1"));
		Run("pad 3 A pressed", "frames 1");
		Assert.True(Shown("Panel2"));
		Assert.False(Shown("Panel1"));
		Assert.All(Enumerable.Range(0, 4), i => Assert.Equal("CHECK_Empty", Tick(i)));
		Assert.True(Logged("Sound: one-shot event:/UI/NewPanel"));

		Run("key S");
		Assert.True(Shown("Panel3"));
		Run("frames 590");
		Assert.True(Shown("Panel3"));
		Assert.False(Logged("Sound: start event:/Music/Countdown"));
		Run("frames 20");
		Assert.Equal(3, round.TutorialState);
		Assert.Equal(1f, Time.timeScale);
		Assert.DoesNotContain(Host.Objects, g => g.name == "TutorialPanel");
		Assert.True(Logged("Sound: one-shot event:/UI/TutorialEnd"));
		Assert.True(Logged("Sound: start event:/Music/Countdown"));
		Run("frames 300");
		Assert.True(round.timer < 120);
	}

	// A check needs a fresh press on the panel it is for, three checks do not advance, and each
	// panel gets its own full ten seconds.
	[Fact]
	public void APanelWaitsForFreshPressesFromAllFourOrItsOwnFullCountdown()
	{
		Start("menuScene");
		Run("pad 0 connect", "pad 1 connect", "pad 2 connect", "pad 3 connect");
		Run("frames 2", "click PlayTutorial_button", "frames 240", "frames 300");
		Assert.True(Shown("Panel1"));
		Run("pad 0 A pressed", "pad 1 A pressed", "pad 2 A pressed", "pad 3 A pressed", "frames 1");
		Assert.True(Shown("Panel2"));

		// Player 4 keeps A held from the last panel; the others press again.
		Run("pad 0 A released", "pad 1 A released", "pad 2 A released", "frames 1");
		Run("pad 0 A pressed", "pad 1 A pressed", "pad 2 A pressed", "frames 1");
		Assert.Equal(new[] { "CHECK_Ticked", "CHECK_Ticked", "CHECK_Ticked", "CHECK_Empty" }, Enumerable.Range(0, 4).Select(Tick));
		Run("frames 580");
		Assert.True(Shown("Panel2"));
		Assert.Equal("1", Get<Text>("Countdown").text);
		Run("frames 20");
		Assert.True(Shown("Panel3"));
		Assert.Equal(0f, Time.timeScale);
	}

	// Play without the tutorial never pauses for the panels.
	[Fact]
	public void PlayWithoutTheTutorialSkipsThePanels()
	{
		Start("menuScene");
		Run("frames 2", "click Play_button", "frames 400");
		Assert.Equal(3, Get<GameState>("GameMaster").TutorialState);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(Shown("Panel1") || Shown("CheckSprites"));
		Assert.True(Logged("Sound: start event:/Music/Countdown"));
	}
}
