using System.Collections.Generic;
using UnityEngine;

namespace _7up7Down
{
    /// <summary>
    /// One chip together with the amount staked with it.
    /// </summary>
    [System.Serializable]
    public class BetData
    {
        public BetAmount bet;
        public float amount;
    }

    /// <summary>
    /// Singleton that keeps the live stakes (playerBets) and sends them as a bet on the side
    /// chosen in UIManager.
    /// </summary>
    public class BetManager : MonoBehaviour
    {
        public float currentBetAmount;
        public List<BetData> playerBets = new List<BetData>();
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
            // Repeated stakes with the same chip are merged into one entry.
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
                // The chips are reset without returning coins, for bets that are already
                // committed.
                betData.bet.BackBetAmount(betData.amount, false);
            }
            playerBets.Clear();
            UIManager.Instance.SetTotalBetPlacedValue();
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
                // The negative amount makes BackBetAmount add the stake to the chip and take the
                // same number of coins.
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
        /// Sends one draw per chip, labelled "7up" or "7down" from the side chosen in UIManager.
        /// With useWinAmount the bet's total is the pending win instead of the stakes.
        /// </summary>
        public void CheckPlayerPlacedBets(bool useWinAmount)
        {
            string label = UIManager.Instance.is7upSelected ? "7up" : UIManager.Instance.is7downSelected ? "7down" : "";

            List<ApiHandler.SimpleDraw> simpleDraws = new List<ApiHandler.SimpleDraw>();

            foreach (BetData bet in playerBets)
            {
                simpleDraws.Add(new ApiHandler.SimpleDraw
                {
                    drawno = bet.bet.betValue.ToString(),
                    label = label,
                    drawqty = (int)bet.amount,
                    drawtotal = (int)bet.amount
                });
            }
            Debug.Log("Bet on " + label + ": " + TotalBetToString());

            string totalBet = useWinAmount ? ApiHandler.Instance.GetWinAmountValue().ToString() : TotalBetToString();
            ApiHandler.Instance.CreateBet(totalBet, simpleDraws);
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
