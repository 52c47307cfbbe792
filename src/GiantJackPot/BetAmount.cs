/*
 * Holds one betting spot's stake and turns clicks, held presses, right-clicks and keyboard calls
 * into changes to it. Each added chip goes through AddBet, which checks the player's coins and a
 * 5000 cap per spot, registers the chip with BetManager, takes the coins from PlayerData and
 * refreshes this spot's label and the UI total. ClearThisBet refunds the whole stake and removes
 * the spot from BetManager, while BackBetAmount takes back a given part.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GiantJackPot
{
    public class BetAmount : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// Running stake on this spot, capped at 5000 by AddBet and set to 0 by ClearThisBet.
        /// </summary>
        public float betAmount;
        public Button BetButton;

        // Text For Coins of Each Chips.
        public TextMeshProUGUI totalBetPlaced;

        private bool isHolding = false;
        private Coroutine holdCoroutine;

        private void Start()
        {
            // A click adds one chip; holding the press adds repeats through HoldBetCoroutine on
            // top of it.
            BetButton.onClick.AddListener(OnBetButtonClicked);
        }

        private void OnBetButtonClicked()
        {
            UIManager.Instance.DeActiveReBet();
            UIManager.Instance.StopBetWinGlow();
            AddBet();

            // The threshold here is >= 5, as on the keyboard path. It is checked after the new
            // chip is added.
            if (BetManager.Instance.GetTotalBetAmount() >= 5)
            {
                UIManager.Instance.GlowBetOk(true);
            }
        }

        /// <summary>
        /// Ignored on a non-interactable button. A right-click clears the spot, while other buttons
        /// start repeats; Button onClick answers only left clicks, so a right-click adds no chip.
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

        /// <summary>
        /// Example: held for 0.6 s, chips are added at 0.15, 0.35 and 0.55 s, plus one from onClick
        /// on release. Stops as soon as the button turns non-interactable, as when bets lock.
        /// </summary>
        private IEnumerator HoldBetCoroutine()
        {
            yield return new WaitForSeconds(0.15f); // Initial delay before repeating

            while (isHolding)
            {
                if (!BetButton.interactable)
                    yield break;

                AddBet();
                yield return new WaitForSeconds(0.2f); // Speed control (lower = faster)
            }
        }

        /// <summary>
        /// The sound plays even when the chip is refused. Example: with 4900 on the spot, a 100
        /// chip reaches 5000 and is allowed, while a 200 chip is refused. A chip size of 0 passes
        /// the checks but adds nothing and shows no message.
        /// </summary>
        private void AddBet()
        {
            SoundManager.Instance.PlayBetSound();
            if (PlayerData.Instance.GetTotalCoins() >= BetManager.Instance.currentBetAmount)
            {
                if ((betAmount + BetManager.Instance.currentBetAmount) <= 5000)
                {
                    if (BetManager.Instance.currentBetAmount > 0)
                    {
                        BetManager.Instance.AddBets(this, BetManager.Instance.currentBetAmount);
                        PlayerData.Instance.SubtractCoins(BetManager.Instance.currentBetAmount);
                        betAmount += BetManager.Instance.currentBetAmount;

                        SetCurrentBetAmountOnChips();
                        BetManager.Instance.SetLastSelectedBet(this);
                    }
                }
                else
                {
                    Debug.Log("Bet limit exceeded! Maximum per bet: 5000.");
                    UIManager.Instance.ShowMaxBetReached();
                }
            }
            else
            {
                Debug.Log("Not enough coins!");
                UIManager.Instance.ShowNotEnoughCoins();
            }
        }

        public void SetCurrentBetAmountOnChips()
        {
            // A zero stake shows an empty label rather than 0.
            if (betAmount == 0)
            {
                totalBetPlaced.text = ""; // Set blank if bet is 0
            }
            else
            {
                totalBetPlaced.text = betAmount.ToString(); // Keep showing the number
            }

            UIManager.Instance.SetTotalBetPlacedValue();
        }

        /// <summary>
        /// The parameter hides the field: this.betAmount is the stake and betAmount is the part
        /// removed; coins come back only when addCoins is true.
        /// </summary>
        public void BackBetAmount(float betAmount, bool addCoins)
        {
            this.betAmount -= betAmount;
            if (addCoins)
            {
                PlayerData.Instance.AddCoins(betAmount);
            }

            SetCurrentBetAmountOnChips();
        }
        /// <summary>
        /// The glow check runs before the chip is added, so it sees the old total: from 4, a 1 chip
        /// brings no glow until the next press.
        /// </summary>
        public void OnKeyboardBet()
        {
            UIManager.Instance.StopBetWinGlow();
            if (BetManager.Instance.GetTotalBetAmount() >= 5)
            {
                UIManager.Instance.GlowBetOk(true);
            }

            AddBet();
        }

        /// <summary>
        /// Adds one chip at once through the click path, then starts the same repeats as a held
        /// mouse press.
        /// </summary>
        public void OnKeyboardPointerDown()
        {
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

        /// <summary>
        /// Example: a total of 12 with 8 on this spot leaves 4, so the minimum-bet message shows
        /// and the Bet OK glow turns off. An empty spot does nothing, sound included.
        /// </summary>
        public void ClearThisBet()
        {
            if (betAmount > 0)
            {
                // Checked before this stake is removed, so it is taken off the total here.
                if (BetManager.Instance.GetTotalBetAmount() - betAmount < 5)
                {
                    UIManager.Instance.m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet=5";
                    UIManager.Instance.GlowBetOk(false);
                }
                SoundManager.Instance.PlayBetSound();
                PlayerData.Instance.AddCoins(betAmount);
                betAmount = 0;
                SetCurrentBetAmountOnChips();
                BetManager.Instance.RemoveSpecificBet(this);

                UIManager.Instance.SetTotalBetPlacedValue();
            }
        }
    }
}
