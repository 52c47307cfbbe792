/*
 * Runs a double-or-nothing card guess. The player picks Big or Small, and a random roll against
 * winChance decides whether the revealed card matches. A win doubles UIManager.winAmount and adds
 * a heart; a loss zeroes the amount, removes a heart and clears the number glows. Each outcome is
 * sent to ApiHandler and shown in the balance. One second later the card flips back and the button
 * glows are set from the remaining win. The streak and a press counter persist in PlayerPrefs, and
 * a looping coroutine blinks the streak hearts.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Bingo
{
    public class CardReveal : MonoBehaviour
    {
        public TextMeshProUGUI pressCountText;
        private int totalPressCount;


        [Header("UI References")]
        public Button smallButton;
        public Button bigButton;
        public Image cardImage;

        [Header("Card Sprites")]
        public Sprite backSprite;
        public List<Sprite> smallCardSprites;
        public List<Sprite> bigCardSprites;

        [Header("Game Settings")]
        [Range(0, 100)]
        public float winChance = 70f;
        private float winAmount;
        [Header("Heart System")]
        public List<GameObject> heartObjects;
        private int currentWinCount = 0;
        /// <summary>
        /// PlayerPrefs key that keeps the win streak across sessions.
        /// </summary>
        private const string WinCountKey = "CurrentWinCount";
        private bool heartsVisible = true;

        private Coroutine blinkCoroutine;

        void Start()
        {
            smallButton.onClick.AddListener(() => OnCardButtonClick("Small"));
            bigButton.onClick.AddListener(() => OnCardButtonClick("Big"));

            SetBackSprite();

            // The press count persists in PlayerPrefs and increments on each card press.
            totalPressCount = PlayerPrefs.GetInt("TotalPressCount", 113);
            UpdatePressCountText();

            // Load win count from previous session
            currentWinCount = PlayerPrefs.GetInt(WinCountKey, 0);
            UpdateHeartStates();
            // All hearts start hidden; the blink coroutine then shows the first currentWinCount of
            // them on alternate 0.3 s ticks.
            foreach (GameObject heart in heartObjects)
            {
                heart.SetActive(false);
            }

            blinkCoroutine = StartCoroutine(BlinkAllActiveHearts());

        }
        private Coroutine resetCoroutine;

        void OnCardButtonClick(string selectedType)
        {
            totalPressCount++;
            PlayerPrefs.SetInt("TotalPressCount", totalPressCount);
            UpdatePressCountText();
            UIManager.Instance.GlowBig(false);
            UIManager.Instance.GlowSmall(false);
            UIManager.Instance.GlowTake(false);
            bool isWin = Random.Range(0f, 100f) < winChance;

            // A loss shows the opposite card, so picking Big and losing reveals a Small sprite.
            string actualCard = isWin ? selectedType : (selectedType == "Big" ? "Small" : "Big");
            Sprite chosenSprite = null;

            if (actualCard == "Big" && bigCardSprites.Count > 0)
                chosenSprite = bigCardSprites[Random.Range(0, bigCardSprites.Count)];
            else if (actualCard == "Small" && smallCardSprites.Count > 0)
                chosenSprite = smallCardSprites[Random.Range(0, smallCardSprites.Count)];

            // With an empty sprite list the card, sound and message stay unchanged, but the win or
            // loss below still applies.
            if (chosenSprite != null)
            {
                cardImage.sprite = chosenSprite;
                Debug.Log($"{actualCard} card shown. {(isWin ? "You Win!" : "You Lose!")}");

                if (isWin == false)
                {
                    SoundManager.Instance.PlayCardFlipLossSound();
                    UIManager.Instance.m_BottomMessageBox.text = $"YOU PRESSED THE '{actualCard + " BUTTON"}' SORRY TRY AGAIN.";
                }
                else
                {
                    SoundManager.Instance.PlayCardFlipWinSound();
                    UIManager.Instance.m_BottomMessageBox.text = $"PRESS 'BIG', 'SMALL OR 'TAKE' BUTTON";
                }                
            }

            float previousWinAmount = UIManager.Instance.winAmount;
            print("Previous Amount: " + previousWinAmount);
            if (isWin)
            {
                // Doubles the carried win, so 25 becomes 50; the API gets the value cast to int,
                // so 7.5 would be sent as 7.
                winAmount = previousWinAmount * 2;

                print($"WinAmount doubled to : {winAmount}");
                print($"Extra Amount added to winAmount: {winAmount}");

                ApiHandler.Instance.UpdateUserWinAmount((int)winAmount);
                HandleWin();
            }
            else
            {
                UIManager.Instance.ResetGlowNumberValues();
                UIManager.Instance.winNumberGlow.DeactivateAllGlow();
                UIManager.Instance.multiGridMatchGlowManager.DisableAllGlows();
                winAmount = 0;
                ApiHandler.Instance.UpdateUserWinAmount(0);
                HandleLoss();
                UIManager.Instance.m_TakeButton.interactable = false;
                UIManager.Instance.isWinValueClaimed = true;
                // With more than 5 staked in total, GlowBetOk is turned on after a loss.
                if (BetManager.Instance.GetTotalBetAmount() > 5)
                {
                    UIManager.Instance.GlowBetOk(true);
                }
                else
                {
                    UIManager.Instance.GlowBetOk(false);
                }
            }

            // The new value, doubled or 0, becomes the win carried into the next guess.
            UIManager.Instance.winAmount = winAmount;
            UIManager.Instance.UpdatePlayerBalance(winAmount);
            StartAutoReset();
        }
        private void UpdateHeartStates()
        {
            for (int i = 0; i < heartObjects.Count; i++)
            {
                heartObjects[i].SetActive(i < currentWinCount);
            }
        }
        private void HandleWin()
        {
            // The streak stops growing at the heart count; further wins still double the amount
            // but add no heart.
            if (currentWinCount < heartObjects.Count)
            {
                heartObjects[currentWinCount].SetActive(true);
                currentWinCount++;
                PlayerPrefs.SetInt(WinCountKey, currentWinCount);
            }
        }
        private void HandleLoss()
        {
            // A loss removes one heart rather than resetting the streak, so 3 hearts become 2.
            if (currentWinCount > 0)
            {
                currentWinCount--;
                heartObjects[currentWinCount].SetActive(false);
                PlayerPrefs.SetInt(WinCountKey, currentWinCount);
            }
        }
        private IEnumerator BlinkAllActiveHearts()
        {
            while (true)
            {
                // Only hearts below currentWinCount blink; HandleWin may show a heart mid-cycle,
                // and the next tick brings it in line.
                heartsVisible = !heartsVisible;

                for (int i = 0; i < currentWinCount; i++)
                {
                    if (heartObjects[i] != null)
                    {
                        heartObjects[i].SetActive(heartsVisible);
                    }
                }

                yield return new WaitForSeconds(0.3f);
            }
        }
        void SetBackSprite()
        {
            cardImage.sprite = backSprite;
        }
        void StartAutoReset()
        {
            // Restarts the one-second timer on repeated presses instead of stacking resets.
            if (resetCoroutine != null)
                StopCoroutine(resetCoroutine);

            resetCoroutine = StartCoroutine(ResetAfterDelay());
        }
        IEnumerator ResetAfterDelay()
        {
            yield return new WaitForSeconds(1f);
            // A remaining win lights Take, Big and Small to offer another guess; otherwise the
            // glows go off and the buttons are re-enabled before the card flips back.
            if (UIManager.Instance.winAmount > 0)
            {
                UIManager.Instance.GlowTake(true);
                UIManager.Instance.GlowBig(true);
                UIManager.Instance.GlowSmall(true);
            }
            else
            {
                UIManager.Instance.GlowTake(false);
                UIManager.Instance.GlowBig(false);
                UIManager.Instance.GlowSmall(false);
                UIManager.Instance.SetButtonInteractable(true);
            }
            SetBackSprite();
        }
        private void UpdatePressCountText()
        {
            if (pressCountText != null)
                pressCountText.text = totalPressCount.ToString();
        }
    
    }

}
