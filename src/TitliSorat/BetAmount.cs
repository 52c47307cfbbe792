/*
 * Handles one betting square. A click, a mouse hold or a mapped key adds the chip value chosen in
 * BetManager to this square's stake, after checks on the player's coins and a cap of 5000 per
 * square. Each accepted chip is recorded in BetManager, taken from PlayerData and shown on the
 * square's label, and that label update also refreshes the UI total. Holding repeats the bet
 * through a coroutine, which OnPointerUp or OnKeyboardPointerUp stops. A right click or
 * ClearThisBet refunds the whole square.
 */
using DG.Tweening;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TitliSorat
{
    public class BetAmount : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// Stake placed on this square in the current round. BetManager, refunds and Rebet all
        /// change it directly, and the label shows it.
        /// </summary>
        public float betAmount;
        public Button BetButton;
        public TextMeshProUGUI totalBetPlaced;
        private bool isHolding = false;
        private Coroutine holdCoroutine;

        private void Start()
        {
            BetButton.onClick.AddListener(OnBetButtonClicked);
        }

        private void OnBetButtonClicked()
        {
            UIManager.Instance.DeActiveReBet();
            UIManager.Instance.soratBetAnim.ClearAllData();
            UIManager.Instance.StopBetWinGlow();
            // The total is read before AddBet runs, so the chip being added now is not yet counted
            // in it.
            if (BetManager.Instance.GetTotalBetAmount() > 3)
            {
                UIManager.Instance.GlowBetOk(true);
            }
            AddBet();
        }

        /// <summary>
        /// With the mouse, the button's onClick fires on release, so a hold of 0.5 s gives chips at
        /// 0.15 s and 0.35 s from the coroutine plus one from the click: three in all. A tap
        /// shorter than 0.15 s gives only the click's chip.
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
            if (holdCoroutine != null)
            {
                StopCoroutine(holdCoroutine);
            }
        }

        private IEnumerator HoldBetCoroutine()
        {
            yield return new WaitForSeconds(0.15f);
            while (isHolding)
            {
                if (!BetButton.interactable)
                {
                    break;
                }
                AddBet();
                yield return new WaitForSeconds(0.2f);
            }
        }

        private void AddBet()
        {
            // The sound plays before the checks, so rejected presses are heard too.
            SoundManager.Instance.PlayBetSound();
            if (PlayerData.Instance.GetTotalCoins() < BetManager.Instance.currentBetAmount)
            {
                Debug.Log("Not enough coins!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }
            // Example: with 4990 on the square, a chip of 10 reaches exactly 5000 and is accepted,
            // while a chip of 20 is refused.
            if (betAmount + BetManager.Instance.currentBetAmount > 5000f)
            {
                Debug.Log("Bet limit exceeded! Maximum per bet: 5000.");
                UIManager.Instance.ShowMaxBetReached();
                return;
            }

            // A chip value of zero passes both checks and changes nothing.
            if (BetManager.Instance.currentBetAmount > 0)
            {
                BetManager.Instance.AddBets(this, BetManager.Instance.currentBetAmount);
                PlayerData.Instance.SubtractCoins(BetManager.Instance.currentBetAmount);
                betAmount += BetManager.Instance.currentBetAmount;
                SetCurrentBetAmountOnChips();
                // Only accepted chips mark the square as last selected, and that is the square
                // CancelSpecificBet later refunds.
                BetManager.Instance.SetLastSelectedBet(this);
            }
        }

        public void SetCurrentBetAmountOnChips()
        {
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
        /// The parameter hides the field, so the field is reached through this. A negative amount
        /// raises the stake and, with addCoins, takes coins away; DoubleBet relies on that.
        /// </summary>
        public void BackBetAmount(float betAmount, bool addCoins)
        {
            this.betAmount -= betAmount;
            if (addCoins)
                PlayerData.Instance.AddCoins(betAmount);
            SetCurrentBetAmountOnChips();
        }
        public void OnKeyboardBet()
        {
            UIManager.Instance.StopBetWinGlow();
            if (BetManager.Instance.GetTotalBetAmount() >= 5)
            {
                UIManager.Instance.GlowBetOk(true);
            }
            AddBet();
        }
        public void OnKeyboardPointerDown()
        {
            // Unlike the mouse, a key press places a chip at once through the click handler and
            // then, while held, repeats it every 0.2 s after 0.15 s. BetManager.Update calls this
            // only while the button is usable.
            OnBetButtonClicked();
            isHolding = true;
            holdCoroutine = StartCoroutine(HoldBetCoroutine());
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
            if (betAmount > 0)
            {
                // The total here is measured before this square is removed, so this square's stake
                // is taken off it to compare what is left against the minimum of 5.
                if (BetManager.Instance.GetTotalBetAmount() - betAmount < 5)
                {
                    UIManager.Instance.m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet=5";
                    UIManager.Instance.GlowBetOk(false);

                }
                SoundManager.Instance.PlayBetSound();
                // The full stake is refunded in one step, and every BetManager entry for this
                // square is then dropped.
                PlayerData.Instance.AddCoins(betAmount);
                betAmount = 0;
                SetCurrentBetAmountOnChips();
                BetManager.Instance.RemoveSpecificBet(this);
                UIManager.Instance.SetTotalBetPlacedValue(); 
            }
        }

    }
}
