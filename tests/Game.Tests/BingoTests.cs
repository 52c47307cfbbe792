/*
 * Drives the player as a separate process through text commands (click, hold, key, wait, show) and
 * reads its output lines, while checking the same state straight from the server's HTTP API on
 * port 5055. Session wraps one logged-in PlayerSession and keeps the lines that Show reads past,
 * so a later Wait can still find them. Ready enters the scene and takes any leftover win, so each
 * test starts with nothing pending. Draw stakes, bets and waits for the draw to end, returning the
 * numbers and box wins that later asserts compare with the screen. Lit and Runs work out which
 * glow objects should light from the card layout in s_CardSteps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>The Bingo scene from the player against the server stand-in, as player 10000008.</summary>
    public class BingoTests
    {
        /// <summary>
        /// Server ids of the test player and of the Bingo game, used in the direct queries for
        /// balance, pending win and held bets.
        /// </summary>
        const string User = "6650a1f2c3d4e5f6b0000008", GameId = "6650a1f2c3d4e5f6c0000002";
        static readonly int[] s_CardSteps = { 1, 2, 3, 4, 6, 7 }; // card k holds (a·i mod 25) + 1, as player/Scenes/Bingo.cs lays it out
        /// <summary>
        /// Ten names, Spot1 twice, then Spot2 twice and so on, so Draw stakes 2 on each of the five
        /// spots: 10 in all, the TotalBet and balance figures the tests check.
        /// </summary>
        static readonly string[] s_TwoOnEachSpot = Enumerable.Range(1, 5).SelectMany(k => new[] { $"Spot{k}", $"Spot{k}" }).ToArray();

        [Fact]
        public void EnteringShowsBalancePreviousDrawRestoredBetsAndPendingWin()
        {
            using var s = Ready(out _);
            var d = Draw(s, s_TwoOnEachSpot); // every drawn number lies in a spot, so this wins
            // Read before leaving: on re-entry the scene must show what the server still holds,
            // and this draw wins, so it is above zero.
            int pending = PendingOnServer();
            Assert.True(pending > 0);
            // Leaving and entering again, so everything asserted below is what the scene restores
            // on entry.
            s.Send("click CloseButton");
            s.Wait("^scene MainMenu");
            s.Enter();
            var (win, balance) = Entered(s);
            Assert.Equal(pending, win);
            Assert.Equal((float)Server($"/getbalance?id={User}")["balance"], balance);

            var show = s.Show();
            for (int i = 0; i < 5; i++) Assert.Contains($"text=\"{d.numbers[i]}\"", show[$"NumberAnim/Prev{i + 1}"]);
            // Booster 2 is shown by the Joker object and any other value by the Normal one, both
            // in the previous-draw strip and after a live draw.
            Assert.Equal(d.booster == 2, show.ContainsKey("NumberAnim/PrevJoker"));
            Assert.Equal(d.booster != 2, show.ContainsKey("NumberAnim/PrevNormal"));
            // Exactly the glows of the drawn numbers are active, on all six cards; see Lit.
            Assert.Equal(Lit(d.numbers), show.Keys.Where(k => k.Contains("NumberGlow_")).ToHashSet());
            for (int k = 1; k <= 5; k++) Assert.Contains("text=\"2\"", show[$"Spot{k}/Amount"]);
            Assert.Contains("text=\"10\"", show["TotalBet"]);
            Assert.Contains($"text=\"{pending}\"", show["TotalWin"]);
            Assert.Contains("Congratulations!!! You Win.", show["Message"]);
            // With a win pending, Take is open while Bet and the spots stay shut.
            Assert.Contains("interactable=true", show["TakeButton"]);
            Assert.Contains("interactable=false", show["BetButton"]);
            Assert.Contains("interactable=false", show["Spot1"]);
            // The title is written one letter at a time, and each step must appear within 6 s of
            // the one before.
            foreach (string step in new[] { "B", "Bi", "Bin", "Bing", "Bingo" }) s.Wait($"^text BingoTextAnimator/Title: {step}$", 6);
        }

        [Fact]
        public void ClicksAndHoldAddStakeAndTheSpotLimitShowsTheMessage()
        {
            using var s = Ready(out float balance);
            // Two clicks give 2, so each click adds one.
            s.Send("click Spot1", "click Spot1");
            s.Wait("^text TotalBet: 2$");
            // A 0.6 s hold keeps adding stake; the test only asks for between 3 and 13, not an
            // exact count.
            s.Send("hold Spot2 0.6");
            var show = s.Show();
            int held = Int(show["Spot2/Amount"]);
            Assert.InRange(held, 3, 13);
            Assert.Contains("text=\"2\"", show["Spot1/Amount"]);
            Assert.Contains($"text=\"{2 + held}\"", show["TotalBet"]);
            // The stake comes off the shown balance at once, before any bet is sent, and is
            // printed with two decimals.
            Assert.Contains($"text=\"{balance - 2 - held:F2}\"", show["TopBar/Balance"]);

            // 1001 clicks of one each: Spot3 stops at 1000, and the click past that brings up the
            // limit message, whose text names 5000.
            s.Send(Enumerable.Repeat("click Spot3", 1001).ToArray());
            s.Wait("^text Message: Maximum Bet Limit is 5000.$");
            Assert.Contains("text=\"1000\"", s.Show()["Spot3/Amount"]);
            // The limit message gives way to the bet prompt again within 4 s.
            s.Wait("^text Message: Please Bet to Start Game . Minimum Bet -1$", 4);
        }

        [Fact]
        public void BetIsAcceptedAndTheDrawStopsOneByOneAndLightsEveryCard()
        {
            using var s = Ready(out _);
            // A single stake of one on Spot1; the server's held data for that spot is checked
            // against it below.
            s.Send("click Spot1", "click BetButton");
            s.Wait("^text Message: Your Bet Has Been Accepted.$");
            var (numbers, booster) = DrawResult(s);
            var counts = new List<int>();
            var sprites = new HashSet<string>();
            // Samples the screen every 0.12 s until five drawn numbers show. Each sample records
            // how many slots hold a number and which sprite Slot1 shows.
            for (Dictionary<string, string> show = null; counts.LastOrDefault() < 5; s.Send("wait 0.12"))
            {
                show = s.Show();
                Assert.Contains("interactable=false", show["Spot1"]);
                Assert.Contains("interactable=false", show["BetButton"]);
                counts.Add(show.Keys.Count(k => Regex.IsMatch(k, @"^NumberAnim/Slot\d/Number$")));
                // Slot6, the booster, appears only once all five numbers are in.
                if (counts[^1] < 5) Assert.DoesNotContain(show.Keys, k => k.StartsWith("NumberAnim/Slot6/"));
                // Collected so the test can require at least two different Ball sprites among the
                // samples.
                sprites.Add(Regex.Match(show["NumberAnim/Slot1"], "sprite=(\\S+)").Groups[1].Value);
            }
            // Counts never go down, and at least two different partial counts between 1 and 4 must
            // be seen, so the numbers stop one by one rather than all together.
            Assert.Equal(counts.OrderBy(c => c), counts);
            Assert.True(counts.Where(c => c > 0 && c < 5).Distinct().Count() >= 2, string.Join(",", counts));
            Assert.True(sprites.Count(x => x.StartsWith("Ball")) >= 2, string.Join(",", sprites));

            // One of these two lines ends the draw, depending on whether any box won.
            s.Wait("All boxes finished countdown|ApplyBoxesWin called but no boxesWin data");
            var end = s.Show();
            for (int i = 0; i < 5; i++) Assert.Contains($"text=\"{numbers[i]}\"", end[$"NumberAnim/Slot{i + 1}/Number"]);
            Assert.Equal(booster == 2, end.ContainsKey("NumberAnim/Slot6/Joker"));
            Assert.Equal(booster != 2, end.ContainsKey("NumberAnim/Slot6/Normal"));
            Assert.Equal(Lit(numbers), end.Keys.Where(k => k.Contains("NumberGlow_")).ToHashSet());
            // Held data under key "1": its sumDrawQty values must add up to 1, the single stake.
            // The first record's resultDrawno must be the drawn numbers joined with "-", e.g.
            // "3-7-12-18-25".
            var held = (JArray)Server($"/bingopreviousdata?userId={User}&gameId={GameId}")["data"]["1"];
            Assert.Equal(1.0, held.Sum(e => (double)e["sumDrawQty"]), 6);
            Assert.Equal(string.Join("-", numbers), (string)held[0]["resultDrawno"]);

            // A straight run of three or more drawn numbers on a card blinks; draw again until one comes.
            for (int i = 0; Runs(numbers).Count == 0; i++)
            {
                // Gives up after eight further draws without a run.
                Assert.True(i < 8, "no run of drawn numbers in 8 draws");
                // A pending win keeps betting shut until Take, so it is taken before the next
                // draw.
                if (PendingOnServer() > 0) Take(s);
                numbers = Draw(s, "Spot1").numbers;
            }
            var seen = new Dictionary<string, HashSet<string>>();
            // Five samples 0.2 s apart, collecting every sprite each active glow showed; a
            // blinking glow shows both glowSprite and defaultSprite.
            for (int i = 0; i < 5; i++, s.Send("wait 0.2"))
                foreach (var (path, line) in s.Show().Where(e => e.Key.Contains("NumberGlow_")))
                    (seen.TryGetValue(path, out var set) ? set : seen[path] = new HashSet<string>()).Add(Regex.Match(line, "sprite=(\\S+)").Groups[1].Value);
            // Exactly the glows in runs showed glowSprite, and each of them also showed
            // defaultSprite, so they blink rather than stay lit.
            Assert.Equal(Runs(numbers), seen.Where(e => e.Value.Contains("glowSprite")).Select(e => e.Key).ToHashSet());
            Assert.All(Runs(numbers), r => Assert.Contains("defaultSprite", seen[r]));
        }

        [Fact]
        public void BoxWinsShowTheirAmountsCountIntoTheTotalAndLightTakeBigSmall()
        {
            using var s = Ready(out _);
            var d = Draw(s, s_TwoOnEachSpot);
            // Total of the box wins the server reported in StartResult.
            int sum = d.boxes.Sum(b => (int)b["winAmount"]);
            // Saw checks output already read, so each box's label must have shown its amount
            // during the draw.
            foreach (var b in d.boxes) Assert.True(s.P.Saw($"^text Box{b["boxName"]}: {b["winAmount"]}$"));
            s.Wait("^text Message: Congratulations!!! You Win.$", 2);
            s.Wait("^text Message: PRESS 'BIG', 'SMALL OR 'TAKE' BUTTON$", 3);
            var show = s.Show();
            Assert.Contains($"text=\"{sum}\"", show["TotalWin"]);
            foreach (string b in new[] { "TakeButton", "BigButton", "SmallButton" })
            {
                Assert.Contains("interactable=true", show[b]);
                Assert.True(show.ContainsKey(b + "/Glow"));
            }
            Assert.Contains("interactable=false", show["BetButton"]);
            // The server holds the same amount as the pending win.
            Assert.Equal(sum, PendingOnServer());

            // A larger win counts at its tier's speed, not one a frame: 200 on each spot wins 160 or more a box.
            Take(s);
            // 200 one-unit clicks on each spot, 1000 in all, then Bet.
            s.Send(Enumerable.Range(1, 5).SelectMany(k => Enumerable.Repeat($"click Spot{k}", 200)).Append("click BetButton").ToArray());
            int big = ((JArray)JObject.Parse(s.Wait("StartResult Response: ").Split("Response: ")[1])["boxesWin"]).Sum(b => (int)b["winAmount"]);
            // Timing starts at the first box's animation line; big is the sum of the box wins from
            // StartResult.
            s.Wait(@"\[AnimateAll\] Box 0 ");
            DateTime counting = DateTime.UtcNow;
            s.Wait("All boxes finished countdown", 40);
            // The count must finish in under big/100 seconds; a win of 800 must count in under 8
            // s.
            Assert.InRange((DateTime.UtcNow - counting).TotalSeconds, 0, big / 100.0);
        }

        [Fact]
        public void WithoutABoxWinBettingReopens()
        {
            using var s = Ready(out _);
            JArray boxes = null;
            // boxes starts null, so the first pass always draws. It then draws again, up to ten
            // times in all, until a draw has no box win.
            for (int i = 0; i < 10 && boxes?.Count != 0; i++)
            {
                // The previous draw won, so its win is taken first to reopen betting.
                if (boxes != null) Take(s);
                boxes = Draw(s, "Spot1").boxes;
            }
            Assert.Empty(boxes);
            var show = s.Show();
            Assert.Contains("interactable=true", show["BetButton"]);
            Assert.Contains("interactable=true", show["Spot1"]);
            Assert.Contains("interactable=false", show["TakeButton"]);
            Assert.Contains("interactable=false", show["BigButton"]);
            Assert.Contains("text=\"0\"", show["TotalWin"]);
            Assert.Equal(0, PendingOnServer());
        }

        [Fact]
        public void TakeCountsTheWinDownAndTheServerCreditsTheBalance()
        {
            using var s = Ready(out float balance);
            int sum = Draw(s, s_TwoOnEachSpot).boxes.Sum(b => (int)b["winAmount"]);
            s.Send("click TakeButton");
            var wins = new List<int>();
            var shown = new List<float>();
            // Stays -1 until the SetTake response gives the credited balance.
            int credited = -1;
            // Reads output until the win text has counted down to 0, at least two balance texts
            // have been seen and the last of them equals the credited balance. LastOrDefault(-1)
            // keeps an empty list from passing as 0.
            while (wins.LastOrDefault(-1) != 0 || shown.Count < 2 || shown[^1] != credited)
            {
                string l = s.Wait("^text (TotalWin|TopBar/Balance): |SetTake Response: ");
                if (l.Contains("SetTake")) credited = (int)JObject.Parse(l.Split("Response: ")[1])["updatedBalance"];
                else if (l.Contains("TotalWin")) wins.Add(Int(l));
                else shown.Add(float.Parse(l.Split(": ")[1]));
            }
            // Credited is the balance before the draw, less the stake of 10, plus the win; e.g.
            // 500 - 10 + 24 = 514.
            Assert.Equal(balance - 10 + sum, credited);
            // The win text only counts down.
            Assert.Equal(wins.OrderByDescending(w => w), wins);
            Assert.Equal(shown.Skip(1).OrderBy(b => b), shown.Skip(1)); // written once, then counted up to it
            // The count-up starts below the credited figure rather than jumping to it.
            Assert.True(shown[1] < credited);
            Assert.Equal(0, PendingOnServer());
            Assert.Equal(credited, (int)Server($"/getbalance?id={User}")["balance"]);
            var show = s.Show();
            Assert.Contains("interactable=false", show["TakeButton"]);
            Assert.Contains("interactable=true", show["Spot1"]);
        }

        [Fact]
        public void BigSmallDoublesOrLosesTheWinOnTheServerAndMovesAHeart()
        {
            // CurrentWinCount is the saved heart count; starting at 2 leaves room both to lose one
            // and to gain up to 5.
            using var s = Ready(out _, new JObject { ["CurrentWinCount"] = 2 });
            int win = Draw(s, s_TwoOnEachSpot).boxes.Sum(b => (int)b["winAmount"]);
            int hearts = 2;
            bool lost = false;
            // Alternates Big and Small for up to 20 presses and stops at the first loss.
            for (int i = 0; i < 20 && !lost; i++)
            {
                string side = i % 2 == 0 ? "Big" : "Small";
                s.Send($"click {side}Button");
                // The press counter on screen reads 114 on the first press and one more on each
                // later press.
                Assert.Equal(114 + i, Int(s.Wait("^text CardReveal/PressCount: ")));
                Match m = Regex.Match(s.Wait("card shown. You"), "(Big|Small) card shown. You (Win|Lose)!");
                lost = m.Groups[2].Value == "Lose";
                // A press loses exactly when the card shown is not the side pressed.
                Assert.Equal(lost, m.Groups[1].Value != side);
                // The expected win doubles on each win and drops to 0 on a loss; e.g. 24, 48, 96,
                // then 0.
                win = lost ? 0 : win * 2;
                // The UpdateUserWinAmount response must carry that same figure.
                Assert.Equal(win, (int)JObject.Parse(s.Wait("UpdateUserWinAmount Response: ").Split("Response: ")[1])["winamount"]);
                var show = s.Show();
                Assert.Contains($"sprite={m.Groups[1].Value}Card", show["CardReveal/Card"]);
                Assert.Contains($"text=\"{win}\"", show["TotalWin"]);
                Assert.Equal(win, PendingOnServer());
                // Hearts go down by one on a loss and up by one on a win, up to 5, as read from
                // the saved prefs; e.g. 2, 3, 4, then 3.
                Assert.Equal(hearts = lost ? hearts - 1 : Math.Min(hearts + 1, 5), (int)s.P.Prefs["CurrentWinCount"]);
                if (lost) Assert.Contains("interactable=false", show["TakeButton"]);
                // After 1.1 s the card is back face down.
                s.Send("wait 1.1");
                var reset = s.Show();
                Assert.Contains("sprite=CardBack", reset["CardReveal/Card"]);
                // Betting reopens after a loss; a win stays pending, with betting shut, until Take.
                Assert.All(new[] { "BetButton", "Spot1" }, k => Assert.Equal(lost, reset[k].Contains("interactable=true")));
            }
            Assert.True(lost);
        }

        [Fact]
        public void TimerTextCountsDownTheBingoClock()
        {
            using var s = new Session();
            s.Enter();
            // Allows up to 10 s for the first tick, then 3 s for the next.
            int first = Int(s.Wait(@"^text Timer: \d+$", 10));
            int next = Int(s.Wait(@"^text Timer: \d+$", 3));
            // The timer counts down by one, or wraps from 0 to 59, a difference of -59.
            Assert.Contains(first - next, new[] { 1, -59 });
            var mmss = ((string)Server($"/gettimer?gameId={GameId}")["time"]).Split(':');
            // Server time "mm:ss" in seconds; e.g. "01:05" gives 65.
            int server = int.Parse(mmss[0]) * 60 + int.Parse(mmss[1]);
            // The shown seconds match the server's within one second, modulo a minute: shown 0
            // against server 59 gives (0 - 59 + 60) % 60 = 1.
            Assert.Contains((next - server + 60) % 60, new[] { 0, 1, 59 });
        }

        [Fact]
        public void CloseAndEscapeReturnToTheMainMenu()
        {
            using var s = new Session();
            s.Enter();
            s.Send("click CloseButton");
            s.Wait("^scene MainMenu");
            s.Enter();
            s.Send("key Escape");
            s.Wait("^scene MainMenu");
            // After a normal exit, the main menu's connection message reads OK.
            s.Wait("^text MainMenuManager/m_bottomMessageBoxTnternet: OK$", 3);
        }

        [Fact]
        public void OfflineTheGameReturnsToTheMainMenuWithTheNotice()
        {
            // Starts the player straight in Bingo with LocationChecked set and the pair OFFLINE=1
            // passed in. The scene must fall back to the main menu within 3 s and show the
            // connection notice.
            using var p = new PlayerSession("Bingo", new JObject { ["LocationChecked"] = 1 }, ("OFFLINE", "1"));
            p.WaitFor("^scene Bingo");
            p.WaitFor("^scene MainMenu", 3);
            p.WaitFor("^text MainMenuManager/m_bottomMessageBoxTnternet: Could Not Connect To Server$", 3);
        }

        // ---- helpers ----

        /// <summary>A logged-in player on the main menu; keeps the output lines that `show` passes over.</summary>
        sealed class Session : IDisposable
        {
            public readonly PlayerSession P;
            /// <summary>
            /// Lines that Show read which were not show lines; Wait looks here before reading new
            /// output.
            /// </summary>
            readonly List<string> m_Held = new List<string>();

            /// <summary>
            /// Each Session starts a fresh player in the Login scene and logs in as player
            /// 10000008.
            /// </summary>
            public Session(JObject prefs = null)
            {
                P = new PlayerSession("Login", prefs);
                P.LogIn("10000008", "pass1008");
            }

            public void Send(params string[] commands) => P.Send(commands);

            public void Enter()
            {
                Send("click Bingo");
                Wait("^scene Bingo");
            }

            /// <summary>
            /// Looks in the held lines first. A match is returned, and it and every earlier held
            /// line are dropped, so order is kept. With no match, all held lines are dropped and
            /// the wait goes to the player for up to seconds.
            /// </summary>
            public string Wait(string pattern, double seconds = 20)
            {
                int i = m_Held.FindIndex(l => Regex.IsMatch(l, pattern));
                if (i < 0) { m_Held.Clear(); return P.WaitFor(pattern, seconds); }
                string line = m_Held[i];
                m_Held.RemoveRange(0, i + 1);
                return line;
            }

            /// <summary>One `show`: every active object's line, by path.</summary>
            public Dictionary<string, string> Show()
            {
                Send("show");
                var lines = new Dictionary<string, string>();
                // "show EventSystem" is taken as the last line of a show. Each show line is keyed
                // by the path after "show ", up to the first space, e.g. "show Spot1
                // interactable=true" under "Spot1".
                for (string l = ""; l != "show EventSystem";)
                    if ((l = P.WaitFor("")).StartsWith("show ")) lines[l.Substring(5).Split(' ')[0]] = l;
                    else m_Held.Add(l);
                return lines;
            }

            public void Dispose() => P.Dispose();
        }

        /// <summary>In the Bingo scene with no pending win, and the balance shown.</summary>
        static Session Ready(out float balance, JObject prefs = null)
        {
            var s = new Session(prefs);
            s.Enter();
            (int win, balance) = Entered(s);
            // A win left from an earlier run is taken, and the balance becomes the server's
            // credited figure.
            if (win > 0) balance = Take(s);
            return s;
        }

        /// <summary>Waits for the scene's entry requests; returns the pending win and the balance shown.</summary>
        static (int win, float balance) Entered(Session s)
        {
            // Three lines the entry produces, in any order: the pending win, one of three
            // previous-bet lines and the balance text.
            var patterns = new List<string> { @"WIN-AMOUNT = \d+", "Previous bet data|ELSE $|NO DATA", "^text TopBar/Balance: " };
            var found = new string[3];
            while (found.Contains(null))
            {
                // Each pass waits only for the patterns not yet found, joined as one alternation.
                // It files the line under the first pattern that line matches.
                string line = s.Wait(string.Join("|", patterns.Where((_, i) => found[i] == null).Select(x => $"(?:{x})")));
                found[patterns.FindIndex(x => Regex.IsMatch(line, x))] = line;
            }
            // The win is the number ending its line; the balance is the text after ": ".
            return (Int(found[0]), float.Parse(found[2].Split(": ")[1]));
        }

        /// <summary>Takes the pending win; returns the server's balance once the count-up has ended.</summary>
        static int Take(Session s)
        {
            s.Send("click TakeButton");
            // The SetTake response carries the credited balance.
            int balance = (int)JObject.Parse(s.Wait("SetTake Response: ").Split("Response: ")[1])["updatedBalance"];
            // The balance text shows that figure twice: written once, then reached again by the
            // count-up. Wait drops each matched line, so the second call needs a new occurrence.
            s.Wait($"^text TopBar/Balance: {balance}.00$");
            s.Wait($"^text TopBar/Balance: {balance}.00$");
            return balance;
        }

        static (int[] numbers, int booster) DrawResult(Session s)
        {
            // Parses a log line such as "drawresults: 3, 7, 12, 18, 25 | ... Booster: 2" into [3,
            // 7, 12, 18, 25] and 2.
            Match m = Regex.Match(s.Wait("drawresults: .* Booster: "), @"drawresults: (.*) \| .* Booster: (\d)");
            return (m.Groups[1].Value.Split(", ").Select(int.Parse).ToArray(), int.Parse(m.Groups[2].Value));
        }

        /// <summary>Stakes the clicks, bets and waits for the end of the draw.</summary>
        static (int[] numbers, int booster, JArray boxes) Draw(Session s, params string[] clicks)
        {
            s.Send(clicks.Select(c => "click " + c).Append("click BetButton").ToArray());
            // boxesWin from the StartResult JSON; it is empty when no box won.
            var boxes = (JArray)JObject.Parse(s.Wait("StartResult Response: ").Split("Response: ")[1])["boxesWin"];
            var (numbers, booster) = DrawResult(s);
            // Which line closes the draw depends on whether any box won.
            s.Wait(boxes.Count > 0 ? "All boxes finished countdown" : "ApplyBoxesWin called but no boxesWin data");
            return (numbers, booster, boxes);
        }

        /// <summary>
        /// The integer that ends the line, with an optional closing quote, so "text TotalWin: 24"
        /// and a show line ending text="24" both give 24.
        /// </summary>
        static int Int(string line) => int.Parse(Regex.Match(line, @"(-?\d+)""?$").Groups[1].Value);

        /// <summary>
        /// A blocking GET on the server's app API, parsed as a JSON object.
        /// </summary>
        static JObject Server(string path) => JObject.Parse(new HttpClient().GetStringAsync("http://127.0.0.1:5055/api/app" + path).Result);

        /// <summary>
        /// The win the server still holds for this player in Bingo.
        /// </summary>
        static int PendingOnServer() => (int)Server($"/win?id={User}&gameId={GameId}")["winamount"];

        /// <summary>The glow of each drawn number on each of the six cards.</summary>
        static HashSet<string> Lit(int[] drawn) =>
            Enumerable.Range(1, 6).SelectMany(k => drawn.Select(n => $"Card{k}/NumberGlow_{n}_G{k}")).ToHashSet();

        /// <summary>The glows that blink: every straight run of three or more drawn numbers on a card.</summary>
        static HashSet<string> Runs(int[] drawn)
        {
            var set = new HashSet<string>();
            (int dr, int dc)[] dirs = { (0, 1), (1, 0), (1, 1), (1, -1) };
            // Tries every card, every cell as a start and four directions: along a row, down a
            // column and both diagonals. Runs longer than three are covered as overlapping
            // triples.
            for (int k = 0; k < 6; k++)
                for (int r = 0; r < 5; r++)
                    for (int c = 0; c < 5; c++)
                        foreach (var (dr, dc) in dirs)
                        {
                            var cells = Enumerable.Range(0, 3).Select(i => (r: r + i * dr, c: c + i * dc)).ToList();
                            // Skips triples that leave the 5×5 grid; rows only grow, so only the
                            // bottom and the two sides need checking.
                            if (cells.Any(x => x.r > 4 || x.c < 0 || x.c > 4)) continue;
                            // A cell's number is a·(5r+c) mod 25 + 1. No step in s_CardSteps is a
                            // multiple of 5, so each card holds 1 to 25 once. E.g. card 2 (a = 2),
                            // row 0, columns 0 to 2 gives 1, 3, 5.
                            var nums = cells.Select(x => s_CardSteps[k] * (x.r * 5 + x.c) % 25 + 1).ToList();
                            // When all three numbers were drawn, their glows join the set.
                            if (nums.All(drawn.Contains))
                                foreach (int n in nums) set.Add($"Card{k + 1}/NumberGlow_{n}_G{k + 1}");
                        }
            return set;
        }
    }
}
