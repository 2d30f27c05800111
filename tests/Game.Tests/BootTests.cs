/*
 * Boot tests: a first start lands on the level map with no main menu and no logged errors, a
 * returning start shows the main menu, and quitting leaves reminders scheduled after the game
 * objects are destroyed.
 */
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

    [Fact]
    public void QuittingKeepsTheReturnRemindersWhenTheGameObjectsGo()
    {
        using (var play = Play.Returning("deadHero_Archer_isDead=1"))
        {
            play.Driver.Quit();
            // After OnApplicationQuit the engine destroys every object.
            UnityEngine.Object.DestroyImmediate(RuntimeGDK.runtime.gameObject);
            // The saved dead-Archer entry is in play here, and the count of six is taken after the
            // runtime object is destroyed, so the reminders must not depend on it.
            Assert.Equal(6, EtceteraAndroid.scheduled.Count);
        }
    }
}
