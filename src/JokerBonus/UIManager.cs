/*
 * Drives the betting screen of a wheel game. It wires the bet, double, rebet, clear, cancel, take
 * and close buttons, plus Enter and Space keys, to BetManager, ApiHandler and PlayerData. It keeps
 * the bottom message text, the bet and win totals and the button states in step with each round.
 * Round state sits in shared flags: isWinValueClaimed is cleared when a win arrives and set again
 * by Take, RotateWheel reads it to set isNoRotation, and OnTakeButtonClicked reads that flag to
 * decide whether Rebet reappears. Looping coroutines blink the timer, the glow images and the pins
 * until the matching stop method runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using DG.Tweening;
using UnityEngine.SceneManagement;

namespace JokerBonus
{
    public class UIManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to run Awake; other classes reach this screen through it.
        /// </summary>
        public static UIManager Instance { get; private set; }

        public HistoryBase historyPrefab;
        public TextMeshProUGUI m_TotalBetPlaced;
        public TextMeshProUGUI m_TotalWinAmount;
        /// <summary>
        /// Holds the win last read in SetTotalWinAmountValue; OnTakeButtonClicked parses the label
        /// text into its own local instead of reading this field.
        /// </summary>
        private float winAmount;
        public TextMeshProUGUI m_TimerText;
        public TextMeshProUGUI m_BottomMessageBox;

        public Button m_RebetButton;
        public Button m_TakeButton;
        [SerializeField] public Button m_BetButton;
        [SerializeField] private Button m_DoubleButton;
        [SerializeField] private Button m_ClearButton;
        [SerializeField] private Button m_CloseButton;
        [SerializeField] private Button CancelSpecificBet;
        [SerializeField] private GameObject m_NotEnoughCoins;


        [Header("Pin Objects")]
        public GameObject DefaultPin;
        public GameObject RedPin;

        public GameObject TimerGlow;
        public GameObject BetOkGlow;
        public GameObject PrevGlow;
        public GameObject TakeGlow;

        private Image betOkImage;
        private Image prevGlowImage;
        private Image takeGlowImage;

        private Coroutine glowCoroutine;
        /// <summary>
        /// Half-period of the timer blink in seconds: every 0.3 s the timer glow flips, giving one
        /// on/off cycle every 0.6 s.
        /// </summary>
        private float blinkInterval = 0.3f;

        public Button[] m_BetableButtons;

        private Coroutine timerBlinkCoroutine;
        /// <summary>
        /// When true, TimerBlink also flashes the timer text and m_TimerZeor, and StopTimerBlink
        /// turns both back on.
        /// </summary>
        public bool isExeTimer = false;
        public GameObject m_TimerZeor;

        /// <summary>
        /// Every pin-blink coroutine started by StartSpriteChange, kept so StopSpriteChange can
        /// stop all of them at once.
        /// </summary>
        private List<Coroutine> activeSpriteCoroutines = new List<Coroutine>();
        /// <summary>
        /// False while a won amount waits to be taken; RotateWheel skips the spin in that state.
        /// </summary>
        private bool isWinValueClaimed = true;
        [HideInInspector] public bool isBetAccepted = false;
        /// <summary>
        /// Set by RotateWheel when the spin was skipped; it keeps OnTakeButtonClicked from showing
        /// the Rebet button.
        /// </summary>
        public bool isNoRotation = false;
        public bool isWinSpriteChanged = false;
        public bool isWinAnimCompleted = true;

        /// <summary>
        /// One fade loop per glow image; the key check in HandleGlow keeps a second loop from
        /// starting on an image that already pulses.
        /// </summary>
        private Dictionary<Image, Coroutine> activeGlows = new Dictionary<Image, Coroutine>();


        /// <summary>
        /// Scene name passed to SceneManager.LoadScene when the player leaves or the connection is
        /// found to be down.
        /// </summary>
        public string mainMenuScence;

        void Awake()
        {
            // The first instance becomes the singleton; any later copy destroys its whole
            // GameObject, so each scene keeps one screen controller.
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
            // Runs before any listener is added, so a lost connection sends the player to
            // mainMenuScence before the screen is set up.
            CheckForInternet();
            m_NotEnoughCoins.SetActive(false);

            m_TakeButton.onClick.AddListener(OnTakeButtonClicked);
            m_BetButton.onClick.AddListener(OnBetButtonClicked);
            m_DoubleButton.onClick.AddListener(OnDoubleButtonClicked);
            m_RebetButton.onClick.AddListener(OnRebetButtonClicked);
            m_ClearButton.onClick.AddListener(OnClearButtonClicked);
            m_CloseButton.onClick.AddListener(OnCloseButtonClicked);
            CancelSpecificBet.onClick.AddListener(CancelSpecificBetClicked);

            // Starts with Bet shown and Rebet hidden, since there is no earlier bet to repeat.
            DeActiveReBet();

            BetOkGlow.SetActive(false);
            PrevGlow.SetActive(false);
            TakeGlow.SetActive(false);
            // The glow images start fully transparent; LoopGlow then fades them in from alpha 0.
            if (BetOkGlow)
                BetOkGlow.GetComponent<Image>().color = SetAlpha(BetOkGlow.GetComponent<Image>().color, 0f);
            if (PrevGlow)
                PrevGlow.GetComponent<Image>().color = SetAlpha(PrevGlow.GetComponent<Image>().color, 0f);
            if (TakeGlow)
                TakeGlow.GetComponent<Image>().color = SetAlpha(TakeGlow.GetComponent<Image>().color, 0f);

            m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet=5";
            // Take stays disabled until a win is reported through CheckPreviousWinnValue or
            // SetTotalWinAmountValue.
            m_TakeButton.interactable = false;
        }


        private void Update()
        {
            // Enter goes to Bet when that button is visible and enabled, otherwise to Rebet; the
            // checks match the on-screen state, so a key never acts on a hidden or disabled
            // button.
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

            // Space takes the win only under the same conditions that would let the Take button be
            // clicked.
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
        /// With no NetworkConnectivity object the check is skipped; with one that reports no
        /// connection, it loads the main menu and stores 1 under the "NoInternet" key.
        /// </summary>
        public void CheckForInternet()
        {
            if (NetworkConnectivity.Instance != null)
            {
                if (!NetworkConnectivity.Instance.IsInternetAvailable())
                {
                    OnCloseButtonClicked();
                    PlayerPrefs.SetInt("NoInternet", 1);
                }
            }
        }

        /// <summary>
        /// Restores a win left from an earlier round: Take is enabled and glowing and the betting
        /// buttons stay locked until the win is taken.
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
        /// Collects the shown win, with the same connectivity check as Bet. Bets are cleared
        /// without refunding coins, the label counts down to 0, ApiHandler records the take, and
        /// the betting buttons unlock.
        /// </summary>
        public void OnTakeButtonClicked()
        {
            if (NetworkConnectivity.Instance != null)
            {
                if (!NetworkConnectivity.Instance.IsInternetAvailable())
                {
                    OnCloseButtonClicked();
                    PlayerPrefs.SetInt("NoInternet", 1);
                    return;
                }
            }

            SoundManager.Instance.PlayTakeButtonSound();
            BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();

            // The out variable is local, so the value comes from the label text; a label that does
            // not parse is simply reset to "0" with no count-down.
            if (float.TryParse(m_TotalWinAmount.text, out float winAmount))
            {
                AnimateWinAmount(winAmount, true);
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


            // After a skipped spin, Rebet stays hidden and Bet stays shown for the new round.
            if (!isNoRotation)
            {
                ActiveReBet();
            }

            SetButtonInteractable(true);
            m_TakeButton.interactable = false;
            isBetAccepted = false;
            isWinValueClaimed = true;
        }

        /// <summary>
        /// Only one blink coroutine runs at a time, so repeated calls do not speed up the blink.
        /// </summary>
        public void StartTimerBlink()
        {
            if (timerBlinkCoroutine == null)
            {
                timerBlinkCoroutine = StartCoroutine(TimerBlink());
            }
        }


        /// <summary>
        /// Stopping leaves the glow off and, in the isExeTimer case, forces the timer text and zero
        /// marker visible, since the blink may have stopped while they were hidden.
        /// </summary>
        public void StopTimerBlink()
        {
            if (timerBlinkCoroutine != null)
            {
                StopCoroutine(timerBlinkCoroutine);
                timerBlinkCoroutine = null;
                TimerGlow.SetActive(false);

                if (isExeTimer)
                {
                    m_TimerText.gameObject.SetActive(true);
                    m_TimerZeor.SetActive(true);
                }
            }
        }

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
        /// Turning a glow on starts its fade loop once; turning it off hides the object, stops and
        /// forgets the loop, and clears the alpha so the image is transparent again.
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
        /// Each half of the pulse takes 0.25 s, so a full fade in and out lasts 0.5 s and repeats
        /// until HandleGlow stops it.
        /// </summary>
        private IEnumerator LoopGlow(Image image)
        {
            float duration = 0.5f;
            while (true)
            {
                yield return FadeImageAlpha(image, 0f, 1f, duration / 2f);
                yield return FadeImageAlpha(image, 1f, 0f, duration / 2f);
            }
        }

        /// <summary>
        /// Only alpha changes; the RGB values are taken once at the start. Mathf.Lerp clamps its
        /// input, so the last frame cannot pass the target, and the line after the loop sets the
        /// exact end value.
        /// </summary>
        private IEnumerator FadeImageAlpha(Image image, float from, float to, float duration)
        {
            float elapsed = 0f;
            Color color = image.color;

            while (elapsed < duration)
            {
                elapsed += Time.deltaTime;
                float t = Mathf.Lerp(from, to, elapsed / duration);
                image.color = SetAlpha(color, t);
                yield return null;
            }

            image.color = SetAlpha(color, to);
        }

        private Color SetAlpha(Color color, float alpha)
        {
            color.a = alpha;
            return color;
        }

        /// <summary>
        /// Bet and Rebet share one slot: this pair of methods always shows exactly one of them, and
        /// the Prev glow follows Rebet.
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

            // Below 5 the prompt is reset and the BetOk glow turned off. The check reads the
            // total after CancelSpecificBet changed it.
            if (BetManager.Instance.GetTotalBetAmount() < 5f)
            {
                m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet -5";
                GlowBetOk(false);
            }
        }

        #region Totalbetplace

        /// <summary>
        /// Shows the BetManager total as given, with no formatting.
        /// </summary>
        public void SetTotalBetPlacedValue()
        {
            m_TotalBetPlaced.text = BetManager.Instance.GetTotalBetAmount().ToString();
        }
        #endregion

        #region Totalwinn

        /// <summary>
        /// With the win taken, the spin goes ahead and isWinAnimCompleted is cleared. With a win
        /// still pending, the spin is skipped, Rebet is hidden and isNoRotation marks the round.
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

        /// <summary>
        /// Only changes the message; the m_NotEnoughCoins popup is not shown here.
        /// </summary>
        public void ShowNotEnoughCoins()
        {
            m_BottomMessageBox.text = "Score Insufficient.";
        }

        private IEnumerator ShowAndHideNotEnoughCoins()
        {
            m_NotEnoughCoins.transform.localScale = Vector3.zero;

            m_NotEnoughCoins.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);

            m_NotEnoughCoins.SetActive(true);

            yield return new WaitForSeconds(2f);

            m_NotEnoughCoins.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
            {
                m_NotEnoughCoins.SetActive(false);
            });
        }

        /// <summary>
        /// Reads the round's win from ApiHandler. Zero clears the bets without refund and unlocks
        /// betting. A positive win lights Take and leaves the betting buttons as they were until
        /// Take is pressed.
        /// </summary>
        public void SetTotalWinAmountValue()
        {
            winAmount = ApiHandler.Instance.GetWinAmountValue();

            if (winAmount == 0)
            {
                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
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
        /// Covers every betting control except Take, whose state callers set on their own.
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
        #endregion

        /// <summary>
        /// Maps values 1 to 9 to pin index value minus 1 and value 0 to index 9, so 5 becomes 4 and
        /// 0 becomes 9; any other value starts nothing.
        /// </summary>
        public void SetPreviousWinGlow(int value)
        {
            switch (value)
            {
                case 0: StartSpriteChange(9); break;
                case 1: StartSpriteChange(0); break;
                case 2: StartSpriteChange(1); break;
                case 3: StartSpriteChange(2); break;
                case 4: StartSpriteChange(3); break;
                case 5: StartSpriteChange(4); break;
                case 6: StartSpriteChange(5); break;
                case 7: StartSpriteChange(6); break;
                case 8: StartSpriteChange(7); break;
                case 9: StartSpriteChange(8); break;
            }
        }

        public void SetWinValueGlow()
        {
            // Any running pin blink is stopped first so blink loops do not pile up.
            StopBetWinGlow();
            int winningNumber = 1;
            print("Winning Number For Glowww: " + winningNumber.ToString());
            switch (winningNumber)
            {
                case 0: StartSpriteChange(9); break;
                case 1: StartSpriteChange(0); break;
                case 2: StartSpriteChange(1); break;
                case 3: StartSpriteChange(2); break;
                case 4: StartSpriteChange(3); break;
                case 5: StartSpriteChange(4); break;
                case 6: StartSpriteChange(5); break;
                case 7: StartSpriteChange(6); break;
                case 8: StartSpriteChange(7); break;
                case 9: StartSpriteChange(8); break;
            }
        }

        /// <summary>
        /// Each call adds another running coroutine and sets isWinSpriteChanged, which
        /// StopBetWinGlow checks before stopping them.
        /// </summary>
        public void StartSpriteChange(int index)
        {
            activeSpriteCoroutines.Add(StartCoroutine(ChangeSprite(index)));
            isWinSpriteChanged = true;
        }

        /// <summary>
        /// Swaps the default and red pin every 0.2 s, a 0.4 s cycle, until StopSpriteChange stops
        /// it.
        /// </summary>
        private IEnumerator ChangeSprite(int index)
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
        /// Also calls DeActiveReBet, so stopping the pin blink always brings back the Bet button.
        /// The pins end in the default state and the list is emptied for the next round.
        /// </summary>
        public void StopSpriteChange()
        {
            DeActiveReBet();
            DefaultPin.SetActive(true);
            RedPin.SetActive(false);
            foreach (var coroutine in activeSpriteCoroutines)
            {
                if (coroutine != null)
                    StopCoroutine(coroutine);
            }

            activeSpriteCoroutines.Clear();

            isWinSpriteChanged = false;
        }

        #region ONCLICK EVENTS

        public void OnBetButtonClicked()
        {
            // The bet is accepted only when the total reaches the minimum of 5 that the message
            // text names.
            if (BetManager.Instance.GetTotalBetAmount() >= 5)
            {
                // The connectivity check runs only once the minimum is met; below 5 the click does
                // nothing at all.
                if (NetworkConnectivity.Instance != null)
                {
                    if (!NetworkConnectivity.Instance.IsInternetAvailable())
                    {
                        OnCloseButtonClicked();
                        PlayerPrefs.SetInt("NoInternet", 1);
                        return;
                    }
                }
                Debug.LogError("BetAccepted.................");
                isBetAccepted = true;
                m_BottomMessageBox.text = "Your Bet Has Been Accepted.";
                // Locking every betting control also disables Rebet, so Rebet is re-enabled on the
                // next line to stay usable after acceptance.
                SetButtonInteractable(false);
                GlowBetOk(false);
                m_RebetButton.interactable = true;
                print("Bet Button Clicked Print the Ticket");
                BetManager.Instance.CheckPlayerPlacedBets();
            }
        }

        public void OnCloseButtonClicked()
        {
            SceneManager.LoadScene(mainMenuScence);
        }

        private void OnDoubleButtonClicked()
        {
            // Doubling adds a stake equal to the current total, so the player needs at least that
            // many coins: a total of 50 needs 50 or more.
            if (PlayerData.Instance.GetTotalCoins() < BetManager.Instance.GetTotalBetAmount())
            {
                Debug.Log("Not enough coins Double Wala!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            BetManager.Instance.DoubleBet();
        }

        /// <summary>
        /// Order matters: the accepted flag is cleared, Bet replaces Rebet, the pin blink stops,
        /// BetManager repeats the previous bets, and BetOk glows to prompt confirmation.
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

        /// <summary>
        /// The BetOk glow goes off because the cleared total is no longer a bet that can be
        /// confirmed.
        /// </summary>
        private void OnClearButtonClicked()
        {
            GlowBetOk(false);
            BetManager.Instance.ClearAllBetAndReturnCoins();
        }

        #endregion

        public void ShowMaxBetReached()
        {
            m_BottomMessageBox.text = "Maximum Bet Limit is 5000.";
            // Invoke finds ResetMessage by its string name, so renaming that method silently stops
            // the reset.
            Invoke("ResetMessage", 2f); // Reset message after 2 seconds
        }

        private void ResetMessage()
        {

            m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet=5";
        }

        private Coroutine winAmountCoroutine;

        /// <summary>
        /// Any count already running is stopped first so two counts never write the label at once.
        /// </summary>
        public void AnimateWinAmount(float targetAmount, bool countDown = false)
        {
            if (winAmountCoroutine != null)
                StopCoroutine(winAmountCoroutine);

            winAmountCoroutine = StartCoroutine(CountWinAmount(targetAmount, countDown));
        }

        /// <summary>
        /// With countDown true the label falls from the target to 0; otherwise the same steps run
        /// upward from 0. Each step waits 0.08 s, so a target of 10 takes 7 steps, about 0.56 s.
        /// </summary>
        IEnumerator CountWinAmount(float targetAmount, bool countDown)
        {
            List<int> sequence = GenerateDecaySequence(Mathf.RoundToInt(targetAmount));
            if (!countDown) sequence.Reverse();

            foreach (int value in sequence)
            {
                m_TotalWinAmount.text = value.ToString();
                yield return new WaitForSeconds(0.08f);
            }

            m_TotalWinAmount.text = countDown ? "0" : Mathf.RoundToInt(targetAmount).ToString();
        }

        /// <summary>
        /// Multiplies by about 2/3 until the value drops below minValue, storing the rounded value
        /// and skipping repeats. Start 10 gives 10, 6.67, 4.44, 2.96, 1.98, 1.32, so the result is
        /// 10, 7, 4, 3, 2, 1, 0. A start of 0 or less gives just 0.
        /// </summary>
        List<int> GenerateDecaySequence(int startAmount, float decayFactor = 0.6666667f, int minValue = 1)
        {
            List<int> sequence = new List<int>();
            float value = startAmount;

            while (value >= minValue)
            {
                int rounded = Mathf.RoundToInt(value);
                if (sequence.Count == 0 || sequence[sequence.Count - 1] != rounded)
                {
                    sequence.Add(rounded);
                }
                value *= decayFactor;
            }

            sequence.Add(0); // Add 0 at the end
            return sequence;
        }

    }
}
