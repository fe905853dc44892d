/*
 * Drives the menu and Instructions scenes through the Play helpers: each test starts a named
 * scene, issues Run commands (frames, hover, click, call, load, pad), then checks the host log,
 * object activity, screen size, StoreData's saved control choices and the players' control types
 * in the round that follows.
 */
using System.Linq;
using EvbeNia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class MenuTests
{
	[Fact]
	public void MainMenuPlaysSoundsPulsesAndLoadsBehindTheFade()
	{
		Start("menuScene");
		Run("frames 2");
		Assert.True(Logged("Sound: start event:/Music/Menu"));
		Assert.False(Obj("LoadingAnim").activeSelf);

		// Ten frames give the hover pulse time to grow the button past 1.05.
		Run("hover Play_button", "frames 10");
		Assert.True(Logged("Sound: one-shot event:/UI/Highlight"));
		Assert.True(Obj("Play_button").transform.localScale.x > 1.05f);
		Run("unhover Play_button");
		// No frames run after unhover, so the scale goes back to exactly 1 at once.
		Assert.Equal(1f, Obj("Play_button").transform.localScale.x);

		Run("click Play_button");
		Assert.True(Logged("Sound: one-shot event:/UI/Select"));
		Assert.False(UseTutorial.withTutorial);
		Assert.True(Obj("LoadingAnim").activeSelf);
		Assert.True(Logged("Sound: stop event:/Music/Menu"));
		// The load is logged only after frames run, once the fade has finished.
		Run("frames 60");
		Assert.True(Logged("Scene: loaded (2) Catacombs"));
	}

	[Fact]
	public void PlayWithTutorialSetsTheFlagAndTheHiddenSkipButtonTakesNoClick()
	{
		Start("menuScene");
		Run("frames 2", "click Skip_button", "click PlayTutorial_button");
		Assert.True(UseTutorial.withTutorial);
		// One menuScene load in the log, the test's own start, shows the hidden Skip button's
		// click loaded nothing.
		Assert.Single(Host.Log, l => l == "Scene: loaded menuScene");
	}

	[Fact]
	public void PanelsResolutionQuitAndRoundSystem()
	{
		Start("menuScene");
		Run("frames 1", "click Options_button");
		Assert.True(Obj("Options_panel").activeSelf);
		Run("click Options_button");
		Assert.False(Obj("Options_panel").activeSelf);
		Run("click Credits_button");
		Assert.True(Obj("Credits_panel").activeSelf);
		Run("click CreditsBack_button");
		Assert.False(Obj("Credits_panel").activeSelf);

		// A panel hidden by its parent counts as off, so toggling shows it.
		Obj("Options_panel").SetActive(true);
		Obj("Canvas").SetActive(false);
		Run("call Menu Menu ToggleUIDisplay Options_panel");
		Assert.True(Obj("Options_panel").activeSelf);
		Obj("Canvas").SetActive(true);

		Run("click Res720_button");
		Assert.Equal((1280, 720), (Screen.width, Screen.height));

		new GameObject("RoundSystem");
		// A frame runs before the check, as a destroyed object can stay listed until the frame
		// ends.
		Run("call Menu Menu DestroyRoundSystem", "frames 1");
		Assert.DoesNotContain(Host.Objects, g => g.name == "RoundSystem");

		Run("click Quit_button");
		Assert.True(Host.QuitRequested);
	}

	[Fact]
	public void ControlsMenuTogglesAndStoreDataKeepsTheChoiceAcrossScenes()
	{
		Start("menuScene");
		Run("frames 1");
		Assert.False(Obj("ControlMenu").activeSelf);
		Run("click Controls_button", "frames 1");
		Assert.True(Obj("ControlMenu").activeSelf);
		var display = Obj("P2_Control").transform.Find("ControlTypeDisplay").GetComponent<Image>();
		Assert.Equal("ICON_Controller", display.sprite.name);

		Run("click P2_Control");
		Assert.Equal("ICON_Keyboard", display.sprite.name);
		Assert.Equal(ControlType.Keyboard, Get<StoreData>("StoreData").ControlConfigs[1]);
		Run("click P2_Control");
		Assert.Equal(ControlType.Controller, Get<StoreData>("StoreData").ControlConfigs[1]);
		// Three clicks go Controller, Keyboard, Controller, Keyboard, so Keyboard is the choice
		// saved for player 2 and checked after the reload.
		Run("click P2_Control");

		Run("click Back_button", "frames 1");
		Assert.False(Obj("ControlMenu").activeSelf);

		// The menu's own StoreData copy goes when the scene is loaded again; the first one stays.
		Run("load Instructions", "load menuScene", "frames 2");
		// Only one StoreData remains after the menu scene loads again.
		Assert.Single(Host.Objects, g => g.name == "StoreData");
		Assert.Equal(ControlType.Keyboard, Get<StoreData>("StoreData").ControlConfigs[1]);
		Run("click Controls_button", "frames 1");
		Assert.Equal("ICON_Keyboard", Obj("P2_Control").transform.Find("ControlTypeDisplay").GetComponent<Image>().sprite.name);

		// The round gives that choice the keyboard even with its pad connected.
		Run("pad 0 connect", "pad 1 connect", "click Back_button", "click Play_button", "frames 62");
		// Player 2 keeps the keyboard choice even though pad 1 is connected, while player 1 on pad
		// 0 gets the controller.
		Assert.Equal(new[] { ControlType.Controller, ControlType.Keyboard, ControlType.Keyboard, ControlType.None },
			Enumerable.Range(1, 4).Select(n => Get<PentagrabPlayer>("Player" + n).PlayerID.ControlType));
	}

	// With no StoreData in the menu, a widget shows the keyboard and still toggles.
	[Fact]
	public void WithoutStoreDataTheControlsShowTheKeyboardAndStillToggle()
	{
		Start("menuScene");
		// Deactivating StoreData leaves the controls menu with no saved choices to read.
		Obj("StoreData").SetActive(false);
		Run("frames 1", "click Controls_button", "frames 1");
		var display = Obj("P2_Control").transform.Find("ControlTypeDisplay").GetComponent<Image>();
		Assert.Equal("ICON_Keyboard", display.sprite.name);
		Run("click P2_Control");
		Assert.Equal("ICON_Controller", display.sprite.name);
		Assert.False(Logged("Exception"));
	}

	[Fact]
	public void InstructionsShowTwoSectionsThenTheNextLevel()
	{
		Start("Instructions");
		Run("frames 1");
		Assert.True(Obj("Section1").activeSelf);
		Assert.False(Obj("Section2").activeSelf);
		// After 481 frames the second section shows, but the next level has not loaded yet;
		// another 481 frames bring the Catacombs load.
		Run("frames 481");
		Assert.False(Obj("Section1").activeSelf);
		Assert.True(Obj("Section2").activeSelf);
		Assert.False(Logged("(2) Catacombs"));
		Run("frames 481");
		Assert.True(Logged("Scene: loaded (2) Catacombs"));
	}
}
