/*
 * Drives the bingo screen's UI as a scene singleton: it wires the Take, Bet and Close buttons,
 * keeps the bet, win and message texts current, and switches which buttons can be pressed as a
 * round moves from betting to result to claiming a win. Win data comes from ApiHandler and bet
 * totals from BetManager. A positive win amount puts the screen into a claim state where betting
 * is locked and Take, Big and Small glow; Take ends it and re-enables betting. Glows run as
 * coroutines kept in dictionaries, so each image or index has at most one running copy that can be
 * stopped later. Losing the network on start, Take or Bet loads the main menu scene and stores a
 * NoInternet flag in PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using DG.Tweening;
using UnityEngine.SceneManagement;
namespace Bingo
{
    public class UIManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to wake; any later copy destroys its whole GameObject, so
        /// other scripts always reach the first one.
        /// </summary>
        public static UIManager Instance { get; private set; }
        [SerializeField] private Button m_CloseButton;

        public TextMeshProUGUI m_TotalBetPlaced;
        public TextMeshProUGUI m_TotalWinAmount;
        public TextMeshProUGUI m_BottomMessageBox;
        [HideInInspector] public float winAmount;

        /// <summary>
        /// Maps each glow image to its running pulse coroutine, so HandleGlow can skip starting a
        /// second pulse and can find the coroutine to stop.
        /// </summary>
        private Dictionary<Image, Coroutine> activeGlows = new Dictionary<Image, Coroutine>();
        public RedBoxes redBoxes;
        public NumberAnim numerAnim;
        public WinNumberGlow winNumberGlow;
        public MultiGridMatchGlowManager multiGridMatchGlowManager;
        public Button m_TakeButton, m_BetButton, m_BigButton, m_SmallButton;
        public GameObject BetOkGlow, TakeGlow, SmallGlow, BigGlow;
        public Button[] m_BetableButtons;
        public GameObject[] m_BetAmountGlow;
        public GameObject[] m_NumberGlow;
        /// <summary>
        /// True means no unclaimed win is pending; PlayWinNumberAnimation only runs while this is
        /// true.
        /// </summary>
        [HideInInspector] public bool isWinValueClaimed = true;
        public bool isWinAnimCompleted = true;
        public string mainMenuScence;
        /// <summary>
        /// Set by Take and cleared by Bet; SetTotalWinAmountValue reads it to decide whether to
        /// refresh the BetOk glow.
        /// </summary>
        public bool isTakeCompleted = false;
        private float blinkInterval = 0.30f;
        [HideInInspector] public bool isBetAccepted = false;
        /// <summary>
        /// Bet-amount glow index to its blink coroutine, paired with clickedIndices, which holds
        /// the indices that must not blink again this round.
        /// </summary>
        Dictionary<int, Coroutine> activeCoroutines = new Dictionary<int, Coroutine>();
        HashSet<int> clickedIndices = new HashSet<int>();
        void Awake()
        {
            if (Instance == null)
                Instance = this;
            else
                Destroy(gameObject);
        }
        void Start()
        {
            CheckForInternet();
            m_TakeButton.onClick.AddListener(OnTakeButtonClicked);
            m_BetButton.onClick.AddListener(OnBetButtonClicked);
            m_CloseButton.onClick.AddListener(OnCloseButtonClicked);
            BetOkGlow.SetActive(false);
            TakeGlow.SetActive(false);
            BigGlow.SetActive(false);
            SmallGlow.SetActive(false);
            // The glows start hidden and fully transparent, so the first fade-in of LoopGlow
            // begins from alpha 0.
            if (BetOkGlow) BetOkGlow.GetComponent<Image>().color = SetAlpha(BetOkGlow.GetComponent<Image>().color, 0f);
            if (TakeGlow) TakeGlow.GetComponent<Image>().color = SetAlpha(TakeGlow.GetComponent<Image>().color, 0f);
            if (SmallGlow) SmallGlow.GetComponent<Image>().color = SetAlpha(SmallGlow.GetComponent<Image>().color, 0f);
            if (BigGlow) BigGlow.GetComponent<Image>().color = SetAlpha(BigGlow.GetComponent<Image>().color, 0f);
            m_BottomMessageBox.text = "YOU CAN EITHER MAKE BETS OR START";
            m_TakeButton.interactable = false;
        }
        void Update()
        {
            // Escape goes through the same path as the Close button and is ignored while that
            // button is not interactable.
            if(Input.GetKeyDown(KeyCode.Escape))
            {
                if(m_CloseButton.interactable)
                {
                    Debug.Log("Back button pressed");
                    OnCloseButtonClicked();
                }
                else
                     Debug.LogError("Clsoe nhi ho rha haii.............");
            }
        }
        public void CheckForInternet()
        {
            // With no NetworkConnectivity instance the check is skipped and play continues.
            if (NetworkConnectivity.Instance != null && !NetworkConnectivity.Instance.IsInternetAvailable())
            {
                OnCloseButtonClicked();
                PlayerPrefs.SetInt("NoInternet", 1);
            }
        }
        public void CheckPreviousWinnValue()
        {
            // A win amount above zero means a win the server still holds, so the claim state is
            // restored: Big, Small and Take become active and glow, and bet buttons are locked
            // until Take.
            if (ApiHandler.Instance.GetWinAmountValue() > 0)
            {
                print("Previous Win Value");
                m_BigButton.interactable = true;
                m_SmallButton.interactable = true;
                winAmount = ApiHandler.Instance.GetWinAmountValue();
                m_TotalWinAmount.text = ApiHandler.Instance.GetWinAmountValue().ToString();
                m_BottomMessageBox.text = "Congratulations!!! You Win.";
                m_TakeButton.interactable = true;
                GlowTake(true);
                GlowBig(true);
                GlowSmall(true);
                SetButtonInteractable(false);
                isWinValueClaimed = false;
            }
            else
            {
                print("No Previous Win Value Claimed");
                m_BigButton.interactable = false;
                m_SmallButton.interactable = false;
                m_TakeButton.interactable = false;
                GlowTake(false);
                isWinValueClaimed = true;
            }
        }
        public void OnTakeButtonClicked()
        {
            // Set before the network check, so it stays true even when the scene is left.
            isTakeCompleted = true;
            if (NetworkConnectivity.Instance != null && !NetworkConnectivity.Instance.IsInternetAvailable())
            {
                OnCloseButtonClicked();
                PlayerPrefs.SetInt("NoInternet", 1);
                return;
            }
            SoundManager.Instance.PlayTakeButtonSound();
            // BetOk glows only when the current total bet is strictly above 5; a total of exactly
            // 5 does not glow.
            if (BetManager.Instance.GetTotalBetAmount() > 5f)
                GlowBetOk(true);
            else
                GlowBetOk(false);
            
            // The displayed win is parsed back from the text and counted down to 0, which is why
            // the text has to hold a plain number here.
            if (float.TryParse(m_TotalWinAmount.text, out float amount))
                AnimateWinAmount(amount, true);
            else
                m_TotalWinAmount.text = "0";
            m_BottomMessageBox.text = "YOU CAN EITHER MAKE BETS OR START";
            GlowTake(false);
            GlowBig(false);
            GlowSmall(false);

            // Clears both the blinking and clickedIndices, so the next round can blink every bet
            // amount again.
            StopAllBetAmountGlowBlink();            
            m_BigButton.interactable = false;
            m_SmallButton.interactable = false;
            // Tells the server the win was taken before betting is re-enabled and
            // isWinValueClaimed allows the next win animation.
            ApiHandler.Instance.SetTake();
            SetButtonInteractable(true);
            m_TakeButton.interactable = false;
            isWinValueClaimed = true;
            isBetAccepted = false;
            numerAnim.RestAllIsOnce();
            ResetGlowNumberValues();
            winNumberGlow.DeactivateAllGlow();
            multiGridMatchGlowManager.DisableAllGlows();
        }
        // ✅ start blink coroutine for bet amount buttons
public void StartBetAmountGlowBlink()
{
    // stop existing blinking first
    foreach (var kvp in activeCoroutines)
    {
        StopCoroutine(kvp.Value);
        m_BetAmountGlow[kvp.Key].SetActive(false);
    }
    activeCoroutines.Clear();
    
    // start new blinking for all non-clicked indices
    for (int i = 0; i < m_BetAmountGlow.Length; i++)
    {
        if (!clickedIndices.Contains(i))
        {
            activeCoroutines[i] = StartCoroutine(BetAmountGlowBlink(i));
        }
    }
}

// ✅ this method is called whenever any bet button gets clicked.
// It adds the clicked button index to the set so its blinking never restarts.
public void MarkIndexAsClicked(int index)
{
    if (!clickedIndices.Contains(index))
        clickedIndices.Add(index);
}


/// <summary>
/// Runs until stopped, toggling the glow every blinkInterval (0.30 s), so one on-off cycle takes
/// 0.6 s.
/// </summary>
private IEnumerator BetAmountGlowBlink(int index)
{
    GameObject glow = m_BetAmountGlow[index];

    while (true)
    {
        glow.SetActive(!glow.activeSelf);
        yield return new WaitForSeconds(blinkInterval);
    }
}

// ✅ call this whenever take or bet button clicked
private void StopAllBetAmountGlowBlink()
{
    // The glows are then hidden by array index, so glows that were never in activeCoroutines are
    // turned off as well.
    foreach (var routine in activeCoroutines.Values)
        StopCoroutine(routine);

    for (int i = 0; i < m_BetAmountGlow.Length; i++)
        m_BetAmountGlow[i].SetActive(false);

    clickedIndices.Clear();
    activeCoroutines.Clear();
}


        // ✅ Glow function for BetOk
        public void GlowBetOk(bool value)
        {
            HandleGlow(BetOkGlow, BetOkGlow.GetComponent<Image>(), value);
        }

        public void GlowTake(bool value)
        {
            HandleGlow(TakeGlow, TakeGlow.GetComponent<Image>(), value);
        }

        public void GlowSmall(bool value)
        {
            HandleGlow(SmallGlow, SmallGlow.GetComponent<Image>(), value);
        }

        public void GlowBig(bool value)
        {
            HandleGlow(BigGlow, BigGlow.GetComponent<Image>(), value);
        }

        // ✅ Common handler
        private void HandleGlow(GameObject glow, Image img, bool value)
        {
            if (value)
            {
                glow.SetActive(true);

                if (!activeGlows.ContainsKey(img))
                {
                    activeGlows[img] = StartCoroutine(LoopGlow(img));
                }
            }
            else
            {
                glow.SetActive(false);

                // ✅ Stop coroutine properly
                if (activeGlows.ContainsKey(img))
                {
                    StopCoroutine(activeGlows[img]);
                    activeGlows.Remove(img);
                }

                // ✅ Fully hide & reset alpha
                img.color = SetAlpha(img.color, 0f);
            }
        }
        /// <summary>
        /// Each half of the pulse takes speed / 2 = 0.2 s, so one fade in and out lasts 0.4 s and
        /// repeats until HandleGlow stops it.
        /// </summary>
        private IEnumerator LoopGlow(Image image)
        {
            float speed = 0.4f;
            while (true)
            {
                yield return FadeImageAlpha(image, 0f, 1f, speed / 2);
                yield return FadeImageAlpha(image, 1f, 0f, speed / 2);
            }
        }

        private IEnumerator FadeImageAlpha(Image image, float from, float to, float duration)
        {
            float elapsed = 0f;
            // The color is captured once, so only alpha changes during the fade; RGB changes made
            // elsewhere meanwhile are overwritten.
            Color color = image.color;

            while (elapsed < duration)
            {
                elapsed += Time.deltaTime;
                float alpha = Mathf.Lerp(from, to, elapsed / duration);
                image.color = SetAlpha(color, alpha);
                yield return null;
            }

            // elapsed usually passes duration on the last frame, so the final alpha is set exactly
            // to the target; with a duration of 0 or less the loop is skipped and only this line
            // runs.
            image.color = SetAlpha(color, to);
        }

        private Color SetAlpha(Color color, float alpha)
        {
            color.a = alpha;
            return color;
        }
        public void SetTotalBetPlacedValue()
        {
            m_TotalBetPlaced.text = BetManager.Instance.GetTotalBetAmount().ToString();
        }
        public void PlayWinAnimation()
        {
            var winNumbers = ApiHandler.Instance.GetLatestDrawResults();
            // Only a result of exactly five numbers is animated; anything else logs a warning and
            // skips the animation.
            if (winNumbers != null && winNumbers.Length == 5)
            {
                PlayWinNumberAnimation(winNumbers);
            }
            else
            {
                Debug.LogWarning("⚠️ No valid draw results found to animate.");
            }
        }


        public void PlayWinNumberAnimation(string[] winNumbers)
        {
            // While a win is still unclaimed no new animation starts, and isWinAnimCompleted keeps
            // its old value.
            if (isWinValueClaimed)
            {
                isWinAnimCompleted = false;
                if (winNumbers != null && winNumbers.Length > 0)
                {
                    numerAnim.PlayWinAnim(winNumbers);
                }
                else
                {
                    Debug.LogWarning("⚠️ No win numbers passed to animation.");
                }
            }
        }
        public void ShowNotEnoughCoins()
        {
            m_BottomMessageBox.text = "Score Insufficient.";
        }

        public void UpdatePlayerBalance(float winAmount)
        {
            m_TotalWinAmount.text = winAmount.ToString();
        }

        public void SetTotalWinAmountValue()
        {
            // Reads the latest win from the server: above 0 it opens the claim state, otherwise it
            // clears the glows and re-enables betting.
            winAmount = ApiHandler.Instance.GetWinAmountValue();
            if (winAmount > 0)
            {
                m_BigButton.interactable = true;
                m_SmallButton.interactable = true;
                GlowTake(true);
                GlowBig(true);
                GlowSmall(true);
                isWinValueClaimed = false;
                m_TakeButton.interactable = true;
            }
            else
            {
                GlowTake(false);
                GlowBig(false);
                GlowSmall(false);
                SetButtonInteractable(true);
                isWinValueClaimed = true;
                m_TakeButton.interactable = false;
            }
            // BetOk is refreshed only after a Take with a new win, or with no Take and no win; in
            // the other two cases its glow is left as it was.
            if (isTakeCompleted && winAmount > 0)
            {
                if (BetManager.Instance.GetTotalBetAmount() > 5f)
                    GlowBetOk(true);
                else
                    GlowBetOk(false);
            }
            else if (!isTakeCompleted && winAmount <= 0)
            {
                if (BetManager.Instance.GetTotalBetAmount() > 5f)
                    GlowBetOk(true);
                else
                    GlowBetOk(false);
            }
            // The win text is written here only when ApiHandler reports isNoBox; otherwise the
            // text is left for other code to set.
            if (ApiHandler.Instance.isNoBox)
                m_TotalWinAmount.text = winAmount.ToString();
        }


        public void SetButtonInteractable(bool value)
        {
            m_BetButton.interactable = value;
            foreach (Button button in m_BetableButtons)
                button.interactable = value;
        }


        public void OnBetButtonClicked()
        {
            // A total bet of 0 or less makes the button do nothing, with no message shown.
            if (BetManager.Instance.GetTotalBetAmount() > 0)
            {
                if (NetworkConnectivity.Instance != null && !NetworkConnectivity.Instance.IsInternetAvailable())
                {
                    OnCloseButtonClicked();
                    PlayerPrefs.SetInt("NoInternet", 1);
                    return;
                }
                ResetGlowNumberValues();
                winNumberGlow.DeactivateAllGlow();
                multiGridMatchGlowManager.DisableAllGlows();
                print("Total : " + BetManager.Instance.GetTotalBetAmount());
                // Coins are taken here only when the bet was not placed manually; in that case the
                // subtraction is skipped and an error is logged.
                if (!numerAnim.isBetManuallyPlaced)
                    PlayerData.Instance.SubtractCoins(BetManager.Instance.GetTotalBetAmount());
                else
                    Debug.LogError("....No Bet Amount Substract....");
                isBetAccepted = true;
                m_BottomMessageBox.text = "Your Bet Has Been Accepted.";
                isTakeCompleted = false;
                SetButtonInteractable(false);
                GlowBetOk(false);
                // Buttons are locked and BetOk turned off before BetManager checks the placed
                // bets, so the same bet cannot be sent twice while the round starts.
                BetManager.Instance.CheckPlayerPlacedBets();
                numerAnim.DisablePreviousResult();
                numerAnim.RestAllIsOnce();
                StopAllBetAmountGlowBlink();
            }
        }
        public void ResetGlowNumberValues()
        {
            winNumberGlow.GlowNum_1 = 0f;
            winNumberGlow.GlowNum_2 = 0f;
            winNumberGlow.GlowNum_3 = 0f;
            winNumberGlow.GlowNum_4 = 0f;
            winNumberGlow.GlowNum_5 = 0f;
        }

        /// <summary>
        /// Requests the win numbers for the current gameId and then the win amount; the results
        /// arrive through other ApiHandler calls.
        /// </summary>
        public void OnStartResultSuccess()
        {
            ApiHandler.Instance.GetWinNumber(ApiHandler.Instance.gameId);
            ApiHandler.Instance.GetWinAmount();
        }

        public void OnCloseButtonClicked()
        {
            SceneManager.LoadScene(mainMenuScence);
        }

        public void ShowMaxBetReached()
        {
            m_BottomMessageBox.text = "Maximum Bet Limit is 5000.";
            // The limit message stays for 2 seconds, then ResetMessage replaces it with the
            // default bet prompt.
            Invoke(nameof(ResetMessage), 2f);
        }

        void ResetMessage()
        {
            m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet -1";
        }
        /// <summary>
        /// Holds the running count so a new AnimateWinAmount can stop it before two counts write
        /// the same text.
        /// </summary>
        Coroutine winAmountCoroutine;
        /// <summary>
        /// Kept across counts, so a restarted count cannot tick again within 0.07 s of the last
        /// tick.
        /// </summary>
        float lastTickSoundTime = 0f;

        /// <summary>
        /// countDown true runs from targetAmount to 0, false runs from 0 up to targetAmount; the
        /// target is rounded to a whole number first.
        /// </summary>
        public void AnimateWinAmount(float targetAmount, bool countDown = false)
        {
            if (winAmountCoroutine != null)
                StopCoroutine(winAmountCoroutine);

            winAmountCoroutine = StartCoroutine(CountWinAmount(targetAmount, countDown));
        }

        private IEnumerator CountWinAmount(float targetAmount, bool countDown)
        {
            // ✅ Generate decaying sequence from target down to 0
            List<int> sequence = GenerateDecaySequence(Mathf.RoundToInt(targetAmount));

            // ✅ If not countDown → reverse to 0 ➝ target
            if (!countDown)
                sequence.Reverse();

            // Starts at the end the sequence begins from, so the first value, which equals it,
            // plays no tick; for a target of 10 counting down, 10 is silent and 7 ticks.
            int previousAmount = countDown ? Mathf.RoundToInt(targetAmount) : 0;

            foreach (int amount in sequence)
            {
                bool isValueChanged = false;

                if (countDown)
                {
                    if (amount < previousAmount)
                        isValueChanged = true;
                }
                else
                {
                    if (amount > previousAmount)
                        isValueChanged = true;
                }

                // Steps are 0.08 s apart, so this 0.07 s limit mostly affects a count restarted
                // just after the previous tick.
                if (isValueChanged && (Time.time - lastTickSoundTime >= 0.07f))
                {
                    SoundManager.Instance.PlayTickSound();
                    lastTickSoundTime = Time.time;
                }

                previousAmount = amount;

                m_TotalWinAmount.text = amount.ToString();
                yield return new WaitForSeconds(0.08f);
            }

            // The final text is set outright, so an interrupted or empty sequence still ends on 0
            // or the rounded target.
            m_TotalWinAmount.text = countDown ? "0" : Mathf.RoundToInt(targetAmount).ToString();
        }


        // ✅ Generate decaying sequence, each step two thirds of the previous, ending with 0
        private List<int> GenerateDecaySequence(int startAmount, float decayFactor = 0.66666666666f, int minValue = 1)
        {
            List<int> seq = new List<int>();

            float current = startAmount;

            while (current >= minValue)
            {
                int rounded = Mathf.RoundToInt(current);

                if (seq.Count == 0 || seq[seq.Count - 1] != rounded)
                    seq.Add(rounded);

                current *= decayFactor;
            }

            seq.Add(0);

            return seq;
        }

    }
}
