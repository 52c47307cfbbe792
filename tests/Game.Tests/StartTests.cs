using Xunit;

namespace Game.Tests
{
    /// <summary>Issue 3: splash, login, main menu, logout and the game buttons.</summary>
    public class StartTests
    {
        [Fact]
        public void SplashLeadsToLoginAfterAboutFourSeconds()
        {
            var start = System.DateTime.UtcNow;
            using var p = new PlayerSession("Splash");
            p.WaitFor("^scene Splash");
            p.WaitFor("^scene Login", 10);
            double seconds = (System.DateTime.UtcNow - start).TotalSeconds;
            Assert.InRange(seconds, 4, 7);
        }

        [Fact]
        public void LoginOpensMenuWithNameAndBalanceAndStoresGames()
        {
            using var p = new PlayerSession();
            p.LogIn("10000002", "pass1002");
            p.WaitFor(@"^text MainMenuManager/UserName: SELSAVIO10000002$");
            p.WaitFor(@"^text MainMenuManager/UserBalance: \d+\.00$");
            Assert.Equal("6650a1f2c3d4e5f6c0000004", (string)p.Prefs["Game_Joker Bonus_Id"]);
        }
    }
}
