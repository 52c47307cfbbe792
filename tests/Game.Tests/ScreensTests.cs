/*
 * Exercises whole screens of the player: login through a browser, saving the location, the
 * resolution choice, the Aviator, Video and Test scenes, and the main menu's panels. Each test
 * starts PlayerSession in a named scene and asserts on its log, text and `show` lines. Sprite and
 * Colour read attributes from `show` lines, while Samples and Lit sample animations across several
 * looks. Pid and Ended follow the browser processes the player starts and kills, through /proc.
 * Server and Post call the local server's API directly to set up or check account state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>Browser login, location, resolution, Aviator, Video, Test and the main-menu helpers.</summary>
    public class ScreensTests
    {
        /// <summary>
        /// The account the browser login uses, as the server logs it. FixedId is its server id for
        /// the logout and location-status calls.
        /// </summary>
        const string FixedUser = "USERNAME_PLACEHOLDER", FixedPassword = "PASSWORD_PLACEHOLDER", FixedId = "66997239240b39f4c163177e";

        // A menu reached from a scene started by name has had its location check, so it opens no browser.
        static JObject Checked => new JObject { ["LocationChecked"] = 1 };

        [Fact]
        public void BrowserLoginOpensRedirectCountsDownAndKillsBrowser()
        {
            using var p = new PlayerSession("Login");
            p.WaitFor("^scene Login");
            p.Send("click BrowserLogin");
            p.WaitFor(@"^log: Request user: USERNAME_PLACEHOLDER$");
            p.WaitFor("^log: Login success");
            // The clock starts at login success, so five one-second countdown lines and the kill
            // take about 5 s; the range 4.5 to 7 allows for scheduling delays.
            var clock = Stopwatch.StartNew();
            for (int s = 5; s >= 1; s--) p.WaitFor($"^log: Time left: {s}$");
            // The timeout is 10 s because the kill comes only after the countdown.
            int pid = Pid(p.WaitFor(@"^log: Killed Chrome process PID: \d+$", 10));
            Assert.InRange(clock.Elapsed.TotalSeconds, 4.5, 7);
            Assert.True(Ended(pid));
            // The browser fetched the redirect URL: the server's location page for the fixed account.
            Assert.Contains("\"locationSaved\":true", Server(new HttpRequestMessage(HttpMethod.Get, "location-status?userId=" + FixedId)));
        }

        [Fact]
        public void QuitKillsBrowserAndRefusedBrowserLoginOpensNothing()
        {
            using (var p = new PlayerSession("Login"))
            {
                p.WaitFor("^scene Login");
                p.Send("click BrowserLogin");
                // Waiting for the first countdown line makes sure the first browser is open before
                // the second click.
                p.WaitFor("^log: Time left: 5$");
                // A second login within the five seconds closes the first browser before opening its own.
                p.Send("click BrowserLogin");
                int first = Pid(p.WaitFor(@"^log: Killed Chrome process PID: \d+$"));
                p.WaitFor("^log: Time left: 5$");
                p.Send("quit");
                // Quitting during the second countdown kills the second browser, and both pids
                // must be gone.
                Assert.True(Ended(Pid(p.WaitFor(@"^log: Killed Chrome process PID: \d+$"))));
                Assert.True(Ended(first));
            }

            // The fixed account logged in from another device: the server refuses this one.
            Server(new HttpRequestMessage(HttpMethod.Get, "logout?id=" + FixedId));
            // Logging in as the fixed account from another device makes the server treat it as
            // already logged in.
            Server(Post("login", new JObject { ["username"] = FixedUser, ["password"] = FixedPassword, ["deviceId"] = "another-device" }));
            try
            {
                using var p = new PlayerSession("Login");
                p.WaitFor("^scene Login");
                p.Send("click BrowserLogin");
                p.WaitFor(@"^error: ❌ Login failed: User Already Login\?$");
                // The refusal must stop before any browser opens or a countdown starts.
                Assert.False(p.Saw("Opening Chrome|Time left"));
            }
            finally
            {
                // Logs the account out again so later browser logins are not refused.
                Server(new HttpRequestMessage(HttpMethod.Get, "logout?id=" + FixedId));
            }
        }

        [Fact]
        public void LocationSavedWhenEnabledAndClearedWhenDisabled()
        {
            // Both sessions start with an old location in prefs, so the disabled case proves that
            // location is removed and not just never written.
            var old = new JObject { ["Latitude"] = 1.5, ["Longitude"] = 2.5 };
            // The two sessions differ only in LOCATION: "12.97,77.59" must give a found location,
            // and an empty value must give the disabled message.
            using var on = new PlayerSession("Login", old, ("LOCATION", "12.97,77.59"));
            using var off = new PlayerSession("Login", old, ("LOCATION", ""));
            // The doubled backslash matches a literal \n in the printed text.
            on.WaitFor(@"^text LocationManager/statusText: Location Found!\\n\\nLatitude: 12\.97\\nLongitude: 77\.59\\n\\n\[Saved to PlayerPrefs\]$");
            off.WaitFor(@"^text LocationManager/statusText: ERROR: Location services\\ndisabled on device\.$");
            // Compared to three decimal places, since the prefs hold a parsed number.
            Assert.Equal(12.97, (double)on.Prefs["Latitude"], 3);
            Assert.Equal(77.59, (double)on.Prefs["Longitude"], 3);
            Assert.Null(off.Prefs["Latitude"]);
            Assert.Null(off.Prefs["Longitude"]);
        }

        [Fact]
        public void FullscreenIs1024x768UnlessTheDisplayIsSmallerInEitherSide()
        {
            using var wide = new PlayerSession("Splash");
            // The default session must get 1024x768. With a 1280x720 display the height 720 is
            // below 768, so the display's own size is applied instead.
            using var low = new PlayerSession("Splash", null, ("DISPLAY_SIZE", "1280x720"));
            wide.WaitFor("^log: ✅ Fullscreen Resolution Applied: 1024x768$");
            low.WaitFor("^log: ✅ Fullscreen Resolution Applied: 1280x720$");
        }

        [Fact]
        public void AviatorCyclesLoadingSpritesAndClosesToMainMenu()
        {
            using var p = new PlayerSession("Aviator", Checked);
            p.WaitFor("^scene Aviator");
            var seen = new HashSet<string>();
            // Six looks 0.15 s apart span about 0.9 s. At least three different frames among
            // Loading0 to Loading3 show that the sprite cycles.
            for (int i = 0; i < 6; i++)
            {
                p.Send("wait 0.15");
                seen.Add(Sprite(p.Show("AvaitorClose/m_LoadingImage")));
            }
            Assert.True(seen.Count >= 3 && seen.All(s => Regex.IsMatch(s, "^Loading[0-3]$")), string.Join(",", seen));
            p.Send("click m_CloseButton");
            p.WaitFor("^scene MainMenu");
        }

        [Fact]
        public void VideoExitsToMainMenuByEitherButtonOrEscape()
        {
            string[] exits = { "click ExitButton", "click ExitButton2", "key Escape" };
            // One session per exit, all started first so the three screens run side by side.
            var players = exits.Select(_ => new PlayerSession("Video", Checked)).ToList();
            try
            {
                for (int i = 0; i < exits.Length; i++)
                {
                    players[i].WaitFor("^scene Video");
                    // The short wait lets the scene run briefly before the exit input is sent.
                    players[i].Send("wait 0.2", exits[i]);
                }
                // Every session must reach the menu; the finally block disposes all of them even
                // if one times out.
                foreach (PlayerSession p in players) p.WaitFor("^scene MainMenu");
            }
            finally
            {
                players.ForEach(p => p.Dispose());
            }
        }

        [Fact]
        public void TestSceneGlowsThemesAndClose()
        {
            using var p = new PlayerSession("Test", Checked);
            p.WaitFor("^scene Test");
            p.Send("wait 0.2");
            // Five looks 0.3 s apart: 7Up and 7Down show both sprites, so they glow on their own,
            // while Take stays on its default sprite.
            var glows = Samples(p);
            Assert.Equal(new[] { "7UpDefault", "7UpGlow" }, glows["7Up"]);
            Assert.Equal(new[] { "7DownDefault", "7DownGlow" }, glows["7Down"]);
            Assert.Equal(new[] { "TakeDefault" }, glows["Take"]);

            // Start lights Take at once; a stop right after puts its default sprite back.
            p.Send("click StartTakeGlow", "click StopTakeGlow");
            // ShowAll sees the state after both clicks, so Take must be back on its default
            // sprite.
            Assert.Equal("TakeDefault", Sprite(p.ShowAll().Single(l => l.StartsWith("show UIManager_Test/Take "))));

            p.Send("click StartTakeGlow", "click Stop7UpGlow");
            // Starting Take and stopping 7Up swaps which of those two images alternates.
            glows = Samples(p);
            Assert.Equal(new[] { "TakeDefault", "TakeGlow" }, glows["Take"]);
            Assert.Equal(new[] { "7UpDefault" }, glows["7Up"]);
            Assert.Equal(new[] { "7DownDefault", "7DownGlow" }, glows["7Down"]);

            p.Send("click Theme1");
            List<string> shown = p.ShowAll();
            // Keeps the first two words of each /Selected line; only Theme1's selection may be
            // shown.
            Assert.Equal(new[] { "show ThemesChangerForTest/Theme1/Selected" }, shown.Where(l => l.Contains("/Selected")).Select(l => l.Split(' ')[0] + " " + l.Split(' ')[1]));
            var keys = shown.Where(l => l.StartsWith("show KeyboardManager/keyImages_")).Select(Sprite).ToList();
            // All four key images must take the selected theme's sprite.
            Assert.Equal(4, keys.Count);
            Assert.All(keys, k => Assert.Equal("themeSprites_1", k));

            p.Send("click closeButton");
            p.WaitFor("^scene MainMenu");
        }

        [Fact]
        public void MainMenuLocationPanelAnimatesButtonGlowsAndBottomTextCycles()
        {
            using var p = new PlayerSession("Login");
            p.LogIn("10000006", "pass1006");
            // The wait gives the location panel time to appear.
            p.Send("wait 0.5");
            // The first menu visit shows the location panel while the browser checks the location.
            List<string> a = p.ShowAll();
            p.Send("wait 0.35");
            List<string> b = p.ShowAll();
            // Exactly one loading image is lit in each look, and a different one 0.35 s later,
            // which shows the highlight moves.
            Assert.Single(Lit(a));
            Assert.Single(Lit(b));
            Assert.NotEqual(Lit(a), Lit(b));
            Assert.Equal(6, a.Count(l => l.StartsWith("show ExeLocationPanelAnim/LoadingImage")));
            Assert.DoesNotContain(a, l => l.StartsWith("show ButtonHighlight/glows_"));

            p.Send("click buttons_1");
            List<string> c = p.ShowAll();
            // Splitting "show ButtonHighlight/glows_1 ..." on '/' and ' ' gives show,
            // ButtonHighlight, glows_1.
            Assert.Equal(new[] { "glows_1" }, c.Where(l => l.StartsWith("show ButtonHighlight/glows_")).Select(l => l.Split('/', ' ')[2]));
            p.Send("wait 0.3");
            // The glow is gone 0.3 s after the click.
            Assert.DoesNotContain(p.ShowAll(), l => l.StartsWith("show ButtonHighlight/glows_"));

            // The bottom text's colour at three moments; a line without a color attribute counts
            // as FFFFFF.
            var colours = new[] { a, b, c }.Select(s => Colour(s.Single(l => l.StartsWith("show AnimateBottomText/bottomText ")))).ToList();
            Assert.True(colours.Distinct().Count() >= 2, string.Join(",", colours));
            Assert.All(colours, col => Assert.Matches("^[0-9A-F]{2}FF[D-F][0-9A-F]$|^FFFFFF$", col));
            p.WaitFor("^log: Killed Chrome process PID"); // the menu's own browser, closed once the location is saved
        }

        // ---- helpers ----

        static int Pid(string line) => int.Parse(line.Split(' ').Last());

        /// <summary>Whether the process is gone (or a zombie) within 3 s.</summary>
        static bool Ended(int pid)
        {
            // Thirty tries 0.1 s apart make the 3 s.
            for (int i = 0; i < 30; i++)
            {
                string stat = "/proc/" + pid + "/stat";
                // With no stat file, the pid no longer exists.
                if (!File.Exists(stat)) return true;
                // In a stat line, a state of Z after the closing parenthesis of the name marks a
                // zombie. A read that fails because the process just went away also counts as
                // ended.
                try { if (File.ReadAllText(stat).Contains(") Z ")) return true; } catch (IOException) { return true; }
                Thread.Sleep(100);
            }
            return false;
        }

        static string Server(HttpRequestMessage request)
        {
            // A new client per call with the API base, so relative paths such as "logout?id="
            // resolve under /api/app/.
            using var http = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:5055/api/app/") };
            // Returns the body whatever the status code.
            return http.Send(request).Content.ReadAsStringAsync().Result;
        }

        static HttpRequestMessage Post(string path, JObject body) =>
            new HttpRequestMessage(HttpMethod.Post, path) { Content = new StringContent(body.ToString(), Encoding.UTF8, "application/json") };

        /// <summary>The sprites each glow image of UIManager_Test shows in five looks, 0.3 s apart.</summary>
        static Dictionary<string, string[]> Samples(PlayerSession p)
        {
            // SortedSet removes repeats and sorts the sprite names, so the arrays compare in a
            // fixed order, for example 7UpDefault before 7UpGlow.
            var seen = new Dictionary<string, SortedSet<string>> { ["7Up"] = new(), ["7Down"] = new(), ["Take"] = new() };
            for (int i = 0; i < 5; i++)
            {
                // No wait before the first look, so the five looks span about 1.2 s.
                if (i > 0) p.Send("wait 0.3");
                foreach (string line in p.ShowAll())
                    foreach (var kv in seen)
                        if (line.StartsWith("show UIManager_Test/" + kv.Key + " ")) kv.Value.Add(Sprite(line));
            }
            return seen.ToDictionary(kv => kv.Key, kv => kv.Value.ToArray());
        }

        /// <summary>
        /// Empty string when the line has no sprite attribute.
        /// </summary>
        static string Sprite(string line) => Regex.Match(line, @" sprite=(\S+)").Groups[1].Value;

        static string Colour(string line)
        {
            Match m = Regex.Match(line, @" color=(\w+)");
            return m.Success ? m.Groups[1].Value : "FFFFFF";
        }

        /// <summary>The loading images of the location panel that have the highlight colour.</summary>
        static string[] Lit(List<string> shown) =>
            shown.Where(l => l.StartsWith("show ExeLocationPanelAnim/LoadingImage") && Colour(l) == "F77E0A").Select(l => l.Split(' ')[1]).ToArray();
    }

    /// <summary>The inactivity clock, in a class of its own so its 3 minutes run beside the others.</summary>
    public class ScreensInactivityTests
    {
        [Fact]
        public void IdleOffMenuLoadsLoginAfterThresholdInputResetsMenuPauses()
        {
            using var idle = new PlayerSession("Login");
            using var menu = new PlayerSession("Login");
            idle.WaitFor("^scene Login");
            var clock = Stopwatch.StartNew();
            // The key at about 15 s restarts the inactivity clock.
            idle.Send("wait 15", "key Space");
            menu.LogIn("10000006", "pass1006");
            // 180 s of no input after the key at 15 s.
            idle.WaitFor("^scene Login", 230);
            // 15 s plus 180 s is 195 s, with slack on both sides for startup and polling.
            Assert.InRange(clock.Elapsed.TotalSeconds, 192, 205);
            // The logged-in menu prints no new scene line in the same time, so the clock does not
            // run on the menu.
            Assert.Throws<TimeoutException>(() => menu.WaitFor("^scene ", 1));
        }
    }
}
