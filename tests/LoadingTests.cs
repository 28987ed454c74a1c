using UnityEngine;
using Xunit;

public class LoadingTests
{
	/// <summary>The loading screen's label counts its dots up as game time passes, then Main replaces it.</summary>
	[Fact]
	public void LoadingScreenAnimatesItsLabelThenLoadsMain()
	{
		Harness.Start();
		tk2dTextMesh label = GameObject.Find("/LoadingText").GetComponent<tk2dTextMesh>();

		Harness.Frames(1);
		Assert.Equal("LOADING.", label.text);
		Harness.Frames(19);
		Assert.Equal("LOADING..", label.text);
		Harness.Frames(20);
		Assert.Equal("LOADING...", label.text);
		Assert.Equal(new[] { "Loading" }, EngineHost.LoadedScenes);
		Assert.Empty(EngineHost.Errors);

		Harness.Frames(EngineHost.AsyncLoadFrames);
		Assert.Equal(new[] { "Main" }, EngineHost.LoadedScenes);
		Assert.True(label == null);
	}
}
