/*
 * Runs as a singleton that keeps the round's stakes as BetData entries. playerBets holds live
 * stakes, playerPlacedBets is a transient copy made when bets are submitted or restored, and
 * playerRebetsBets is the snapshot that Rebet replays. CheckPlayerPlacedBets turns live stakes
 * into per-number draws for ApiHandler.CreateBet and then snapshots them for rebetting. The
 * clearing and cancelling methods push amounts back onto each BetAmount through BackBetAmount,
 * with or without refunding coins. currentBetAmount is the chip value each BetAmount adds per
 * click.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Bingo
{
    public class BetManager : MonoBehaviour
    {
        public static BetManager Instance { get; private set; }
        public float currentBetAmount;
        void Awake()
        {
            // Keeps the first instance; later copies are destroyed and return before touching
            // currentBetAmount.
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
                return;
            }
            // Chip value added per click by each BetAmount; it starts at 1 until SetCurrentBet
            // changes it.
            currentBetAmount = 1;
        }
        public void SetCurrentBet(float value)
        {
            currentBetAmount = value;
        }
        /// <summary>
        /// Live stakes for the round; UpdateBetAmount merges them per spot, but Rebet appends, so
        /// one spot can hold several entries.
        /// </summary>
        public List<BetData> playerBets = new List<BetData>();
        /// <summary>
        /// Copy of playerBets that feeds StoreRebet; CheckPlayerPlacedBets empties it after
        /// submission.
        /// </summary>
        public List<BetData> playerPlacedBets = new List<BetData>();
        /// <summary>
        /// Snapshot replayed by Rebet; the clear methods empty playerBets only, so it survives
        /// them.
        /// </summary>
        public List<BetData> playerRebetsBets = new List<BetData>();

        BetAmount lastSelectedBet;

        /// <summary>
        /// Uses RemoveAll because Rebet can leave several entries for one spot; stakes removed here
        /// are not refunded and the spot's betAmount is not touched.
        /// </summary>
        public void RemovePlacedBet(BetAmount betToRemove)
        {
            if (betToRemove == null)
            {
                Debug.LogWarning("⚠️ RemovePlacedBet: Attempted to remove a null bet.");
                return;
            }
            // Get the current list count
            int initialCount = playerBets.Count;
            // Remove all matching bet entries
            playerBets.RemoveAll(b => b.bet == betToRemove);

            // Get the number of removed entries
            int removedCount = initialCount - playerBets.Count;

            if (removedCount > 0)
            {
                Debug.Log($"🗑️ Removed {removedCount} bet(s) for: {betToRemove.name} from playerBets.");
            }
            else
            {
                Debug.Log($"❌ No matching bet found to remove for: {betToRemove.name} in playerBets.");
            }
        }

        public void UpdateBetAmount(BetAmount bet, float betAmount)
        {
            // Stakes on the same spot merge, so adding 5 and then 10 leaves one entry of 15; a new
            // entry copies BetValues so later changes to the spot's list do not alter it.
            BetData existingBet = playerBets.Find(b => b.bet == bet);
            if (existingBet != null)
            {
                existingBet.amount += betAmount;
            }
            else
            {
                BetData betdata = new BetData()
                {
                    bet = bet,
                    amount = betAmount,
                    betValues = new List<float>(bet.BetValues)
                };
                playerBets.Add(betdata);
            }
        }
        public void ClearAllBetAndReturnCoins()
        {
            // Each entry subtracts its own amount from its spot and refunds it, so duplicate
            // entries for one spot are each returned.
            for (int i = 0; i < playerBets.Count; i++)
            {
                BetData currentBet = playerBets[i];
                currentBet.bet.BackBetAmount(currentBet.amount,true);
            }

            playerBets.Clear();
            UIManager.Instance.SetTotalBetPlacedValue();
        }
        public void ClearPlayerBetsAndNoReturnCoins()
        {
            // Same walk as above, but the spots' stakes drop while no coins are returned.
            for (int i = 0; i < playerBets.Count; i++)
            {
                BetData currentBet = playerBets[i];
                currentBet.bet.BackBetAmount(currentBet.amount, false);
            }

            playerBets.Clear();
            UIManager.Instance.SetTotalBetPlacedValue();
        }
        public void Rebet()
        {
            if (playerRebetsBets.Count == 0)
            {
                Debug.LogWarning("No previous bets found for rebetting!");
                return;
            }
            // Totals every stored stake first so the rebet is all or nothing: stakes of 20 and 30
            // need a balance of at least 50, otherwise nothing is placed.
            float totalRebetCoins = 0f;
            foreach (BetData bet in playerRebetsBets)
            {
                totalRebetCoins += bet.amount;
            }

            if (PlayerData.Instance.GetTotalCoins() < totalRebetCoins)
            {
                Debug.Log("Not enough coins to rebet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }
            // Restore all previous bets from `playerRebetsBets`
            foreach (BetData bet in playerRebetsBets)
            {
                // Restore bet to the playerBets list
                BetData restoredBet = new BetData()
                {
                    bet = bet.bet,
                    amount = bet.amount,
                    betValues = new List<float>(bet.betValues)
                };

                // Appended rather than merged, so a spot already staked this round gets a second
                // entry.
                playerBets.Add(restoredBet);
                PlayerData.Instance.SubtractCoins(bet.amount);
                bet.bet.betAmount += bet.amount;
                bet.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log("Rebet successful!");
        }
        /// <summary>
        /// This method will be used to store he values for creating a new new bet.
        /// </summary>
        public void StoreRebet()
        {
            // Clear any previous rebet data before updating
            playerRebetsBets.Clear();

            // Ensure last played bet platers are not stored more than once
            foreach (BetData currentBet in playerPlacedBets)
            {
                // Create a new entry for each bet for display purposes in the API UI
                BetData newBetEntry = new BetData()
                {
                    bet = currentBet.bet,
                    amount = currentBet.amount,
                    betValues = new List<float>(currentBet.betValues)
                };

                // Store bet for rebet
                playerRebetsBets.Add(newBetEntry);
            }
        }
        /// <summary>
        /// Getting the total current bet of the Player
        /// </summary>
        public float GetTotalBetAmount()
        {
            // Sums playerBets only and returns 0 when it is empty.
            float betAmount = 0;
            foreach (BetData bet in playerBets)
            {
                betAmount += bet.amount;
            }
            return betAmount;
        }
        public string TotalBetToString()
        {
            return GetTotalBetAmount().ToString();
        }
        public void AddPlayerPrevBet()
        {
            // Mirrors playerBets into playerPlacedBets so a following StoreRebet has data to
            // snapshot.
            playerPlacedBets.Clear();
            foreach (BetData bet in playerBets)
            {
                BetData newBetEntry = new BetData()
                {
                    bet = bet.bet,
                    amount = bet.amount,
                    betValues = new List<float>(bet.betValues)
                };
                playerPlacedBets.Add(newBetEntry);
            }
        }
        public void CheckPlayerPlacedBets()
        {
            // Ensure previously stored placed bets are cleared before storing new ones
            playerPlacedBets.Clear();
            List<string> displayBetValue = new List<string>();
            List<ApiHandler.SimpleDraw> draws = new List<ApiHandler.SimpleDraw>();

            // Ensure last played bet platers are not stored more than once
            foreach (BetData currentBet in playerBets)
            {
                // Create a new entry for each bet for display purposes in the API UI
                BetData newBetEntry = new BetData()
                {
                    bet = currentBet.bet,
                    amount = currentBet.amount,
                    betValues = new List<float>(currentBet.betValues)
                };

                // Store bet for rebet
                playerPlacedBets.Add(newBetEntry);

                // Each covered number gets an equal share: 20 coins over numbers 3, 7, 11 and 15
                // gives qty 5 and four draws of 5 each; a spot with no numbers gives qty 0 and no
                // draws.
                int valueCount = currentBet.betValues.Count;
                float qty = valueCount > 0 ? currentBet.amount / valueCount : 0f;

                string joinedValues = string.Join("-", currentBet.betValues);
                displayBetValue.Add($"BetID-{currentBet.bet.BetId} x{qty}");

                foreach (float val in currentBet.betValues)
                {
                    // The number is truncated to an int for drawno, and the share is sent as both
                    // quantity and total.
                    var draw = new ApiHandler.SimpleDraw
                    {
                        drawno = ((int)val).ToString(),
                        drawqty = qty,
                        drawtotal = qty,
                        label = currentBet.bet.BetId.ToString()
                    };
                    draws.Add(draw);
                }
            }

            // StoreRebet must run while playerPlacedBets is still filled; clearing the list first
            // would leave the rebet snapshot empty.
            ApiHandler.Instance.CreateBet(TotalBetToString(), draws);
            // Store bets for rebetting
            StoreRebet();

            // Clear `playerPlacedBets` after placing the bet
            playerPlacedBets.Clear();
        }

        /// <summary>
        /// Restores a stake onto a spot without deducting coins, then copies all live stakes into
        /// both the placed list and the rebet snapshot.
        /// </summary>
        public void SetPreviousBetData(BetAmount chip, float amount)
        {
            if (chip == null)
            {
                Debug.LogWarning("⚠️ SetPreviousBetData: BetAmount is null.");
                return;
            }
            UpdateBetAmount(chip, amount);
            chip.betAmount += amount;
            chip.SetCurrentBetAmountOnChips();
            AddPlayerPrevBet();
            StoreRebet();
        }
        public void SetLastSelectedBet(BetAmount bet)
        {
            lastSelectedBet = bet;
        }
        public void CancelSpecificBet()
        {
            if (lastSelectedBet != null)
            {
                // BackBetAmount with the full stake brings the spot to zero and refunds it; every
                // entry for the spot is then dropped, and lastSelectedBet is cleared so a second
                // call does nothing until another bet is added.
                lastSelectedBet.BackBetAmount(lastSelectedBet.betAmount, true);
                lastSelectedBet.betAmount = 0; // Just in case

                lastSelectedBet.SetCurrentBetAmountOnChips();

                playerBets.RemoveAll(b => b.bet == lastSelectedBet);

                lastSelectedBet = null;
                UIManager.Instance.SetTotalBetPlacedValue();
            }
        }
        public void CheckWin(float winValue)
        {
            print("Checkiing Win Value: "+ winValue);
        }
    }
}
