/*
 * Holds the player's coin balance, saves it to PlayerPrefs on every change and shows it with two
 * decimals. SetPlayerBalance fetches the balance through ApiHandler and, when asked to animate a
 * gain, counts the label up from the old value in shrinking steps. Bets take coins through
 * SubtractCoins and refunds return them through AddCoins. The instance survives scene loads.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace TitliSorat
{
	public class PlayerData : MonoBehaviour
	{
		public static PlayerData Instance { get; private set; }
		private const string COIN_KEY = "PlayerCoins";

		private float totalCoins;
		public TextMeshProUGUI m_Coins;
		private Coroutine coinAnimationCoroutine;

		private void Awake()
		{
			// Any second instance destroys its GameObject, so the first instance and its balance
			// remain.
			if (Instance != null && Instance != this)
			{
				Destroy(gameObject); // Destroy duplicate coin managers
				return;
			}

			Instance = this;
			DontDestroyOnLoad(gameObject);
		}

		public void SetPlayerBalance(bool animate = false)
		{
			ApiHandler.Instance.GetUserBalance((float balance) => 
			{
				// Only a rise is animated; a drop or an unchanged balance is shown at once.
				if (animate && balance > totalCoins)
				{
					float oldCoins = totalCoins;
					totalCoins = balance;
					// SaveCoins sets the label to the final value first, and the coroutine started
					// next counts it up from the old value.
					SaveCoins();

					if (coinAnimationCoroutine != null)
						StopCoroutine(coinAnimationCoroutine);

					coinAnimationCoroutine = StartCoroutine(AnimateCoinGain(oldCoins, totalCoins));
				}
				else
				{
					totalCoins = balance;
					SaveCoins();
					UpdateCoinUI();
				}
				print("Player Balance: " + totalCoins);
			});
		}

		private void LoadCoins()
		{
			if (!PlayerPrefs.HasKey(COIN_KEY))
			{
				SaveCoins(); // Save initial coin balance
			}
			
			UpdateCoinUI();
		}

		public void AddCoins(float amount)
		{
			totalCoins += amount;
			SaveCoins();
		}

		public bool SubtractCoins(float amount)
		{
			// Coins are taken only when enough remain; otherwise the balance is unchanged and
			// false is returned.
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

		private void SaveCoins()
		{
			// A count-up still running would write its old target over the new balance.
			if (coinAnimationCoroutine != null)
				StopCoroutine(coinAnimationCoroutine);
			PlayerPrefs.SetFloat(COIN_KEY, totalCoins);
			PlayerPrefs.Save();
			UpdateCoinUI();
		}

		private void UpdateCoinUI()
		{
			if (m_Coins != null)
			{
				m_Coins.text = totalCoins.ToString("F2");
			}
		}

		public float GetTotalCoins() => totalCoins;


		private IEnumerator AnimateCoinGain(float fromValue, float toValue)
		{
			int fromInt = Mathf.FloorToInt(fromValue);       // e.g., 234
			int toInt = Mathf.FloorToInt(toValue);           // e.g., 300
			float decimalPart = toValue - toInt;             // e.g., 0.5

			int range = toInt - fromInt;

			if (range <= 0)
			{
				UpdateCoinUI();
				yield break;
			}

			// Generate dynamic decay sequence
			List<int> sequence = GenerateDecaySequence(range, 0.6666667f, 1);
			sequence.Reverse(); // for ascending from 1 to range

			foreach (int increment in sequence)
			{
				float display = fromInt + increment + decimalPart;
				m_Coins.text = display.ToString("F2");
				yield return new WaitForSeconds(0.08f);
			}

			// Ensure final coin value is set exactly
			m_Coins.text = toValue.ToString("F2");
		}
		private List<int> GenerateDecaySequence(int startAmount, float decayFactor = 0.66666667f, int minValue = 1)
		{
			List<int> sequence = new List<int>();

			// Each value is two thirds of the last one and is rounded. A rounded value equal to
			// the previous one is skipped, and the loop ends once the value falls below minValue,
			// after which 0 is added.
			for (float value = startAmount; value >= minValue; value *= decayFactor)
			{
				int rounded = Mathf.RoundToInt(value);

				if (sequence.Count == 0 || sequence[sequence.Count - 1] != rounded)
				{
					sequence.Add(rounded);
				}
			}
			sequence.Add(0);
			return sequence;
		}

	}
}
