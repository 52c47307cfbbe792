using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Bingo
{
    /// <summary>
    /// Holds the player balance, keeps it in PlayerPrefs and shows it with two decimals.
    /// </summary>
    public class PlayerData : MonoBehaviour
    {
        private const string COIN_KEY = "PlayerCoins";

        private float totalCoins;

        public static PlayerData Instance { get; private set; }
        public TextMeshProUGUI m_Coins;
        private Coroutine coinAnimationCoroutine;

        private void Awake()
        {
            // A second copy destroys itself so Instance stays on the first one across scene loads.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            DontDestroyOnLoad(gameObject);
        }

        public void SetPlayerBalance(bool animate = false)
        {
            // Balance arrives in a callback, so totalCoins changes only once the response comes.
            ApiHandler.Instance.GetUserBalance(balance =>
            {
                // Only gains are animated; a drop or a plain refresh is written straight away.
                if (animate && balance > totalCoins)
                {
                    float fromValue = totalCoins;
                    totalCoins = balance;
                    // Saving also writes the new total to the label, which the animation then
                    // overwrites from the lower value.
                    SaveCoins(); // Save actual balance

                    if (coinAnimationCoroutine != null)
                        StopCoroutine(coinAnimationCoroutine);

                    coinAnimationCoroutine = StartCoroutine(AnimateCoinGain(fromValue, totalCoins));
                }
                else
                {
                    totalCoins = balance;
                    SaveCoins();
                    UpdateCoinUI(); // Set directly without animation
                }

                print("Player Balance: " + totalCoins.ToString());
            });
        }

// Make sure the coins are stored in PlayerPrefs and refresh the UI
        private void LoadCoins()
        {
            if (!PlayerPrefs.HasKey(COIN_KEY))
            {
                // First time, just save quietly
                SaveCoins();
            }

            UpdateCoinUI();
        }

// Optional, only used if you plan to add coins directly in-game
        public void AddCoins(float amount)
        {
            totalCoins += amount;
            SaveCoins();
        }

        /// <summary>
        /// Returns false and leaves the balance as it is when it would go below zero; an exact
        /// match is allowed.
        /// </summary>
        public bool SubtractCoins(float amount)
        {
            if (totalCoins >= amount)
            {
                totalCoins -= amount;
                SaveCoins();
                return true;
            }

            UIManager.Instance.ShowNotEnoughCoins();
            Debug.Log("Not enough coins!");
            return false;
        }

// Save the current totalCoins to PlayerPrefs and update UI
        private void SaveCoins()
        {
            PlayerPrefs.SetFloat(COIN_KEY, totalCoins);
            PlayerPrefs.Save();
            UpdateCoinUI();
        }

// Update the coin count in the UI
        private void UpdateCoinUI()
        {
            if (m_Coins != null)
                m_Coins.text = totalCoins.ToString("F2");
        }

        public float GetTotalCoins()
        {
            return totalCoins;
        }


        // ---------------------------
        private IEnumerator AnimateCoinGain(float fromValue, float toValue)
        {
            int fromInt = Mathf.FloorToInt(fromValue);
            int toInt = Mathf.FloorToInt(toValue);
            // Example: 12.75 to 45.30 gives fromInt 12, toInt 45, fraction 0.30, diff 33.
            float decimalPart = toValue - toInt;

            int diff = toInt - fromInt;

            if (diff <= 0)
            {
                UpdateCoinUI();
                yield break;
            }

            // Generate a decaying sequence from the difference down to 0
            var ascending = GenerateDecaySequence(diff, 2f / 3f, 1);

// Reverse it so the count goes up from small to big
            ascending.Reverse();

            foreach (var step in ascending)
            {
                // The fraction of the target is kept on every step, so only the whole part appears
                // to count.
                float display = fromInt + step + decimalPart;
                m_Coins.text = display.ToString("F2");
                yield return new WaitForSeconds(0.08f);
            }

            // Final guarantee: the stored total shown, with any change made while counting
            UpdateCoinUI();
        }


        /// <summary>
        /// Example: 10 gives 10, 7, 4, 3, 2, 1, 0; equal neighbours after rounding are dropped.
        /// </summary>
        private List<int> GenerateDecaySequence(int startAmount, float decayFactor = 2f / 3f, int minValue = 1)
        {
            List<int> sequence = new List<int>();
            float current = startAmount;

            while (current >= minValue)
            {
                int rounded = Mathf.RoundToInt(current);
                if (sequence.Count == 0 || sequence[sequence.Count - 1] != rounded)
                    sequence.Add(rounded);

                current *= decayFactor;
            }

            // Always end at 0
            sequence.Add(0);

            return sequence;
        }
    }
}
