/*
 * Keeps the player's stakes for the current round and the copies needed to submit and repeat them.
 * BetAmount squares add chips through AddBets, which merges them into one entry per square.
 * BetManager itself refunds, clears, doubles or cancels stakes while keeping each square's
 * betAmount and label in step. CheckPlayerPlacedBets turns the stakes into draw numbers and
 * quantities for ApiHandler.CreateBet and saves a copy for Rebet. Update maps number keys to the
 * first ten squares.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace TitliSorat
{
    /// <summary>
    /// One stake: the square and the amount placed on it.
    /// </summary>
    [System.Serializable]
    public class BetData
    {
        public BetAmount bet;
        public float amount;
    }
    public class BetManager : MonoBehaviour
    {
        /// <summary>
        /// Chip value that each press adds. It starts at 1 in Awake and is changed by
        /// SetCurrentBet.
        /// </summary>
        public float currentBetAmount;
        /// <summary>
        /// Stakes of the round being built now; GetTotalBetAmount sums these.
        /// </summary>
        public List<BetData> playerBets = new List<BetData>();
        /// <summary>
        /// Working copy filled while bets are submitted and cleared again afterwards.
        /// </summary>
        public List<BetData> playerPlacedBets = new List<BetData>();
        /// <summary>
        /// Copy of the last submitted bets, read by Rebet.
        /// </summary>
        public List<BetData> playerRebetsBets = new List<BetData>();
        private GameObject lastSelectedButton;
        private BetAmount lastSelectedBet;
        public GameObject DefaultLastSelectedGlow;
        [Header("Keyboard Bet Mapping")]
        public List<BetAmount> allBetButtons;
        private Dictionary<KeyCode, BetAmount> keyToBetMap = new Dictionary<KeyCode, BetAmount>();
        public static BetManager Instance { get; private set; }

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
                return;
            }

            currentBetAmount = 1;
            // Starting from the default glow object lets the first SetBetGlow shrink it back to
            // normal size.
            lastSelectedButton = DefaultLastSelectedGlow;
        }

        public void SetCurrentBet(float value)
        {
            SoundManager.Instance.PlayButtonClickSound();
            currentBetAmount = value;
        }

        public void AddBets(BetAmount bet, float betAmount)
        {
            // Example: two chips of 5 on the same square leave one entry of 10, not two entries of
            // 5.
            BetData existingBet = playerBets.Find(b => b.bet == bet);
            if (existingBet != null)
            {
                existingBet.amount += betAmount;
            }
            else
            {
                BetData newBet = new BetData { bet = bet, amount = betAmount };
                playerBets.Add(newBet);
            }
        }

        /// <summary>
        /// Only one button is shown enlarged at a time: the previous one goes back to scale 1 and
        /// the new one grows to 1.1.
        /// </summary>
        public void SetBetGlow(GameObject button)
        {
            if (lastSelectedButton != null && lastSelectedButton != button)
            {
                ResetButton(lastSelectedButton);
            }
            ApplyGlow(button);
            lastSelectedButton = button;
        }

        private void ResetButton(GameObject button)
        {
            button.transform.localScale = Vector3.one;
        }

        private void ApplyGlow(GameObject button)
        {
            button.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
        }

        /// <summary>
        /// Each entry is taken off its square's stake and refunded, so a square with two entries is
        /// reduced twice. The list is emptied afterwards.
        /// </summary>
        public void ClearAllBetAndReturnCoins()
        {
            for (int i = 0; i < playerBets.Count; i++)
            {
                BetData betData = playerBets[i];
                betData.bet.BackBetAmount(betData.amount, true);
            }
            playerBets.Clear();
            UIManager.Instance.SetTotalBetPlacedValue();
        }

        /// <summary>
        /// Takes the stakes off the squares and their labels in the same way, but returns no coins.
        /// </summary>
        public void ClearPlayerBetsAndNoReturnCoins()
        {
            for (int i = 0; i < playerBets.Count; i++)
            {
                BetData betData = playerBets[i];
                betData.bet.BackBetAmount(betData.amount, false);
            }
            playerBets.Clear();
            UIManager.Instance.SetTotalBetPlacedValue();
        }

        public void Rebet()
        {
            // The button is disabled before the checks, so it stays disabled even when nothing is
            // rebet.
            UIManager.Instance.m_RebetButton.interactable = false;
            if (playerRebetsBets.Count == 0)
            {
                Debug.LogWarning("No previous bets found for rebetting!");
                return;
            }
            // The whole sum is checked against the coins before any stake is added, so either
            // every saved stake is placed again or none is.
            float totalBetAmount = 0f;

            foreach  (BetData bet in playerRebetsBets)
            {
                totalBetAmount += bet.amount;
            }
            if (PlayerData.Instance.GetTotalCoins() < totalBetAmount)
            {
                Debug.Log("Not enough coins to rebet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }
            foreach (BetData bet in playerRebetsBets)
            {
                // Entries are appended rather than merged through AddBets. Coins, the square's
                // stake and its label change together.
                BetData newBet = new BetData { bet = bet.bet, amount = bet.amount };
                playerBets.Add(newBet);
                PlayerData.Instance.SubtractCoins(bet.amount);
                bet.bet.betAmount += bet.amount;
                bet.bet.SetCurrentBetAmountOnChips();
            }
            Debug.Log("Rebet successful!");
        }

        public void StoreRebet()
        {
            playerRebetsBets.Clear();
            foreach (BetData bet in playerPlacedBets)
            {
                BetData newBet = new BetData { bet = bet.bet, amount = bet.amount };
                playerRebetsBets.Add(newBet);
            }
        }

        /// <summary>
        /// Amounts are read from a copy made before any change, so each entry is doubled once from
        /// its starting value. Passing a negative amount to BackBetAmount raises the square's stake
        /// and takes the same coins: a square at 10 goes to 20, its entry goes to 20, and the coins
        /// fall by 10.
        /// </summary>
        public void DoubleBet()
        {
            if (playerBets.Count == 0)
            {
                return;
            }
            List<BetData> betsToDouble = new List<BetData>();
            foreach (BetData bet in playerBets)
            {
                BetData newBet = new BetData { bet = bet.bet, amount = bet.amount };
                betsToDouble.Add(newBet);
            }
            foreach (BetData bet in betsToDouble)
            {
                bet.bet.BackBetAmount(-bet.amount, true);
                AddBets(bet.bet, bet.amount);
            }
            UIManager.Instance.SetTotalBetPlacedValue();
        }

        public float GetTotalBetAmount()
        {
            float TotalBetAmount = 0;
            foreach (BetData bet in playerBets)
            {
                TotalBetAmount += bet.amount;
            }
            return TotalBetAmount;
        }

        public string TotalBetToString()
        {
            return GetTotalBetAmount().ToString();
        }

        /// <summary>
        /// The entries are new objects, so later changes to amounts in playerBets do not alter this
        /// snapshot.
        /// </summary>
        public void AddPlayerPrevBet()
        {
            playerPlacedBets.Clear();
            foreach (BetData bet in playerBets)
            {
                BetData newBet = new BetData();
                newBet.bet = bet.bet; // Reference is kept, but it's a separate list
                newBet.amount = bet.amount;
                playerPlacedBets.Add(newBet);
            }
        }

        public void CheckPlayerPlacedBets()
        {
            playerPlacedBets.Clear(); // Explicitly reset before checking bets

            List<string> betValues = new List<string>();

            List<ApiHandler.SimpleDraw> simpleDraws = new List<ApiHandler.SimpleDraw>();	

            foreach (BetData bet in playerBets)
            {

                BetData newBet = new BetData(); // Create a new instance for each bet
                // The draw number is the square's object name after its first three characters, so
                // a name such as "Bet7" gives 7. A name whose remainder is not an integer makes
                // int.Parse throw.
                int numberToFind = int.Parse(bet.bet.name.Substring(3));

                newBet.bet = bet.bet; // Reference is kept, but it's a separate list
                newBet.amount = bet.amount;
                playerPlacedBets.Add(newBet);

                betValues.Add($"{numberToFind}X{bet.amount}");

                // Quantity and total are both the amount cast to int, which drops any fraction:
                // 12.5 becomes 12.
                simpleDraws.Add(new ApiHandler.SimpleDraw
                {
                    drawno = numberToFind,
                    drawqty = (int)bet.amount,
                    drawtotal = (int)bet.amount
                });

            }

            // Convert betValues to the string format
            string betString = string.Join(",", betValues);
            Debug.Log("Formatted Bets: " + betString);

            // The total sent is the float sum of playerBets as text, not the sum of the truncated
            // quantities.
            ApiHandler.Instance.CreateBet(TotalBetToString(), simpleDraws);
        
            // StoreRebet copies playerPlacedBets, so it must run before the next line clears that
            // list.
            StoreRebet();
            playerPlacedBets.Clear(); // Clear list after sending
        }

        /// <summary>
        /// Restores a stake without taking coins: the manager entry, the square's betAmount and its
        /// label are all raised by amount.
        /// </summary>
        public void SetPreviousBetData(BetAmount chip, float amount)
        {
            if (chip == null)
            {
                Debug.LogWarning("⚠️ SetPreviousBetData: BetAmount is null.");
                return;
            }
            AddBets(chip, amount); 
            chip.betAmount += amount;
            chip.SetCurrentBetAmountOnChips();

            Debug.LogError($"✅ SetPreviousBetData → {chip.name}, Amount: {amount}");
        }

        public void SetLastSelectedBet(BetAmount bet)
        {
            lastSelectedBet = bet;
        }

        /// <summary>
        /// Refunds the whole stake of the square that last took a chip, then forgets that square,
        /// so a second call does nothing until another chip is placed.
        /// </summary>
        public void CancelSpecificBet()
        {
            if (lastSelectedBet != null)
            {
                Debug.LogError("Cancelling last selected bet: " + lastSelectedBet.name);
                lastSelectedBet.BackBetAmount(lastSelectedBet.betAmount, true);
                lastSelectedBet.betAmount = 0;
                lastSelectedBet.SetCurrentBetAmountOnChips();

                // Remove from playerBets
                playerBets.RemoveAll(b => b.bet == lastSelectedBet);

                lastSelectedBet = null;
                UIManager.Instance.SetTotalBetPlacedValue(); 
            }
        }

        /// <summary>
        /// Only logs the value.
        /// </summary>
        public void CheckWin(float winValue)
        {
            print("Checkiing Win Value: " + winValue.ToString());
        }


        /// <summary>
        /// Every mapped key is checked on each frame. Presses and releases are forwarded only for a
        /// square whose button passes IsMappedButtonActive.
        /// </summary>
        private void Update()
        {
            foreach (var pair in keyToBetMap)
            {
                if (IsMappedButtonActive(pair.Value))
                {
                    if (Input.GetKeyDown(pair.Key))
                    {
                        pair.Value.OnKeyboardPointerDown();
                    }

                    if (Input.GetKeyUp(pair.Key))
                    {
                        pair.Value.OnKeyboardPointerUp();
                    }
                }
            }
        }
        /// <summary>
        /// A square counts as active when its own GameObject is one of UIManager's betable buttons
        /// and that button is interactable and active in the hierarchy. Without UIManager or that
        /// list, no square is active.
        /// </summary>
        private bool IsMappedButtonActive(MonoBehaviour mapped)
        {
            if (UIManager.Instance == null || UIManager.Instance.m_BetableButtons == null)
                return false;

            foreach (Button btn in UIManager.Instance.m_BetableButtons)
            {
                if (btn != null && btn.interactable && btn.gameObject.activeInHierarchy && btn.gameObject == mapped.gameObject)
                {
                    return true; // Matches one of the currently active game buttons
                }
            }

            return false; // Not currently enabled
        }

        private void Start()
        {
            keyToBetMap = new Dictionary<KeyCode, BetAmount>();

            for (int i = 0; i < allBetButtons.Count; i++)
            {
                // Indices 0 to 8 take the keys 1 to 9 and index 9 takes 0, on both the top row and
                // the keypad, so each square answers to two keys.
                KeyCode digitKey = (i == 9) ? KeyCode.Alpha0 : KeyCode.Alpha1 + i;
                KeyCode keypadKey = (i == 9) ? KeyCode.Keypad0 : KeyCode.Keypad1 + i;

                keyToBetMap[digitKey] = allBetButtons[i];
                keyToBetMap[keypadKey] = allBetButtons[i];
            }
        }
        /// <summary>
        /// Drops every entry for the square without a refund and without touching its stake;
        /// ClearThisBet handles those itself.
        /// </summary>
        public void RemoveSpecificBet(BetAmount bet)
        {
            playerBets.RemoveAll(b => b.bet == bet);
        }

        /// <summary>
        /// Does nothing when the square has no entry, even if its betAmount is above zero.
        /// </summary>
        public void RemoveAndRefundSpecificBet(BetAmount bet)
        {
            var existingBet = playerBets.Find(b => b.bet == bet);
            if (existingBet != null)
            {
                // BetAmount.betAmount is refunded, the stake of every entry of this square (Rebet can
                // add a second one), and it is then zeroed.
                bet.BackBetAmount(bet.betAmount, true); // Refund and update UI
                bet.betAmount = 0;
                bet.SetCurrentBetAmountOnChips();

                playerBets.RemoveAll(b => b.bet == bet);
                UIManager.Instance.SetTotalBetPlacedValue(); 
            }
        }

    }
}
