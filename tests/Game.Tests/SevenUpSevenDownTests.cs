/*
 * Drives a running game client through PlayerSession commands (click, hold, rclick, key, wait,
 * show) and checks the text, show and log lines it prints, cross-checking the game server over
 * HTTP. Enter logs in and, by default, first waits until bets that an earlier test left in the
 * round are drawn and takes any win, so a test starts without server-side stakes. WinRound stakes
 * both sides, one through the client and one posted straight to the server as the same user, until
 * the player wins. Several tests start from the state it leaves: a pending win of Win at the
 * timer's zero. Server and Post block on each request; Balance, Bets, User and Game combine them
 * with the session's prefs.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>7 Up 7 Down, the socket-driven round, side bets and the game-over popup.</summary>
    public class SevenUpSevenDownTests
    {
        /// <summary>
        /// Balances are read after the stakes have been deducted, so a take is expected to add
        /// exactly this amount to them.
        /// </summary>
        const int Win = 100; // WinRound stakes 50 on each side; the winning side pays 2x
        /// <summary>
        /// Bottom message shown when betting reopens; callers pass it through Regex.Escape before
        /// putting it in a pattern.
        /// </summary>
        const string BetAgain = "Please Bet to Start Game. Minimum Bet = 1 and Maximum Bet = 1000";
        /// <summary>
        /// Verbatim string, so the doubled quotes match the literal quotes around success in the
        /// logged JSON reply.
        /// </summary>
        const string BetAccepted = @"^log: CreateBet Response: .*""success"":true";

        [Fact]
        public void EnteringShowsBalanceHistoryTitleAndTheSocketCountdownWithBettingOpen()
        {
            // The show runs in the frame after Start, before the socket's first tick is handled,
            // unless a slow frame lets that tick in first: its countdown line then comes before.
            using var p = Enter(false, "wait 0.001", "show");
            // Takes whichever comes first: a countdown line, the NoTouch cover's show line, or the
            // "shown" line that ends the dump.
            string seen = p.WaitFor("^(text Timer: |show NoTouch( |$)|shown$)");
            // When a tick came first, the cover may already be gone; otherwise the first object in
            // the dump must be the active cover.
            if (!seen.StartsWith("text Timer: ")) Assert.StartsWith("show NoTouch", seen);
            // Waits up to 15 s for a two-digit countdown and keeps its value, e.g. "text Timer:
            // 12" gives 12.
            int first = Int(p.WaitFor(@"^text Timer: \d\d$", 15));
            if (first > 0) p.WaitFor($"^text Timer: {first - 1:00}$", 3); // before a show, which skips the lines it waits past
            // Once ticks are handled, the cover must be inactive.
            Assert.Null(Shown(p.ShowAll(), "NoTouch"));
            // The balance text is the server's integer balance printed with two decimals.
            Assert.True(p.Saw($@"^text PlayerData/Balance: {Balance(p)}\.00$"));

            // Needs at least 3 s of betting so that the buttons below are still enabled.
            WaitBetting(p, 3);
            Assert.Contains("interactable=true", p.Show("Chips/Chip1"));
            Assert.Contains("interactable=true", p.Show("SevenUp"));
            // Ten history entries, each with a card sprite numbered 1 to 13.
            var history = p.ShowAll().Where(l => l.StartsWith("show History/HistoryItem(Clone) ")).ToList();
            Assert.Equal(10, history.Count);
            Assert.All(history, l => Assert.Matches(@" sprite=([1-9]|1[0-3]) ", l));
            string title = p.Show("Title");
            // The title's dump line must differ 1.2 s later.
            p.Send("wait 1.2");
            Assert.NotEqual(title, p.Show("Title"));
        }

        [Fact]
        public void ChipsStakeHoldRepeatsRightClickCancelClearDoubleAndTheLimits()
        {
            // No settling, so the round may still be in its game-over popup, which is what the
            // glow check below depends on.
            using var p = Enter(settle: false);
            // Starting balance; every stake and refund below is checked against it.
            int coins = Int(p.WaitFor(@"^text PlayerData/Balance: \d+\.00$"));
            // At least 25 s, enough for the whole sequence of stakes and messages to run inside
            // one betting phase.
            WaitBetting(p, 25);
            // The amount glow starts when the game-over popup closes, or else at the first chip click.
            bool Glowing() => Regex.IsMatch(p.Show("Chips/Chip1000"), "sprite=m_DisplayBetGlow[12] ");
            // True when the popup had already closed and started the glow; false means the first
            // chip click must start it.
            bool afterPopup = Glowing();
            p.Send("click Chip1");
            p.WaitFor($@"^text PlayerData/Balance: {coins - 1}\.00$");
            p.WaitFor("^text TotalBet: 1$");
            if (!afterPopup) PlayerSession.Eventually(Glowing, 3);

            // Holding the chip for a second must raise the total from 1 to 3, and a right click on
            // that chip brings it back to the 1 staked before.
            p.Send("hold Chip5 1");
            p.WaitFor("^text TotalBet: 3$", 3);
            p.Send("rclick Chip5");
            p.WaitFor("^text TotalBet: 1$", 3);
            // Cancel takes back only the last stake: 1 + 50 = 51, then back to 1.
            p.Send("click Chip50", "click Cancel");
            p.WaitFor("^text TotalBet: 51$");
            p.WaitFor("^text TotalBet: 1$");
            // Double repeats the 1 already staked, taking one more coin from the balance.
            p.Send("click Double");
            p.WaitFor($@"^text PlayerData/Balance: {coins - 2}\.00$");
            p.WaitFor("^text TotalBet: 2$");
            // Clear refunds every stake: the balance returns to its start and the total to 0.
            p.Send("click Clear");
            p.WaitFor($@"^text PlayerData/Balance: {coins}\.00$");
            p.WaitFor("^text TotalBet: 0$");

            // Five 1000 chips reach the 5000 limit; a sixth is refused with the limit message.
            p.Send(Enumerable.Repeat("click Chip1000", 5).ToArray());
            p.WaitFor("^text TotalBet: 5000$");
            p.Send("click Chip1000");
            p.WaitFor("^text BottomMessage: Maximum Bet Limit is 5000.$");
            // The limit message must give way to BetAgain between 1.5 and 3 s after it appeared.
            DateTime shown = DateTime.UtcNow;
            p.WaitFor($"^text BottomMessage: {Regex.Escape(BetAgain)}$", 4);
            Assert.InRange((DateTime.UtcNow - shown).TotalSeconds, 1.5, 3);
            // The refused chip leaves the total at 5000.
            Assert.Contains("text=\"5000\"", p.Show("TotalBet"));
            // Doubling from 5000 must bring the Score Insufficient message.
            p.Send("click Double", "click Double");
            p.WaitFor("^text BottomMessage: Score Insufficient.$");
            // Returns the stakes to the balance.
            p.Send("click Clear");
        }

        [Fact]
        public void ASideBetIsHeldByTheServerWithItsLabelAndNothingIsSentWithoutStake()
        {
            using var p = Enter();
            WaitBetting(p, 10);
            // A side clicked with no chip staked shows the accepted message, yet no CreateBet
            // request is logged and the server holds no bet.
            p.Send("click SevenUp");
            p.WaitFor("^text BottomMessage: Your Bet on '7Up' has been Accepted.$");
            Assert.False(p.Saw("CreateBet POST"));
            Assert.Empty(Bets(p));

            // With 50 staked, the side bet reaches the server as one bet labelled 7down with a
            // quantity of 50.
            p.Send("click Chip50", "click SevenDown");
            p.WaitFor("^text BottomMessage: Your Bet on '7Down' has been Accepted.$");
            p.WaitFor(BetAccepted);
            JToken bet = Assert.Single(Bets(p));
            Assert.Equal("7down", (string)bet["label"]);
            Assert.Equal(50, (int)bet["sumDrawQty"]);
            // The chosen side glows and the other side is locked.
            Assert.Contains("sprite=m_7DownGlow ", p.Show("SevenDownGlow"));
            Assert.Contains("interactable=false", p.Show("SevenUp"));
        }

        [Fact]
        public void TheRoundBlinksClosesShowsTheCardSettlesAndReopensAfterThePopup()
        {
            using var p = Enter();
            // At least 8 s, so the stake and side are accepted before betting closes.
            WaitBetting(p, 8);
            p.Send("click Chip50", "click SevenUp");
            p.WaitFor(BetAccepted);
            // The yellow timer glow is off while more than 5 s remain.
            Assert.Null(Shown(p.ShowAll(), "TimerGlowYellow"));
            p.WaitFor("^text Timer: 05$", 60);
            // Samples the glow four times at 0.1 s steps; it must be on at least once, since it
            // blinks.
            Assert.Contains(Enumerable.Range(0, 4).Select(_ => { p.Send("wait 0.1"); return Shown(p.ShowAll(), "TimerGlowYellow"); }), l => l != null);

            p.WaitFor("^text Timer: 02$", 5);
            // The socket's win line carries the drawn card and this player's win amount.
            Match win = Regex.Match(p.WaitFor(@"^log: Socket win: result \d+, amount \d+$", 3), @"result (\d+), amount (\d+)");
            int card = int.Parse(win.Groups[1].Value);
            // Only 7 Up is staked, so a card above 7 pays 50 at 2x: card 9 gives 100, while card 7
            // or lower gives 0.
            Assert.Equal(card > 7 ? Win : 0, int.Parse(win.Groups[2].Value));
            var closing = p.ShowAll();
            // During closing, the red glow replaces the yellow one and the chips are locked.
            Assert.NotNull(Shown(closing, "TimerGlowRed"));
            Assert.Null(Shown(closing, "TimerGlowYellow"));
            Assert.Contains("interactable=false", Shown(closing, "Chips/Chip50"));

            p.WaitFor("^text Timer: 00$", 3);
            // A win shows its amount; a loss shows the lost message instead.
            if (card > 7) p.WaitFor($"^text WinAmount: {Win}$", 2);
            else p.WaitFor("^text BottomMessage: You Lost! Try Again - Please wait... Round is in progress$", 2);
            // The header card shows the drawn card's sprite.
            Assert.Contains($" sprite={card} ", p.Show("HeaderCards/Card0"));
            if (card > 7)
            {
                // After a win, Take glows and both win-betting buttons are enabled.
                Assert.Matches("interactable=true sprite=GameButtonGlow[12] ", p.Show("Take"));
                Assert.Contains("interactable=true", p.Show("GameButtons/SevenUpWin"));
                Assert.Contains("interactable=true", p.Show("GameButtons/SevenDownWin"));
            }

            // In this verbatim pattern, the double backslash matches a literal backslash followed
            // by n in the printed popup text.
            p.WaitFor(@"^text PopUp/PopUpText: Next round starts in 00:09s\\n", 3);
            // The newest history entry is the card just drawn.
            Assert.Contains($" sprite={card} ", p.ShowAll().Last(l => l.StartsWith("show History/HistoryItem(Clone) ")));
            // Once the popup's countdown reaches 00, BetAgain appears and the chips are enabled
            // again.
            p.WaitFor(@"^text PopUp/PopUpText: Next round starts in 00:00s\\n", 12);
            p.WaitFor($"^text BottomMessage: {Regex.Escape(BetAgain)}$", 2);
            Assert.Contains("interactable=true", p.Show("Chips/Chip50"));
        }

        [Fact]
        public void SpaceTakesTheWinWhichCountsDownWhileTheServerCreditsItAndTheBalanceCountsUp()
        {
            using var p = Enter();
            // The client counts only its own stakes, so after a round lost to a 7 it shows more than
            // the server holds and a take sets the balance without a count-up; the take re-reads it.
            while (WinRound(p) > 1) p.Send("key Space");
            // before is the server balance with the stakes already deducted; after adds the
            // pending win.
            int before = Balance(p), after = before + Win;
            p.Send("key Space");
            int shown;
            bool between = false;
            // Reads balance lines until one strictly between before and after has appeared and the
            // last one equals after; e.g. before 9800: 9850 marks the count-up, then 9900 ends the
            // loop.
            do
            {
                shown = Int(p.WaitFor(@"^text PlayerData/Balance: \d+\.00$", 5));
                between |= shown > after - Win && shown < after;
            } while (!(between && shown == after));
            // The server must hold the credited balance too.
            Assert.Equal(after, Balance(p));
            // A two-digit win amount shows that the win counted down from 100 rather than jumping
            // to 0.
            Assert.True(p.Saw(@"^text WinAmount: [1-9]\d$"));
            p.Send("wait 0.5");
            var taken = p.ShowAll();
            // Half a second later, the win reads 0 and Take is disabled.
            Assert.Contains("text=\"0\"", Shown(taken, "WinAmount"));
            Assert.Contains("interactable=false", Shown(taken, "Take"));
        }

        [Fact]
        public void BettingTheWinOnASideSendsTheWinAsTotalAndTakesResetTwoSecondsLater()
        {
            using var p = Enter();
            // Leaves a win of Win pending; balance is read with it still untaken.
            WinRound(p);
            int balance = Balance(p);
            WaitBetting(p, 8);
            // Betting the win on 7 Down logs the request body on an error line; it must carry the
            // win as totalBet and the label.
            p.Send("click SevenDownWin");
            string body = p.WaitFor("^error: CreateBet POST URL: ");
            Assert.Contains($"\"totalBet\":\"{Win}\"", body);
            Assert.Contains("\"label\":\"7down\"", body);
            p.WaitFor(BetAccepted);
            // Rebet is hidden right after the accepted bet; two seconds on it is looked up again
            // while Take is disabled with its default sprite.
            Assert.Null(Shown(p.ShowAll(), "Rebet"));
            p.Send("wait 2");
            p.Show("Rebet");
            Assert.Matches("interactable=false sprite=GameButtonDefaultSprite ", p.Show("Take"));
            // The server holds one 7down bet of Win, and the balance is unchanged, so the stake
            // came from the win, not the balance.
            JToken bet = Assert.Single(Bets(p));
            Assert.Equal("7down", (string)bet["label"]);
            Assert.Equal(Win, (int)bet["sumDrawQty"]);
            Assert.Equal(balance, Balance(p));
        }

        [Fact]
        public void AWinLeftUntakenStopsTheNextRoundAtZeroUntilTake()
        {
            using var p = Enter();
            // Leaves the win untaken through the rest of the round.
            WinRound(p);
            p.WaitFor($"^text BottomMessage: {Regex.Escape(BetAgain)}$", 15);
            // The next round's countdown reaches 00 (up to 70 s) and then asks for the win to be
            // taken.
            p.WaitFor("^text Timer: 00$", 70);
            p.WaitFor("^text BottomMessage: Please Take the Winning Points.$", 2);
            // Through the result phase and into the next betting: the message and the locks stay.
            Assert.ThrowsAny<TimeoutException>(() => p.WaitFor("^text BottomMessage: ", 13));
            var frozen = p.ShowAll();
            // The timer stays at 00 and no chip is enabled.
            Assert.Contains("text=\"00\"", Shown(frozen, "Timer"));
            Assert.DoesNotContain(frozen, l => l.StartsWith("show Chips/") && l.Contains("interactable=true"));

            int before = Balance(p);
            // Taking the win releases the round.
            p.Send("click Take");
            // The timer runs again and the win counts down to 0, in either order.
            bool timerFirst = p.WaitFor("^text (Timer: [1-5]\\d|WinAmount: 0)$", 5).Contains("Timer");
            p.WaitFor(timerFirst ? "^text WinAmount: 0$" : "^text Timer: [1-5]\\d$", 5);
            Assert.Contains("interactable=true", p.Show("Chips/Chip50")); // the round goes on
            // The server balance rises by the whole win.
            Assert.Equal(before + Win, Balance(p));
        }

        [Fact]
        public void LeavingAndComingBackInTheSameRoundLightsTheAcceptedSideAgain()
        {
            using var p = Enter();
            WaitBetting(p, 15);
            // An accepted 7 Up bet, then leaving with Escape and coming back in the same round.
            p.Send("click Chip50", "click SevenUp");
            p.WaitFor(BetAccepted);
            p.Send("key Escape");
            p.WaitFor("^scene MainMenu$");
            p.Send("click 7Up7Down");
            p.WaitFor("^scene 7 Up 7 Down$");
            // On re-entry the client logs the label of the held bet, and only that side glows.
            p.WaitFor("^log: label: 7up$", 5);
            Assert.Contains("sprite=m_7UpGlow ", p.Show("SevenUpGlow"));
            Assert.Contains("sprite=none ", p.Show("SevenDownGlow"));
        }

        [Fact]
        public void CloseEscapeAndNoConnectionReturnToTheMainMenu()
        {
            // Leaves twice from the game: with Close and then with Escape.
            using (var p = Enter(settle: false))
            {
                p.Send("click Close");
                p.WaitFor("^scene MainMenu$");
                p.Send("click 7Up7Down");
                p.WaitFor("^scene 7 Up 7 Down$");
                p.Send("key Escape");
                p.WaitFor("^scene MainMenu$");
            }
            // A fresh session started at the game scene with no prefs and the ("OFFLINE", "1")
            // setting is sent back to the menu with the no-connection notice.
            using var off = new PlayerSession("7 Up 7 Down", null, ("OFFLINE", "1"));
            off.WaitFor("^scene 7 Up 7 Down$");
            off.WaitFor("^scene MainMenu$", 5);
            off.WaitFor("^text MainMenuManager/m_bottomMessageBoxTnternet: Could Not Connect To Server$", 5);
        }

        /// <summary>Logs in (after any bet that an earlier test left in the round is drawn and its win taken) and opens the game, sending these commands along with the click.</summary>
        static PlayerSession Enter(bool settle = true, params string[] withClick)
        {
            // Every test logs in as the same player, so they share one account and one server-side
            // round.
            var p = new PlayerSession();
            p.LogIn("10000011", "pass1011");
            // Polls once a second, up to 80 times, while the server still lists bets for this user
            // and game.
            for (int i = 0; settle && i < 80 && Bets(p).Any(); i++) Thread.Sleep(1000);
            // Collects any win left pending on the server.
            if (settle) Post("/take", new JObject { ["id"] = User(p), ["gameId"] = Game(p) });
            // The game click goes first, and the extra commands are sent in the same batch.
            p.Send(withClick.Prepend("click 7Up7Down").ToArray());
            p.WaitFor("^scene 7 Up 7 Down$");
            return p;
        }

        /// <summary>Waits for a betting tick with at least this many seconds left; returns them.</summary>
        static int WaitBetting(PlayerSession p, int seconds)
        {
            // Reads ticks, each within 80 s, and returns the first one at or above the minimum;
            // e.g. asking for 8 while 05 shows skips the rest of this round and returns the next
            // round's first tick of 8 or more.
            while (true)
            {
                int left = Int(p.WaitFor(@"^text Timer: \d\d$", 80));
                if (left >= seconds) return left;
            }
        }

        /// <summary>
        /// Plays rounds until this user wins: the player stakes 50 on 7 Up and the test, as a second
        /// client of the same user, 50 on 7 Down, so any card but 7 pays Win. Returns at the zero,
        /// with the number of rounds played.
        /// </summary>
        static int WinRound(PlayerSession p)
        {
            // Up to three rounds; a 7 pays neither side.
            for (int round = 0; round < 3; round++)
            {
                WaitBetting(p, 8);
                p.Send("click Chip50", "click SevenUp");
                p.WaitFor(BetAccepted);
                // The opposite stake is posted as the same user, so a card above 7 pays the
                // client's 7 Up and a card below 7 pays this 7 Down, each 50 at 2x.
                var draw = new JObject { ["drawno"] = "50", ["label"] = "7down", ["drawqty"] = 50, ["drawtotal"] = 50 };
                Assert.True((bool)Post("/createbet", new JObject { ["userId"] = User(p), ["gameId"] = Game(p), ["totalBet"] = "50", ["draws"] = new JArray(draw) })["success"]);
                // Int takes the trailing amount from the win line, so a result of 100 means this
                // round paid out.
                if (Int(p.WaitFor(@"^log: Socket win: result \d+, amount \d+$", 70)) == Win)
                {
                    p.WaitFor($"^text WinAmount: {Win}$", 3);
                    return round + 1;
                }
            }
            // Three rounds without a win end the test.
            throw new TimeoutException("three sevens in a row");
        }

        /// <summary>The `show` line of the object at this path, or null when it is not active.</summary>
        static string Shown(System.Collections.Generic.List<string> shown, string path) => shown.FirstOrDefault(l => l.StartsWith("show " + path + " "));

        static string User(PlayerSession p) => (string)p.Prefs["UserId"];
        static string Game(PlayerSession p) => (string)p.Prefs["Game_7 Up 7 Down_Id"];
        static int Balance(PlayerSession p) => (int)Server($"/getbalance?id={User(p)}")["balance"];
        static JArray Bets(PlayerSession p) => (JArray)Server($"/getBetData?userId={User(p)}&gameId={Game(p)}")["data"];
        /// <summary>
        /// Takes the last run of digits, dropping a trailing ".00": "Timer: 07" gives 7, "Balance:
        /// 9950.00" gives 9950.
        /// </summary>
        static int Int(string line) => int.Parse(Regex.Match(line, @"(\d+)(\.00)?$").Groups[1].Value);

        /// <summary>
        /// Each call opens its own HttpClient and blocks on the response before parsing it as a
        /// JSON object.
        /// </summary>
        static JObject Server(string path) => JObject.Parse(new HttpClient().GetStringAsync("http://127.0.0.1:5055/api/app" + path).Result);
        static JObject Post(string path, JObject body) => JObject.Parse(new HttpClient()
            .PostAsync("http://127.0.0.1:5055/api/app" + path, new StringContent(body.ToString(), Encoding.UTF8, "application/json")).Result
            .Content.ReadAsStringAsync().Result);
    }
}
