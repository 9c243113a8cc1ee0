/*
 * Drives the game through a Session with scripted clicks and waits, and checks the text that
 * Screen returns. The tests cover the login screen at launch and the hero hut after entering. They
 * also check that saved data is read back by a second Session opened on the first one's DataPath.
 * Quitting is tested both straight from the login screen and from the top bar, where a confirm
 * window must be clicked first.
 */
using Xunit;

namespace DarkHero.Tests
{
    /// <summary>The program's start, entering the game, quitting.</summary>
    public class PlayerTests
    {
        [Fact]
        public void LaunchShowsTheLoginScreen()
        {
            using var s = new Session();
            string screen = s.Screen();
            Assert.StartsWith("Login\n  enter\n  exit\n", screen);
        }

        [Fact]
        public void EnterShowsTheTopBarAndTheHeroHutAndSavesSurviveARestart()
        {
            // The first session is not in a using block because it must be disposed by hand before
            // a second Session is opened on its DataPath.
            var first = new Session();
            first.Run("click Login/enter", "wait 2");
            string screen = first.Screen();
            Assert.Contains("title: 英雄小屋", screen);
            Assert.Contains("Common\n", screen);
            Assert.Contains("[0]: 钟馗 | 人族", screen);
            Assert.Contains("初次见面", screen);
            first.Dispose();

            using var again = new Session(first.DataPath);
            again.Run("click Login/enter", "wait 2");
            screen = again.Screen();
            Assert.Contains("title: 英雄小屋", screen);
            // The second entry is checked for "又见面了" where the first checked "初次见面", which shows
            // the saved data from the first session was read.
            Assert.Contains("又见面了", screen);
        }

        [Fact]
        public void QuitFromTheLoginScreenAndFromTheTopBarAfterItsConfirm()
        {
            using (var s = new Session())
            {
                s.Run("click Login/exit");
                Assert.True(s.Quit);
            }
            using (var s = new Session())
            {
                s.Run("click Login/enter", "wait 2", "click Common/exit");
                // The top bar's exit does not quit on its own: Quit stays false until the confirm
                // window is clicked.
                Assert.False(s.Quit);
                Assert.Contains("Button_ConfirmWindow: 关闭游戏", s.Screen());
                s.Run("click Button_ConfirmWindow");
                Assert.True(s.Quit);
            }
        }
    }
}
