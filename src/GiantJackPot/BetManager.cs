using System.Collections.Generic;
using UnityEngine;

namespace GiantJackPot
{
    /// <summary>
    /// One number together with the amount staked on it.
    /// </summary>
    [System.Serializable]
    public class BetData
    {
        public BetAmount bet;
        public float amount;
    }

    /// <summary>
    /// Singleton that keeps the live bets (playerBets), the snapshot sent to the server
    /// (playerPlacedBets) and the copy used for rebet (playerRebetsBets).
    /// </summary>
    public class BetManager : MonoBehaviour
    {
        public float currentBetAmount;
        public List<BetData> playerBets = new List<BetData>();
        public List<BetData> playerPlacedBets = new List<BetData>();
        public List<BetData> playerRebetsBets = new List<BetData>();
        private BetAmount lastSelectedBet;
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

            // The default chip stake is 1 until SetCurrentBet changes it.
            currentBetAmount = 1;
        }

        public void SetCurrentBet(float value)
        {
            SoundManager.Instance.PlayButtonClickSound();
            currentBetAmount = value;
        }

        public void AddBets(BetAmount bet, float betAmount)
        {
            // Repeated bets on the same number are merged into one entry.
            BetData existingBet = playerBets.Find(b => b.bet == bet);
            if (existingBet != null)
            {
                existingBet.amount += betAmount;
            }
            else
            {
                playerBets.Add(new BetData { bet = bet, amount = betAmount });
            }
        }

        public void ClearAllBetAndReturnCoins()
        {
            foreach (BetData betData in playerBets)
            {
                betData.bet.BackBetAmount(betData.amount, true);
            }
            playerBets.Clear();
            UIManager.Instance.SetTotalBetPlacedValue();
        }

        public void ClearPlayerBetsAndNoReturnCoins()
        {
            foreach (BetData betData in playerBets)
            {
                // The numbers are reset without returning coins, for bets that are already
                // committed.
                betData.bet.BackBetAmount(betData.amount, false);
            }
            playerBets.Clear();
            UIManager.Instance.SetTotalBetPlacedValue();
        }

        public void Rebet()
        {
            UIManager.Instance.m_RebetButton.interactable = false;
            if (playerRebetsBets.Count == 0)
            {
                Debug.LogWarning("No previous bets found for rebetting!");
                return;
            }
            float totalBetAmount = 0f;

            foreach (BetData bet in playerRebetsBets)
            {
                totalBetAmount += bet.amount;
            }
            // The whole previous round must be affordable. A partial rebet is never placed.
            if (PlayerData.Instance.GetTotalCoins() < totalBetAmount)
            {
                Debug.Log("Not enough coins to rebet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }
            foreach (BetData bet in playerRebetsBets)
            {
                playerBets.Add(new BetData { bet = bet.bet, amount = bet.amount });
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
                playerRebetsBets.Add(new BetData { bet = bet.bet, amount = bet.amount });
            }
        }

        public void DoubleBet()
        {
            if (playerBets.Count == 0)
            {
                return;
            }
            // A snapshot is taken because AddBets changes amounts in playerBets during the loop.
            List<BetData> betsToDouble = new List<BetData>();
            foreach (BetData bet in playerBets)
            {
                betsToDouble.Add(new BetData { bet = bet.bet, amount = bet.amount });
            }
            foreach (BetData bet in betsToDouble)
            {
                // The negative amount makes BackBetAmount add the stake to the number and take
                // the same number of coins.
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

        public void AddPlayerPrevBet()
        {
            playerPlacedBets.Clear();
            foreach (BetData bet in playerBets)
            {
                playerPlacedBets.Add(new BetData { bet = bet.bet, amount = bet.amount });
            }
        }

        public void CheckPlayerPlacedBets()
        {
            playerPlacedBets.Clear();

            List<ApiHandler.SimpleDraw> simpleDraws = new List<ApiHandler.SimpleDraw>();

            foreach (BetData bet in playerBets)
            {
                // The number's GameObject name must have the number after its first three
                // characters (Bet0 to Bet9). Otherwise int.Parse throws and nothing is sent.
                int numberToFind = int.Parse(bet.bet.name.Substring(3));

                playerPlacedBets.Add(new BetData { bet = bet.bet, amount = bet.amount });

                simpleDraws.Add(new ApiHandler.SimpleDraw
                {
                    drawno = numberToFind,
                    drawqty = (int)bet.amount,
                    drawtotal = (int)bet.amount
                });
            }

            ApiHandler.Instance.CreateBet(TotalBetToString(), simpleDraws);

            // The rebet copy is taken from playerPlacedBets, so it must run before that list is
            // cleared below.
            StoreRebet();
            playerPlacedBets.Clear();
        }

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
        }

        public void SetLastSelectedBet(BetAmount bet)
        {
            lastSelectedBet = bet;
        }

        public void CancelSpecificBet()
        {
            if (lastSelectedBet != null)
            {
                // The stake is refunded first, and then the field is zeroed and the display
                // refreshed.
                lastSelectedBet.BackBetAmount(lastSelectedBet.betAmount, true);
                lastSelectedBet.betAmount = 0;
                lastSelectedBet.SetCurrentBetAmountOnChips();

                playerBets.RemoveAll(b => b.bet == lastSelectedBet);

                lastSelectedBet = null;
                UIManager.Instance.SetTotalBetPlacedValue();
            }
        }

        public void RemoveSpecificBet(BetAmount bet)
        {
            playerBets.RemoveAll(b => b.bet == bet);
        }
    }
}
