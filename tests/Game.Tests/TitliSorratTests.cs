/*
 * Plays Titli Sorrat rounds as one player against the game server, checking the client's printed
 * lines against the server's balance, bets, pending win, results and timer. Enter waits for
 * leftover bets to be drawn, takes any pending win and can hold off until the server's round has
 * enough time left. Dump asks for one full show dump, and Text, Line and Interactable query it.
 * Timer waits go through NextTime, WaitTime and WaitOpen, which adds a dump check that the board
 * is open. BetOnAllSquares stakes 5 on each of the 12 squares; the win tests rely on it returning
 * 50 against the 60 staked, a net loss of 10 once taken.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>Titli Sorrat, a whole round from entering to taking the win (player 10000007).</summary>
    public class TitliSorratTests
    {
        const string UserId = "6650a1f2c3d4e5f6b0000007";
        const string GameId = "6650a1f2c3d4e5f6c0000001";
        /// <summary>
        /// The base address ends in a slash, so the helpers' relative paths, which have no leading
        /// slash, resolve under it.
        /// </summary>
        static readonly HttpClient s_Http = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:5055/api/app/") };
        /// <summary>
        /// One click command for each square, Bet1 to Bet12.
        /// </summary>
        static readonly string[] s_AllSquares = Enumerable.Range(1, 12).Select(i => "click Bet" + i).ToArray();

        // ---- helpers ----

        static JObject Get(string path) => JObject.Parse(s_Http.GetStringAsync(path).Result);

        static float Balance() => (float)Get("getbalance?id=" + UserId)["balance"];

        static int PendingWin() => (int)Get($"win?id={UserId}&gameId={GameId}")["winamount"];

        /// <summary>
        /// Keyed by each row's _id, which the BetOk test expects to be the square number; two rows
        /// with the same _id make ToDictionary throw.
        /// </summary>
        static Dictionary<string, int> ServerBets() =>
            Get($"getBetData?userId={UserId}&gameId={GameId}")["data"].ToDictionary(r => (string)r["_id"], r => (int)r["sumDrawQty"]);

        /// <summary>
        /// The first row's drawno, which the tests take as the latest result.
        /// </summary>
        static int LastResult() => (int)Get("winresult?gameId=" + GameId)["data"][0]["drawno"];

        /// <summary>
        /// Two decimals with the invariant culture, to match the client's balance text: 9950 gives
        /// "9950.00".
        /// </summary>
        static string Money(float value) => value.ToString("F2", CultureInfo.InvariantCulture);

        /// <summary>
        /// Takes the field after the first colon of the server's time string: "00:37" gives 37.
        /// </summary>
        static int ServerLeft() => int.Parse(((string)Get("gettimer?gameId=" + GameId)["time"]).Split(':')[1]);

        /// <summary>Logs in, lets an earlier test's bets settle and takes any win left, then opens the game
        /// (once the round has `minLeft` seconds left).</summary>
        static PlayerSession Enter(int minLeft = 0)
        {
            var p = new PlayerSession();
            p.LogIn("10000007", "pass1007");
            // Polls once a second, up to 70 times, while the server still lists bets for this user
            // and game.
            for (int i = 0; i < 70 && ServerBets().Count > 0; i++) Thread.Sleep(1000);
            // Takes any pending win with a hand-built JSON body, blocking until the request
            // completes.
            s_Http.PostAsync("take", new StringContent($"{{\"id\":\"{UserId}\",\"gameId\":\"{GameId}\"}}", Encoding.UTF8, "application/json")).Wait();
            while (ServerLeft() < minLeft) Thread.Sleep(500);
            p.Send("click TitliSorrat");
            p.WaitFor("^scene Titli Sorrat$");
            return p;
        }

        /// <summary>
        /// The last space-separated field of the timer line; waits up to 80 s by default.
        /// </summary>
        static int NextTime(PlayerSession p, double seconds = 80) =>
            int.Parse(p.WaitFor(@"^text UIManager/m_TimerText: \d+$", seconds).Split(' ').Last());

        static int WaitTime(PlayerSession p, Func<int, bool> ok)
        {
            // The deadline is checked only after a tick that fails the test, and each tick may
            // itself take up to 80 s.
            for (DateTime end = DateTime.UtcNow.AddSeconds(80); ;)
            {
                int t = NextTime(p);
                if (ok(t)) return t;
                Assert.True(DateTime.UtcNow < end, "timer never reached the wanted value");
            }
        }

        /// <summary>Waits until betting is open with at least `need` seconds left (after any chase of this round).</summary>
        static void WaitOpen(PlayerSession p, int need)
        {
            for (DateTime end = DateTime.UtcNow.AddSeconds(130); ;)
            {
                // Ticks above 45 are skipped; the dump then checks that Bet1 is enabled and
                // unhighlighted, which holds only while betting is open.
                WaitTime(p, t => t >= need && t <= 45);
                var d = Dump(p);
                if (d.Contains("show Board/Bet1 interactable=true sprite=none alpha=1")) return;
                Assert.True(DateTime.UtcNow < end, "betting never opened");
            }
        }

        /// <summary>All `show` lines of one dump (EventSystem is the last object).</summary>
        static List<string> Dump(PlayerSession p)
        {
            // WaitFor consumes output up to each match, so only show lines are collected, and the
            // dump ends at EventSystem.
            p.Send("show");
            var lines = new List<string>();
            do lines.Add(p.WaitFor("^show ")); while (lines[^1] != "show EventSystem");
            return lines;
        }

        /// <summary>
        /// The quoted text of the object at this path: null when it is not shown, "" when its text
        /// is empty; more than one match throws.
        /// </summary>
        static string Text(List<string> dump, string path) =>
            dump.Select(l => Regex.Match(l, "^show " + Regex.Escape(path) + " text=\"(.*)\"$")).Where(m => m.Success).Select(m => m.Groups[1].Value).SingleOrDefault();

        /// <summary>
        /// Null when the object is not active.
        /// </summary>
        static string Line(List<string> dump, string path) => dump.SingleOrDefault(l => l.StartsWith("show " + path + " "));

        /// <summary>
        /// False both when the object is disabled and when it is missing.
        /// </summary>
        static bool Interactable(List<string> dump, string path) => Line(dump, path)?.Contains("interactable=true") == true;

        static void BetOnAllSquares(PlayerSession p)
        {
            // Chip5 on all twelve squares stakes 12 × 5 = 60.
            p.Send("click Chip5");
            p.Send(s_AllSquares);
            p.WaitFor(@"^text UIManager/m_TotalBetPlaced: 60$");
            p.Send("click m_BetButton");
            p.WaitFor(@"^text UIManager/m_BottomMessageBox: Your Bet Has Been Accepted\.$");
        }

        // ---- one test per job ----

        [Fact]
        public void Entering_ShowsBalanceHistoryCentreBallAndTheServersTimer()
        {
            using var p = Enter(20); // no draw while it looks
            p.WaitFor(@"^text UIManager/Balance: " + Regex.Escape(Money(Balance())) + "$");
            int first = NextTime(p);
            int server = ServerLeft();
            // Accepts a client timer from one below to two above the server's, modulo 60: first 29
            // with server 30 gives 0, first 0 with server 59 gives 2.
            Assert.True((first - server + 61) % 60 <= 3, $"timer {first}, server {server}"); // the client's count may run a second ahead
            int next = NextTime(p, 4);
            // When the next reading is exactly one below the first, one more reading is taken.
            if (next == (first + 59) % 60) next = NextTime(p, 4); // after a slow frame, the socket's time skips a value
            // The value kept must be 2 to 5 below the first, modulo 60; e.g. first 3, next 59
            // gives 4.
            Assert.InRange((first - next + 60) % 60, 2, 5);

            // The cover lifts on the first tick that the round clock handles (after the start-up fallback).
            var d = Dump(p);
            // Re-dumps once a second, up to five times, until the cover is gone.
            for (int i = 0; i < 5 && Line(d, "ApiHandler/m_NoTouchObject") != null; i++)
            {
                p.Send("wait 1");
                d = Dump(p);
            }
            Assert.Null(Line(d, "ApiHandler/m_NoTouchObject"));
            var history = Get("lastfiveresult?gameId=" + GameId)["data"].Select(r => (int)r["drawno"]).ToList();
            // The history strip shows the server's last five draws in the same order; each line's
            // third field is its sprite.
            Assert.Equal(history.Select(n => "sprite=Bet" + n), d.Where(l => l.StartsWith("show GameHistoryHandler/HistoryStrip/HistoryItem(Clone) ")).Select(l => l.Split(' ')[2]));
            int last = history.Last();
            Assert.Contains("sprite=Bet" + last + " ", Line(d, "UIManager/winImgPreview"));
            // Exactly one result slot is active, that of the last draw.
            Assert.Equal(new[] { "show SoratBetAnim/Item" + last }, d.Where(l => l.StartsWith("show SoratBetAnim/Item")).Select(l => l.Split(' ')[0] + " " + l.Split(' ')[1]));
            // The ball shows the latest draw, or this player's last draw when /getlastwinnumber answers later.
            var lastOwn = Get($"getlastwinnumber?userId={UserId}&gameId={GameId}");
            // The ball sprite index is the draw minus one (draw 7 shows CenterBallSprites_6); when
            // the server reports a last draw for this player, its random value is also accepted.
            var balls = new[] { last - 1, (bool)lastOwn["success"] ? (int)lastOwn["random"] : last - 1 };
            Assert.Contains(Regex.Match(Line(d, "FunTargetAnim/CenterBall"), @"CenterBallSprites_(\d+)").Groups[1].Value, balls.Select(b => b.ToString()));
        }

        [Fact]
        public void Betting_ChipsSquaresHoldRightClickCancelClearDoubleAndLimits()
        {
            using var p = Enter();
            WaitOpen(p, 20);
            float balance = float.Parse(Text(Dump(p), "UIManager/Balance"), CultureInfo.InvariantCulture);
            // More than 5000 lets one 5000 chip fit, and below 10000 leaves too little for a
            // second one.
            Assert.InRange(balance, 5001, 9999); // both limits below are reachable

            // Two Chip5 clicks on Bet1 stake 10 and take 10 from the balance.
            p.Send("click Chip5", "click Bet1", "click Bet1");
            p.WaitFor(@"^text UIManager/m_TotalBetPlaced: 10$");
            var d = Dump(p);
            Assert.Equal("10", Text(d, "Board/Bet1/totalBetPlaced"));
            Assert.Equal(Money(balance - 10), Text(d, "UIManager/Balance"));

            p.Send("hold Bet2 1");
            // Holding Bet2 for a second must reach at least 15.
            p.WaitFor(@"^text Board/Bet2/totalBetPlaced: 15$"); // repeated while held
            p.Send("click Bet3", "rclick Bet1", "click CancelSpecificBet"); // Bet3 was the last square bet on
            // Cancelling clears Bet3's stake text.
            p.WaitFor(@"^text Board/Bet3/totalBetPlaced: $");
            d = Dump(p);
            int bet2 = int.Parse(Text(d, "Board/Bet2/totalBetPlaced"));
            // The hold may have gone on past 15, but only in steps of 5.
            Assert.True(bet2 >= 20 && bet2 % 5 == 0, "held Bet2: " + bet2);
            // The right click removed Bet1's stake, leaving Bet2 as the whole total.
            Assert.Equal("", Text(d, "Board/Bet1/totalBetPlaced"));
            Assert.Equal(bet2.ToString(), Text(d, "UIManager/m_TotalBetPlaced"));
            Assert.Equal(Money(balance - bet2), Text(d, "UIManager/Balance"));

            p.Send("click m_DoubleButton");
            // Double doubles Bet2 and the total, and Clear then refunds the whole balance.
            p.WaitFor(@"^text Board/Bet2/totalBetPlaced: " + 2 * bet2 + "$");
            p.WaitFor(@"^text UIManager/m_TotalBetPlaced: " + 2 * bet2 + "$");
            p.Send("click m_ClearButton");
            p.WaitFor(@"^text UIManager/m_TotalBetPlaced: 0$");
            Assert.Equal(Money(balance), Text(Dump(p), "UIManager/Balance"));

            // 5000 and then 1 more on Bet1 makes 5001, over the limit, so Bet1 stays at 5000.
            p.Send("click Chip5000", "click Bet1", "click Chip1", "click Bet1");
            p.WaitFor(@"^text UIManager/m_BottomMessageBox: Maximum Bet Limit is 5000\.$");
            // A second 5000 on Bet2 is more than the balance left; e.g. 7000 leaves 2000.
            p.Send("click Chip5000", "click Bet2");
            p.WaitFor(@"^text UIManager/m_BottomMessageBox: Score Insufficient\.$");
            d = Dump(p);
            Assert.Equal("5000", Text(d, "Board/Bet1/totalBetPlaced"));
            Assert.Equal("", Text(d, "Board/Bet2/totalBetPlaced"));
            Assert.Equal(Money(balance - 5000), Text(d, "UIManager/Balance"));
            Assert.Empty(ServerBets()); // nothing is sent before BET OK
        }

        [Fact]
        public void BetOk_SendsOnlyTotalsOverFour_AndTenSecondsLeftAcceptsAnOpenBet()
        {
            using var p = Enter();
            WaitOpen(p, 16);
            // Four 1-chip stakes on Bet1, BET OK, then 1 on Bet2: no acceptance shows and the
            // server holds nothing yet.
            p.Send("click Chip1", "click Bet1", "click Bet1", "click Bet1", "click Bet1", "click m_BetButton", "click Bet2");
            p.WaitFor(@"^text Board/Bet2/totalBetPlaced: 1$");
            Assert.False(p.Saw("Your Bet Has Been Accepted"));
            Assert.Empty(ServerBets());

            // Near the end of betting, within 3 s of the timer reaching 11 or less, the open
            // stakes are accepted and sent.
            WaitTime(p, t => t <= 11);
            Assert.False(p.Saw("Your Bet Has Been Accepted"));
            p.WaitFor(@"^text UIManager/m_BottomMessageBox: Your Bet Has Been Accepted\.$", 3);
            p.WaitFor("^log: CreateBet Response: "); // the message shows as the bet is sent
            var d = Dump(p);
            // Once sent, the squares and Clear are locked, and the server holds 4 on square 1 and
            // 1 on square 2.
            Assert.False(Interactable(d, "Board/Bet1"));
            Assert.False(Interactable(d, "UIManager/m_ClearButton"));
            Assert.Equal(new Dictionary<string, int> { ["1"] = 4, ["2"] = 1 }, ServerBets());
        }

        [Fact]
        public void Round_ChaseStopsOnTheServersResult_AndALosingBetReopensBetting()
        {
            using var p = Enter();
            // Ends with a return on the first losing round.
            for (int round = 0; ; round++)
            {
                WaitOpen(p, 12);
                p.Send("click Chip5", "click Bet1", "click m_BetButton");
                p.WaitFor(@"^text UIManager/m_BottomMessageBox: Your Bet Has Been Accepted\.$");
                // The chase logs the index it stopped on, which must equal the server's latest
                // result.
                int stop = int.Parse(p.WaitFor(@"^log: Animation complete at index: \d+$", 80).Split(' ').Last());
                int result = LastResult();
                Assert.Equal(result, stop);

                p.Send("wait 1.5");
                var d = Dump(p);
                // After 1.5 s, only the result slot is active, and the ball, preview and newest
                // history entry all show the result.
                Assert.Equal(new[] { "show SoratBetAnim/Item" + result }, d.Where(l => l.StartsWith("show SoratBetAnim/Item")).Select(l => l.Split(' ')[0] + " " + l.Split(' ')[1]));
                Assert.Contains("sprite=CenterBallSprites_" + (result - 1) + " ", Line(d, "FunTargetAnim/CenterBall"));
                Assert.Contains("sprite=Bet" + result + " ", Line(d, "UIManager/winImgPreview"));
                Assert.Equal("sprite=Bet" + result, d.Last(l => l.StartsWith("show GameHistoryHandler/HistoryStrip/HistoryItem(Clone) ")).Split(' ')[2]);
                // The slot the chase stopped on blinks.
                Assert.Contains(Enumerable.Range(0, 4).Select(_ => { p.Send("wait 0.15"); return Line(Dump(p), "SoratBetAnim/Item" + result); }), l => l.EndsWith(" group=0.2"));

                // Only Bet1 is staked, so any other result is a loss: betting reopens, Take is
                // disabled, Bet1 is empty and no win is pending.
                if (result != 1)
                {
                    Assert.Equal("Please Bet to Start Game . Minimum Bet=5", Text(d, "UIManager/m_BottomMessageBox"));
                    Assert.True(Interactable(d, "Board/Bet1"));
                    Assert.False(Interactable(d, "UIManager/m_TakeButton"));
                    Assert.Equal("", Text(d, "Board/Bet1/totalBetPlaced"));
                    Assert.Equal(0, PendingWin());
                    return;
                }
                // Bet1 won (1 in 12): take it and try again for a loss.
                Assert.True(round < 2, "Bet1 won three times running");
                // On a win the message shows and the win is taken before the next round is tried.
                Assert.Equal("Congratulations!!! You Win.", Text(d, "UIManager/m_BottomMessageBox"));
                p.Send("click m_TakeButton");
            }
        }

        [Fact]
        public void Take_CountsTheWinDownCreditsItAndRebetPutsBackTheBet()
        {
            using var p = Enter();
            WaitOpen(p, 12);
            float before = Balance();
            // Every square carries 5, so whichever square is drawn pays 50 against the 60 staked.
            BetOnAllSquares(p);
            p.WaitFor(@"^text UIManager/m_BottomMessageBox: Congratulations!!! You Win\.$", 80);
            p.WaitFor(@"^text UIManager/m_TotalWinAmount: 50$");
            var d = Dump(p);
            Assert.NotNull(Line(d, "UIManager/TakeGlow"));
            Assert.True(Interactable(d, "UIManager/m_TakeButton"));
            Assert.False(Interactable(d, "Board/Bet1"));
            // The server holds the same 50 as pending.
            Assert.Equal(50, PendingWin());

            p.Send("click m_TakeButton");
            // The win counts down through 33 to 0; after that the server has credited it: before −
            // 60 + 50 = before − 10.
            p.WaitFor(@"^text UIManager/m_TotalWinAmount: 33$");
            p.WaitFor(@"^text UIManager/m_TotalWinAmount: 0$");
            Assert.Equal(0, PendingWin());
            Assert.Equal(before - 10, Balance());
            p.Send("wait 1");
            d = Dump(p);
            Assert.Equal(Money(before - 10), Text(d, "UIManager/Balance"));
            // The balance counted up through before − 60 + 33; e.g. before 8000 shows 7973.00 on
            // its way from 7940 to 7990.
            Assert.True(p.Saw(@"^text UIManager/Balance: " + Regex.Escape(Money(before - 60 + 33)) + "$")); // counted up
            Assert.Null(Line(d, "UIManager/TakeGlow"));
            Assert.False(Interactable(d, "UIManager/m_TakeButton"));
            Assert.True(Interactable(d, "Board/Bet1"));
            Assert.True(Interactable(d, "UIManager/m_RebetButton"));

            // Rebet puts 5 back on each of the 12 squares, taking another 60: before − 70.
            p.Send("click m_RebetButton");
            p.WaitFor(@"^text UIManager/m_TotalBetPlaced: 60$");
            d = Dump(p);
            Assert.All(Enumerable.Range(1, 12), i => Assert.Equal("5", Text(d, $"Board/Bet{i}/totalBetPlaced")));
            Assert.Equal(Money(before - 70), Text(d, "UIManager/Balance"));
        }

        [Fact]
        public void UntakenWin_StopsTheNextRoundUntilTakeWithSpace()
        {
            using var p = Enter();
            WaitOpen(p, 12);
            BetOnAllSquares(p);
            // Leaves the win untaken.
            p.WaitFor(@"^text UIManager/m_BottomMessageBox: Congratulations!!! You Win\.$", 80);
            // A round later; or two, when SocketTimer's resync of the countdown skips the 2 s that fetches the win.
            p.WaitFor(@"^text UIManager/m_BottomMessageBox: Please Take the Winning Points\.$", 140);
            // The logged message shows the chase skipped this round.
            Assert.True(p.Saw("NO ROTATION FOR THIS TIME")); // the chase does not run
            var d = Dump(p);
            Assert.True(Interactable(d, "UIManager/m_TakeButton"));
            Assert.False(Interactable(d, "Board/Bet1"));
            Assert.Equal(50, PendingWin());
            // The round clock logs no Current Time line for 2 s, and the timer text stays the same
            // over 3 s.
            Assert.ThrowsAny<TimeoutException>(() => p.WaitFor(@"^log: Current Time \d+$", 2)); // the round clock stands
            string frozen = Text(Dump(p), "UIManager/m_TimerText");
            p.Send("wait 3");
            Assert.Equal(frozen, Text(Dump(p), "UIManager/m_TimerText")); // and so does its text

            // Space takes the win: the next message appears, the clock runs, no win is pending,
            // and the board is enabled.
            p.Send("key Space");
            p.WaitFor(@"^text UIManager/m_BottomMessageBox: You can either make a Bet or Press BETOK Button\.$");
            p.WaitFor(@"^log: Current Time \d+$", 5); // and runs again
            Assert.Equal(0, PendingWin());
            Assert.True(Interactable(Dump(p), "Board/Bet1"));
        }

        [Fact]
        public void LeavingAndComingBack_KeepsAcceptedBetsLockedAndShowsThePendingWin()
        {
            using var p = Enter();
            WaitOpen(p, 15);
            BetOnAllSquares(p);
            // Leaving after an accepted bet and coming back restores 5 on each square, a total of
            // 60, locked squares and BET OK, and the server's balance.
            p.Send("click m_CloseButton");
            p.WaitFor("^scene MainMenu$");
            p.Send("click TitliSorrat");
            p.WaitFor("^scene Titli Sorrat$");
            p.WaitFor(@"^text Board/Bet12/totalBetPlaced: 5$");
            p.Send("wait 1");
            var d = Dump(p);
            Assert.All(Enumerable.Range(1, 12), i => Assert.Equal("5", Text(d, $"Board/Bet{i}/totalBetPlaced")));
            Assert.Equal("60", Text(d, "UIManager/m_TotalBetPlaced"));
            Assert.False(Interactable(d, "Board/Bet1"));
            Assert.False(Interactable(d, "UIManager/m_BetButton"));
            Assert.Equal(Money(Balance()), Text(d, "UIManager/Balance"));

            // After the win, leaving and coming back again shows the 50 win with Take enabled and
            // glowing, and the squares still locked.
            p.WaitFor(@"^text UIManager/m_BottomMessageBox: Congratulations!!! You Win\.$", 80);
            p.Send("click m_CloseButton");
            p.WaitFor("^scene MainMenu$");
            p.Send("click TitliSorrat");
            p.WaitFor("^scene Titli Sorrat$");
            p.WaitFor(@"^text UIManager/m_TotalWinAmount: 50$");
            p.Send("wait 0.5");
            d = Dump(p);
            Assert.True(Interactable(d, "UIManager/m_TakeButton"));
            Assert.NotNull(Line(d, "UIManager/TakeGlow"));
            Assert.Equal("Congratulations!!! You Win.", Text(d, "UIManager/m_BottomMessageBox"));
            Assert.False(Interactable(d, "Board/Bet1"));
        }

        [Fact]
        public void CloseAndEscapeReturnToTheMenu_OfflineTheGameReturnsWithANotice()
        {
            using (var p = Enter())
            {
                WaitTime(p, t => t >= 6 && t <= 55); // Close is locked in the last 5 s
                p.Send("click m_CloseButton");
                p.WaitFor("^scene MainMenu$");
                p.Send("click TitliSorrat");
                p.WaitFor("^scene Titli Sorrat$");
                // Waits for one tick in the scene before leaving with Escape.
                NextTime(p);
                p.Send("key Escape");
                p.WaitFor("^scene MainMenu$");
            }
            // Just the stored user, selected game and its id, so the client can open the game
            // scene offline.
            var prefs = new JObject
            {
                ["UserId"] = UserId,
                ["SelectedGame"] = "Titli Sorrat",
                ["Game_Titli Sorrat_Id"] = GameId,
            };
            // Started offline at the game scene, the client returns to the menu with the
            // no-connection notice.
            using var q = new PlayerSession("Titli Sorrat", prefs, ("OFFLINE", "1"));
            q.WaitFor("^scene Titli Sorrat$");
            q.WaitFor("^scene MainMenu$");
            q.WaitFor(@"^text MainMenuManager/m_bottomMessageBoxTnternet: Could Not Connect To Server$");
        }
    }
}
