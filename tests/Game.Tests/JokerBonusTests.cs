/*
 * The abstract class holds every test, and the two nested sealed classes, each with its own player
 * account, are the ones xUnit creates. Enter logs in, clicks the game's button and waits for the
 * scene's bet prompt. Ready then waits, when needed, for the next round, so that at least 20 s of
 * betting remain with no win or restored bet left over. Tests drive the player with clicks, holds
 * and waits, read the screen through Show, ShowAll and the small text and number helpers, and wait
 * on log lines for server responses.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The Joker Bonus and Giant Jackpot rounds, from the player against the server. The two
    /// games are near copies, so every job runs for each (the two nested classes, run side by side).
    /// </summary>
    public abstract class JokerBonusTests
    {
        public sealed class JokerBonus : JokerBonusTests
        {
            public JokerBonus() : base("Joker Bonus", "10000009", "pass1009") { }
        }

        public sealed class GiantJackpot : JokerBonusTests
        {
            public GiantJackpot() : base("Giant Jackpot", "10000010", "pass1010") { }
        }

        /// <summary>
        /// The round timer counts down to 0 and restarts at 59, so waiting for 59 means waiting for
        /// the next round.
        /// </summary>
        const string Timer = @"^text UIManager/m_TimerText: ";
        const string Accepted = "m_BottomMessageBox: Your Bet Has Been Accepted.$";
        readonly string m_Game, m_Id, m_Password;

        /// <summary>
        /// Private, so only the two nested classes can derive.
        /// </summary>
        JokerBonusTests(string game, string id, string password)
        {
            m_Game = game;
            m_Id = id;
            m_Password = password;
        }

        PlayerSession Enter()
        {
            var p = new PlayerSession();
            p.LogIn(m_Id, m_Password);
            // The button is the game's name without spaces, e.g. "click GiantJackpot".
            p.Send("click " + m_Game.Replace(" ", ""));
            p.WaitFor("^scene " + m_Game + "$");
            p.WaitFor("^text UIManager/m_BottomMessageBox: Please Bet to Start Game"); // its Start has run
            return p;
        }

        /// <summary>Enters and waits until betting is open for 20 s or more, with no win or bet left over.</summary>
        PlayerSession Ready()
        {
            PlayerSession p = Enter();
            int left = Number(p.WaitFor(Timer + @"\d+$"));
            // A pending win, a digit 1 to 9 after the equals sign in output already seen, is taken
            // first.
            if (p.Saw("WIN-AMOUNT = [1-9]")) Take(p);
            // With under 20 s left, or a bet restored from earlier in this round, the player waits
            // up to 70 s for the next round and takes any win it settles.
            if (left < 20 || p.Saw("Prev Bet Ok"))
            {
                p.WaitFor(Timer + "59$", 70);
                if (Number(p.WaitFor("WIN-AMOUNT = ")) > 0) Take(p);
            }
            return p;
        }

        static void Take(PlayerSession p)
        {
            p.Send("click Take");
            p.WaitFor("m_TotalWinAmount: 0$");
            p.Send("wait 2"); // the balance's count-up
        }

        /// <summary>
        /// The integer at the end of the line, e.g. 42 from "m_TimerText: 42".
        /// </summary>
        static int Number(string line) => int.Parse(Regex.Match(line, @"-?\d+$").Value);

        /// <summary>
        /// The quoted text of one shown object, e.g. 3 from text="3".
        /// </summary>
        static string Text(PlayerSession p, string path) => Regex.Match(p.Show(path), "text=\"(.*)\"").Groups[1].Value;

        /// <summary>
        /// Coins are parsed with the invariant culture because the screen prints them with a dot.
        /// </summary>
        static float Coins(PlayerSession p) => float.Parse(Text(p, "PlayerData/m_Coins"), CultureInfo.InvariantCulture);

        static string[] Clicks(string name, int times) => Enumerable.Repeat("click " + name, times).ToArray();

        /// <summary>
        /// One click on each of Bet0 to Bet9.
        /// </summary>
        static string[] AllNumbers() => Enumerable.Range(0, 10).Select(i => "click Bet" + i).ToArray();

        [Fact]
        public void EnteringShowsBalanceHistoryAndSocketTimerAndLiftsCover()
        {
            using var p = Enter();
            List<string> entered = p.ShowAll(); // the cover is up until a tick has reached the timer text
            // The cover is up exactly while the timer text is still empty.
            Assert.Equal(entered.Contains("show UIManager/m_TimerText text=\"\""), entered.Any(l => l.StartsWith("show ApiHandler/m_NoTouchObject")));
            int first = Number(p.WaitFor(Timer + @"\d+$"));
            int next = Number(p.WaitFor(Timer + @"\d+$"));
            // A countdown by one that wraps from 0 to 59.
            Assert.Equal(first == 0 ? 59 : first - 1, next);
            List<string> screen = p.ShowAll();
            Assert.DoesNotContain(screen, l => l.StartsWith("show ApiHandler/m_NoTouchObject"));
            Assert.True(p.Saw(@"^text PlayerData/m_Coins: \d+\.00$"));
            // Ten single-digit rows in the history strip.
            Assert.Equal(10, screen.Count(l => Regex.IsMatch(l, @"^show History/HistoryItem\(Clone\)/m_HistoryResult text=""\d""$")));
        }

        [Fact]
        public void BettingStakesRefundsCancelsClearsDoublesAndKeepsLimits()
        {
            using var p = Ready();
            float balance = Coins(p);
            // Two clicks with the starting chip give 2, one each.
            p.Send("click Bet3", "click Bet3");
            p.WaitFor("^text Board/Bet3/totalBetPlaced: 2$");
            p.WaitFor("^text UIManager/m_TotalBetPlaced: 2$");
            Assert.Equal(balance - 2, Coins(p));

            // A one-second hold repeats the stake; 3 is only awaited, and the final amount is read
            // below.
            p.Send("hold Bet7 1");
            p.WaitFor("^text Board/Bet7/totalBetPlaced: 3$");
            // A right click takes Bet3's stake off and refunds it, leaving its text empty.
            p.Send("rclick Bet3");
            p.WaitFor("^text Board/Bet3/totalBetPlaced: $");
            int held = int.Parse(Text(p, "Board/Bet7/totalBetPlaced"));
            Assert.Equal(balance - held, Coins(p));

            // Chip10 puts 10 on Bet5, and Cancel takes it off again.
            p.Send("click Chip10", "click Bet5", "click Cancel");
            p.WaitFor("^text Board/Bet5/totalBetPlaced: 10$");
            p.WaitFor("^text Board/Bet5/totalBetPlaced: $");
            // Double doubles what is still staked, which is only Bet7, and takes the same amount
            // again off the balance.
            p.Send("click Double");
            p.WaitFor($"^text Board/Bet7/totalBetPlaced: {2 * held}$");
            Assert.Equal(balance - 2 * held, Coins(p));
            // Clear removes every stake and gives the whole balance back.
            p.Send("click Clear");
            p.WaitFor("^text UIManager/m_TotalBetPlaced: 0$");
            Assert.Equal(balance, Coins(p));

            // 5000 on one number, then one chip more; then the rest of the balance, then one chip more.
            p.Send("click Chip1000");
            // Six 1000 chips on Bet0: five reach 5000, and the sixth is refused.
            p.Send(Clicks("Bet0", 6));
            p.WaitFor("m_BottomMessageBox: Maximum Bet Limit is 5000.$");
            Assert.Equal("5000", Text(p, "Board/Bet0/totalBetPlaced"));
            // rest counts the whole 1000 chips the balance still covers; e.g. 12345 gives
            // (int)7345 / 1000 = 7.
            int rest = (int)(balance - 5000) / 1000;
            // rest + 1 clicks are spread five per number from Bet1 up, so no number goes past 5000
            // and only the last click overdraws. E.g. rest 7 gives Bet1 five times and Bet2 three
            // times.
            p.Send(Enumerable.Range(0, rest + 1).Select(i => "click Bet" + (1 + i / 5)).ToArray());
            p.WaitFor("m_BottomMessageBox: Score Insufficient.$");
            // Only the refused click is missing from the stake.
            Assert.Equal(balance - 5000 - 1000 * rest, Coins(p));
            p.Send("click Clear");
        }

        [Fact]
        public void BetOkAcceptsAndNextRoundsUnacceptedBetIsAcceptedAtTenSeconds()
        {
            using var p = Ready();
            // 4 is under the minimum bet of 5: BET OK leaves betting open; one chip more is accepted.
            p.Send(Clicks("Bet4", 4));
            p.Send("click BetOk");
            p.WaitFor("^text Board/Bet4/totalBetPlaced: 4$");
            // The stake under the minimum stays open for more chips.
            Assert.Contains("interactable=true", p.Show("Board/Bet4"));
            p.Send("click Bet4", "click BetOk");
            p.WaitFor(Accepted);
            p.WaitFor("CreateBet Response: .*\"success\":true");
            Assert.Contains("interactable=false", p.Show("Board/Bet4"));

            // After the round's result, a bet without BET OK is sent when betting closes.
            p.WaitFor(Timer + "59$", 70);
            // Any win of the round is taken, as an untaken win stops the next round at 0.
            if (Number(p.WaitFor("WIN-AMOUNT = ")) > 0) Take(p);
            p.Send(Clicks("Bet4", 5));
            p.WaitFor("^text Board/Bet4/totalBetPlaced: 5$");
            // Waits up to 60 s for 10 s left, when the unconfirmed bet is sent on its own.
            p.WaitFor(Timer + "10$", 60);
            p.WaitFor("Auto Bet Placed");
            p.WaitFor("CreateBet Response: .*\"success\":true");
            Assert.Equal("Your Bet Has Been Accepted.", Text(p, "UIManager/m_BottomMessageBox"));
            Assert.Contains("interactable=false", p.Show("Board/Bet4"));
            Assert.Contains("interactable=false", p.Show("BetOk"));
        }

        [Fact]
        public void RoundResultDropsLostBetsAndReopensBettingOrShowsTheWin()
        {
            using var p = Ready();
            p.Send(Clicks("Bet6", 5));
            p.Send("click BetOk");
            p.WaitFor(Accepted);
            p.WaitFor(Timer + "59$", 70);
            // The round's win, as read from the log.
            int win = Number(p.WaitFor("WIN-AMOUNT = "));
            // The strip is reloaded from /lastresults once the round is settled: its newest entry is this round's draw.
            var draws = JObject.Parse(p.WaitFor("Game History Response: ").Split("Response: ", 2)[1])["data"].Select(d => (string)d["drawno"]);
            List<string> screen = p.ShowAll();
            // The strip's digits, in show order, equal the drawno values in the order the response
            // lists them.
            Assert.Equal(draws, screen.Select(l => Regex.Match(l, @"^show History/HistoryItem\(Clone\)/m_HistoryResult text=""(\d)""$"))
                .Where(m => m.Success).Select(m => m.Groups[1].Value));
            Assert.Contains($"show UIManager/m_TotalWinAmount text=\"{win}\"", screen);
            // A win keeps the bet and offers Take; it is taken so that the round leaves nothing
            // pending.
            if (win > 0)
            {
                Assert.Contains("show Take interactable=true", screen.First(l => l.StartsWith("show Take ")));
                Assert.Contains(screen, l => l.StartsWith("show UIManager/TakeGlow"));
                Take(p);
                return;
            }
            // With no win, the stake is gone and betting is open again.
            Assert.Contains("show Board/Bet6/totalBetPlaced text=\"\"", screen);
            Assert.Contains("show UIManager/m_TotalBetPlaced text=\"0\"", screen);
            Assert.Contains("interactable=true", screen.First(l => l.StartsWith("show Board/Bet6 ")));
            Assert.Contains("interactable=true", screen.First(l => l.StartsWith("show BetOk ")));
        }

        [Fact]
        public void SpaceTakesTheWinCountsBalanceUpAndRebetRestoresTheBet()
        {
            using var p = Ready();
            float balance = Coins(p);
            // One on each of the ten numbers, a stake of 10; whichever number is drawn, the win is
            // 10.
            p.Send(AllNumbers());
            p.Send("click BetOk");
            p.WaitFor(Accepted);
            p.WaitFor(Timer + "59$", 70);
            p.WaitFor("^text UIManager/m_TotalWinAmount: 10$");
            List<string> screen = p.ShowAll();
            Assert.Contains(screen, l => l.StartsWith("show UIManager/TakeGlow"));
            Assert.Contains("interactable=true", screen.First(l => l.StartsWith("show Take ")));

            // Space takes the win, as Take does.
            p.Send("key Space");
            // The count-up starts from the staked balance, passes balance - 9 and ends at balance;
            // e.g. 500 staked down to 490 shows 491.00, then 500.00.
            p.WaitFor(string.Format(CultureInfo.InvariantCulture, "^text PlayerData/m_Coins: {0:F2}$", balance - 9));
            p.WaitFor(string.Format(CultureInfo.InvariantCulture, "^text PlayerData/m_Coins: {0:F2}$", balance));
            // Lets the balance refresh that follows Take land before Rebet takes the stake off it.
            p.Send("wait 3");
            Assert.Contains("interactable=true", p.Show("Board/Bet0"));

            // Rebet puts back the last round's stake of 1 on every number.
            p.Send("click Rebet");
            p.WaitFor("^text UIManager/m_TotalBetPlaced: 10$");
            Assert.Equal("1", Text(p, "Board/Bet9/totalBetPlaced"));
            // Polls until the stake of 10 is off the shown balance.
            PlayerSession.Eventually(() => Coins(p) == balance - 10);
        }

        [Fact]
        public void UntakenWinStopsNextRoundAtZeroUntilTake()
        {
            using var p = Ready();
            p.Send(AllNumbers());
            p.Send("click BetOk");
            p.WaitFor(Accepted);
            p.WaitFor(Timer + "59$", 70);
            p.WaitFor("^text UIManager/m_TotalWinAmount: 10$");
            // With the win untaken, the next round's timer stops at 0, and the message asks for
            // Take.
            p.WaitFor(Timer + "0$", 70);
            p.WaitFor("m_BottomMessageBox: Please Take the Winning Points.$");
            p.Send("wait 2");
            Assert.Equal("0", Text(p, "UIManager/m_TimerText"));

            p.Send("click Take");
            p.WaitFor("^text UIManager/m_TotalWinAmount: 0$");
            // Taking the win restarts the timer within 5 s.
            Assert.NotEqual(0, Number(p.WaitFor(Timer + @"\d+$", 5)));
        }

        [Fact]
        public void ComingBackInTheSameRoundRestoresAcceptedBetsAndBlinksPreviousPin()
        {
            using var p = Ready();
            p.Send(Clicks("Bet2", 5));
            p.Send("click BetOk");
            p.WaitFor(Accepted);
            // Leaves and enters again within the same round.
            p.Send("click Close");
            p.WaitFor("^scene MainMenu$");
            p.Send("click " + m_Game.Replace(" ", ""));
            p.WaitFor("^scene " + m_Game + "$");
            p.WaitFor("Prev Bet Ok");
            p.WaitFor("^text Board/Bet2/totalBetPlaced: 5$");
            p.WaitFor("^text UIManager/m_TotalBetPlaced: 5$");
            Assert.Contains("interactable=false", p.Show("Board/Bet2"));
            // Five screens 0.1 s apart; the red pin need only show on one of them, since it
            // blinks.
            Assert.Contains(Enumerable.Range(0, 5).Select(_ => { p.Send("wait 0.1"); return p.ShowAll(); }).ToList(),
                screen => screen.Any(l => l.StartsWith("show UIManager/RedPin")));
        }

        [Fact]
        public void CloseAndLostConnectionReturnToMainMenu()
        {
            Newtonsoft.Json.Linq.JObject prefs;
            using (var p = Enter())
            {
                p.Send("click Close");
                p.WaitFor("^scene MainMenu$");
                p.WaitFor("^text MainMenuManager/m_bottomMessageBoxTnternet: OK$");
                for (int i = 0; ; i++) // read between the player's writes of the file
                {
                    // p.Prefs can fail to parse while the file is being written. It is read up to
                    // 21 times, 50 ms apart, and the last failure propagates.
                    try { prefs = p.Prefs; break; }
                    catch (Newtonsoft.Json.JsonReaderException) when (i < 20) { System.Threading.Thread.Sleep(50); }
                }
            }
            // A second player starts straight in the game with the saved prefs and OFFLINE=1, and
            // must fall back to the main menu with the notice.
            using var q = new PlayerSession(m_Game, prefs, ("OFFLINE", "1"));
            q.WaitFor("^scene " + m_Game + "$");
            q.WaitFor("^scene MainMenu$");
            q.WaitFor("^text MainMenuManager/m_bottomMessageBoxTnternet: Could Not Connect To Server$");
        }
    }
}
