/*
 * Starts the game once and checks that the main menu appears with its Start button and no error
 * text.
 */
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainMenuShowsAtStart()
        {
            var output = new GameProcess().Run("ui");
            Assert.Contains("UI_UIView_MainMenu UIView_MainMenu", output);
            Assert.Contains("UI_Button_Start Btn_Start \"开始游戏\"", output);
            // Standard error is added to the output, so an error printed there also fails this
            // check.
            Assert.DoesNotContain("Error:", output);
        }
    }
}
