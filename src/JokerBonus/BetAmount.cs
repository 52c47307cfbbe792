using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace JokerBonus
{
    public class BetAmount : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public float betAmount; // Total Bet Placed on this chip
        public Button BetButton;
        public TextMeshProUGUI totalBetPlaced;
        private bool isHolding = false;
        private Coroutine holdCoroutine;

        void Start()
        {
            BetButton.onClick.AddListener(OnBetButtonClicked);
        }

        /// <summary>
        /// The glow checks the total after AddBet runs, so it reflects the amount staked with this
        /// click.
        /// </summary>
        void OnBetButtonClicked()
        {
            UIManager.Instance.DeActiveReBet();
            UIManager.Instance.StopBetWinGlow();
            AddBet();
            if (BetManager.Instance.GetTotalBetAmount() >= 5)
            {
                UIManager.Instance.GlowBetOk(true);
            }
        }

        /// <summary>
        /// A right click clears this chip instead of betting; a left press starts the hold repeat,
        /// which also fires while the click handler adds its single bet.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            if (BetButton.interactable)
            {
                if (eventData.button == PointerEventData.InputButton.Right)
                {
                    ClearThisBet();
                    return;
                }

                isHolding = true;
                holdCoroutine = StartCoroutine(HoldBetCoroutine());
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            isHolding = false;
            if (holdCoroutine != null) StopCoroutine(holdCoroutine);
        }

        /// <summary>
        /// After a 0.15 s delay a held press adds one bet every 0.2 s, stopping as soon as the
        /// button is no longer interactable.
        /// </summary>
        private System.Collections.IEnumerator HoldBetCoroutine()
        {
            // Wait for 0.15s before starting rapid bets
            yield return new WaitForSeconds(0.15f);

            while (isHolding)
            {
                if (!BetButton.interactable)
                    yield break;

                AddBet();
                yield return new WaitForSeconds(0.2f); // Adjust speed as needed
            }
        }

        /// <summary>
        /// A bet is refused when the balance is below the selected chip value or when this spot
        /// would pass 5000, e.g. 4900 plus a 200 chip.
        /// </summary>
        private void AddBet()
        {
            SoundManager.Instance.PlayBetSound();
            if (PlayerData.Instance.GetTotalCoins() < BetManager.Instance.currentBetAmount)
            {
                Debug.Log("Not enough coins!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            if (betAmount + BetManager.Instance.currentBetAmount > 5000)
            {
                Debug.Log("Bet limit exceeded! Maximum per bet: 5000.");
                UIManager.Instance.ShowMaxBetReached();
                return;
            }

            // A zero chip value places nothing, though the bet sound has already played.
            if (BetManager.Instance.currentBetAmount > 0)
            {
                BetManager.Instance.AddBets(this, BetManager.Instance.currentBetAmount);
                PlayerData.Instance.SubtractCoins(BetManager.Instance.currentBetAmount);
                betAmount += BetManager.Instance.currentBetAmount;
                SetCurrentBetAmountOnChips(); // Update UI

                // Store last selected bet for Repeat Bet functionality
                BetManager.Instance.SetLastSelectedBet(this);
            }
        }

        public void SetCurrentBetAmountOnChips()
        {
            // Update UI to show total bet amount
            if (betAmount == 0)
            {
                totalBetPlaced.text = "";
            }
            else
            {
                totalBetPlaced.text = betAmount.ToString();
            }

            UIManager.Instance.SetTotalBetPlacedValue();
        }

        /// <summary>
        /// Subtracts without a floor; passing more than betAmount leaves a negative total shown on
        /// the chip.
        /// </summary>
        public void BackBetAmount(float betAmount, bool addCoins)
        {
            this.betAmount -= betAmount;
            if (addCoins)
                PlayerData.Instance.AddCoins(betAmount);
            SetCurrentBetAmountOnChips();
        }
        ///Ths will be called only for Limited area all bets
        public void OnKeyboardBet()
        {
            UIManager.Instance.StopBetWinGlow();
            // Here the glow threshold is 5 or more, as on the click path.
            if (BetManager.Instance.GetTotalBetAmount() >= 5)
            {
                UIManager.Instance.GlowBetOk(true);
            }
            AddBet();
        }
        ///Ths will be called only for Limited area all bets
        public void OnKeyboardPointerDown()
        {
            OnBetButtonClicked();
            isHolding = true;
            holdCoroutine = StartCoroutine(HoldBetCoroutine());
        }

        public void OnKeyboardPointerUp()
        {
            isHolding = false;
            if (holdCoroutine != null) StopCoroutine(holdCoroutine);
        }



        /// <summary>
        /// The minimum-bet message is checked against the total left once this chip is removed.
        /// The refund is applied before betAmount is zeroed, otherwise nothing would be returned.
        /// </summary>
        public void ClearThisBet()
        {
            if (betAmount > 0)
            {
                if (BetManager.Instance.GetTotalBetAmount() - betAmount < 5)
                {
                    UIManager.Instance.m_BottomMessageBox.text =
                        "Please Bet to Start Game . Minimum Bet=5";
                    UIManager.Instance.GlowBetOk(false);
                }

                SoundManager.Instance.PlayBetSound();

                // First, add only the 'betAmount' back to the player's balance
                PlayerData.Instance.AddCoins(betAmount);

                // Set bet amount to 0 after refunding
                betAmount = 0;
                SetCurrentBetAmountOnChips(); // Update UI

                // Then, remove this BetAmount from BetManager
                BetManager.Instance.RemoveSpecificBet(this);

                UIManager.Instance.SetTotalBetPlacedValue();
            }
        }
        
    }
}
