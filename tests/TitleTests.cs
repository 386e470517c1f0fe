/*
 * Tapping Zen on the title sets the mode, logs the choice and opens the main scene, and back
 * returns to the title.
 */
using UnityEngine;
using Xunit;

public class TitleTests : GameTest {
	[Fact]
	public void ChoosingAModeSetsItAndStartsTheGameAndBackReturnsToTheTitle() {
		launch();
		Assert.Equal(Scenes.TITLE, Engine.sceneName);

		type("tap Zen", "wait 0.1");
		Assert.Equal(Scenes.MAIN, Engine.sceneName);
		Assert.Equal(DataManager.PlayMode.ZEN, DataManager.instance.playMode);
		Assert.Contains("ea=ChooseMode el=ZEN", printed);

		type("back", "wait 0.1");
		Assert.Equal(Scenes.TITLE, Engine.sceneName);
	}
}
