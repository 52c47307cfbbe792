/*
 * Represents one betting spot that the player taps or holds to stack the selected chip value onto
 * it. Each addition checks the coin balance and a per-spot cap, deducts coins, records the stake
 * with BetManager and refreshes the spot's label. The first click after RestIsOnce clears the
 * spot's old stake, and a press-and-hold repeats AddBet from a coroutine until release. Highlight
 * images fade in on hover or press only while a chip value above zero is selected. BetManager
 * calls BackBetAmount to take stake back off the spot.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Bingo
{
    public class BetAmount : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public int HighlightIndex;
        public int BetId;
        /// <summary>
        /// Coins staked on this spot this round; BetManager also writes it directly when rebetting,
        /// restoring or cancelling.
        /// </summary>
        public float betAmount = 0;
        public Button BetButton;
        public List<Image> BetHighligts = new List<Image>();
        /// <summary>
        /// Numbers this spot covers; copied into each BetData, and each one becomes a separate API
        /// draw.
        /// </summary>
        public List<float> BetValues = new List<float>();
        public TextMeshProUGUI totalBetPlaced;

        public bool isBetButtonClicked;
        void Start()
        {
            BetButton.onClick.AddListener(OnBetButtonClicked);
        }
        private void OnBetButtonClicked()
        {
            UIManager.Instance.numerAnim.isBetManuallyPlaced = true;
            isBetButtonClicked = true;
            if (!isOnce) //placing bet on empty
            {
                // The first click after RestIsOnce drops this spot's earlier stake from
                // BetManager.playerBets without refunding coins, so the new stake starts from
                // zero; ResetBetAmount sets isOnce to true so this step is skipped.
                betAmount = 0;
                BetManager.Instance.RemovePlacedBet(this);
                UIManager.Instance.numerAnim.RestBetAmount();
                isOnce = true;
            }
            UIManager.Instance.winNumberGlow.DeactivateAllGlow();
            UIManager.Instance.MarkIndexAsClicked(HighlightIndex);
            UIManager.Instance.StartBetAmountGlowBlink();
            UIManager.Instance.GlowBetOk(true);
            if (BetManager.Instance.currentBetAmount > 0)
            {
                StartCoroutine(TemporaryHighlight());
            }
            AddBet(); // Ensure bet happens on click
        }
        public void ResetBetAmount()
        {
            betAmount = 0;
            isOnce = true;
            SetCurrentBetAmountOnChips();
        }
        public void RestIsOnce()
        {
            isOnce = false;
        }
        private IEnumerator TemporaryHighlight()
        {
            SetHighlightsAlpha(1f);
            yield return new WaitForSeconds(0.2f); // Short delay
            SetHighlightsAlpha(0f);
        }
        bool isHolding = false;
        Coroutine holdCoroutine;
        bool isOnce = false;
        public void OnPointerDown(PointerEventData eventData)
        {
            if (BetButton.interactable)
            {
                isHolding = true;
                SetHighlightsAlpha(1f);
                holdCoroutine = StartCoroutine(HoldBetCoroutine());
            }
        }
        public void OnPointerUp(PointerEventData eventData)
        {
            isHolding = false;
            SetHighlightsAlpha(0f);
            if (holdCoroutine != null)
                StopCoroutine(holdCoroutine);
        }
        private IEnumerator HoldBetCoroutine()
        {
            // A tap released within 0.15 s stops this coroutine before any bet, leaving only the
            // single onClick bet; holding longer adds a chip every 0.05 s, about 20 per second.
            yield return new WaitForSeconds(0.15f); // Initial delay for single click

            while (isHolding)
            {
                if (!BetButton.interactable)
                    yield break;

                AddBet();
                yield return new WaitForSeconds(0.05f); // Adjust for faster bet placement
            }
        }
        private void SetHighlightsAlpha(float alpha)
        {
            // Nothing changes while no chip value is selected; Color is a struct, so each copy is
            // edited and assigned back.
            if (BetManager.Instance.currentBetAmount > 0)
            {
                foreach (var highlight in BetHighligts)
                {
                    Color color = highlight.color;
                    color.a = alpha;
                    highlight.color = color;
                }
            }
        }
        private void AddBet()
        {
            // A balance below one chip is refused, while a balance of exactly one chip is allowed.
            if (PlayerData.Instance.GetTotalCoins() < BetManager.Instance.currentBetAmount)
            {
                Debug.Log("Not enough coins!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // Check if adding more to the current bet exceeds the limit
            if (betAmount + BetManager.Instance.currentBetAmount > 1000) // Max 1000 per bet
            {
                // With 950 staked, a 100 chip gives 1050 and is refused here, while a 50 chip
                // reaching exactly 1000 passes.
                Debug.Log("Bet limit exceeded! Maximum per bet: 5000.");
                UIManager.Instance.ShowMaxBetReached();
                return;
            }

            if (BetManager.Instance.currentBetAmount > 0)
            {
                SoundManager.Instance.PlayBetSound();

                float betValue = GetBetValue();
                // A spot with no BetValues still takes coins and shows the stake but gets no
                // BetData, so it is absent from BetManager totals and API draws.
                if (BetValues.Count > 0)
                {
                    BetManager.Instance.UpdateBetAmount(this, BetManager.Instance.currentBetAmount);
                }
                PlayerData.Instance.SubtractCoins(BetManager.Instance.currentBetAmount);
                betAmount += BetManager.Instance.currentBetAmount;
                SetCurrentBetAmountOnChips();
                // Marks this spot as the one CancelSpecificBet will refund.
                BetManager.Instance.SetLastSelectedBet(this);
            }
        }

        /// <summary>
        /// geing the bet values of the selected by player
        /// </summary>
        private float GetBetValue()
        {
            if (betAmount > 0)
            {
                return betAmount;
            }
            return 0;
        }
        public void SetCurrentBetAmountOnChips()
        {
            if (betAmount == 0)
            {
                totalBetPlaced.text = "0";
            }
            else
            {
                totalBetPlaced.text = betAmount.ToString();
                
            }
            UIManager.Instance.SetTotalBetPlacedValue();
        }
        /// <summary>
        /// The parameter shadows the field, so the stake shrinks by the given amount, e.g. 30
        /// staked minus 30 gives 0, and addCoins returns those 30 coins to the player.
        /// </summary>
        public void BackBetAmount(float betAmount,bool addCoins)
        {
            this.betAmount -= betAmount;
            if(addCoins)
            {
                PlayerData.Instance.AddCoins(betAmount);
            }
            SetCurrentBetAmountOnChips();
        }
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (BetButton.interactable) // Ensure hover effect works only when enabled
                SetHighlightsAlpha(1f);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (!isHolding) // Prevent resetting alpha if still holding
                SetHighlightsAlpha(0f);
        }
    
    }
}
