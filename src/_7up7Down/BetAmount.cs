using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

namespace _7up7Down
{
    /// <summary>
    /// One bet button. It tracks this button's staked total, which is capped at 5000, and places
    /// repeated bets while held.
    /// </summary>
    public class BetAmount : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public float betAmount;  // Current bet amount
        public Button BetButton;  // Reference to the button
        public int betValue;  // Bet amount increment (e.g., 1, 5, 10, etc.)

        bool isHolding = false;
        private Coroutine holdCoroutine;
        void Start()
        {
            BetButton.onClick.AddListener(OnBetButtonClicked); // Set onClick listener for each bet button

        }

        /// <summary>
        /// The first click shows the bet-placing buttons. Later clicks reopen the bet options if
        /// they were hidden.
        /// </summary>
        private void OnBetButtonClicked()
        {
            if (!UIManager.Instance.isBetOptionEnabled && UIManager.Instance.isBetButtonClickedOnce)
            {
                // Reopen the bet options if they were hidden
                UIManager.Instance.ShowBetOptions();
            }

            if (!UIManager.Instance.isBetButtonClickedOnce)
            {
                UIManager.Instance.DisplayBetPlacingButtons();
            }

            // Mark that a bet button was clicked at least once
            UIManager.Instance.isBetButtonClickedOnce = true;

            UIManager.Instance.DeActiveReBet();
            BetManager.Instance.SetCurrentBet(betValue);

            UIManager.Instance.GlowBetOk(true);

            AddBet();
        }

        // Detect holding
        public void OnPointerDown(PointerEventData eventData)
        {
            if (BetButton.interactable)
            {
                if (eventData.button == PointerEventData.InputButton.Right)  // Right click
                {
                    ClearThisBet();  // Call the singular clear function
                }
                else
                {
                    isHolding = true;
                    holdCoroutine = StartCoroutine(HoldBetCoroutine());
                }
            }
        }
        // Detect end of hold button
        public void OnPointerUp(PointerEventData eventData)
        {
            isHolding = false;

            if (holdCoroutine != null)
            {
                StopCoroutine(holdCoroutine);
            }
        }

        // Coroutine to continue betting while holding the button
        private IEnumerator HoldBetCoroutine()
        {
            yield return new WaitForSeconds(0.15f);

            while (isHolding)
            { // Condition to check if user is holding

                // Check if the button interaction is disabled and stop the hold process
                if (!BetButton.interactable)
                {
                    yield break; // Exit the coroutine if the button is not interactable
                }

                AddBet(); // Keep adding the bet while holding

                // Wait for a short time before placing the next bet to avoid instant multiple bets
                yield return new WaitForSeconds(0.2f); // Adjust this value for smoothness
            }
        }

        /// <summary>
        /// The coin check and the limit check both come before deduction. With betAmount at 4900
        /// and a current chip of 200, the total would be 5100 and the bet is refused.
        /// </summary>
        private void AddBet()
        {
            // Check if the player has enough coins to place the bet
            if (PlayerData.Instance.GetTotalCoins() < BetManager.Instance.currentBetAmount)
            {
                Debug.Log("Not enough coins!");
                // Display a message to the user that they don't have enough coins
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            if (betAmount + BetManager.Instance.currentBetAmount > 5000f)
            {
                Debug.Log("Bet limit exceeded! Maximum per bet: 5000.");
                UIManager.Instance.ShowMaxBetReached();
                return;
            }


            // Deduct the coins and update the bet
            if (BetManager.Instance.currentBetAmount > 0)
            {
                SoundManager.Instance.PlayBetSound();

                BetManager.Instance.AddBets(this, BetManager.Instance.currentBetAmount);
                PlayerData.Instance.SubtractCoins(BetManager.Instance.currentBetAmount);
                betAmount += BetManager.Instance.currentBetAmount;
                SetCurrentBetAmountOnChips();


                BetManager.Instance.SetLastSelectedBet(this);
            }
        }

        public void SetCurrentBetAmountOnChips()
        {
            UIManager.Instance.SetTotalBetPlacedValue();
        }

        // Method to add winnings back to this card
        public void BackBetAmount(float betAmount, bool addCoins)
        {
            this.betAmount -= betAmount;

            if (addCoins)
            {
                PlayerData.Instance.AddCoins(betAmount);
            }

            SetCurrentBetAmountOnChips();
        }

        public void OnKeyboardBet()
        {
            if (BetManager.Instance.GetTotalBetAmount() >= 5)
            {
                UIManager.Instance.GlowBetOk(true);
            }

            AddBet();
        }

        public void OnKeyboardPointerUp()
        {
            isHolding = false;

            if (holdCoroutine != null)
            {
                StopCoroutine(holdCoroutine);
            }
        }

        public void ClearThisBet()
        {
            // The full stake is refunded before the total is zeroed. The OK glow goes off once the
            // remaining total is 1 or less.
            if (betAmount > 0)
            {
                SoundManager.Instance.PlayBetSound();

                PlayerData.Instance.AddCoins(betAmount);

                betAmount = 0;

                SetCurrentBetAmountOnChips();
                BetManager.Instance.RemoveSpecificBet(this);
                UIManager.Instance.SetTotalBetPlacedValue();
                if (BetManager.Instance.GetTotalBetAmount() <= 1)
                {
                    UIManager.Instance.GlowBetOk(false);
                }
            }
        }
    }
}
