/*
 * Runs the betting screen of a 7Up/7Down round. It wires button clicks and keys to bet, double,
 * clear, cancel, take and close actions, hands the money work to the BetManager and ApiHandler
 * singletons, and shows their results through text, button interactability and glow effects. A
 * round goes through bet placement, result handling in RotateWheel, WinCheck and
 * SetTotalWinAmountValue, then either claiming the win with Take or betting it again with the
 * with-win-amount buttons, and ends with a countdown popup that reopens betting. The flags
 * isWinValueClaimed, isNoRotation, isExeNextBet and isBetAccepted carry state between these steps.
 * Each glow is a coroutine guarded by a stored handle or bool, so it starts once and resets its
 * sprites when stopped, and isGameExe switches between a layout with scale tweens and one without.
 */
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

namespace _7up7Down
{
    /// <summary>
    /// Single-instance component that is reached through Instance, including from its own methods,
    /// which call Instance.GlowTake and Instance.ShowNotEnoughCoins.
    /// </summary>
    public class UIManager : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake to the first instance that wakes; any later instance destroys its own
        /// GameObject and leaves this value unchanged.
        /// </summary>
        public static UIManager Instance { get; private set; }

        [SerializeField] public TextMeshProUGUI m_TotalBetPlaced;
        [SerializeField] public TextMeshProUGUI m_TotalWinAmount;
        /// <summary>
        /// Holds the win value last read from ApiHandler in SetTotalWinAmountValue, which then
        /// writes it to m_TotalWinAmount.
        /// </summary>
        private float winAmount;
        public TextMeshProUGUI m_SocketTimerText;
        [SerializeField] public TextMeshProUGUI m_TimerText;
        public TextMeshProUGUI m_BottomMessageBox;
        public Button m_RebetButton;
        public Button m_TakeButton;
        [SerializeField] public Button m_BetButton;
        [SerializeField] private Button m_DoubleButton;
        [SerializeField] private Button m_ClearButton;
        [SerializeField] private GameObject m_ClearButtonGlow;
        [SerializeField] public Button m_CloseButton;
        [SerializeField] private Button CancelSpecificBet;
        [SerializeField] private GameObject m_NotEnoughCoins;
        public GameObject TimerGlowYellow;
        public GameObject TimerGlowRed;
        public GameObject BetOkGlow;
        public GameObject PrevGlow;
        public GameObject TakeGlow;
        private Image betOkImage;
        private Image prevGlowImage;
        private Image takeGlowImage;
        private Coroutine glowCoroutine;
        private List<Coroutine> activeSpriteCoroutines = new List<Coroutine>();
        /// <summary>
        /// Maps each glow Image to its running LoopGlow coroutine, so HandleGlow starts at most one
        /// fade loop per image and can find that loop again to stop it.
        /// </summary>
        private Dictionary<Image, Coroutine> activeGlows = new Dictionary<Image, Coroutine>();
        public Button[] m_BetableButtons;
        /// <summary>
        /// Null whenever the yellow timer blink is not running; StartTimerYellowBlink and
        /// StopTimerYellowBlink both test it as their guard.
        /// </summary>
        Coroutine timerBlinkCoroutine;
        /// <summary>
        /// Seconds between toggles, so one full on-off blink of the timer glow takes 0.4 seconds.
        /// </summary>
        private float blinkInterval = 0.2f;
        /// <summary>
        /// When true, the yellow blink also toggles the timer text and m_TimerZeor, and stopping
        /// the blink shows both of them again.
        /// </summary>
        public bool isExeTimer;
        public GameObject m_TimerZeor;


        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
        }
        [Space(20F)]
        [Header("7up7Down")]
        public bool isGameExe;
        public Button[] m_DisplayBetButton;
        public GameObject m_BetParent;
        public GameObject m_BetOptionsParent;
        public Image[] m_DisplayBetButtonImages;
        public Sprite m_DisplayBetDefalult, m_DisplayBetGlow1, m_DisplayBetGlow2;
        /// <summary>
        /// True while no win is pending. SetTotalWinAmountValue and CheckPreviousWinnValue set it
        /// to false when a win exists, WinCheck then returns early, and RotateWheel sets
        /// isNoRotation until Take sets this flag back to true.
        /// </summary>
        public bool isWinValueClaimed = true;
        public bool isWinAnimCompleted = true;
        public GameObject m_GameButtons;
        public Image m_7UpGlowImage;
        public Sprite m_7UpGlowDefault, m_7UpGlow;
        public Button m_Bottom7Up;
        public Image m_7DownGlowImage;
        public Sprite m_7DownGlowDefault, m_7DownGlow;
        public Button m_Bottom7Down;
        public Button m_Bottom7Up_Zoom;
        public Button m_Bottom7Down_Zoom;
        public Button m_SevenUpButton;
        public Button m_SevenDownButton;
        public Button m_SevenUpButton_WithWinAmount;
        public Button m_SevenDownButton_WithWinAmount;
        /// <summary>
        /// Only one of is7upSelected and is7downSelected is true after a side button is clicked,
        /// because each click handler sets its own flag and clears the other before sending the
        /// bet.
        /// </summary>
        public bool is7upSelected;
        public bool is7downSelected;

        [Space(10f)]
        public bool socketBetAllowed = false;
        public GameObject m_PopUpMessageBox7up;
        public TextMeshProUGUI m_PopUpMessageText7up;
        /// <summary>
        /// SetHeaderCard sets this flag and ResetAllHeaderCards clears it. HideGameOverPanel
        /// reopens bet placement only while it is false.
        /// </summary>
        private bool isAnyHeaderCardSet;
        /// <summary>
        /// SetTotalWinAmountValue sets this flag after a result. ShowGameOverPanel clears it, and
        /// so does the first with-win-amount bet in exe mode, so only that one bet after a result
        /// is sent with useWinAmount true.
        /// </summary>
        public bool isExeNextBet;

        private void Start()
        {
            // When offline this requests the main menu scene and stores the NoInternet flag, but
            // the rest of Start still runs in this frame.
            CheckForInternet();
            m_NotEnoughCoins.SetActive(false);

            // Take goes through a wrapper so that a click always passes false and takes the claim
            // path of OnTakeButtonClicked, not the continue-with-win path.
            m_TakeButton.onClick.AddListener(OnTakeClickedWrapper);
            // The bet button passes useWinAmount false through TriggerBetButtonClicked. Only the
            // with-win-amount side buttons can send true.
            m_BetButton.onClick.AddListener(TriggerBetButtonClicked);
            m_DoubleButton.onClick.AddListener(OnDoubleButtonClicked);
            m_ClearButton.onClick.AddListener(OnClearButtonClicked);
            m_CloseButton.onClick.AddListener(OnCloseButtonClicked);
            CancelSpecificBet.onClick.AddListener(CancelSpecificBetClicked);

            for (int i = 0; i < m_DisplayBetButton.Length; i++)
            {
            }
            // Both zoom buttons only collapse the amount options panel and restore the bottom
            // 7Up/7Down buttons.
            m_Bottom7Up_Zoom.onClick.AddListener(OnOptionSelectedClicked);
            m_Bottom7Down_Zoom.onClick.AddListener(OnOptionSelectedClicked);

            // Initial state: Bet is shown and Rebet hidden, every glow object is off, and the Take
            // button stays disabled until a win is reported.
            DeActiveReBet();
            m_BetOptionsParent.SetActive(false);
            BetOkGlow.SetActive(false);
            PrevGlow.SetActive(false);
            TakeGlow.SetActive(false);
            m_ClearButtonGlow.SetActive(false);
            // The glow images start fully transparent, so the first LoopGlow fade goes up from
            // alpha 0.
            if (BetOkGlow)
            {
                Image img = BetOkGlow.GetComponent<Image>();
                img.color = SetAlpha(img.color, 0f);
            }

            if (PrevGlow)
            {
                Image img = PrevGlow.GetComponent<Image>();
                img.color = SetAlpha(img.color, 0f);
            }

            if (TakeGlow)
            {
                Image img = TakeGlow.GetComponent<Image>();
                img.color = SetAlpha(img.color, 0f);
            }
            m_TakeButton.interactable = false;
            // A plain side button records the chosen side, sends the current bet without the win
            // amount, lights that side's glow and writes the acceptance message.
            m_SevenUpButton.onClick.AddListener(() =>
            {
                is7upSelected = true;
                is7downSelected = false;

                OnBetButtonClicked();
                Set7UpBetPlaced(true);
                HideGameButtonAnim();
                m_BottomMessageBox.text = "Your Bet on '7Up' has been Accepted.";
            });
            m_SevenDownButton.onClick.AddListener(() =>
            {
                is7downSelected = true;
                is7upSelected = false;

                OnBetButtonClicked();
                Set7DownBetPlaced(true);
                HideGameButtonAnim();
                m_BottomMessageBox.text = "Your Bet on '7Down' has been Accepted.";
            });
            // In exe mode the bet reuses the win only when isExeNextBet is set. In the first round
            // it sends false, and after a result it sends true once and clears the flag. The
            // opposite side button, the cancel-bet glow and Clear are then turned off so a round
            // holds only one side. Outside exe mode the win amount is always used.
            m_SevenUpButton_WithWinAmount.onClick.AddListener(() =>
            {
                is7upSelected = true;
                is7downSelected = false;

                if (isGameExe)
                {
                    if(isExeNextBet)
                    {
                        Debug.LogError("Next Round");
                        OnBetButtonClicked(true);
                        isExeNextBet = false;
                    }
                    else
                    {
                        Debug.LogError("First Round");
                        OnBetButtonClicked(false);
                    }

                    m_SevenDownButton_WithWinAmount.interactable = false;
                    StopExeCancelBetGlow();
                    m_ClearButton.interactable = false;
                }
                else
                {
                    OnBetButtonClicked(true);
                }

                Set7UpBetPlaced(true);
                HideGameButtonAnim();
                StopGlowBottomGameButton();
                GlowTake(false);
                m_7UpGlowImage.sprite = m_7UpGlow;
                m_BottomMessageBox.text = "Your Bet on '7Up' has been Accepted.";
            });
            // Mirror of the 7Up handler with the sides swapped. It disables the 7Up with-win
            // button and lights the 7Down glow sprite.
            m_SevenDownButton_WithWinAmount.onClick.AddListener(() =>
            {
                is7downSelected = true;
                is7upSelected = false;

                if (isGameExe)
                {
                    if(isExeNextBet)
                    {
                        Debug.LogError("Next Round");
                        OnBetButtonClicked(true);
                        isExeNextBet = false;
                    }
                    else
                    {
                        Debug.LogError("First Round");
                        OnBetButtonClicked(false);
                    }
                    m_SevenUpButton_WithWinAmount.interactable = false;
                    StopExeCancelBetGlow();
                    m_ClearButton.interactable = false;
                }
                else
                {
                    OnBetButtonClicked(true);
                }
                Set7DownBetPlaced(true);
                HideGameButtonAnim();
                StopGlowBottomGameButton();
                GlowTake(false);
                m_7DownGlowImage.sprite = m_7DownGlow;
                m_BottomMessageBox.text = "Your Bet on '7Down' has been Accepted.";
            });

            // Same effect as SetButtonInteractable(socketBetAllowed).
            if (socketBetAllowed)
            {
                SetButtonInteractable(true);
            }
            else
            {
                SetButtonInteractable(false);
            }
            // These stay off until GameButtonAnim, ShowBetOptions or a Take in exe mode turns them
            // on.
            m_SevenDownButton_WithWinAmount.interactable = false;
            m_SevenUpButton_WithWinAmount.interactable = false;
        }

        private void Update()
        {
            // Enter, from either keyboard key, acts like clicking Bet only when that button
            // exists, is interactable and is active in the hierarchy, which are the same
            // conditions a mouse click would need.
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                if (m_BetButton != null && m_BetButton.interactable && m_BetButton.gameObject.activeInHierarchy)
                {
                    Debug.LogError("Bet Button Clicked KeyBoarddd");
                    OnBetButtonClicked();
                }
                else if (m_RebetButton != null && m_RebetButton.interactable && m_RebetButton.gameObject.activeInHierarchy)
                {
                    Debug.LogError("Rebet Button Clicked KeyBoarddd");
                }
            }
            // Space runs OnTakeButtonClicked with its default false, so it claims the win exactly
            // like clicking Take.
            if (Input.GetKeyDown(KeyCode.Space))
            {
                if (m_TakeButton != null && m_TakeButton.interactable && m_TakeButton.gameObject.activeInHierarchy)
                {
                    Debug.LogError("Take Button Clicked KeyBoarddd");
                    OnTakeButtonClicked();
                }
            }
            // Escape leaves to the main menu only while the close button is interactable.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (m_CloseButton.interactable)
                {
                    Debug.Log("Back button pressed");
                    OnCloseButtonClicked();
                }
                else
                {
                    Debug.LogError("Clsoe nhi ho rha haii.............");
                }
            }
        }

        public void CheckForInternet()
        {
            // When NetworkConnectivity has no instance, the check is skipped and the scene stays
            // open.
            if (NetworkConnectivity.Instance != null && !NetworkConnectivity.Instance.IsInternetAvailable())
            {
                OnCloseButtonClicked();
                PlayerPrefs.SetInt("NoInternet", 1);
            }
        }

        #region WinAmountAndTimers

        /// <summary>
        /// A positive win amount here means a win from earlier is still unclaimed. It stores 1
        /// under FirstRoundCompleted7Up7Down, shows the amount, enables and glows Take, and locks
        /// the bet controls. With no win it stores 0 and leaves Take disabled.
        /// </summary>
        public void CheckPreviousWinnValue()
        {
            if (ApiHandler.Instance.GetWinAmountValue() > 0)
            {
                print("Previous Win Value");
                PlayerPrefs.SetInt("FirstRoundCompleted7Up7Down", 1);
                m_TotalWinAmount.text = ApiHandler.Instance.GetWinAmountValue().ToString();
                m_TakeButton.interactable = true;

                GlowTake(true);
                SetButtonInteractable(false);
                isWinValueClaimed = false;
                ApiHandler.Instance.DisableGameButtons();
            }
            else
            {
                print("No Previous Win Value Claimed");
                PlayerPrefs.SetInt("FirstRoundCompleted7Up7Down", 0);
                m_TakeButton.interactable = false;
                GlowTake(false);
                isWinValueClaimed = true;
            }
        }

        private void OnTakeClickedWrapper()
        {
            OnTakeButtonClicked(false);
        }
        /// <summary>
        /// False means a claim: it plays the take sound, clears the bets without returning coins,
        /// counts the shown win down to zero and calls SetTake. True skips all of that and runs
        /// only the shared reset of the take and rebet UI. The connectivity check comes first so
        /// that nothing changes while offline.
        /// </summary>
        public void OnTakeButtonClicked(bool isCotinueWithWinAmount = false)
        {
            if (NetworkConnectivity.Instance != null && !NetworkConnectivity.Instance.IsInternetAvailable())
            {
                OnCloseButtonClicked();
                PlayerPrefs.SetInt("NoInternet", 1);
                return;
            }
            if (!isCotinueWithWinAmount)
            {
                SoundManager.Instance.PlayTakeButtonSound();
                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
                // When the shown win text is not a number, it is reset to "0" and no count-down
                // runs, but SetTake is still called.
                if (float.TryParse(m_TotalWinAmount.text, out float shownWinAmount))
                {
                    AnimateWinAmount(shownWinAmount, true);
                }
                else
                {
                    m_TotalWinAmount.text = "0";
                }
                ApiHandler.Instance.SetTake();
            }
            GlowTake(false);
            HideGameButtonAnim();
            // RotateWheel sets isNoRotation when a result arrived while a win was still unclaimed.
            // In that case Rebet stays hidden after the take.
            if (!isNoRotation)
            {
                ActiveReBet();
            }
            if (ApiHandler.Instance.isTimerFrozen)
            {
                ApiHandler.Instance.isTimerFrozen = false;
            }
            m_TakeButton.interactable = false;
            // Clearing isBetAccepted and setting isWinValueClaimed lets the next WinCheck and
            // RotateWheel handle the next result normally.
            isBetAccepted = false;
            isWinValueClaimed = true;
            // In exe mode the side buttons follow socketBetAllowed, so a take during the closed
            // part of the round leaves them disabled.
            if (isGameExe)
            {
                m_SevenUpButton_WithWinAmount.interactable = socketBetAllowed;
                m_SevenDownButton_WithWinAmount.interactable = socketBetAllowed;
            }

        }

        /// <summary>
        /// The null handle check keeps a second call from starting a second, overlapping blink.
        /// </summary>
        public void StartTimerYellowBlink()
        {
            if (timerBlinkCoroutine == null)
            {
                timerBlinkCoroutine = StartCoroutine(TimerBlinkYellow());
            }
        }

        /// <summary>
        /// Only acts while the blink is running. The blink can stop during its hidden phase, so the
        /// glow is turned off and, in exe timer mode, the timer text and zero object are shown
        /// again.
        /// </summary>
        public void StopTimerYellowBlink()
        {
            if (timerBlinkCoroutine != null)
            {
                StopCoroutine(timerBlinkCoroutine);
                timerBlinkCoroutine = null;
                TimerGlowYellow.SetActive(false);
                if(isExeTimer)
                {
                    m_TimerText.gameObject.SetActive(true);
                    m_TimerZeor.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Never ends on its own. It toggles the glow, and in exe timer mode also the timer text,
        /// every blinkInterval seconds until StopTimerYellowBlink stops it.
        /// </summary>
        private IEnumerator TimerBlinkYellow()
        {
            while (true)
            {
                if (isExeTimer)
                {
                    m_TimerText.gameObject.SetActive(!m_TimerText.gameObject.activeSelf);
                    m_TimerZeor.SetActive(!m_TimerZeor.activeSelf);
                }
                TimerGlowYellow.SetActive(!TimerGlowYellow.activeSelf);
                yield return new WaitForSeconds(blinkInterval);
            }
        }
        
        #endregion

        #region Glowing

        /// <summary>
        /// Fades BetOkGlow in and out through HandleGlow, or turns it off at alpha 0.
        /// </summary>
        public void GlowBetOk(bool value)
        {
            HandleGlow(BetOkGlow, BetOkGlow.GetComponent<Image>(), value);
        }

        public void GlowPrev(bool value)
        {
            HandleGlow(PrevGlow, PrevGlow.GetComponent<Image>(), value);
        }

        /// <summary>
        /// Delegates to StartGlowTake, which swaps the Take button's own sprite and does not use
        /// TakeGlow.
        /// </summary>
        public void GlowTake(bool value)
        {
            StartGlowTake(value);
        }
        /// <summary>
        /// Seconds for each of the two glow sprites, so with the default value one cycle of the
        /// Take glow lasts 0.6 seconds.
        /// </summary>
        public float takeGlowDelay = 0.3f;
        private bool isGlowingTake = false;
        private Coroutine glowCoroutineTake;
        /// <summary>
        /// isGlowingTake acts as the guard, so repeated true calls while the glow runs start no
        /// further loop, and a false call stops it.
        /// </summary>
        public void StartGlowTake(bool value)
        {
            if (value)
            {
                if (!isGlowingTake)
                {
                    isGlowingTake = true;
                    glowCoroutineTake = StartCoroutine(GlowLoopTake());
                }
            }
            else
            {
                StopGlowTake();
            }
        }
        /// <summary>
        /// Does nothing unless the glow is running. Otherwise it stops the loop and puts the
        /// default sprite back on the Take button.
        /// </summary>
        public void StopGlowTake()
        {
            if (isGlowingTake)
            {
                isGlowingTake = false;
                if (glowCoroutineTake != null)
                    StopCoroutine(glowCoroutineTake);
                m_TakeButton.GetComponent<Image>().sprite = GameButtonDefaultSprite;
            }
        }
        /// <summary>
        /// Checks isGlowingTake before each cycle, so clearing the flag ends the loop after its
        /// current cycle even without StopCoroutine.
        /// </summary>
        private IEnumerator GlowLoopTake()
        {
            Image img = m_TakeButton.GetComponent<Image>();
            while (isGlowingTake)
            {
                img.sprite = GameButtonGlow1;
                yield return new WaitForSeconds(takeGlowDelay);
                img.sprite = GameButtonGlow2;
                yield return new WaitForSeconds(takeGlowDelay);
            }
        }


        /// <summary>
        /// A true call activates the object and starts one fade loop per image, keyed in
        /// activeGlows, and further true calls add nothing. A false call deactivates the object,
        /// stops and forgets the loop, and sets alpha to 0 so the next start fades in from
        /// transparent.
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
        /// A full pulse takes 0.5 seconds: 0.25 seconds fading in, then 0.25 seconds fading out,
        /// repeated until HandleGlow stops it.
        /// </summary>
        private IEnumerator LoopGlow(Image image)
        {
            float duration = 0.5f;

            while (true)
            {
                // Fade In
                yield return FadeImageAlpha(image, 0f, 1f, duration / 2f);
                // Fade Out
                yield return FadeImageAlpha(image, 1f, 0f, duration / 2f);
            }
        }

        /// <summary>
        /// The colour is read once at the start, and each frame only the alpha is lerped. With
        /// duration 0.25 and a 1/60 s frame, the first frame gives elapsed 0.0167 and alpha about
        /// 0.067 when fading from 0 to 1. The last frame can overshoot, but Lerp clamps t to 1, and
        /// the final assignment sets the exact target. A zero duration skips the loop and jumps to
        /// the target.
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

        /// <summary>
        /// Color is a struct, so this changes and returns a copy, and the caller must assign the
        /// result back to image.color.
        /// </summary>
        private Color SetAlpha(Color color, float alpha)
        {
            color.a = alpha;
            return color;
        }

        #endregion

        #region Re-Bet
        /// <summary>
        /// Hides Bet, shows Rebet and starts the Prev glow. DeActiveReBet undoes all three.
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
        #endregion
        /// <summary>
        /// The total is read before the cancel, so the BetOk glow is turned off when the bet is
        /// under 5 before cancelling. For example, a total of 3 stops the glow and a total of 10
        /// leaves it on.
        /// </summary>
        public void CancelSpecificBetClicked()
        {
            if (BetManager.Instance.GetTotalBetAmount() < 5f)
            {
                GlowBetOk(false);
            }
            BetManager.Instance.CancelSpecificBet();
        }
        public void SetTotalBetPlacedValue()
        {
            // Shows the total straight from BetManager, so it only changes when this method is
            // called after the bets change.
            m_TotalBetPlaced.text = BetManager.Instance.GetTotalBetAmount().ToString();
        }

        public bool isNoRotation = false;
        [HideInInspector] public bool isBetAccepted;
        /// <summary>
        /// With no pending win the result goes ahead: isWinAnimCompleted is cleared and
        /// isNoRotation reset. With a pending win Rebet is hidden and isNoRotation is set, and
        /// OnTakeButtonClicked reads that flag later.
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
        /// Returns at once while a win is unclaimed. Otherwise it picks the sound and message from
        /// the win amount first, then from whether any bet was placed. Every path that gets past
        /// the guard then updates the win display, requests the history for the current gameId and
        /// clears isBetAccepted.
        /// </summary>
        public void WinCheck()
        {
            if (!isWinValueClaimed)
            {
                Debug.LogError("NO ROTATION FOR THIS TIME!");
                return;
            }
            // Check to see if a player won or lost or still waiting
            if (ApiHandler.Instance.GetWinAmountValue() > 0)
            {
                SoundManager.Instance.PlayWinSound();
                Instance.GlowTake(true);
            }
            else if (BetManager.Instance.GetTotalBetAmount() > 0f)
            {
                SoundManager.Instance.PlayLooseSound();
                m_BottomMessageBox.text = "You Lost! Try Again - Please wait... Round is in progress";
            }
            else
            {
                m_BottomMessageBox.text = "Currently game round is in progress. Please wait for the new round.";
            }
            {
                SetTotalWinAmountValue();
            }
            ApiHandler.Instance.GetHistory(ApiHandler.Instance.gameId);
            Instance.isBetAccepted = false;
        }
        // If user puts in more money for bet then they have - show an error telling them this isn't possible
        public void ShowNotEnoughCoins()
        {
            m_BottomMessageBox.text = "Score Insufficient.";
        }
        public void SetTotalWinAmountValue()
        {
            // Set on every result, so the next exe-mode with-win-amount bet passes useWinAmount
            // true even when the win is 0.
            isExeNextBet = true;
            winAmount = ApiHandler.Instance.GetWinAmountValue();
            // Without a win the placed bets are cleared with no coins returned, because they were
            // lost.
            if (winAmount == 0)
            { 
                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
            }

            // With a positive win, Take and the side buttons are enabled and glowing and Prev
            // stops glowing. With no win, every bet control and exe side button is locked until
            // the popup reopens betting. For example, a win of 40 shows "40" and enables Take, and
            // a win of 0 shows "0" and leaves it disabled.
            if (winAmount > 0)
            {
                GlowTake(true);
                GlowPrev(false);
                GameButtonAnim();
                isWinValueClaimed = false;
                m_TakeButton.interactable = true;
            }
            else
            {
                GlowTake(false);
                SetButtonInteractable(false);
                if (isGameExe)
                {
                    m_SevenUpButton_WithWinAmount.interactable = false;
                    m_SevenDownButton_WithWinAmount.interactable = false;
                }
                isWinValueClaimed = true;
                m_TakeButton.interactable = false;
            }
            m_TotalWinAmount.text = winAmount.ToString();
        }
        /// <summary>
        /// Covers the bet, double, rebet, clear and cancel controls and every amount button, but
        /// never Take or the side buttons.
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
        public void TriggerBetButtonClicked()
        {
            OnBetButtonClicked(false);
        }
        // When the player hits the bet button - executing the follow step
        public void OnBetButtonClicked(bool useWinAmount = false)
        {
            // Does nothing when the total bet is 0, and in that case even the connectivity check
            // is skipped.
            if (BetManager.Instance.GetTotalBetAmount() > 0)
            {
                if (NetworkConnectivity.Instance != null && !NetworkConnectivity.Instance.IsInternetAvailable())
                {
                    OnCloseButtonClicked();
                    PlayerPrefs.SetInt("NoInternet", 1);
                    return;
                }
                Debug.LogError("BetAccepted.................");
                isBetAccepted = true;
                // Set the input field to be uninteractable - so no bets can be changed after hitting bet
                SetButtonInteractable(false);
                GlowBetOk(false);
                // Set after SetButtonInteractable(false) turned every control off, so Rebet stays
                // usable once a bet is sent.
                m_RebetButton.interactable = true;
                // Print the ticket
                print("Bet Button Clicked Print the Ticket");
                // useWinAmount is passed on unchanged, and BetManager decides how the bet is sent.
                BetManager.Instance.CheckPlayerPlacedBets(useWinAmount);

                if (isGameExe)
                {
                    StopExeCancelBetGlow();
                }
            }
        }
        public string mainMenuScence;
        // On close button clicked - just go back to main menu screen!
        public void OnCloseButtonClicked()
        {
            // Loads the scene named in the inspector field. Every offline path in this class goes
            // through here.
            SceneManager.LoadScene(mainMenuScence);
        }
        // Called when the player has hit the double button
        private void OnDoubleButtonClicked()
        {
            // Check if the player has enough coins to double
            if (PlayerData.Instance.GetTotalCoins() < BetManager.Instance.GetTotalBetAmount())
            {
                Debug.Log("Not enough coins Double Wala!");
                Instance.ShowNotEnoughCoins();
                return;
            }

            BetManager.Instance.DoubleBet();
        }
        // On clear button pressed - all place bets are deleted and the ui is updated!
        private void OnClearButtonClicked()
        {
            // The options panel is closed first, which also restarts the amount display glow, and
            // then every bet is removed and its coins returned.
            DisabeBetOptions();
            BetManager.Instance.ClearAllBetAndReturnCoins();

            if (isGameExe)
            {
                StopExeCancelBetGlow();
                StopGlowBottomGameButton();
            }
        }

        public void ShowMaxBetReached()
        {
            m_BottomMessageBox.text = "Maximum Bet Limit is 5000.";
            // Invoke finds ResetMessage by its name string, so renaming that method stops the
            // message from being restored, with no compile error.
            Invoke("ResetMessage", 2f);
        }

        private void ResetMessage()
        {
            m_BottomMessageBox.text = "Please Bet to Start Game. Minimum Bet = 1 and Maximum Bet = 1000";
        }

        public bool isBetButtonClickedOnce;
        public void DisplayBetPlacingButtons()
        {
            // Marks that amount selection has started, makes the amount buttons glow according to
            // the player's coins, and, outside exe mode, enlarges the bet area to 1.55 times its
            // size.
            isBetButtonClickedOnce = true;

            StartDisplayGlow();

            if (!isGameExe)
            {
                m_BetParent.transform.DOScale(1.55f, 0.3f).SetEase(Ease.Linear);
            }
        }

        public bool isBetOptionEnabled = false;
        /// <summary>
        /// Both modes start the clear-button blink and stop the amount display glow. In exe mode
        /// the options panel stays hidden while the bottom side buttons are shown and enabled and
        /// start glowing. Outside exe mode the options panel opens and the bottom side buttons are
        /// hidden.
        /// </summary>
        public void ShowBetOptions()
        {
            if (isGameExe)
            {
                isBetOptionEnabled = true;
                StartCancelGlow();
                SetBttAmountToDefault();
                StopBetAmountDisplayGlow();

                m_BetOptionsParent.SetActive(false);
                m_Bottom7Up.gameObject.SetActive(true);
                m_Bottom7Down.gameObject.SetActive(true);

                m_SevenUpButton_WithWinAmount.interactable = true;
                m_SevenDownButton_WithWinAmount.interactable = true;
                m_ClearButton.interactable = true;
                StartExeCancelBetGlow();
                StartGlowBottomGameButton();
            }
            else
            {
                isBetOptionEnabled = true;
                StartCancelGlow();
                SetBttAmountToDefault();
                StopBetAmountDisplayGlow();
                m_BetOptionsParent.SetActive(true);
                m_Bottom7Up.gameObject.SetActive(false);
                m_Bottom7Down.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Closes the panel and brings the display glow back. Unlike OnOptionSelectedClicked, it
        /// leaves isBetButtonClickedOnce true.
        /// </summary>
        public void DisabeBetOptions()
        {
            StartDisplayGlow();
            StopCancelGlow();

            m_BetOptionsParent.SetActive(false);
            m_Bottom7Up.gameObject.SetActive(true);
            m_Bottom7Down.gameObject.SetActive(true);

            isBetOptionEnabled = false;
            isBetButtonClickedOnce = true;
        }

        public void OnOptionSelectedClicked()
        {
            // Outside exe mode this shrinks the bet area back to normal size, undoing the 1.55
            // scale set in DisplayBetPlacingButtons.
            if (!isGameExe)
            {
                m_BetParent.transform.DOScale(1f, 0.3f).SetEase(Ease.Linear);
            }
            StopBetAmountDisplayGlow();
            m_BetOptionsParent.SetActive(false);
            m_Bottom7Up.gameObject.SetActive(true);
            m_Bottom7Down.gameObject.SetActive(true);
            isBetOptionEnabled = false;
            isBetButtonClickedOnce = false;
        }

        #region ShowCardMethods

        /// <summary>
        /// Card slots filled in turn by SetHeaderCard. showCardCurrentIndex counts the cards shown
        /// since the last reset.
        /// </summary>
        [SerializeField] private Image[] m_ShowCard;
        private int showCardCurrentIndex = 0;
        public Sprite defaultCardSprite;

        /// <summary>
        /// Loads a sprite from Resources under the 7up7Down folder with the given name. When no
        /// sprite is found it only logs a warning, and neither the slot index nor
        /// isAnyHeaderCardSet changes.
        /// </summary>
        public void SetHeaderCard(string resultCardNumber)
        {
            // Construct sprite path under Resources
            string spritePath = "7up7Down/" + resultCardNumber;

            Sprite loadedSprite = Resources.Load<Sprite>(spritePath);

            if (loadedSprite == null)
            {
                Debug.LogWarning("Card sprite not found at Resources/" + spritePath);
                return;
            }

            // Assign sprite to next slot
            int index = showCardCurrentIndex % m_ShowCard.Length;
            m_ShowCard[index].sprite = loadedSprite;
            m_ShowCard[index].enabled = true;
            isAnyHeaderCardSet = true;

            showCardCurrentIndex++;
        }

        /// <summary>
        /// Restores the default sprite in every slot and starts filling from slot 0 again. The
        /// slots' enabled state is left as it is.
        /// </summary>
        public void ResetAllHeaderCards()
        {
            showCardCurrentIndex = 0;

            for (int i = 0; i < m_ShowCard.Length; i++)
            {
                m_ShowCard[i].sprite = defaultCardSprite;
            }
            isAnyHeaderCardSet = false;
        }


        #endregion


        #region CancelAllGlow


        private Coroutine cancelGlowCoroutine;
        /// <summary>
        /// Returns early while a blink is already running, so repeated calls do not stack
        /// coroutines.
        /// </summary>
        public void StartCancelGlow()
        {
            if (cancelGlowCoroutine != null) return;
            cancelGlowCoroutine = StartCoroutine(CancelGlowCoroutine());
        }

        public void StopCancelGlow()
        {
            if (cancelGlowCoroutine != null)
            {
                StopCoroutine(cancelGlowCoroutine);
                cancelGlowCoroutine = null;
            }
            m_ClearButtonGlow.SetActive(false);
        }

        /// <summary>
        /// Toggles the clear-button glow every 0.2 seconds until StopCancelGlow, which also leaves
        /// the glow hidden.
        /// </summary>
        private IEnumerator CancelGlowCoroutine()
        {
            while (true)
            {
                m_ClearButtonGlow.SetActive(true);
                yield return new WaitForSeconds(0.2f);
                m_ClearButtonGlow.SetActive(false);
                yield return new WaitForSeconds(0.2f);
            }
        }

        #endregion


        #region CancelBetExeGlow

        [SerializeField] private Image exeCancelBetImage;
        [SerializeField] private Sprite exeCancelBetDefaultSprite;
        [SerializeField] private Sprite exeCancelBetGlowSprite;
        private Coroutine exeCancelBetGlowCoroutine;
        private float exeCancelBetGlowDelay = 0.3f;

        /// <summary>
        /// Unlike the other start methods this restarts a running blink instead of ignoring the
        /// call, so the blink begins again on the glow sprite.
        /// </summary>
        public void StartExeCancelBetGlow()
        {
            if (exeCancelBetGlowCoroutine != null)
                StopCoroutine(exeCancelBetGlowCoroutine);

            exeCancelBetGlowCoroutine = StartCoroutine(ExeCancelBetGlowRoutine());
        }

        public void StopExeCancelBetGlow()
        {
            if (exeCancelBetGlowCoroutine != null)
            {
                StopCoroutine(exeCancelBetGlowCoroutine);
                exeCancelBetGlowCoroutine = null;
            }

            // The sprite is reset even when no blink was running.
            exeCancelBetImage.sprite = exeCancelBetDefaultSprite;
        }

        private IEnumerator ExeCancelBetGlowRoutine()
        {
            while (true)
            {
                exeCancelBetImage.sprite = exeCancelBetGlowSprite;
                yield return new WaitForSeconds(exeCancelBetGlowDelay);

                exeCancelBetImage.sprite = exeCancelBetDefaultSprite;
                yield return new WaitForSeconds(exeCancelBetGlowDelay);
            }
        }

        #endregion

        #region DisplayGlow


        private bool isGlowing = false;
        private Coroutine glowCoroutineBet;

        public void StartDisplayGlow()
        {
            if (!isGlowing)
            {
                isGlowing = true;
                glowCoroutineBet = StartCoroutine(GlowEffect());
            }
        }

        /// <summary>
        /// Only acts while the glow runs. It stops the loop and restores the default sprite on
        /// every amount button.
        /// </summary>
        public void StopBetAmountDisplayGlow()
        {
            if (isGlowing)
            {
                isGlowing = false;
                if (glowCoroutineBet != null)
                    StopCoroutine(glowCoroutineBet);

                // Reset all images to default
                SetBttAmountToDefault();
            }
        }

        private void SetBttAmountToDefault()
        {
            foreach (var img in m_DisplayBetButtonImages)
            {
                img.sprite = m_DisplayBetDefalult;
            }
        }

        /// <summary>
        /// The glow count is read from the player's current coins on every cycle, so a change in
        /// balance shows up within one 0.6 second cycle.
        /// </summary>
        private IEnumerator GlowEffect()
        {
            while (isGlowing)
            {
                int glowCount = GetGlowCount(PlayerData.Instance.GetTotalCoins());

                for (int i = 0; i < m_DisplayBetButtonImages.Length; i++)
                {
                    if (i < glowCount)
                        m_DisplayBetButtonImages[i].sprite = m_DisplayBetGlow1;
                    else
                        m_DisplayBetButtonImages[i].sprite = m_DisplayBetDefalult;
                }

                yield return new WaitForSeconds(0.3f); // Glow 1 duration

                for (int i = 0; i < m_DisplayBetButtonImages.Length; i++)
                {
                    if (i < glowCount)
                        m_DisplayBetButtonImages[i].sprite = m_DisplayBetGlow2;
                    else
                        m_DisplayBetButtonImages[i].sprite = m_DisplayBetDefalult;
                }

                yield return new WaitForSeconds(0.3f); // Glow 2 duration
            }
        }

        /// <summary>
        /// Maps the balance to how many amount buttons glow, counted from the first. For example,
        /// 120 coins light 4, 1000 or more light all of them, and less than 1 lights none. A count
        /// above the array length lights every button.
        /// </summary>
        private int GetGlowCount(float coins)
        {
            if (coins >= 1000) return m_DisplayBetButtonImages.Length;
            if (coins >= 500) return 5;
            if (coins >= 100) return 4;
            if (coins >= 50) return 3;
            if (coins >= 5) return 2;
            if (coins >= 1) return 1;
            return 0;
        }


        #endregion


        #region 7up7DownGlow


        /// <summary>
        /// Switches the 7Up glow image between its lit and default sprites, and the 7Down version
        /// does the same for the other side.
        /// </summary>
        public void Set7UpBetPlaced(bool glow)
        {
            if (glow)
            {
                m_7UpGlowImage.sprite = m_7UpGlow;

            }
            else
            {
                m_7UpGlowImage.sprite = m_7UpGlowDefault;
            }
        }

        public void Set7DownBetPlaced(bool glow)
        {
            if (glow)
            {
                m_7DownGlowImage.sprite = m_7DownGlow;

            }
            else
            {
                m_7DownGlowImage.sprite = m_7DownGlowDefault;
            }
        }

        #endregion


        #region GameButtonsGlow


        [Header("Glow Sprites")]
        public Sprite GameButtonDefaultSprite;
        public Sprite GameButtonGlow1;
        public Sprite GameButtonGlow2;

        public Image[] gameButtonImages;

        private Coroutine glowCoroutineGameButton;
        private bool isGlowingGameButton = false;

        /// <summary>
        /// The isGlowingGameButton flag keeps this to one loop, and StopGlowBottomGameButton puts
        /// the default sprite back on every image.
        /// </summary>
        public void StartGlowBottomGameButton()
        {
            if (!isGlowingGameButton)
            {
                isGlowingGameButton = true;
                glowCoroutineGameButton = StartCoroutine(GlowLoop());
            }
        }

        public void StopGlowBottomGameButton()
        {
            if (isGlowingGameButton)
            {
                isGlowingGameButton = false;
                if (glowCoroutineGameButton != null)
                    StopCoroutine(glowCoroutineGameButton);

                foreach (Image img in gameButtonImages)
                {
                    img.sprite = GameButtonDefaultSprite;
                }
            }
        }

        /// <summary>
        /// Swaps every game button image between the two glow sprites every 0.3 seconds while the
        /// flag stays set.
        /// </summary>
        private IEnumerator GlowLoop()
        {
            while (isGlowingGameButton)
            {
                foreach (Image img in gameButtonImages)
                    img.sprite = GameButtonGlow1;

                yield return new WaitForSeconds(0.3f);

                foreach (Image img in gameButtonImages)
                    img.sprite = GameButtonGlow2;

                yield return new WaitForSeconds(0.3f);
            }
        }

        #endregion


        /// <summary>
        /// Outside exe mode this lifts the game buttons to y 25 and scales them to 1.25. In both
        /// modes it enables both with-win-amount buttons and starts their glow and the Take glow.
        /// </summary>
        public void GameButtonAnim()
        {
            if(!isGameExe)
            {
                RectTransform rectTransform = m_GameButtons.GetComponent<RectTransform>();
                rectTransform.DOAnchorPosY(25f, 0.3f).SetEase(Ease.OutBack);
                rectTransform.DOScale(1.25f, 0.3f).SetEase(Ease.OutBack);
            }
            m_BottomMessageBox.text = "Please take your winning amount or Press '7Up' or '7Down' Button";
            m_SevenUpButton_WithWinAmount.interactable = true;
            m_SevenDownButton_WithWinAmount.interactable = true;
            StartGlowBottomGameButton();
            GlowTake(true);
        }

        public void HideGameButtonAnim()
        {
            // In exe mode only the glow stops, and the side buttons keep whatever interactability
            // they already had.
            if (isGameExe)
            {
                StopGlowBottomGameButton();
                return;
            }
            // Moves the buttons back to y 38 at scale 1, disables both with-win-amount buttons and
            // stops their glow.
            RectTransform rectTransform = m_GameButtons.GetComponent<RectTransform>();
            rectTransform.DOAnchorPosY(38f, 0.3f).SetEase(Ease.InBack);
            rectTransform.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
            m_SevenUpButton_WithWinAmount.interactable = false;
            m_SevenDownButton_WithWinAmount.interactable = false;
            StopGlowBottomGameButton();
        }


        /// <summary>
        /// Lets UpdateGameOverTimer call ShowGameOverPanel only once per countdown.
        /// </summary>
        bool isGameOverPanelVisible = false;
        /// <summary>
        /// The first tick opens the popup. Every tick then writes the seconds padded to two digits,
        /// for example 7 gives 00:07s. At 0 or below the text is written once more and then the
        /// popup closes.
        /// </summary>
        public void UpdateGameOverTimer(int timeLeft)
        {
            if (!isGameOverPanelVisible)
            {
                ShowGameOverPanel();
            }

            m_PopUpMessageText7up.text = $"Next round starts in 00:{timeLeft:00}s\nCurrently game round is in progress...";

            if (timeLeft <= 0)
            {
                HideGameOverPanel();
            }
        }

        public void ShowGameOverPanel()
        {
            // Clearing isExeNextBet here means the first side-button bet of the new round, in exe
            // mode, does not reuse a win.
            isExeNextBet = false;
            ApiHandler.Instance.DisableGameButtons();
            SoundManager.Instance.NextGameStartingSound();
            m_BottomMessageBox.text = "FOR AMUSEMENT ONLY NO CASH VALUE";
            ApiHandler.Instance.m_IsSocketGameOver = true;
            isGameOverPanelVisible = true;

            m_PopUpMessageText7up.fontSize = 40;
            m_PopUpMessageBox7up.SetActive(true);
            // Empties the header card slots and clears isAnyHeaderCardSet, so HideGameOverPanel
            // reopens betting unless a card arrives first.
            ResetAllHeaderCards();
        }

        public void HideGameOverPanel()
        {
            isGameOverPanelVisible = false;

            // Resumes the game through ApiHandler, and re-enables bet placement and its glow only
            // when no header card was set since the popup opened.
            ApiHandler.Instance.ContinueGame();
            m_PopUpMessageBox7up.SetActive(false);
            if (!isAnyHeaderCardSet)
            {
                DisplayBetPlacingButtons();
                SetButtonInteractable(true);
            }
            m_BottomMessageBox.text = "Please Bet to Start Game. Minimum Bet = 1 and Maximum Bet = 1000";
        }
        private Coroutine winAmountCoroutine;

        /// <summary>
        /// Stops any count that is already running, so two counts never write to the win text at
        /// the same time.
        /// </summary>
        public void AnimateWinAmount(float targetAmount, bool countDown = false)
        {
            if (winAmountCoroutine != null)
            {
                StopCoroutine(winAmountCoroutine);
            }
            winAmountCoroutine = StartCoroutine(CountWinAmount(targetAmount, countDown));
        }

        /// <summary>
        /// For a target of 10 the sequence is 10, 7, 4, 3, 2, 1, 0. Counting down shows it in that
        /// order and counting up shows it reversed, with 0.08 seconds per step, or about 0.56
        /// seconds in all. A tick plays only when the shown value moves in the counted direction,
        /// so the first step of a count-down, which equals the start value, plays none.
        /// </summary>
        private IEnumerator CountWinAmount(float targetAmount, bool countDown)
        {
            List<int> decaySequence = GenerateDecaySequence(Mathf.RoundToInt(targetAmount));

            if (!countDown)
                decaySequence.Reverse();

            int previousAmount = countDown ? Mathf.RoundToInt(targetAmount) : 0;


            foreach (int amount in decaySequence)
            {
                bool shouldTick = false;

                if (countDown && amount < previousAmount)
                    shouldTick = true;
                else if (!countDown && amount > previousAmount)
                    shouldTick = true;

                // The 0.07 second limit is shorter than the 0.08 second step, so every changing
                // step plays one tick. lastTickSoundTime is shared between counts, so a count
                // started right after another can skip its first tick.
                if (shouldTick && Time.time - lastTickSoundTime >= 0.07f)
                {
                    SoundManager.Instance.PlayTickSound();
                    lastTickSoundTime = Time.time;
                }

                previousAmount = amount;
                m_TotalWinAmount.text = amount.ToString();

                yield return new WaitForSeconds(0.08f);
            }

            // Final value
            m_TotalWinAmount.text = countDown ? "0" : Mathf.RoundToInt(targetAmount).ToString();
        }
        private float lastTickSoundTime = 0f;
        /// <summary>
        /// Multiplies the value by two thirds until it drops below minValue, and skips a rounded
        /// value only when it equals the one just added. A 0 is always appended, so a start of 0 or
        /// less gives just [0].
        /// </summary>
        private List<int> GenerateDecaySequence(int startAmount, float decayFactor = 0.6666667f, int minValue = 1)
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

            // Ensure final "0" in sequence
            sequence.Add(0);

            return sequence;
        }

    }
}
