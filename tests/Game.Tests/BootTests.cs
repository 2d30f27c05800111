using Xunit;

public class BootTests
{
    [Fact]
    public void StartsFromSceneZeroToTheMapIntroThenToTheMainMenu()
    {
        using (var play = new Play())
        {
            Assert.Equal("LevelSelect", UnityEngine.Application.loadedLevelName);
            Assert.NotNull(Play.Find("LevelButton_01/firstSession"));
            Assert.Null(Play.Find("MainMenu"));
            Assert.Empty(UnityEngine.Debug.Errors);
        }
        using (var play = Play.Returning())
            Assert.NotNull(Play.Find("MainMenu"));
    }
}
