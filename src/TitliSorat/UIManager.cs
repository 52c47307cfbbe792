/*
 * Runs the betting screen's UI. It wires the on-screen buttons and the Enter, Space and Escape
 * keys to handlers that call the BetManager, ApiHandler, SoundManager and PlayerData singletons,
 * and it updates the bet, win, timer and bottom-message texts. Flags carry each round from call to
 * call: isWinValueClaimed decides whether RotateWheel spins, isNoRotation decides whether Take
 * swaps in the Rebet button, and isBetAccepted is set by Bet and cleared by Take or Rebet. A win
 * is shown by SetTotalWinAmountValue and claimed by OnTakeButtonClicked, which counts the win text
 * down to zero and unlocks betting again.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace TitliSorat
{
    /// <summary>
    /// Holds one static Instance, set in Awake, so other scripts reach this screen as
    /// UIManager.Instance.
    /// </summary>
    public class UIManager : MonoBehaviour
    {
        public HistoryBase historyPrefab;
        public TextMeshProUGUI m_TotalBetPlaced;
        public TextMeshProUGUI m_TotalWinAmount;
        public Image winImgPreview;
        /// <summary>
        /// Last win read from ApiHandler in SetTotalWinAmountValue. It is also written to
        /// m_TotalWinAmount, which Take later parses back.
        /// </summary>
        private float winAmount;
        public SoratBetAnim soratBetAnim;
        public FunTargetAnim FunTargetAnim;
        public TextMeshProUGUI m_TimerText;
        public TextMeshProUGUI m_BottomMessageBox;
        public Button m_RebetButton;
        [SerializeField] public Button m_TakeButton;
        [SerializeField] public Button m_BetButton;
        [SerializeField] private Button m_DoubleButton;
        [SerializeField] private Button m_ClearButton;
        [SerializeField] public Button m_CloseButton;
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
        /// Every ChangeSprite coroutine that StartSpriteChange starts goes in here, so
        /// StopSpriteChange can stop all of them at once.
        /// </summary>
        private List<Coroutine> activeSpriteCoroutines = new List<Coroutine>();

        public Button[] m_BetableButtons;
        private Coroutine timerBlinkCoroutine;

        /// <summary>
        /// Seconds between toggles in TimerBlink, so a full on-and-off cycle takes 0.6 seconds.
        /// </summary>
        private float blinkInterval = 0.3f;
        /// <summary>
        /// When true, TimerBlink also blinks the timer text and m_TimerZeor, and StopTimerBlink
        /// makes both visible again.
        /// </summary>
        public bool isExeTimer;
        public GameObject m_TimerZeor;

        [Header("Bet Sprites")]
        public Sprite Bet1, Bet2, Bet3, Bet4, Bet5, Bet6, Bet7, Bet8, Bet9, Bet10, Bet11, Bet12;
        /// <summary>
        /// Maps each glow image to its running LoopGlow coroutine. A key being present means a loop
        /// is already running, so HandleGlow never starts a second one for the same image.
        /// </summary>
        private Dictionary<Image, Coroutine> activeGlows = new Dictionary<Image, Coroutine>();

        public static UIManager Instance { get; private set; }

        /// <summary>
        /// Starts true so the first RotateWheel spins. It turns false while a win is waiting to be
        /// taken.
        /// </summary>
        private bool isWinValueClaimed = true;
        public bool isWinAnimCompleted = true;
        public bool isNoRotation = false;
        public bool isWinSpriteChanged = false;
        [HideInInspector]
        public bool isBetAccepted = false;

        public string mainMenuScence;

        private void Awake()
        {
            // The first instance to wake keeps Instance. Any later copy destroys its whole
            // GameObject, not just this component.
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
        }

        private void Start()
        {
            // This runs before the listeners are wired. With no connection it asks for the
            // main-menu scene load, and the rest of Start still runs in this frame because
            // SceneManager.LoadScene finishes on the next frame.
            CheckForInternet();

            m_NotEnoughCoins.SetActive(false);

            m_BetButton.onClick.AddListener(OnBetButtonClicked);
            m_DoubleButton.onClick.AddListener(OnDoubleButtonClicked);
            m_RebetButton.onClick.AddListener(OnRebetButtonClicked);
            m_ClearButton.onClick.AddListener(OnClearButtonClicked);
            m_CloseButton.onClick.AddListener(OnCloseButtonClicked);
            CancelSpecificBet.onClick.AddListener(CancelSpecificBetClicked);
            m_TakeButton.onClick.AddListener(OnTakeButtonClicked);

            DeActiveReBet();


            // The three glows start hidden with alpha 0, so none shows until HandleGlow activates
            // it and LoopGlow fades it in.
            BetOkGlow.SetActive(false);
            PrevGlow.SetActive(false);
            TakeGlow.SetActive(false);

            if (BetOkGlow) BetOkGlow.GetComponent<Image>().color = SetAlpha(BetOkGlow.GetComponent<Image>().color, 0f);
            if (PrevGlow) PrevGlow.GetComponent<Image>().color = SetAlpha(PrevGlow.GetComponent<Image>().color, 0f);
            if (TakeGlow) TakeGlow.GetComponent<Image>().color = SetAlpha(TakeGlow.GetComponent<Image>().color, 0f);

            m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet=5";

            // Take stays locked until CheckPreviousWinnValue or SetTotalWinAmountValue finds a win
            // above zero.
            m_TakeButton.interactable = false;
        }

        private void Update()
        {
            // The else-if lets one Enter press fire Bet or Rebet but never both. Only one of the
            // two is shown at a time because ActiveReBet and DeActiveReBet swap them.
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
                    OnRebetButtonClicked();
                }
            }

            // Space acts like Take, with the same check that the button is interactable and active
            // in the hierarchy.
            if (Input.GetKeyDown(KeyCode.Space))
            {
                if (m_TakeButton != null && m_TakeButton.interactable && m_TakeButton.gameObject.activeInHierarchy)
                {
                    Debug.LogError("Take Button Clicked KeyBoarddd");
                    OnTakeButtonClicked();
                }
            }

            // Escape always leaves for the main-menu scene, whatever the round state, and no bet
            // cleanup runs here.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Debug.Log("Back button pressed");
                OnCloseButtonClicked();
            }
        }

        public void CheckForInternet()
        {
            // If no NetworkConnectivity object exists, the check is skipped and play goes on.
            if (NetworkConnectivity.Instance != null)
            {
                if (!NetworkConnectivity.Instance.IsInternetAvailable())
                {
                    OnCloseButtonClicked();
                    // The NoInternet flag is written after the scene load is requested. That still
                    // works because the load only happens on the next frame.
                    PlayerPrefs.SetInt("NoInternet", 1);
                }
            }
        }


        public void CheckPreviousWinnValue()
        {
            // A win left over from an earlier round locks the betting controls, unlocks Take and
            // marks the win as unclaimed. While it stays unclaimed, the next RotateWheel will not
            // spin.
            if (ApiHandler.Instance.GetWinAmountValue() > 0)
            {
                PlayerPrefs.SetInt("FirstRoundCompletedSorat", 1);
                m_TotalWinAmount.text = ApiHandler.Instance.GetWinAmountValue().ToString();
                m_BottomMessageBox.text = "Congratulations!!! You Win.";
                m_TakeButton.interactable = true; // Enable Take button if there's a previous win
                GlowTake(true);
                SetButtonInteractable(false);
                isWinValueClaimed = false;
            }
            else
            {
                PlayerPrefs.SetInt("FirstRoundCompletedSorat", 0);
                m_TakeButton.interactable = false; // Disable Take button if no previous win
                GlowTake(false);
                isWinValueClaimed = true;
            }
        }
        public void OnTakeButtonClicked()
        {
            // This is the same connectivity check as in Bet. Without a connection nothing is
            // cleared or claimed before the scene changes.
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

            // Bets are cleared without a refund before the win is shown counting down.
            BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();

            float currentValue;
            // With countDown true the win text animates down and ends at "0". Text that won't
            // parse is set straight to "0" with no animation.
            if (float.TryParse(m_TotalWinAmount.text, out currentValue))
            {
                AnimateWinAmount(currentValue, true);
            }
            else
            {
                m_TotalWinAmount.text = "0";
            }

            m_BottomMessageBox.text = "You can either make a Bet or Press BETOK Button.";

            GlowTake(false);
            GlowPrev(true);
            ApiHandler.Instance.SetTake();
            // isNoRotation is true when the last RotateWheel skipped the spin. In that case the
            // Bet button set by RotateWheel stays in place of Rebet.
            if (!isNoRotation)
            {
                ActiveReBet();
            }

            // A timer frozen while the win waited is unfrozen and fetched again from ApiHandler.
            if (ApiHandler.Instance.isTimerFrozen)
            {
                ApiHandler.Instance.isTimerFrozen = false;
                ApiHandler.Instance.GetTimer();
            }

            // SetButtonInteractable(true) does not touch Take, so Take is locked separately right
            // after it.
            SetButtonInteractable(true);
            m_TakeButton.interactable = false; // Disable Take button after taking the win
            isWinValueClaimed = true;
            isBetAccepted = false;
        }


        public void StartTimerBlink()
        {
            // Calling this while a blink is already running does nothing, so only one TimerBlink
            // can run.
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
                // Blinking may stop while the timer objects are hidden, so they are shown again
                // here.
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
                    // Each object is flipped from its own state, so the timer text and m_TimerZeor
                    // stay in step only if they start with the same visibility.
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

        // Helper method to handle glow activation and animation
        private void HandleGlow(GameObject glowObject, Image glowImage, bool value)
        {
            // Turning a glow on starts at most one fade loop per image. Turning it off stops the
            // loop, forgets it and sets alpha to 0, so the next activation fades in from
            // transparent.
            if (value)
            {
                glowObject.SetActive(true);
                if (!activeGlows.ContainsKey(glowImage))
                {
                    activeGlows[glowImage] = StartCoroutine(LoopGlow(glowImage));
                }
            }
            else
            {
                glowObject.SetActive(false);
                if (activeGlows.ContainsKey(glowImage))
                {
                    StopCoroutine(activeGlows[glowImage]);
                    activeGlows.Remove(glowImage);
                }
                glowImage.color = SetAlpha(glowImage.color, 0f);
            }
        }
        private IEnumerator LoopGlow(Image image)
        {
            // Each 0.5-second cycle splits into a 0.25-second fade in and a 0.25-second fade out.
            // The loop runs until HandleGlow stops it.
            float duration = 0.5f; // Single fade cycle duration
            while (true)
            {
                yield return FadeImageAlpha(image, 0f, 1f, duration / 2f);
                yield return FadeImageAlpha(image, 1f, 0f, duration / 2f);
            }
        }

        private IEnumerator FadeImageAlpha(Image image, float from, float to, float duration)
        {
            float elapsed = 0f;
            // The colour's RGB is captured once and only alpha is lerped, so any colour change
            // made to the image during the fade is overwritten.
            Color originalColor = image.color;

            while (elapsed < duration)
            {
                elapsed += Time.deltaTime;
                // elapsed can pass duration on the last frame. Mathf.Lerp clamps t to 0–1, so
                // alpha never goes beyond to.
                float alpha = Mathf.Lerp(from, to, elapsed / duration);
                image.color = SetAlpha(originalColor, alpha);
                yield return null;
            }

            // The last line sets the exact target alpha. With a duration of 0 or less, the loop is
            // skipped and alpha jumps straight there.
            image.color = SetAlpha(originalColor, to);
        }

        private Color SetAlpha(Color color, float alpha)
        {
            // Color is a struct, so this changes a copy, and callers must assign the returned
            // value back.
            color.a = alpha;
            return color;
        }

        public void ActiveReBet()
        {
            // The Prev glow follows the Rebet button: it is on while Rebet is shown and off while
            // Bet is shown.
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
            // The check uses the total after the cancel above is applied.
            if (BetManager.Instance.GetTotalBetAmount() < 5)
            {
                // The message appears and the BetOk glow goes off when the total falls below 5,
                // which is the same minimum OnBetButtonClicked enforces with total > 4.
                m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet -5";
                GlowBetOk(false);
            }
        }
        public void SetTotalBetPlacedValue()
        {
            m_TotalBetPlaced.text = BetManager.Instance.GetTotalBetAmount().ToString();
        }

        public void RotateWheel()
        {
            // A win that has not been taken blocks the spin. The Bet button comes back and
            // isNoRotation stops Take from later showing Rebet.
            if (isWinValueClaimed)
            {
                // isWinAnimCompleted is set false here, and nothing in this class sets it back to
                // true.
                isWinAnimCompleted = false;
                soratBetAnim.StartBetAnimation();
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

        private IEnumerator ShowAndHideNotEnoughCoins()
        {
            // The panel scales from zero to full size with an overshoot over 0.5 seconds, stays
            // for 2 seconds, then shrinks and is deactivated when the shrink tween completes.
            m_NotEnoughCoins.transform.localScale = Vector3.zero;
            m_NotEnoughCoins.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
            m_NotEnoughCoins.SetActive(true);
            yield return new WaitForSeconds(2f);

            m_NotEnoughCoins.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
            {
                m_NotEnoughCoins.SetActive(false);
            });
        }

        public void SetTotalWinAmountValue()
        {
            winAmount = ApiHandler.Instance.GetWinAmountValue();
            // A zero win drops the round's bets with no refund and unlocks betting. A positive win
            // leaves the betting controls as they are and waits for Take.
            if (winAmount == 0)
            {
                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
            }
            if (winAmount > 0)
            {
                GlowTake(true);
                GlowPrev(false);
                // This makes the next RotateWheel skip the spin until OnTakeButtonClicked sets the
                // flag true again.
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

        public void SetButtonInteractable(bool value)
        {
            // Take is not in this set, so it is always handled on its own. OnBetButtonClicked
            // turns Rebet back on right after calling this with false.
            m_BetButton.interactable = value;
            m_DoubleButton.interactable = value;
            m_RebetButton.interactable = value;
            m_ClearButton.interactable = value;
            CancelSpecificBet.interactable = value;
            // Every number button on the board is locked or unlocked together with the controls
            // above.
            foreach (Button button in m_BetableButtons)
            {
                button.interactable = value;
            }
        }

        public void SetWinPreview(int result)
        {
            print("....Set Win Preview: " + result);
            // Results 1 to 12 pick Bet1 to Bet12. Any other value leaves the current preview
            // sprite in place.
            switch (result)
            {
                case 1:
                    {
                        winImgPreview.sprite = Bet1;
                        break;
                    }
                case 2:
                    {
                        winImgPreview.sprite = Bet2;
                        break;
                    }
                case 3:
                    {
                        winImgPreview.sprite = Bet3;
                        break;
                    }
                case 4:
                    {
                        winImgPreview.sprite = Bet4;
                        break;
                    }
                case 5:
                    {
                        winImgPreview.sprite = Bet5;
                        break;
                    }
                case 6:
                    {
                        winImgPreview.sprite = Bet6;
                        break;
                    }
                case 7:
                    {
                        winImgPreview.sprite = Bet7;
                        break;
                    }
                case 8:
                    {
                        winImgPreview.sprite = Bet8;
                        break;
                    }
                case 9:
                    {
                        winImgPreview.sprite = Bet9;
                        break;
                    }
                case 10:
                    {
                        winImgPreview.sprite = Bet10;
                        break;
                    }
                case 11:
                    {
                        winImgPreview.sprite = Bet11;
                        break;
                    }
                case 12:
                    {
                        winImgPreview.sprite = Bet12;
                        break;
                    }
            }
        }


        public void SetWinValueGlow()
        {
            // Any pin blink still running from the last round is stopped first, and that also
            // brings back the Bet button through StopSpriteChange.
            StopBetWinGlow();
            int soratResult = soratBetAnim.GetWinNumber();
            print("Winning Number For Glowww: " + soratResult);
            // Win numbers 1 to 9 map to index n-1 and 0 maps to 9. For example, 3 gives
            // StartSpriteChange(2). Any other number starts no blink.
            switch (soratResult)
            {
                case 0:
                    {
                        StartSpriteChange(9);
                        break;
                    }
                case 1:
                    {
                        StartSpriteChange(0);
                        break;
                    }
                case 2:
                    {
                        StartSpriteChange(1);
                        break;
                    }
                case 3:
                    {
                        StartSpriteChange(2);
                        break;
                    }
                case 4:
                    {
                        StartSpriteChange(3);
                        break;
                    }
                case 5:
                    {
                        StartSpriteChange(4);
                        break;
                    }
                case 6:
                    {
                        StartSpriteChange(5);
                        break;
                    }
                case 7:
                    {
                        StartSpriteChange(6);
                        break;
                    }
                case 8:
                    {
                        StartSpriteChange(7);
                        break;
                    }
                case 9:
                    {
                        StartSpriteChange(8);
                        break;
                    }
            }
        }

        public void StartSpriteChange(int index)
        {
            // Calling this again adds another coroutine that toggles the same two pins. The flag
            // lets StopBetWinGlow know there is something to stop.
            activeSpriteCoroutines.Add(StartCoroutine(ChangeSprite(index)));

            isWinSpriteChanged = true;
        }

        private IEnumerator ChangeSprite(int index)
        {
            // DefaultPin and RedPin swap every 0.2 seconds until the coroutine is stopped.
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
                StopSpriteChange();
        }

        public void StopSpriteChange()
        {
            // Stopping the blink also brings back the Bet button and ends with DefaultPin showing,
            // whichever phase the blink was in.
            DeActiveReBet();
            DefaultPin.SetActive(true);
            RedPin.SetActive(false);

            foreach (Coroutine coroutine in activeSpriteCoroutines)
            {
                if (coroutine != null)
                {
                    StopCoroutine(coroutine);
                }
            }

            // The list is emptied after stopping, so a later StopSpriteChange doesn't stop handles
            // that have already finished.
            activeSpriteCoroutines.Clear();

            foreach (Button button in m_BetableButtons)
            {
            }

            isWinSpriteChanged = false;
        }

        public void OnBetButtonClicked()
        {
            // A total of 4 or less makes the button do nothing at all, with no message and no
            // state change.
            if (BetManager.Instance.GetTotalBetAmount() > 4)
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
                Debug.LogError("BetAccepted...");
                isBetAccepted = true;
                m_BottomMessageBox.text = "Your Bet Has Been Accepted.";
                // All betting controls are locked, and then only Rebet is unlocked, so the player
                // can start over but not change the accepted bet.
                SetButtonInteractable(false);
                GlowBetOk(false);
                m_RebetButton.interactable = true;
                print("Bet Button Clicked Print the Ticket");
                // The accepted bets are handed to BetManager only after the UI has been locked.
                BetManager.Instance.CheckPlayerPlacedBets();
            }
        }
        public void OnCloseButtonClicked()
        {
            // mainMenuScence must match a scene name in the build settings, or the load fails.
            SceneManager.LoadScene(mainMenuScence);
        }

        private void OnDoubleButtonClicked()
        {
            // Doubling is refused when coins are fewer than the current total bet. In that case
            // only the bottom message changes and the panel animation is not shown.
            if (PlayerData.Instance.GetTotalCoins() < BetManager.Instance.GetTotalBetAmount())
            {
                Debug.Log("Not enough coins Double Wala!");
                Instance.ShowNotEnoughCoins();
                return;
            }
            BetManager.Instance.DoubleBet();
        }

        private void OnRebetButtonClicked()
        {
            isBetAccepted = false;
            print("Rebet Button Clicked");
            // This order shows the Bet button, stops any pin blink, restores the last bets through
            // BetManager and then lights BetOk to prompt confirming.
            DeActiveReBet();
            StopSpriteChange();
            BetManager.Instance.Rebet();
            GlowBetOk(true);
        }

        private void OnClearButtonClicked()
        {
            GlowBetOk(false);
            // BetOk's glow goes off before the bets are cleared, so it stays off even if clearing
            // changes the total.
            BetManager.Instance.ClearAllBetAndReturnCoins();
        }

        public void ShowMaxBetReached()
        {
            m_BottomMessageBox.text = "Maximum Bet Limit is 5000.";
            // Invoke finds the method by its name string, so renaming ResetMessage would silently
            // stop the reset.
            Invoke("ResetMessage", 2f); // Reset message after 2 seconds
        }

        private void ResetMessage()
        {
            m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet -5";
        }
        private Coroutine winAmountCoroutine;

        public void AnimateWinAmount(float targetAmount, bool countDown = false)
        {
            // Any count already running is stopped first, so two coroutines never write
            // m_TotalWinAmount at once.
            if (winAmountCoroutine != null)
            {
                StopCoroutine(winAmountCoroutine);
            }
            winAmountCoroutine = StartCoroutine(CountWinAmount(targetAmount, countDown));
        }

        private IEnumerator CountWinAmount(float targetAmount, bool countDown)
        {
            // For a target of 10, the decay sequence is 10, 7, 4, 3, 2, 1, 0. A count down shows
            // it in that order, while a count up reverses it to 0, 1, 2, 3, 4, 7, 10, with a step
            // every 0.08 seconds.
            List<int> amountSequence = GenerateDecaySequence(Mathf.RoundToInt(targetAmount));

            if (!countDown)
            {
                amountSequence.Reverse(); // Count-up animation
            }

            foreach (int displayAmount in amountSequence)
            {
                m_TotalWinAmount.text = displayAmount.ToString();
                yield return new WaitForSeconds(0.08f); // Delay between updates
            }

            // Ensure the final value is exact
            m_TotalWinAmount.text = countDown ? "0" : Mathf.RoundToInt(targetAmount).ToString();
        }

        /// <summary>
        /// Each step multiplies by two thirds and rounds, stopping once the value drops below
        /// minValue. A start of 0 or less skips the loop and returns just [0].
        /// </summary>
        private List<int> GenerateDecaySequence(int startAmount, float decayFactor = 0.6666667f, int minValue = 1)
        {
            List<int> sequence = new List<int>();
            float currentAmount = startAmount;

            while (currentAmount >= minValue)
            {
                int roundedValue = Mathf.RoundToInt(currentAmount);

                // Only the last entry is checked, so two steps in a row that round to the same
                // number add just one entry.
                if (sequence.Count == 0 || sequence[sequence.Count - 1] != roundedValue)
                {
                    sequence.Add(roundedValue);
                }

                currentAmount *= decayFactor; // Decay effect
            }

            // Zero is appended even when the loop added nothing, so the sequence is never empty
            // and a count down always ends at 0.
            sequence.Add(0); // Ensure the last value is 0
            return sequence;
        }
    }


}
