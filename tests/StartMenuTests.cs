using System.Linq;
using UnityEngine;
using Xunit;
using static Harness;

public class StartMenuTests
{
	static Transform MenuButtons() { return Harness.Active<ContainerStartMenu>().transform.Find("Panel/Buttons"); }

	/// <summary>
	/// The start tells that Steam isn't there; the start menu's toggles set the settings and save them; the easy toggle plays Sandbox and warns once; the badge
	/// button hides until a badge is won; the start button without Steam says so and its message quits.
	/// </summary>
	[Fact]
	public void StartMenuTogglesSetAndSaveTheSettingsAndTheStartNeedsSteam()
	{
		Harness.ToStartMenu();
		Assert.Equal("Error Initializing Game - Must be Connected to Steam!", Label(UI("Container_Front"), "Container_LessSimpleMessage/Title"));
		Transform buttons = MenuButtons();
		Assert.False(buttons.Find("BadgeButton").gameObject.activeSelf);

		Harness.Click(buttons.Find("SoundToggle"));
		Harness.Click(buttons.Find("MusicToggle"));
		Harness.Click(buttons.Find("FullscreenToggle"));
		Harness.Click(buttons.Find("EasyToggle"));

		Assert.Equal(new[] { 0, 0, 1, 1 }, new[] { "SoundOn", "MusicOn", "Fullscreen", "HasSeenEasyWarning_Alpha" }.Select(PlayerPrefs.GetInt));
		Assert.False(GuiGlobals.Instance.IsSoundOn());
		Assert.False(GuiGlobals.Instance.IsMusicOn());
		Assert.False(Harness.Active<MusicController>().musicSource.isPlaying);
		Assert.True(GuiGlobals.Instance.IsFullscreen() && Screen.fullScreen);
		Assert.Equal(Constants.GameMode.Sandbox, PlayerGlobals.Instance.GetGameMode());
		Transform warning = UI("Container_Front/Container_SimpleMessage");
		Assert.Contains("cannot earn Badges", Label(warning, "Label"));
		Harness.Click(warning.Find("BackButton"));

		// Easy off is Story again; on again is Sandbox without a second warning.
		Harness.Click(buttons.Find("EasyToggle"));
		Assert.Equal(Constants.GameMode.Story, PlayerGlobals.Instance.GetGameMode());
		Harness.Click(buttons.Find("EasyToggle"));
		Assert.Equal(Constants.GameMode.Sandbox, PlayerGlobals.Instance.GetGameMode());
		Assert.False(warning.gameObject.activeSelf);

		// Music on again plays the menu's music; fullscreen off is a 1280x720 window.
		Harness.Click(buttons.Find("MusicToggle"));
		Harness.Click(buttons.Find("FullscreenToggle"));
		Assert.True(Harness.Active<MusicController>().musicSource.isPlaying);
		Assert.Equal("menu", Harness.Active<MusicController>().musicSource.clip.name);
		Assert.False(Screen.fullScreen || GuiGlobals.Instance.IsFullscreen());
		Assert.Equal(new[] { 1280, 720 }, new[] { Screen.width, Screen.height });
		Assert.Empty(EngineHost.Errors);

		Harness.Active<ContainerStartMenu>().OnStartButtonClicked();
		Harness.Frames(1);
		Assert.Equal("Error Initializing Game - Must be Connected!", Label(UI("Container_Front"), "Container_LessSimpleMessage/Title"));
		Assert.Null(Harness.Active<ContainerGameData>());
		Harness.Click(UI("Container_Front/Container_LessSimpleMessage/BackButton"));
		Assert.True(EngineHost.QuitRequested);
	}

	/// <summary>The settings of the last run come back at the start: the toggles off, the music silent.</summary>
	[Fact]
	public void SavedSettingsComeBackAtTheNextStart()
	{
		Harness.Start();
		PlayerPrefs.SetInt("SoundOn", 0);
		PlayerPrefs.SetInt("MusicOn", 0);
		Harness.StepUntil(() => Harness.Active<ContainerStartMenu>() != null && Harness.Active<MusicController>() != null, "the start menu open");
		Harness.Frames(1);

		Transform buttons = MenuButtons();
		Assert.False(buttons.Find("SoundToggle").GetComponent<UIToggle>().value || buttons.Find("MusicToggle").GetComponent<UIToggle>().value);
		Assert.False(GuiGlobals.Instance.IsSoundOn() || GuiGlobals.Instance.IsMusicOn());
		Assert.False(Harness.Active<MusicController>().musicSource.isPlaying);
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// The other buttons: sandbox sets the mode and closes the menu; quit ends the player; with Steam on (a test's own call)
	/// the start button opens the save slots and closes the menu.
	/// </summary>
	[Fact]
	public void SandboxQuitAndTheStartButtonWithSteam()
	{
		Harness.ToStartMenu();
		Harness.Active<ContainerStartMenu>().OnSandboxButtonClicked();
		Harness.Frames(1);
		Assert.Equal(Constants.GameMode.Sandbox, PlayerGlobals.Instance.GetGameMode());
		Assert.Null(Harness.Active<ContainerStartMenu>());
		GuiGlobals.Instance.ShowStartMenu();
		Harness.Active<ContainerStartMenu>().OnQuitButtonClicked();
		Assert.True(EngineHost.QuitRequested);

		Steamworks.SteamAPI.SetRunningForTests(true, System.IO.Path.GetTempPath());
		try
		{
			Harness.ToStartMenu();
			Harness.Active<ContainerStartMenu>().OnStartButtonClicked();
			Harness.Frames(1);
			Assert.NotNull(Harness.Active<ContainerGameData>());
			Assert.Null(Harness.Active<ContainerStartMenu>());
			Assert.Null(Harness.Active<ContainerLessSimpleMessage>());
			Assert.Empty(EngineHost.Errors);
		}
		finally
		{
			Steamworks.SteamAPI.SetRunningForTests(false, null);
		}
	}

	/// <summary>
	/// The menu's music plays at 0.6; another track replaces it; a fade lowers it to silence over its seconds and the
	/// same track asked again stays faded, a new one plays at 0.6; with music off a track is chosen, not played, and music
	/// on plays it. Every sound effect has its sound, on both layers.
	/// </summary>
	[Fact]
	public void MusicAndSoundFollowTheGameAndTheToggles()
	{
		Harness.ToStartMenu();
		AudioSource music = Harness.Active<MusicController>().musicSource;
		Assert.Equal(0.6f, music.volume);

		GuiGlobals.Instance.PlayMusic(Constants.Music.TOWN);
		Assert.Equal("town", music.clip.name);
		GuiGlobals.Instance.FadeCurrentMusic(1f);
		Harness.Frames(30);
		Assert.InRange(music.volume, 0.2f, 0.4f);
		Harness.Frames(31);
		Assert.Equal(0f, music.volume);
		GuiGlobals.Instance.PlayMusic(Constants.Music.TOWN);
		Assert.Equal(0f, music.volume);
		GuiGlobals.Instance.PlayMusic(Constants.Music.BATTLE);
		Assert.Equal(0.6f, music.volume);
		Assert.True(music.isPlaying);

		GuiGlobals.Instance.ToggleMusic(false);
		GuiGlobals.Instance.PlayMusic(Constants.Music.BOSS);
		Assert.Equal("boss", music.clip.name);
		Assert.False(music.isPlaying);
		GuiGlobals.Instance.ToggleMusic(true);
		Assert.True(music.isPlaying);

		foreach (Constants.SoundEffect sfx in System.Enum.GetValues(typeof(Constants.SoundEffect)))
		{
			GuiGlobals.Instance.PlaySoundEffect(sfx);
			GuiGlobals.Instance.PlaySoundEffect(sfx, 1);
		}
		GuiGlobals.Instance.ToggleSound(false);
		GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.CLICK);
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// A loan payment the player can't make (40 gold at the end of the day before the first
	/// payment of 100) shows the game over message, fades, and ends in the GameOver scene with the kept GUI gone.
	/// </summary>
	[Fact]
	public void AFailedLoanPaymentEndsInTheGameOverScene()
	{
		Harness.ToFirstShop();
		PlayerGlobals.Instance.GetGameTime().Day = 5;
		PlayerGlobals.Instance.SubtractGold(460);

		Harness.Click(Harness.SellAndEndDay().Find("RestartButton"));
		Assert.Contains("enough money to make the payment", Message());
		Assert.Equal(40, PlayerGlobals.Instance.GetGold());
		CloseMessage();

		Harness.StepUntil(() => Harness.Active<GameOverController>() != null, "the GameOver scene");
		Assert.Equal(new[] { "GameOver" }, EngineHost.LoadedScenes);
		Assert.Null(Harness.Active<PersistentController>());
		Assert.Null(Harness.Active<Gui2DCamera>());
		Harness.Frames(2);
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// Main Menu from the overlay, confirmed, leaves the shop through Loading for a fresh start menu: a new player, no
	/// world, the shop scene gone, one kept GUI, the menu's music, the calendar as at the start (the run's weekly mission
	/// challenge gone, no event twice). Cancel keeps the game.
	/// </summary>
	[Fact]
	public void RestartFromTheShopGoesThroughLoadingToAFreshStartMenu()
	{
		Harness.ToFirstShop();
		int events = DataGlobals.Instance.GetCalendarEvents().Count;
		PlayerGlobals.Instance.SetAffinityEventAndText("aff_warrior");
		Assert.Equal(events + 1, DataGlobals.Instance.GetCalendarEvents().Count);
		Harness.Active<OverlayController>().RestartApp();
		Harness.Frames(1);
		Answer("BackButton");
		Harness.Frames(5);
		Assert.Null(Harness.Active<ContainerSimpleOptionMessage>());
		Assert.True(GuiGlobals.Instance.IsWorldStarted());
		Assert.Equal("Tester's Tools", PlayerGlobals.Instance.GetWorldName());

		Harness.Active<OverlayController>().RestartApp();
		Harness.Frames(1);
		Answer();
		Assert.Equal(new[] { "Loading" }, EngineHost.LoadedScenes);
		WaitForStartMenu();
		Harness.Frames(1);

		Assert.Equal(new[] { "Main" }, EngineHost.LoadedScenes);
		Assert.Null(Harness.Active<WorldController>());
		Assert.False(GuiGlobals.Instance.IsWorldStarted());
		Assert.Equal(0, PlayerGlobals.Instance.GetNumberWorlds());
		Assert.Equal(1000, PlayerGlobals.Instance.GetGold());
		Assert.Equal(events, DataGlobals.Instance.GetCalendarEvents().Count);
		Assert.Equal("menu", Harness.Active<MusicController>().musicSource.clip.name);
		Assert.Null(Harness.Active<PanelTopMenu>());
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>The end of the demo's message restarts the game: a fresh start menu, where a new game starts.</summary>
	[Fact]
	public void TheDemosEndRestartsTheGame()
	{
		Harness.ToWorldMap();
		GuiGlobals.Instance.RestartGameDemo();
		Harness.Frames(1);
		Assert.Contains("You've reached the end of the demo.", Message());
		CloseMessage();
		WaitForStartMenu();
		Assert.NotEqual("Tester", PlayerGlobals.Instance.GetPlayerName());

		Transform grid = OpenSlots();
		Harness.Click(grid.GetChild(grid.childCount - 1));
		Assert.NotNull(Harness.Active<ContainerCreateCharacter>());
		Assert.Empty(EngineHost.Errors);
	}
}
