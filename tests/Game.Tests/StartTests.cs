/*
 * Tests the start-up and menu flow: splash timing, login refusals and success, the contact form,
 * logout of a stored login, the offline menu, settings, the browser location check, logout and a
 * game button. Each test opens its own PlayerSession, either at the default start or at a named
 * scene with given prefs and, for offline runs, the ("OFFLINE", "1") setting. State written by the
 * client is read back through p.Prefs, usually after a ShowAll dump. LoggedInPrefs produces the
 * prefs of a real online login, which two tests start a new session from.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>Splash, login, main menu, logout and the game buttons (players 10000001, 10000002).</summary>
    public class StartTests
    {
        [Fact]
        public void SplashLeadsToLoginAfterAboutFourSeconds()
        {
            // Timed from before the session is created, so the 4 to 7 s window includes the
            // client's launch.
            var start = DateTime.UtcNow;
            using var p = new PlayerSession("Splash");
            p.WaitFor("^scene Splash");
            p.WaitFor("^scene Login", 10);
            Assert.InRange((DateTime.UtcNow - start).TotalSeconds, 4, 7);
        }

        [Fact]
        public void LoginOpensMenuWithNameAndBalanceAndStoresGames()
        {
            using var p = new PlayerSession();
            p.LogIn("10000002", "pass1002");
            p.WaitFor(@"^text MainMenuManager/UserName: SELSAVIO10000002$");
            p.WaitFor(@"^text MainMenuManager/UserBalance: 3000\.00$");
            // Login stores the server's game ids in prefs, and the password is not kept.
            Assert.Equal("6650a1f2c3d4e5f6c0000004", (string)p.Prefs["Game_Joker Bonus_Id"]);
            Assert.Null(p.Prefs["Password"]);
        }

        [Fact]
        public void LoginRefusalsShowTheirMessages()
        {
            using var p = new PlayerSession();
            p.WaitFor("^scene Login");
            // Each refusal in turn: no id, an id with no password, a four-digit id, then a wrong
            // password; none of them may open the menu.
            p.Send("click loginButton");
            p.WaitFor("^text UserLoginManager/messageText: Please Enter Ten Digit Login ID$");
            p.Send("type exeUsernameInput 10000002", "click loginButton");
            p.WaitFor("^text UserLoginManager/messageText: Please Enter correct Password$");
            p.Send("type exeUsernameInput 1000", "type exePasswordInput pass1002", "click loginButton");
            p.WaitFor("^text UserLoginManager/messageText: Please Enter Ten Digit Login ID$");
            p.Send("type exeUsernameInput 10000002", "type exePasswordInput wrong", "click loginButton");
            p.WaitFor("^text UserLoginManager/messageText: Check UserId and Password$");
            Assert.False(p.Saw("^scene MainMenu"));
        }

        [Fact]
        public void ContactUsValidatesEachFieldThenReplies()
        {
            using var p = new PlayerSession();
            p.WaitFor("^scene Login");
            p.Send("click m_ContactUs");
            p.Show("UserLoginManager/m_ContactUsPanel");
            (string type, string message)[] steps =
            {
                ("", "Please provide Full Name."),
                ("type m_FullName J1", "Name must contain only letters and minimum 3 characters"),
                ("type m_FullName John Doe", "Please provide valid Mobile Number."),
                ("type m_MobileNo 98765", "Please provide valid Mobile Number."),
                ("type m_MobileNo 98765432109", "Please provide Email ID."),
                ("type m_Email john@mail", "Please provide valid Email ID."),
                ("type m_Email john@mail.example", "Mail is not Sent please try again later."),
            };
            // Each step types into one field, submits, and expects the response for the first
            // field still wrong; the empty first step submits the blank form.
            foreach (var (type, message) in steps)
            {
                if (type != "") p.Send(type);
                p.Send("click m_Submit");
                p.WaitFor("^text UserLoginManager/m_ResponseBox: " + Regex.Escape(message) + "$");
            }
            p.Send("click m_ContactClose");
            // Closing hides the contact panel.
            Assert.DoesNotContain(p.ShowAll(), l => l.StartsWith("show UserLoginManager/m_ContactUsPanel"));
        }

        [Fact]
        public void StoredUserIsLoggedOutWhenTheLoginScreenStarts()
        {
            // Prefs from a real login, used to start at the Login scene as if a user were still
            // stored.
            var prefs = LoggedInPrefs("10000001", "pass1001");
            using var p = new PlayerSession("Login", prefs);
            p.WaitFor("^log: Logout request successful$");
            p.ShowAll();
            // The logout clears the stored user id.
            Assert.Null(p.Prefs["UserId"]);
        }

        [Fact]
        public void MenuShowsCachedBalanceAndNoConnectionNoticeOffline()
        {
            var prefs = LoggedInPrefs("10000001", "pass1001");
            // The no-connection flag is set here; the offline menu shows the cached balance and
            // then resets the flag to 0.
            prefs["NoInternet"] = 1;
            using var p = new PlayerSession("MainMenu", prefs, ("OFFLINE", "1"));
            p.WaitFor(@"^text MainMenuManager/UserBalance: 5000\.00$");
            p.WaitFor("^text MainMenuManager/m_bottomMessageBoxTnternet: Could Not Connect To Server$");
            p.ShowAll();
            Assert.Equal(0, (int)p.Prefs["NoInternet"]);
        }

        [Fact]
        public void MenuShowsOkAndOpensAndClosesSettings()
        {
            using var p = new PlayerSession();
            p.LogIn("10000001", "pass1001");
            p.WaitFor("^text MainMenuManager/m_bottomMessageBoxTnternet: OK$");
            p.ShowAll();
            // An online login caches the balance as a float for later offline use.
            Assert.Equal(5000f, (float)p.Prefs["NoInternetUserBalance"]);
            p.Send("click SettingsButton");
            p.Show("MainMenuManager/SettingsPanel");
            p.Send("click CloseSettingsButton");
            Assert.DoesNotContain(p.ShowAll(), l => l.StartsWith("show MainMenuManager/SettingsPanel"));
        }

        [Fact]
        public void FirstMenuVisitChecksLocationInTheBrowser()
        {
            using var p = new PlayerSession();
            p.LogIn("10000002", "pass1002");
            // The location panel shows on the first menu visit; the client then closes the browser
            // and logs the killed process id.
            p.Show("ExeLocationPanelAnim");
            p.WaitFor("^log: Location saved → Closing Chrome$", 10);
            string pid = Regex.Match(p.WaitFor("^log: Killed Chrome process PID: "), @"\d+$").Value;
            p.Send("wait 2");
            Assert.DoesNotContain(p.ShowAll(), l => l.StartsWith("show ExeLocationPanelAnim"));
            // Two seconds later, the panel is hidden and no /proc entry exists for that id, so the
            // process is gone.
            Assert.False(System.IO.Directory.Exists("/proc/" + pid));
        }

        [Theory]
        [InlineData("click LogoutButton")]
        [InlineData("key Escape")]
        public void LogoutClearsPrefsAndPersistentObjectsAndReturnsToLogin(string command)
        {
            using var p = new PlayerSession();
            p.LogIn("10000001", "pass1001");
            p.WaitFor("^text MainMenuManager/UserBalance");
            // Both the button and Escape must, within 0.1 s, destroy the objects that stay across
            // scenes.
            p.Send(command, "wait 0.1");
            Assert.DoesNotContain(p.ShowAll(), l => Regex.IsMatch(l, "^show (SocketIOManager|DeviceCheck|UnityMainThreadDispatcher)$"));
            p.WaitFor("^scene Login$");
            // The kept SocketTimer keeps its socket: the Login scene's duplicate opens none.
            Assert.ThrowsAny<TimeoutException>(() => p.WaitFor("^log: Socket Successfully connected", 3));
            // The logout request is made and the user id is cleared.
            Assert.True(p.Saw("^log: Logout request successful$"));
            p.ShowAll();
            Assert.Null(p.Prefs["UserId"]);
        }

        [Fact]
        public void GameButtonSelectsGameResubscribesAndCountsDown()
        {
            using var p = new PlayerSession();
            p.LogIn("10000001", "pass1001");
            p.Send("click TitliSorrat");
            p.WaitFor("^scene Titli Sorrat$");
            // Selecting the game logs the socket subscription with its name and game id.
            p.WaitFor("^error: Selected Game SOCKET: Titli Sorrat  -6650a1f2c3d4e5f6c0000001$");
            p.ShowAll();
            Assert.Equal("Titli Sorrat", (string)p.Prefs["SelectedGame"]);
            var seconds = new System.Collections.Generic.List<int>();
            // Six timer readings; the count must fall overall or pass 0, e.g. 30..25 passes, as
            // does 2, 1, 0, 59, 58, 57.
            for (int i = 0; i < 6; i++) seconds.Add(int.Parse(Regex.Match(p.WaitFor(@"^text .*[Tt]imerText: \d+$"), @"\d+$").Value));
            Assert.True(seconds[^1] < seconds[0] || seconds.Contains(0), string.Join(" ", seconds));
        }

        /// <summary>The PlayerPrefs that an online login of this player leaves behind.</summary>
        static Newtonsoft.Json.Linq.JObject LoggedInPrefs(string id, string password)
        {
            // The session is disposed on return; only its prefs object is handed back.
            using var p = new PlayerSession();
            p.LogIn(id, password);
            p.WaitFor("^text MainMenuManager/UserBalance");
            return p.Prefs;
        }
    }
}
