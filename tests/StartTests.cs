using UnityEngine;
using Xunit;

public class StartTests
{
	/// <summary>J2: the player's scenes start the globals, load the data, build the calendar and open the start menu with its music.</summary>
	[Fact]
	public void StartOpensTheStartMenuWithTheDataLoaded()
	{
		Harness.ToStartMenu();

		Assert.True(GuiGlobals.Instance.IsGuiInit());
		Assert.True(DataGlobals.Instance.IsDataLoaded());
		Assert.Equal(16 + 6 + 3, DataGlobals.Instance.GetCalendarEvents().Count);
		Assert.Equal("menu", Harness.Active<MusicController>().musicSource.clip.name);
		Assert.Empty(EngineHost.Errors);
	}
}
