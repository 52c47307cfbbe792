/*
 * Drives the player's main menu through PlayerSession and also calls the same local server over
 * HTTP. Each test can create transfers directly on the server and then compare what the menu lists
 * against what the server returns. ServerTransfer creates pending entries, and WaitForLists waits
 * until the menu has handled both list answers. ShownRows parses `show` output into
 * "user|amount|status" rows per list, the same form ServerRows builds from the server's JSON.
 * Server state persists across tests, so the assertions check the last row or equality with the
 * server's own list, not fixed counts.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>The main menu's points transfer and its receivables and transferables lists.</summary>
    public class PointsTests
    {
        /// <summary>
        /// Same host and port that PlayerSession probes to decide whether the server is already
        /// listening.
        /// </summary>
        const string Api = "http://127.0.0.1:5055/api/app";
        /// <summary>
        /// Server-side ids of the accounts that log in as 10000003, 10000004 and 10000005. The API
        /// takes these ids, while transfers address receivers by username.
        /// </summary>
        const string Id3 = "6650a1f2c3d4e5f6b0000003", Id4 = "6650a1f2c3d4e5f6b0000004", Id5 = "6650a1f2c3d4e5f6b0000005";
        /// <summary>
        /// One client shared by every test; the helpers block on .Result, so each of them is
        /// synchronous.
        /// </summary>
        static readonly HttpClient s_Http = new HttpClient();

        /// <summary>
        /// An answer that is not a JSON object makes JObject.Parse throw, which fails the test at
        /// once.
        /// </summary>
        static JObject Get(string path) => JObject.Parse(s_Http.GetStringAsync(Api + path).Result);

        static void ServerTransfer(string userId, string receiverId, int amount)
        {
            // Posts a transfer straight to the server, without the player, so a test can set up
            // pending entries it later expects to see listed.
            string body = new JObject { ["userId"] = userId, ["receiverId"] = receiverId, ["amount"] = amount }.ToString();
            var answer = s_Http.PostAsync(Api + "/transferpoints", new StringContent(body, Encoding.UTF8, "application/json")).Result;
            // A refused setup transfer fails here, rather than later as a confusing mismatch in
            // the shown rows.
            Assert.True((bool)JObject.Parse(answer.Content.ReadAsStringAsync().Result)["success"]);
        }

        /// <summary>The server's list as the rows should show it: other user, amount, "P" for pending.</summary>
        static List<string> ServerRows(string path, string userId) =>
            ((JArray)Get(path + "?id=" + userId)["data"]).Select(t => $"{t["username"]}|{t["amount"]}|{((string)t["status"] == "pending" ? "P" : (string)t["status"])}").ToList();

        /// <summary>Waits until both list answers have been handled.</summary>
        static void WaitForLists(PlayerSession p)
        {
            // The two list answers may be logged in either order, so the same pattern is awaited
            // twice. Each WaitFor resumes after the line it last matched, so the two calls need
            // two separate log lines.
            p.WaitFor("^log: (Receivables|Transferables): ");
            p.WaitFor("^log: (Receivables|Transferables): ");
        }

        /// <summary>The rows shown under each list parent ("Receivables", "Transferables"), from `show`.</summary>
        static Dictionary<string, List<string>> ShownRows(PlayerSession p)
        {
            // No object is named EndOfShow, so the click makes the player print a warning after
            // the `show` output. The loop below stops at that warning instead of a `shown` line.
            p.Send("show", "click EndOfShow");
            // Both keys exist from the start, so an empty list comes back as an empty list rather
            // than a missing key.
            var rows = new Dictionary<string, List<string>> { ["Receivables"] = new List<string>(), ["Transferables"] = new List<string>() };
            // Holds one row's cell texts until its Status cell completes the row.
            var cells = new List<string>();
            string line;
            bool onMenu = false;
            while (!(line = p.WaitFor(@"^(show PointsManager/|warning: no active object EndOfShow)")).StartsWith("warning"))
            {
                // The Receivables parent line proves the lists are active, which the assertion
                // below needs even when both lists have no rows.
                onMenu |= line == "show PointsManager/Receivables";
                // For example, `show PointsManager/Receivables/PointsRow(Clone)/Amount text="3"`
                // gives list Receivables, cell Amount and value 3.
                Match m = Regex.Match(line, @"^show PointsManager/(\w+)/PointsRow\(Clone\)/(Username|Amount|Status) text=""(.*)""$");
                if (!m.Success) continue;
                cells.Add(m.Groups[3].Value);
                // Cells are expected in the order Username, Amount, Status, and Status ends the
                // row. The cells then join to, for example, "SELSAVIO10000004|3|P".
                if (m.Groups[2].Value == "Status") { rows[m.Groups[1].Value].Add(string.Join("|", cells)); cells.Clear(); }
            }
            Assert.True(onMenu, "the lists' parent is not shown");
            return rows;
        }

        /// <summary>
        /// Waits for the next printed balance, not the current value. For example, "...UserBalance:
        /// 12.50" splits to "12.50", which is parsed with the invariant culture so a comma-decimal
        /// locale cannot change it.
        /// </summary>
        static float Balance(PlayerSession p) =>
            float.Parse(p.WaitFor(@"^text MainMenuManager/UserBalance: ").Split(": ")[1], CultureInfo.InvariantCulture);

        [Fact]
        public void ListsShowEveryEntryWhenTheMenuOpensAndAgainWhenThePanelCloses()
        {
            using var p = new PlayerSession();
            // A transfer from 4 to 5 is a receivable for 5, and one from 5 to 4 is a transferable
            // for 5.
            ServerTransfer(Id4, "SELSAVIO10000005", 3);
            ServerTransfer(Id5, "SELSAVIO10000004", 2);
            p.LogIn("10000005", "pass1005");
            WaitForLists(p);
            var rows = ShownRows(p);
            Assert.Contains("SELSAVIO10000004|3|P", rows["Receivables"]);
            Assert.Contains("SELSAVIO10000004|2|P", rows["Transferables"]);
            // Equality with the server's list checks the order and that no entry is missing or
            // shown twice.
            Assert.Equal(ServerRows("/getreceivables", Id5), rows["Receivables"]);
            Assert.Equal(ServerRows("/gettransferables", Id5), rows["Transferables"]);

            // A transfer that arrives while the menu is open shows once the panel closes; the old rows are replaced, not doubled.
            ServerTransfer(Id4, "SELSAVIO10000005", 4);
            // Closing the transfer panel makes the menu fetch both lists again. The wait lets the
            // panel open before the close click.
            p.Send("click PointTransferButton", "wait 0.5", "click CloseTransferPointsButton");
            WaitForLists(p);
            rows = ShownRows(p);
            // The newest entry is the last row, so the transfer just made must come last.
            Assert.Equal("SELSAVIO10000004|4|P", rows["Receivables"].Last());
            Assert.Equal(ServerRows("/getreceivables", Id5), rows["Receivables"]);
            Assert.Equal(ServerRows("/gettransferables", Id5), rows["Transferables"]);
        }

        [Fact]
        public void TransferShowsTheMessageLowersTheBalanceAndListsTheRowForSenderAndReceiver()
        {
            using var sender = new PlayerSession();
            sender.LogIn("10000004", "pass1004");
            // The first balance the menu prints after login.
            float balance = Balance(sender);
            WaitForLists(sender);
            int before = ShownRows(sender)["Transferables"].Count;

            // The typed id is trimmed and a decimal amount is sent as typed.
            sender.Send("click PointTransferButton", "wait 0.5", "type ReceiverIdInput  10000005 ", "type AmountInput 7.5", "click TransferPointsButton");
            // The message must name the receiver by the username the server resolved from the
            // typed id.
            sender.WaitFor(@"^text PointsTransfer/m_MessageText: 7\.5 points sent to SELSAVIO10000005$");
            // Balance waits for the next printed balance, which follows the transfer, so the drop
            // is checked exactly; 7.5 is exact in a float.
            Assert.Equal(balance - 7.5f, Balance(sender));
            sender.Send("click CloseTransferPointsButton");
            WaitForLists(sender);
            var sent = ShownRows(sender)["Transferables"];
            Assert.Equal(before + 1, sent.Count);
            Assert.Equal("SELSAVIO10000005|7.5|P", sent.Last());

            using var receiver = new PlayerSession();
            receiver.LogIn("10000005", "pass1005");
            WaitForLists(receiver);
            // A new session for the receiver must see the same entry from the other side.
            Assert.Equal("SELSAVIO10000004|7.5|P", ShownRows(receiver)["Receivables"].Last());
        }

        [Fact]
        public void RefusedTransfersShowTheServersMessageAndMoveNoBalance()
        {
            using var p = new PlayerSession();
            p.LogIn("10000003", "pass1003");
            float balance = Balance(p);
            // The receiver's balance is taken from the server before any attempt, to prove
            // afterwards that it did not move.
            float receiverBalance = (float)Get("/getbalance?id=" + Id4)["balance"];
            p.Send("click PointTransferButton", "wait 0.5");
            // One above the balance, in invariant form, so the server answers "Insufficient
            // balance". For example, a balance of 20 gives "21".
            string above = (balance + 1).ToString(CultureInfo.InvariantCulture);
            // Consecutive messages differ, so each one is a change of the shown text.
            foreach (var (receiver, amount, message) in new[]
            {
                ("99999999", "10", "Receiver not found"),
                ("10000004", "", "Amount must be greater than 0"),
                ("10000004", above, "Insufficient balance"),
                ("10000004", "0", "Amount must be greater than 0"),
            })
            {
                p.Send($"type ReceiverIdInput {receiver}", $"type AmountInput {amount}", "click TransferPointsButton");
                // Each refusal must appear both as the shown message and as an error log line.
                p.WaitFor("^text PointsTransfer/m_MessageText: " + message + "$");
                p.WaitFor("^error: Transfer failed: " + message + "$");
            }
            Assert.Equal(balance, (float)Get("/getbalance?id=" + Id3)["balance"]);
            Assert.Equal(receiverBalance, (float)Get("/getbalance?id=" + Id4)["balance"]);
            // The negative lookahead matches any balance line other than the starting balance
            // formatted with two decimals. So the test fails if the shown balance ever changed.
            Assert.False(p.Saw(@"^text MainMenuManager/UserBalance: (?!" + Regex.Escape(balance.ToString("F2", CultureInfo.InvariantCulture)) + "$)"));
        }

        [Fact]
        public void LogoutClearsTheLists()
        {
            using var p = new PlayerSession();
            ServerTransfer(Id4, "SELSAVIO10000005", 1);
            ServerTransfer(Id5, "SELSAVIO10000004", 1);
            p.LogIn("10000005", "pass1005");
            WaitForLists(p);
            var rows = ShownRows(p);
            Assert.NotEmpty(rows["Receivables"]);
            Assert.NotEmpty(rows["Transferables"]);

            // Still on the menu (the scene changes after the logout request and a 0.5 s delay), with both lists empty.
            p.Send("click LogoutButton", "wait 0.1");
            // ShownRows also asserts that the lists' parent is still shown, so the menu is still
            // open while both lists are already empty.
            rows = ShownRows(p);
            Assert.Empty(rows["Receivables"]);
            Assert.Empty(rows["Transferables"]);
            // The scene change to Login follows the logout.
            p.WaitFor("^scene Login");
        }
    }
}
