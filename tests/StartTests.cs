using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
	/// <summary>The player's scenes start the globals, load the data, build the calendar and open the start menu with its music.</summary>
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

	/// <summary>A table row that doesn't parse stops the load: IsDataLoaded stays false, the row is logged, no calendar is built.</summary>
	[Fact]
	public void ABadTableRowLeavesTheDataUnloadedAndLogsTheRow()
	{
		string dir = Harness.Start();
		string copy = Path.Combine(dir, "Resources");
		Directory.CreateDirectory(Path.Combine(copy, "Data"));
		foreach (string file in Directory.GetFiles(Path.Combine(EngineHost.ResourcesFolder, "Data")))
			File.Copy(file, Path.Combine(copy, "Data", Path.GetFileName(file)));
		const string badRow = "sword99,weapon,sword99,Bent Sword,A sword priced in words,sixty,none,sword,attack:3,sword00,e3_1x3_line,1,1,1,,";
		File.AppendAllText(Path.Combine(copy, "Data", "equipment.txt"), badRow + "\n");
		EngineHost.ResourcesFolder = copy;

		Harness.StepUntil(() => GuiGlobals.Instance.IsGuiInit(), "the GUI initialised");

		Assert.False(DataGlobals.Instance.IsDataLoaded());
		Assert.Empty(DataGlobals.Instance.GetCalendarEvents());
		Assert.Contains(EngineHost.Errors, e => e.Contains("from line " + badRow));
	}
}
