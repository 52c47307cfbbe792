/*
 * Drives the betting screen of a wheel game: it wires the buttons and keyboard shortcuts to
 * BetManager, ApiHandler and SoundManager, and reflects the round's state in text, glows and pin
 * sprites. A round runs as follows: the player places bets, Bet OK accepts them once the total
 * reaches 5, and a win from ApiHandler enables Take. Take counts the win display down to zero and
 * offers Rebet. Several flags are shared across these handlers, chiefly isWinValueClaimed,
 * isNoRotation and isBetAccepted, and they decide which buttons are shown or interactable at each
 * stage. Every looping visual effect is a coroutine whose handle is stored so it can be stopped
 * and its object reset.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace GiantJackPot
{
    /// <summary>
    /// Scene singleton for the game screen; other code reaches it through Instance.
    /// </summary>
    public class UIManager : MonoBehaviour
    {
        /// <summary>
        /// Handles of every pin-blink coroutine started by StartSpriteChange, kept so
        /// StopSpriteChange can stop all of them at once.
        /// </summary>
        private List<Coroutine> activeSpriteCoroutines = new List<Coroutine>();
        /// <summary>
        /// One fade loop per glow image; the key check in HandleGlow stops a second loop from
        /// starting on an image that is already glowing.
        /// </summary>
        private Dictionary<Image, Coroutine> activeGlows = new Dictionary<Image, Coroutine>();

        public HistoryBase historyPrefab;
        public static UIManager Instance { get; private set; }
        public TextMeshProUGUI m_TotalBetPlaced;
        public TextMeshProUGUI m_TotalWinAmount;
        /// <summary>
        /// Last win value read from ApiHandler in SetTotalWinAmountValue.
        /// </summary>
        private float winAmount;
        public TextMeshProUGUI m_TimerText;
        public TextMeshProUGUI m_BottomMessageBox;
        public Button m_RebetButton;
        public Button m_TakeButton;
        [SerializeField]
        public Button m_BetButton;
        [SerializeField]
        private Button m_DoubleButton;
        [SerializeField]
        private Button m_ClearButton;
        [SerializeField]
        private Button m_CloseButton;
        [SerializeField]
        private Button CancelSpecificBet;
        [SerializeField]
        private GameObject m_NotEnoughCoins;

        [Header("Pin Objects")]

        public GameObject DefaultPin;
        public GameObject RedPin;
        public GameObject TimerGlow;

        public GameObject BetOkGlow;
        private Image betOkImage;
        public GameObject PrevGlow;
        private Image prevGlowImage;
        public GameObject TakeGlow;
        private Image takeGlowImage;

        /// <summary>
        /// Per-spot bet buttons, enabled and disabled together with the main betting controls in
        /// SetButtonInteractable.
        /// </summary>
        public Button[] m_BetableButtons;

        /// <summary>
        /// Seconds between toggles in TimerBlink, so one full on/off cycle of the timer glow takes
        /// 0.6 s.
        /// </summary>
        private float blinkInterval = 0.3f; // Adjust as needed
        private Coroutine glowCoroutine;

        private Coroutine timerBlinkCoroutine;

        public bool isExeTimer;
        public GameObject m_TimerZeor;

        public bool isNoRotation;
        public bool isWinSpriteChanged;

        /// <summary>
        /// False while a win is shown but not yet taken; RotateWheel reads it to decide whether
        /// this round spins.
        /// </summary>
        private bool isWinValueClaimed = true;
        public bool isWinAnimCompleted = true;
        [HideInInspector]
        public bool isBetAccepted;
        /// <summary>
        /// Scene name loaded when the close button is pressed or when the connection is found to be
        /// down.
        /// </summary>
        public string mainMenuScence;
        private Coroutine winAmountCoroutine;


        private void Awake()
        {
            // The first instance stays registered; any later copy destroys its own GameObject, so
            // Instance always points at the first one.
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
            }

        }

        void Start()
        {

            // The connection is checked before any listeners are added, so an offline start leaves
            // for the main menu at once.
            CheckForInternet();
            m_NotEnoughCoins.SetActive(false);
            m_TakeButton.onClick.AddListener(OnTakeButtonClicked);
            m_BetButton.onClick.AddListener(OnBetButtonClicked);
            m_DoubleButton.onClick.AddListener(OnDoubleButtonClicked);
            m_RebetButton.onClick.AddListener(OnRebetButtonClicked);
            m_ClearButton.onClick.AddListener(OnClearButtonClicked);
            m_CloseButton.onClick.AddListener(OnCloseButtonClicked);
            CancelSpecificBet.onClick.AddListener(CancelSpecificBetClicked);
            DeActiveReBet();

            // Each glow starts hidden and fully transparent, so its first fade-in begins from
            // alpha 0.
            BetOkGlow.SetActive(false);
            PrevGlow.SetActive(false);
            TakeGlow.SetActive(false);
            if (BetOkGlow)
            {
                BetOkGlow.GetComponent<Image>().color = SetAlpha(BetOkGlow.GetComponent<Image>().color, 0);
            }
            if (PrevGlow)
            {
                PrevGlow.GetComponent<Image>().color = SetAlpha(PrevGlow.GetComponent<Image>().color, 0);
            }
            if (TakeGlow)
            {
                TakeGlow.GetComponent<Image>().color = SetAlpha(TakeGlow.GetComponent<Image>().color, 0);
            }
            m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet=5";
            // Take stays disabled until a win value arrives through SetTotalWinAmountValue or
            // CheckPreviousWinnValue.
            m_TakeButton.interactable = false;
        }

        void Update()
        {
            // Enter tries Bet first and falls back to Rebet. Each shortcut fires only when its
            // button is present, interactable and active, so the keyboard cannot trigger a control
            // the UI has disabled.
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                print("eEnterClickedd");
                if (m_BetButton != null && m_BetButton.interactable && m_BetButton.gameObject.activeInHierarchy)
                {
                    Debug.LogError("Bet Button Clicked KeyBoarddd");
                    OnBetButtonClicked();
                }
                else if (m_RebetButton != null && m_RebetButton.interactable && m_RebetButton.gameObject.activeInHierarchy)
                {
                    Debug.LogError("Rebet Button Clicked KeyBoarddd");
                    OnRebetButtonClicked();
                }
            }
            if (Input.GetKeyDown(KeyCode.Space))
            {
                if (m_TakeButton != null && m_TakeButton.interactable && m_TakeButton.gameObject.activeInHierarchy)
                {
                    Debug.LogError("Take Button Clicked KeyBoarddd");
                    OnTakeButtonClicked();
                }
            }
        }

        /// <summary>
        /// When NetworkConnectivity exists and reports no connection, this loads the main menu
        /// scene and stores 1 under "NoInternet" in PlayerPrefs. Without a NetworkConnectivity
        /// instance, the check is skipped.
        /// </summary>
        public void CheckForInternet()
        {
            if (NetworkConnectivity.Instance != null && !NetworkConnectivity.Instance.IsInternetAvailable())
            {
                OnCloseButtonClicked();
                PlayerPrefs.SetInt("NoInternet", 1);
            }
        }

        /// <summary>
        /// When ApiHandler holds a positive win, this shows it, enables Take and locks every
        /// betting control until the win is taken. Otherwise Take is disabled and the win counts as
        /// claimed.
        /// </summary>
        public void CheckPreviousWinnValue()
        {
            if (ApiHandler.Instance.GetWinAmountValue() > 0)
            {
                m_TotalWinAmount.text = ApiHandler.Instance.GetWinAmountValue().ToString();
                m_BottomMessageBox.text = "Congratulations!!! You Win.";
                m_TakeButton.interactable = true;
                GlowTake(true);
                SetButtonInteractable(false);
                isWinValueClaimed = false;
            }
            else
            {
                m_TakeButton.interactable = false;
                GlowTake(false);
                isWinValueClaimed = true;
            }
        }

        /// <summary>
        /// The connection check runs before the sound, bet clearing and API call, so when offline
        /// nothing in the round changes before the scene is left.
        /// </summary>
        public void OnTakeButtonClicked()
        {

            if (NetworkConnectivity.Instance != null && !NetworkConnectivity.Instance.IsInternetAvailable())
            {
                OnCloseButtonClicked();
                PlayerPrefs.SetInt("NoInternet", 1);
                return;
            }
            SoundManager.Instance.PlayTakeButtonSound();
            BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
            // The amount is parsed from the displayed text and counted down to 0. If the text is
            // not a number, it is simply set to "0" with no animation.
            if (float.TryParse(m_TotalWinAmount.text, out float result))
            {
                AnimateWinAmount(result, true);
            }
            else
            {
                m_TotalWinAmount.text = "0";
            }
            StopBetWinGlow();
            m_BottomMessageBox.text = "You can either make a Bet or Press BETOK Button.";
            GlowTake(false);
            GlowPrev(true);
            ApiHandler.Instance.SetTake();
            // When RotateWheel skipped the spin (the previous win was still unclaimed), the Bet
            // button stays in place of Rebet.
            if (!isNoRotation)
            {
                ActiveReBet();
            }
            // All betting controls are re-enabled for the next round, while Take is disabled
            // again.
            SetButtonInteractable(true);
            m_TakeButton.interactable = false;
            isBetAccepted = false;
            isWinValueClaimed = true;

        }

        public void StartTimerBlink()
        {
            // The null check keeps one blink loop at most; calling this while blinking does
            // nothing.
            if (timerBlinkCoroutine == null)
            {
                timerBlinkCoroutine = StartCoroutine(TimerBlink());
            }
        }

        public void StopTimerBlink()
        {
            if (timerBlinkCoroutine != null)
            {
                StopCoroutine(timerBlinkCoroutine);
                timerBlinkCoroutine = null;
                TimerGlow.SetActive(false);
                // The timer text and its zero object are turned back on when the loop stops, so
                // they never stay hidden on an off-phase.
                if(isExeTimer)
                {
                    m_TimerText.gameObject.SetActive(true);
                    m_TimerZeor.SetActive(true);                    
                }
                
            }
        }

        /// <summary>
        /// Runs until StopTimerBlink stops it; every 0.3 s it flips the glow, and also the timer
        /// text and zero object when isExeTimer is set.
        /// </summary>
        private IEnumerator TimerBlink()
        {
            while (true)
            {
                if (isExeTimer)
                {
                    m_TimerText.gameObject.SetActive(!m_TimerText.gameObject.activeSelf);
                    m_TimerZeor.SetActive(!m_TimerZeor.activeSelf);
                }
                TimerGlow.SetActive(!TimerGlow.activeSelf);
                yield return new WaitForSeconds(blinkInterval);
            }
        }

        public void GlowBetOk(bool value)
        {
            HandleGlow(BetOkGlow, BetOkGlow.GetComponent<Image>(), value);
        }

        public void GlowPrev(bool value)
        {
            HandleGlow(PrevGlow, PrevGlow.GetComponent<Image>(), value);
        }

        public void GlowTake(bool value)
        {
            HandleGlow(TakeGlow, TakeGlow.GetComponent<Image>(), value);
        }

        /// <summary>
        /// Turning a glow on activates it and starts one fade loop per image. Turning it off stops
        /// that loop and sets alpha to 0, so the next start fades in from invisible.
        /// </summary>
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
                if (activeGlows.ContainsKey(img))
                {
                    StopCoroutine(activeGlows[img]);
                    activeGlows.Remove(img);
                }
                img.color = SetAlpha(img.color, 0f);
            }
        }

        /// <summary>
        /// Fades alpha 0→1 over 0.25 s, then 1→0 over 0.25 s, repeating until HandleGlow stops it.
        /// </summary>
        private IEnumerator LoopGlow(Image image)
        {
            float duration = 0.5f; // Full cycle: 0.25s to 1, 0.25s to 0
            while (true)
            {
                yield return FadeImageAlpha(image, 0f, 1f, duration / 2);
                yield return FadeImageAlpha(image, 1f, 0f, duration / 2);
            }
        }

        /// <summary>
        /// Only alpha changes; RGB comes from the colour read at the start. Because Lerp clamps, a
        /// final frame where elapsed overshoots still gives alpha equal to to, and the last line
        /// sets it exactly.
        /// </summary>
        private IEnumerator FadeImageAlpha(Image image, float from, float to, float duration)
        {
            float elapsed = 0f;
            Color color = image.color;
            while (elapsed < duration)
            {
                elapsed += Time.deltaTime;
                float alpha = Mathf.Lerp(from, to, elapsed / duration);
                image.color = SetAlpha(color, alpha);
                yield return null;
            }
            image.color = SetAlpha(color, to);
        }

        // Helper to set only alpha
        private Color SetAlpha(Color color, float alpha)
        {
            color.a = alpha;
            return color;
        }


        /// <summary>
        /// Swaps the Bet button for Rebet and starts the Prev glow; DeActiveReBet does the reverse
        /// and clears that glow.
        /// </summary>
        public void ActiveReBet()
        {
            GlowPrev(true);
            m_BetButton.gameObject.SetActive(false);
            m_RebetButton.gameObject.SetActive(true);
        }

        public void DeActiveReBet()
        {
            GlowPrev(false);
            m_BetButton.gameObject.SetActive(true);
            m_RebetButton.gameObject.SetActive(false);
        }

        public void CancelSpecificBetClicked()
        {
            BetManager.Instance.CancelSpecificBet();
            // The message is reset when the total is below 5 after cancelling. The check uses the
            // total from after the cancel.
            if (BetManager.Instance.GetTotalBetAmount() < 5)
            {
                m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet -5";
                GlowBetOk(false);
            }
        }

        public void SetTotalBetPlacedValue()
        {
            m_TotalBetPlaced.text = BetManager.Instance.GetTotalBetAmount().ToString();
        }

        /// <summary>
        /// A new spin is allowed only once the last win is claimed. Otherwise isNoRotation is set
        /// and the Bet button is shown, and OnTakeButtonClicked reads that flag later.
        /// </summary>
        public void RotateWheel()
        {
            if (isWinValueClaimed)
            {
                isWinAnimCompleted = false;
                isNoRotation = false;
            }
            else
            {
                Debug.LogError("NO ROTATION FOR THIS TIME!");
                DeActiveReBet();
                isNoRotation = true;
            }
        }

        public void ShowNotEnoughCoins()
        {
            m_BottomMessageBox.text = "Score Insufficient.";
        }

        IEnumerator ShowAndHideNotEnoughCoins()
        {
            m_NotEnoughCoins.transform.localScale = Vector3.zero;
            m_NotEnoughCoins.transform.DOScale(Vector3.one, 0.5f)
        .SetEase(Ease.OutBack);
            m_NotEnoughCoins.SetActive(true);
            yield return new WaitForSeconds(2f);
            m_NotEnoughCoins.transform.DOScale(Vector3.zero, 0.5f)
            .SetEase(Ease.InBack)
            .OnComplete(() => m_NotEnoughCoins.SetActive(false));
        }

        /// <summary>
        /// A zero result clears the player's bets without returning coins. A positive result lights
        /// Take and marks the win unclaimed. Any other result re-enables betting with Take
        /// disabled.
        /// </summary>
        public void SetTotalWinAmountValue()
        {
            winAmount = ApiHandler.Instance.GetWinAmountValue();
            if (winAmount == 0) // Means lose
            {
                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins(); // Clearing plater bets
            }
            if (winAmount > 0)
            {
                GlowTake(true);
                GlowPrev(false);
                isWinValueClaimed = false;
                m_TakeButton.interactable = true;
            }
            else
            {
                GlowTake(false);
                SetButtonInteractable(true);
                isWinValueClaimed = true;
                m_TakeButton.interactable = false;
            }

            m_TotalWinAmount.text = winAmount.ToString();
        }

        /// <summary>
        /// Covers the main betting buttons and every per-spot button; Take and Close are not
        /// touched.
        /// </summary>
        public void SetButtonInteractable(bool value)
        {
            m_BetButton.interactable = value;
            m_DoubleButton.interactable = value;
            m_RebetButton.interactable = value;
            m_ClearButton.interactable = value;
            CancelSpecificBet.interactable = value;
            foreach (var button in m_BetableButtons)
            {
                button.interactable = value;
            }
        }

        /// <summary>
        /// Maps a result number to a pin index: 1–9 give index n−1 and 0 gives 9. For example, 4
        /// starts StartSpriteChange(3). Any other value starts nothing.
        /// </summary>
        public void SetPreviousWinGlow(int value)
        {
            switch (value)
            {
                case 0:
                    StartSpriteChange(9);
                    break;
                case 1:
                    StartSpriteChange(0);
                    break;
                case 2:
                    StartSpriteChange(1);
                    break;
                case 3:
                    StartSpriteChange(2);
                    break;
                case 4:
                    StartSpriteChange(3);
                    break;
                case 5:
                    StartSpriteChange(4);
                    break;
                case 6:
                    StartSpriteChange(5);
                    break;
                case 7:
                    StartSpriteChange(6);
                    break;
                case 8:
                    StartSpriteChange(7);
                    break;
                case 9:
                    StartSpriteChange(8);
                    break;
                default:
                    break;
            }
        }


        public void SetWinValueGlow()
        {
            StopBetWinGlow();
            int winningNumber = 1;
            print("Winning Number For Glowww: " + winningNumber);
            switch (winningNumber)
            {
                case 0:
                    StartSpriteChange(9);
                    break;
                case 1:
                    StartSpriteChange(0);
                    break;
                case 2:
                    StartSpriteChange(1);
                    break;
                case 3:
                    StartSpriteChange(2);
                    break;
                case 4:
                    StartSpriteChange(3);
                    break;
                case 5:
                    StartSpriteChange(4);
                    break;
                case 6:
                    StartSpriteChange(5);
                    break;
                case 7:
                    StartSpriteChange(6);
                    break;
                case 8:
                    StartSpriteChange(7);
                    break;
                case 9:
                    StartSpriteChange(8);
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Each call adds another blink loop to the list; the flag lets StopBetWinGlow skip the
        /// reset when nothing is blinking.
        /// </summary>
        public void StartSpriteChange(int index)
        {
            activeSpriteCoroutines.Add(StartCoroutine(ChangeSprite(index)));
            isWinSpriteChanged = true;
        }

        /// <summary>
        /// Toggles between the red and default pins every 0.2 s until stopped.
        /// </summary>
        IEnumerator ChangeSprite(int index)
        {

            while (true)
            {

                DefaultPin.SetActive(false);
                RedPin.SetActive(true);
                yield return new WaitForSeconds(0.2f);

                DefaultPin.SetActive(true);
                RedPin.SetActive(false);
                yield return new WaitForSeconds(0.2f);
            }
        }

        public void StopBetWinGlow()
        {
            if (isWinSpriteChanged)
            {
                StopSpriteChange();
            }
        }

        /// <summary>
        /// Stops every stored blink loop, leaves the default pin showing and switches back to the
        /// Bet button.
        /// </summary>
        public void StopSpriteChange()
        {
            DeActiveReBet();
            DefaultPin.SetActive(true);
            RedPin.SetActive(false);
            foreach (var coroutine in activeSpriteCoroutines)
            {
                if (coroutine != null)
                {
                    StopCoroutine(coroutine);
                }
            }
            activeSpriteCoroutines.Clear();
            isWinSpriteChanged = false;
        }

        public void OnBetButtonClicked()
        {
            // The bet is accepted only when the total reaches the minimum of 5. The connection
            // check runs only in that case, so a small bet needs no connection.
            if (BetManager.Instance.GetTotalBetAmount() >= 5)
            {

                //check for internet Connection
                if (NetworkConnectivity.Instance != null && !NetworkConnectivity.Instance.IsInternetAvailable())
                {
                    OnCloseButtonClicked();
                    PlayerPrefs.SetInt("NoInternet", 1);
                    return;
                }

                Debug.LogError("BetAccepted.................");
                isBetAccepted = true;
                m_BottomMessageBox.text = "Your Bet Has Been Accepted.";
                SetButtonInteractable(false);
                GlowBetOk(false);
                // All controls were just disabled, and only Rebet is turned back on.
                m_RebetButton.interactable = true;
                print("Bet Button Clicked Print the Ticket");
                BetManager.Instance.CheckPlayerPlacedBets();
            }
        }

        public void OnCloseButtonClicked()
        {
            SceneManager.LoadScene(mainMenuScence);
        }

        /// <summary>
        /// Doubling is refused when the coin balance is below the current total bet. For example,
        /// 40 coins against a 50 total shows "Score Insufficient." and leaves the bets as they are.
        /// </summary>
        private void OnDoubleButtonClicked()
        {
            if (PlayerData.Instance.GetTotalCoins() < BetManager.Instance.GetTotalBetAmount())
            {
                Debug.Log("Not enough coins Double Wala!");
                Instance.ShowNotEnoughCoins();
                return;
            }
            BetManager.Instance.DoubleBet();
        }

        /// <summary>
        /// Resets acceptance, returns to the Bet button and stops the pin blink before BetManager
        /// restores the bets. Bet OK then glows so the restored bets still need confirming.
        /// </summary>
        private void OnRebetButtonClicked()
        {
            isBetAccepted = false;
            print("Rebet Button Clicked");
            DeActiveReBet();
            StopSpriteChange();
            BetManager.Instance.Rebet();
            GlowBetOk(true);
        }

        private void OnClearButtonClicked()
        {
            GlowBetOk(false);
            BetManager.Instance.ClearAllBetAndReturnCoins();
        }

        /// <summary>
        /// ResetMessage is called by name after 2 s through Invoke, so renaming that method would
        /// silently stop the reset.
        /// </summary>
        public void ShowMaxBetReached()
        {
            m_BottomMessageBox.text = "Maximum Bet Limit is 5000.";
            Invoke("ResetMessage", 2f);
        }

        void ResetMessage()
        {
            m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet -5";
        }

        /// <summary>
        /// Any running count is stopped first, so two counters never write to the win text at the
        /// same time.
        /// </summary>
        public void AnimateWinAmount(float targetAmount, bool countDown = false)
        {
            if (winAmountCoroutine != null)
                StopCoroutine(winAmountCoroutine);

            winAmountCoroutine = StartCoroutine(CountWinAmount(targetAmount, countDown));
        }

        /// <summary>
        /// Counting down shows the decay sequence as generated, from the amount to 0. Counting up
        /// reverses it. Each step lasts 0.08 s, and the final text is "0" or the rounded target.
        /// For example, 10 gives 10,7,4,3,2,1,0, seven steps taking 0.56 s.
        /// </summary>
        IEnumerator CountWinAmount(float targetAmount, bool countDown)
        {
            List<int> sequence = GenerateDecaySequence(Mathf.RoundToInt(targetAmount));

            if (!countDown)
            {
                sequence.Reverse(); // For count-up, reverse the sequence
            }

            foreach (int value in sequence)
            {
                m_TotalWinAmount.text = value.ToString();
                yield return new WaitForSeconds(0.08f); // Fixed steps for crisp animation
            }

            m_TotalWinAmount.text = countDown ? "0" : Mathf.RoundToInt(targetAmount).ToString();
        }
        /// <summary>
        /// Multiplies by roughly 2/3 until the value falls below minValue, adding each rounded
        /// value that differs from the last one added, then appends 0. A start of 0 or below gives
        /// just [0].
        /// </summary>
        List<int> GenerateDecaySequence(int startAmount, float decayFactor = 0.6666667f, int minValue = 1)
        {
            List<int> values = new List<int>();

            for (float val = startAmount; val >= minValue; val *= decayFactor)
            {
                int rounded = Mathf.RoundToInt(val);

                // Avoid duplicate values in the sequence
                if (values.Count == 0 || values[values.Count - 1] != rounded)
                {
                    values.Add(rounded);
                }
            }

            // Always end with 0
            values.Add(0);

            return values;
        }




    }
}
