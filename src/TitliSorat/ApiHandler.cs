/*
 * Runs one client's round loop for a wheel betting game. It counts down a 60-second round locally,
 * sends server requests at fixed seconds, and applies the JSON replies to the UIManager,
 * BetManager and history singletons. StartGame sends all startup GET requests at once, and each
 * reply is handled in its own callback in whatever order it arrives. The server timer seeds
 * currentTime, CountdownTimer ticks it once per real second, and UpdateTimerUI turns each value
 * into betting cutoffs, blinking and result requests. A monitor coroutine falls back to a local
 * countdown when connectivity or ticks stop, and a round with unclaimed winnings freezes the
 * countdown until a Take reply clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using TMPro;
using Newtonsoft.Json; // Make sure you have Newtonsoft JSON assembly in Unity
using Newtonsoft.Json.Linq;
using UnityEngine.UI;
namespace TitliSorat
{
    /// <summary>
    /// Scene singleton: the first instance claims Instance in Awake and any later copy destroys its
    /// whole GameObject, so other scripts reach it only through ApiHandler.Instance.
    /// </summary>
    public class ApiHandler : MonoBehaviour
    {
        ApiConfig apiConfig;
        public static ApiHandler Instance { get; private set; }
        /// <summary>
        /// Path fragments appended to m_BaseUrl; m_Take is the POST endpoint used by SetTake and
        /// m_Balance the GET endpoint used by GetUserPointsBalance.
        /// </summary>
        string m_Take = "/take";
        string m_Balance = "/getbalance";
        /// <summary>
        /// Overwritten in Awake from the ApiConfig asset; an Inspector value stays in use only when
        /// that asset is missing.
        /// </summary>
        public string m_BaseUrl;

        /// <summary>
        /// Set only from a successful Take reply's updatedBalance (0 when that key is missing),
        /// just before PlayerData is told to refresh.
        /// </summary>
        [HideInInspector]
        public float playerBalance;

        /// <summary>
        /// Makes UIManager.CheckPreviousWinnValue run only for the first successful win-amount
        /// reply after load.
        /// </summary>
        private bool isPrevChecked = false;
        private int winningNumber;
        /// <summary>
        /// Last amount from the /win endpoint; CountdownTimer reads it when a round ends to decide
        /// whether to freeze, and a successful Take resets it to 0.
        /// </summary>
        private int winAmount;

        public string gameId;
        /// <summary>
        /// Stays -1 until either the history reply or the previous-bet reply supplies a draw
        /// number.
        /// </summary>
        public int latestHistoryReward = -1;
        /// <summary>
        /// Lets only the first qualifying history reply set the win preview, even when StartGame
        /// runs again after pause or focus.
        /// </summary>
        private bool hasSetLatestHistoryReward = false;

        /// <summary>
        /// Set when the server reports bets already placed for this round; while true, the history
        /// and check-wheel handlers leave the wheel and preview alone.
        /// </summary>
        private bool isPrevBetDataValue = false;
        /// <summary>
        /// Overlay turned on in Awake and turned off at the first countdown tick that
        /// HandleTimerUpdate handles while the backup timer is off.
        /// </summary>
        [Header("No Touch Object")]
        public GameObject m_NoTouchObject;
        private bool hasNoTouchBeenDisabled = false;
        private int _currentTime;
        private Coroutine countdownCoroutine;
        /// <summary>
        /// Per-round flags that stop the blink start/stop and the no-more-bets step from repeating
        /// on every tick; both are reset once time reaches 59 or more.
        /// </summary>
        private bool isBlinked;
        private bool noMoreBetsCalled;

        // Offline Handling
        private bool isUsingLocalTimer = false;
        private Coroutine localTimerCoroutine;
        /// <summary>
        /// Seconds left on the backup countdown; it starts from currentTime, and its coroutine ends
        /// when it reaches 0.
        /// </summary>
        private float localTimer;
        /// <summary>
        /// Time.time of the last tick passed to HandleTimerUpdate; the monitor compares its age
        /// with socketUpdateTimeout, in seconds.
        /// </summary>
        private float lastSocketTimerUpdateTime;
        private float socketUpdateTimeout = 2f;
        private Coroutine internetMonitorCoroutine;
        /// <summary>
        /// GetTimer completes this query string with gameId.
        /// </summary>
        private string m_Timer = "/gettimer?gameId=";

        /// <summary>
        /// Set when a later round ends with unclaimed winnings; it stops CountdownTimer and keeps
        /// the backup timer from starting, and only a successful Take reply clears it.
        /// </summary>
        public bool isTimerFrozen;
        private Coroutine timerCoroutine;
        /// <summary>
        /// Seconds left in the round. It is only set from whole numbers (parsed minutes and
        /// seconds, or 59) and changed by 1, so exact comparisons such as time == 15 in
        /// UpdateTimerUI can match.
        /// </summary>
        public float currentTime;

        /// <summary>
        /// Shape of the /gettimer reply for JsonUtility; ProcessTimeResponse reads only time, which
        /// it expects as "mm:ss".
        /// </summary>
        [Serializable]
        class TimeApiResponse
        {
            public string time;
            public string gameId;
            public string type;
        }

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                // The overlay stays active from here until HandleTimerUpdate turns it off on the
                // first handled tick.
                m_NoTouchObject.SetActive(true);
                apiConfig = Resources.Load<ApiConfig>("ApiConfig");
                // Resources.Load gives null when no asset named "ApiConfig" exists; the early
                // return then leaves m_BaseUrl at its Inspector value.
                if (apiConfig == null)
                {
                    Debug.LogError("ApiConfig not found in Resources");
                    return;
                }
                m_BaseUrl = apiConfig.baseUrl; // Load base URL from config
                Debug.Log("Base URL set to: " + m_BaseUrl);
            }
            else
            {
                // Destroys the duplicate's whole GameObject rather than just this component, so
                // anything else attached to it goes too.
                Destroy(gameObject);
            }
        }
        private void Start()
        {
            // Start runs after this object's Awake, so m_BaseUrl is already set when the first
            // URLs are built.
            StartGame();
            
        }

        private void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                Debug.Log("App paused. Disconnecting...");
            }
            else
            {
                Debug.Log("App resumed. Re-fetching timer...");
                if (timerCoroutine != null) // if its already Running, restart it from the stored time; the fetched time replaces it when it differs
                {
                    StopCoroutine(timerCoroutine);
                    timerCoroutine = StartCoroutine(CountdownTimer());
                }

                // With 1 to 5 seconds left, the round is left through the close handler instead of
                // resynchronising; at 0, or with 6 or more left, StartGame reruns every startup
                // request and restarts the monitor.
                if (currentTime > 0 && currentTime < 6)
                {
                    Debug.LogError(".......Time less than 5 seconds - returning to main menu.");
                    UIManager.Instance.OnCloseButtonClicked();
                    return;
                }
                else
                { 
                     StartGame();
                }
   
            }
        }
        /// <summary>
        /// Follows the same steps as the resume branch of OnApplicationPause: restart the countdown
        /// from the stored time, leave the round if 1 to 5 seconds remain, otherwise rerun
        /// StartGame.
        /// </summary>
        private void OnApplicationFocus(bool hasFocus)
        {
            if (hasFocus)
            {
                Debug.Log("Focus gained — resume or refresh timer");
                // Re-call timer fetch if needed; the countdown goes on from the stored time until it answers
                if (timerCoroutine != null)
                {
                    StopCoroutine(timerCoroutine);
                    timerCoroutine = StartCoroutine(CountdownTimer());
                }

                // if timer is near 0
                if (currentTime > 0 && currentTime < 6)
                {
                    Debug.LogError(".......Time less than 5 seconds - returning to main menu.");
                    UIManager.Instance.OnCloseButtonClicked();
                    return;
                }
                else
                {
                    StartGame();
                }
            }
            else
            {
                Debug.Log("Focus lost — maybe user opened notification panel");
            }
        }

        public void StartGame()
        {
            // Only one monitor coroutine is kept; stopping the old one first means repeated
            // StartGame calls from the pause and focus handlers don't stack monitors.
            if (internetMonitorCoroutine != null)
                StopCoroutine(internetMonitorCoroutine);
            internetMonitorCoroutine = StartCoroutine(CheckInternetAndTimerContinuity());

            // The game name saved in PlayerPrefs ("None" if absent) is mapped to the server
            // gameId, which every URL built afterwards includes.
            string selectedGame = PlayerPrefs.GetString("SelectedGame", "None");
            gameId = SELSAVIO.GameDataManager.GetGameId(selectedGame);
            Debug.Log("🎯 Game ID for Fun Sorat: " + gameId);
            PlayerData.Instance.SetPlayerBalance(false);
            
            // Each call starts its own request coroutine and returns at once, so these six replies
            // arrive in any order; isPrevBetDataValue, set by the previous-bet reply, affects the
            // history and check-wheel handlers only if that reply lands first.
            GetHistory(gameId);
            GetWinAmount(); 
            GetPreviousBetData();
            CheckWheelRandom();
            CheckPreviousRandomNumber();
            GetTimer();
        }
        #region Timer
        public void GetTimer()
        {
            string url = m_BaseUrl + m_Timer + gameId;
            Debug.Log("Fetching Timer from: " + url);
            StartCoroutine(GetRequest(url, ProcessTimeResponse));
        }

        /// <summary>
        /// Turns the server's "mm:ss" string into seconds and restarts CountdownTimer from it.
        /// Example: "01:05" splits into 1 and 5, giving 65. A string without exactly one colon, or
        /// with a non-numeric part, is logged and ignored, and the running countdown is left as it
        /// is.
        /// </summary>
        private void ProcessTimeResponse(string json)
        {
            try
            {
                TimeApiResponse response = JsonUtility.FromJson<TimeApiResponse>(json);
                if (response != null && !string.IsNullOrEmpty(response.time))
                {
                    Debug.Log("⏱️ Timer API Response: " + json); // log raw response

                    string[] parts = response.time.Split(':');
                    if (parts.Length == 2 &&
                        int.TryParse(parts[0].Trim(), out int minutes) &&
                        int.TryParse(parts[1].Trim(), out int seconds))
                    {
                        float serverTime = minutes * 60 + seconds;

                        // Only restart if server time is different, or the countdown has stopped
                        if (serverTime != currentTime || timerCoroutine == null)
                        {
                            currentTime = serverTime;

                            // Stopping the old coroutine before starting the new one keeps exactly
                            // one countdown changing currentTime.
                            if (timerCoroutine != null)
                            {
                                StopCoroutine(timerCoroutine);
                                timerCoroutine = null;
                            }

                            timerCoroutine = StartCoroutine(CountdownTimer());
                        }
                        else
                        {
                            Debug.Log("🔁 Server timer matched current, skipping restart.");
                        }
                    }
                    else
                    {
                        Debug.LogError("❌ Invalid time format received: " + response.time);
                    }
                }
                else
                {
                    Debug.LogWarning("⚠️ Timer API response invalid or missing time.");
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("❌ JSON Parse Error in ProcessTimeResponse: " + e.Message);
            }
        }

        /// <summary>
        /// Ticks once per real second, since WaitForSecondsRealtime ignores timeScale. Each pass
        /// shows currentTime, waits, then subtracts one. Trace from 1: it shows 1 and becomes 0,
        /// and HandleTimerUpdate(0) spins the wheel; it shows 0 and becomes -1, the round-end
        /// branch runs and sets 59; the next pass shows 59.
        /// </summary>
        private IEnumerator CountdownTimer()
        {
            while (true)
            {
                UpdateTimerUI(currentTime);
                print("Current Time " + currentTime);

                yield return new WaitForSecondsRealtime(1);
                currentTime--;

                // Checked after the decrement, so when the flag is set elsewhere the loop exits at
                // its next tick without handling the new value.
                if (isTimerFrozen)
                    yield break;

                // Round end. The PlayerPrefs flag records that a winning round has been seen: the
                // first win only sets the flag, and a later round ending with winAmount above 0
                // freezes the timer until Take. winAmount is re-requested at time 2, three ticks
                // before this check, so a reply within about three seconds is what the check sees.
                if (currentTime < 0)
                {
                    if (PlayerPrefs.GetInt("FirstRoundCompletedSorat", 0) == 1)
                    {
                        if (winAmount > 0)
                        {
                            Debug.LogError("🛑 Timer is now frozen. Win amount exists after first round.");
                            UIManager.Instance.m_BottomMessageBox.text = "Please Take the Winning Points.";
                            isTimerFrozen = true;
                            // Nulling the handle lets the next ProcessTimeResponse start a fresh
                            // countdown even when the server time equals currentTime.
                            timerCoroutine = null;
                            yield break;
                        }
                        else
                        {
                            Debug.Log("🔁 Timer reached 0, no win amount. Continuing to next round.");
                        }
                    }
                    else
                    {
                        if (winAmount > 0)
                        {
                            Debug.Log("✅ First round completed. Saving to PlayerPrefs.");
                            PlayerPrefs.SetInt("FirstRoundCompletedSorat", 1);
                            PlayerPrefs.Save();
                        }
                        else
                        {
                            Debug.Log("🔁 First round completed but No win. Continuing without saving.");
                        }
                    }

                    // With 59 set here, the next pass displays 59, so a full round shows sixty
                    // ticks, from 59 down to 0.
                    currentTime = 59;
                }
                else
                {
                    // HandleTimerUpdate is skipped on the reset pass.
                    HandleTimerUpdate(currentTime);
                }
            }
        }

        #endregion

        /// <summary>
        /// Called once per countdown tick with values from 58 down to 0. It always stamps the time
        /// the monitor checks; the rest runs only while the backup timer is off: at 0 it spins the
        /// wheel, and on the first handled tick it removes the overlay.
        /// </summary>
        void HandleTimerUpdate(float time)
        {
            lastSocketTimerUpdateTime = Time.time; // Update last socket timing

            if (isUsingLocalTimer)
                return; // Ignore Socket Timing if local timer is on
            if(time == 0f)
            {
                Debug.Log("🕛 Socket Timer reached 0. Local Timer also considered 0");
                HandleZeroTime();
            }
            if (!hasNoTouchBeenDisabled)
            {
                m_NoTouchObject.SetActive(false);
                hasNoTouchBeenDisabled = true;
            }
            
        }

        /// <summary>
        /// Applies per-second rules keyed on the remaining time; both CountdownTimer and
        /// LocalTimerCoroutine call it, so each rule may see a value from either.
        /// </summary>
        private void UpdateTimerUI(float time)
        {
            if (UIManager.Instance != null)
            {
                // Formatting with "0" rounds to a whole number, and the text is written only when
                // it changes; "60" appears only when 0 is shown twice in a row, because the first
                // 0 differs from the previous "1".
                string newText = time.ToString("0");
                if (UIManager.Instance.m_TimerText.text != newText)
                {
                    UIManager.Instance.m_TimerText.text = newText;
                }
                else if (time == 0f)
                {
                    UIManager.Instance.m_TimerText.text = "60";
                }
            }

            // Plays the tick sound on every call once UIManager reports that the win animation has
            // finished.
            if (UIManager.Instance.isWinAnimCompleted && SoundManager.Instance != null)
            {
                SoundManager.Instance.PlayTimerSound();
            }

            // Blinking at 15s and stop at 10s
            if (time == 15 && !isBlinked)
            {
                UIManager.Instance.StartTimerBlink();
                isBlinked = true;
            }

            if (time == 10 && isBlinked)
            {
                UIManager.Instance.StopTimerBlink();
                isBlinked = false;
            }

            // No more bets after 10s
            if (time <= 10 && !noMoreBetsCalled && !UIManager.Instance.m_TakeButton.interactable)
            {
                // This block is skipped while the Take button is interactable. If no bet was
                // accepted yet, the bet button handler is run for the player before the betting
                // controls are disabled; ProcessPreviousBetData sets isBetAccepted, so restored
                // bets skip this auto step.
                if (!UIManager.Instance.isBetAccepted)
                {
                    Debug.LogError("Auto Bet Placed");
                    UIManager.Instance.OnBetButtonClicked();
                }

                UIManager.Instance.SetButtonInteractable(false);
                noMoreBetsCalled = true;

                // A total under 1 means nothing was staked this round, so the message tells the
                // player that betting has closed.
                if (BetManager.Instance.GetTotalBetAmount() < 1)
                {
                    UIManager.Instance.m_BottomMessageBox.text = "Bet Time Over.";
                }

                // When the rebet button and PrevGlow are both showing at the cutoff, the bet
                // button is shown in place of the rebet button.
                if (UIManager.Instance.m_RebetButton.gameObject.activeSelf && UIManager.Instance.PrevGlow.activeSelf)
                {
                    print("Rebet Button is UNSABLE manking it UNActive");
                    UIManager.Instance.m_RebetButton.gameObject.SetActive(false);
                    UIManager.Instance.m_BetButton.gameObject.SetActive(true);
                }
            }

            // Close is disabled with 1 to 4 seconds left and enabled at 0 and from 5 up.
            if (time > 0 && time < 5)
            {
                UIManager.Instance.m_CloseButton.interactable = false;
            }
            else
            {
                UIManager.Instance.m_CloseButton.interactable = true;
            }

            // Two seconds before 0, the winning number and win amount are requested, so their
            // replies can land before the wheel spins at 0 and before the round-end check at -1.
            if (time == 2)
            {
                GetWinNumber(gameId);
                GetWinAmount();
            }

            // A value of 59 or more marks a new round, so the per-round flags are cleared.
            if (time >= 59)
            {
                isBlinked = false;
                noMoreBetsCalled = false;
            }
        }


        // 🔥 Start Local Timer as backup
        void StartLocalTimer(float startTime)
        {
            // Replaces any earlier backup countdown. CountdownTimer keeps running, so both call
            // UpdateTimerUI while this one runs; a startTime of 0 or below gives a coroutine that
            // ends at once.
            if (localTimerCoroutine != null)
                StopCoroutine(localTimerCoroutine);

            localTimer = startTime;
            localTimerCoroutine = StartCoroutine(LocalTimerCoroutine());
            // While this flag is set, HandleTimerUpdate returns right after stamping the time.
            isUsingLocalTimer = true;
        }
        // 🔥 Stop Local Timer when internet is back
        void StopLocalTimer()
        {
            if (localTimerCoroutine != null)
                StopCoroutine(localTimerCoroutine);

            // Clearing the flag lets HandleTimerUpdate act on ticks again; CountdownTimer kept
            // running meanwhile, so nothing is copied back from localTimer.
            localTimerCoroutine = null;
            isUsingLocalTimer = false;
        }
        // 🔥 Local Timer Coroutine
        IEnumerator LocalTimerCoroutine()
        {
            // Waits with scaled WaitForSeconds, unlike CountdownTimer, and the cast truncates the
            // shown value. When it reaches 0 the loop ends; if connectivity still reports no
            // internet, the player is sent out through the close handler and NoInternet is stored
            // as 1. Otherwise it just ends, and isUsingLocalTimer stays set until the monitor
            // calls StopLocalTimer.
            while (localTimer > 0)
            {
                UpdateTimerUI((int)localTimer); // time font can only carry int
                yield return new WaitForSeconds(1);
                localTimer--;

                if (localTimer == 0)
                {
                    Debug.Log("🕛 Local timer 0 — back to lobby");
                    if (NetworkConnectivity.Instance != null && NetworkConnectivity.Instance.IsInternetAvailable() == false)
                    {
                        UIManager.Instance.OnCloseButtonClicked();
                        PlayerPrefs.SetInt("NoInternet", 1);
                    }
                }
            }
        }

        // 🔥 Check Internet + Handle fallback/resume
        IEnumerator CheckInternetAndTimerContinuity()
        {
            // Runs every scaled second, and a missing NetworkConnectivity counts as offline. It
            // starts the backup timer from currentTime when offline or when no tick has reached
            // HandleTimerUpdate for more than socketUpdateTimeout seconds (e.g. 2.5 s after the
            // last tick), but not while frozen. When online with fresh ticks, it stops the backup
            // timer.
            while (true)
            {
                bool internetAvailable = NetworkConnectivity.Instance != null && NetworkConnectivity.Instance.IsInternetAvailable();
                float timeSinceLastSocketUpdate = Time.time - lastSocketTimerUpdateTime; // To estimate the latency of the call received

                if (!internetAvailable || timeSinceLastSocketUpdate > socketUpdateTimeout)
                {
                    // No Internet or Socket has silent; a frozen round stays stopped until Take
                    if (!isUsingLocalTimer && !isTimerFrozen)
                    {
                        Debug.Log("⚠️ No Internet or socket updates. Switching to Local Timer!");
                        StartLocalTimer(currentTime);
                    }
                }
                else
                {
                    // Internet Restored
                    if (isUsingLocalTimer)
                    {
                        Debug.Log("✅ Internet restored. Switching back to Socket Timer.");
                        StopLocalTimer();
                    }
                }

                yield return new WaitForSeconds(1);
            }
        }
        /// <summary>
        /// Called from HandleTimerUpdate at 0: it writes _currentTime to the timer text and has
        /// UIManager spin the wheel.
        /// </summary>
        private void HandleZeroTime()
        {
            if (UIManager.Instance != null)
            {
                UIManager.Instance.m_TimerText.text = _currentTime.ToString("0");
                UIManager.Instance.RotateWheel();
                
            }
        }


        /*...........................Api Calls .......................... */

        public void GetHistory(string gameId)
        {


            string adminId = PlayerPrefs.GetString("AdminId");

            string fullUrl = m_BaseUrl + "/lastfiveresult?adminId=" + adminId + "&gameId=" + gameId;
            // ProcessGameHistoryResponse rebuilds the history list from the reply.
            StartCoroutine(GetRequest(fullUrl, ProcessGameHistoryResponse));
        }

        public void GetWinNumber(string gameId)
        {


            string adminId = PlayerPrefs.GetString("AdminId");

            string fullUrl = m_BaseUrl + "/winresult?adminId=" + adminId + "&gameId=" + gameId;
            // The reply sets the wheel's stop index and winningNumber; UpdateTimerUI calls this at
            // 2 seconds.
            StartCoroutine(GetRequest(fullUrl, ProcessWinResultResponse));
        }

        public void GetWinAmount()
        {


            string userId = PlayerPrefs.GetString("UserId");

            // Uses this object's gameId field, whereas GetHistory and GetWinNumber take gameId as
            // a parameter.
            string fullUrl = m_BaseUrl + "/win?id=" + userId + "&gameId=" + gameId;
            StartCoroutine(GetRequest(fullUrl, ProcessWinAmountResponse));
        }

        /// <summary>
        /// Shared GET helper. The callback runs only on success, with the raw body text; network or
        /// HTTP errors are only logged, so the caller's state stays unchanged. The using block
        /// disposes the request after the callback returns.
        /// </summary>
        IEnumerator GetRequest(string url, Action<string> callback)
        {
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.Success)
                {
                    callback?.Invoke(request.downloadHandler.text);
                }
                else
                {
                    Debug.LogError("GET Error: " + request.error);
                }
            }
        }

        /// <summary>
        /// JsonUtility maps public fields to JSON keys by exact name, and keys not listed here are
        /// ignored.
        /// </summary>
        [Serializable]
        public class DrawItem
        {
            public string _id;
            public int drawno;
            public int booster;
        }

        [Serializable]
        public class DrawHistoryResponse
        {
            public bool success;
            public DrawItem[] data;
        }

        /// <summary>
        /// Same shape as DrawHistoryResponse; only data[0] is read.
        /// </summary>
        [Serializable]
        public class WinResultResponse
        {
            public bool success;
            public DrawItem[] data;
        }

        [Serializable]
        public class WinAmountResponse
        {
            public bool success;
            public int winamount;
        }

        /// <summary>
        /// Replaces the whole history list with the reply's drawno values, in order. The preview is
        /// set only by the first qualifying reply, and only while no previous bets are known. Index
        /// example: 5 items give min(4, 4) = 4, the fifth; 3 items give 2; 8 items give 4, not the
        /// last.
        /// </summary>
        void ProcessGameHistoryResponse(string json)
        {
            DrawHistoryResponse historyRes = JsonUtility.FromJson<DrawHistoryResponse>(json);

            if (historyRes != null && historyRes.success && historyRes.data != null && historyRes.data.Length > 0)
            {
                print("Game history response + " + json);

                GameHistoryHandler.Instance.ClearAllData();

                foreach (var item in historyRes.data)
                {
                    GameHistoryHandler.Instance.AddHistoryItem(item.drawno);
                }

                // Use the last item's drawNo for win preview
                if (!hasSetLatestHistoryReward && !isPrevBetDataValue)
                {
                    int lastIndex = Mathf.Min(4, historyRes.data.Length - 1);
                    Debug.Log("Setting latest history reward: " + historyRes.data[lastIndex].drawno);
                    hasSetLatestHistoryReward = true;
                    // latestHistoryReward is assigned before SetWheelAngle and SetWinPreview run,
                    // the same order ProcessPreviousBetData uses.
                    latestHistoryReward = historyRes.data[lastIndex].drawno;
                    UIManager.Instance.soratBetAnim.SetWheelAngle();
                    UIManager.Instance.SetWinPreview(historyRes.data[lastIndex].drawno);
                }
            }
            else
            {
                Debug.LogError("Game history response is null or empty.");
            }
        }





        /// <summary>
        /// Parses the same reply twice: Newtonsoft reads data[0].randomvalue for the wheel's stop,
        /// then JsonUtility reads drawno and booster. A failure in the first parse is logged, and
        /// the second still runs.
        /// </summary>
        void ProcessWinResultResponse(string json)
        {
            print(".............");
            print("Win Result Response: " + json);

            try
            {
                JObject parsed = JObject.Parse(json);
                var dataArray = parsed["data"];

                int randomValue = -1;
                if (dataArray != null && dataArray.Type == JTokenType.Array && dataArray.HasValues)
                {
                    // A missing array, element or key gives -1, which is still passed on as the
                    // only stop index.
                    randomValue = dataArray[0]?["randomvalue"]?.Value<int>() ?? -1;
                }

                Debug.Log($"randomValues = {randomValue}");

                // Only one random Value 
                UIManager.Instance.FunTargetAnim.SetValidStopIndices(new[] { randomValue });
            }
            catch (Exception ex)
            {
                Debug.LogError("❌ Failed to parse randomValues: " + ex.Message);
            }

            // Normal drawno & booster parsing
            WinResultResponse res = JsonUtility.FromJson<WinResultResponse>(json);

            if (res != null && res.success && res.data != null && res.data.Length > 0)
            {
                // booster is only logged; winningNumber is the value GetWinningNumberValue
                // returns.
                int winNumber = res.data[0].drawno;
                int booster = res.data[0].booster;


                Debug.Log("WIN-NUMBER = " + winNumber);
                Debug.Log("BOOSTER = " + booster);

                winningNumber = winNumber;
                
               
            }
            else
            {
                Debug.LogError("Win Number response is null or empty.");
            }
        }



        /// <summary>
        /// Stores the amount used by the round-end freeze check and by GetWinAmountValue; a failed
        /// or unsuccessful reply leaves the previous amount in place.
        /// </summary>
        void ProcessWinAmountResponse(string json)
        {
            WinAmountResponse res = JsonUtility.FromJson<WinAmountResponse>(json);

            if (res != null && res.success)
            {
                Debug.Log("WIN-AMOUNT = " + res.winamount);
                winAmount = res.winamount;

                // for only one time
                if (!isPrevChecked)
                {
                    isPrevChecked = true;
                    UIManager.Instance.CheckPreviousWinnValue();

                }
            }
            else
            {
                Debug.LogError("Win amount response is null or failed.");
            }
        }



        [Serializable]
        class TakeRequestBody
        {
            public string id;
            public string gameId;
        }

        /// <summary>
        /// Claims winnings by posting {"id":userId,"gameId":gameId}, built by JsonUtility, to
        /// /take; ProcessSetTakeResponse then unfreezes the round.
        /// </summary>
        public void SetTake()
        {
            string userId = PlayerPrefs.GetString("UserId");
            string fullUrl = m_BaseUrl + m_Take;

            // Create JSON body
            TakeRequestBody bodyData = new TakeRequestBody
            {
                id = userId,
                gameId = gameId
            };

            string jsonBody = JsonUtility.ToJson(bodyData);

            // Start POST request
            StartCoroutine(PostRequest(fullUrl, jsonBody, ProcessSetTakeResponse));
        }

        /// <summary>
        /// Shared POST helper: it sends the string as raw UTF-8 with a JSON content type and
        /// buffers the reply; as in GetRequest, the callback runs only on success.
        /// </summary>
        IEnumerator PostRequest(string url, string jsonBody, Action<string> callback)
        {
            using (UnityWebRequest request = new UnityWebRequest(url, "POST"))
            {
                byte[] bodyRaw = new System.Text.UTF8Encoding().GetBytes(jsonBody);
                request.uploadHandler = new UploadHandlerRaw(bodyRaw);
                request.downloadHandler = new DownloadHandlerBuffer();
                request.SetRequestHeader("Content-Type", "application/json");

                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.Success)
                {
                    callback?.Invoke(request.downloadHandler.text);
                }
                else
                {
                    Debug.LogError("POST Error: " + request.error);
                }
            }
        }

        /// <summary>
        /// success must be the JSON value true; anything else, including a missing key, counts as
        /// failure and leaves the freeze in place. Malformed JSON makes JObject.Parse throw, which
        /// is caught and logged.
        /// </summary>
        void ProcessSetTakeResponse(string json)
        {
            Debug.Log("SetTake Response: " + json);

            try
            {
                JObject parsed = JObject.Parse(json);
                bool success = parsed["success"]?.Value<bool>() == true;

                if (success)
                {
                    // A success reply without updatedBalance sets playerBalance to 0.
                    playerBalance = parsed["updatedBalance"]?.Value<float>() ?? 0f;

                    Debug.Log($"✅ Balance updated: {playerBalance}");
                    PlayerData.Instance.SetPlayerBalance(true);
                    // Reset download winAmount
                    winAmount = 0;

                    // Reset Freezing Condition when "Take is Done "
                    isTimerFrozen = false;

                    // Reset First Round Completed 
                    PlayerPrefs.SetInt("FirstRoundCompletedSorat", 0);
                    // Save persists the reset flag. The countdown is not restarted here; because
                    // the freeze nulled timerCoroutine, the next ProcessTimeResponse starts a new
                    // one even if the time matches.
                    PlayerPrefs.Save();
                    Debug.Log("🔄 FirstRoundCompletedSorat reset after Take.");


                }
                else
                {
                    Debug.LogError("❌ SetTake response indicates failure.");
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("❌ Error parsing SetTake response: " + ex.Message);
            }
        }



        [Serializable]
        class UserIdBody
        {
            public string id;
        }

        /// <summary>
        /// Starts the balance request and returns at once; the result arrives only through
        /// onBalanceReceived.
        /// </summary>
        public void GetUserBalance(System.Action<float> onBalanceReceived)
        {
            print("GetUserBalance calledddddddddddd");
            string userId = PlayerPrefs.GetString("UserId");
            StartCoroutine(GetUserPointsBalance(userId, onBalanceReceived));
        }

        /// <summary>
        /// Reads "balance" as text and then parses it; a missing or unparsable value gives 0, and
        /// float.TryParse uses the current culture's number format. A failed request also reports 0
        /// to the callback.
        /// </summary>
        public IEnumerator GetUserPointsBalance(string userId, Action<float> onBalanceReceived)
        {
            string fullUrl = m_BaseUrl + m_Balance + "?id=" + userId;

            using UnityWebRequest request = UnityWebRequest.Get(fullUrl);
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                JObject json = JObject.Parse(request.downloadHandler.text);
                string balanceStr = json["balance"]?.ToString() ?? "0";
                float balance = float.TryParse(balanceStr, out float b) ? b : 0f;

                Debug.Log("Balance: " + balance);

                onBalanceReceived?.Invoke(balance); // callback
            }
            else
            {
                Debug.LogError("Balance request error: " + request.error);
                onBalanceReceived?.Invoke(0f); // fallback
            }
        }

        // CreateBet API call

        [Serializable]
        public class SimpleDraw
        {
            /// <summary>
            /// One entry in the createbet draws list; its field names become the JSON keys.
            /// </summary>
            public int drawno;
            public int drawqty;
            public int drawtotal;
        }

        /// <summary>
        /// JsonUtility writes draws as a JSON array of SimpleDraw objects, and totalBet goes out as
        /// a string.
        /// </summary>
        [Serializable]
        public class CreateBetBody
        {
            public string userId;
            public string adminId;
            public string gameId;
            public string totalBet;
            public List<SimpleDraw> draws;
        }

        /// <summary>
        /// Posts the bet to /createbet with ids from PlayerPrefs and this round's gameId; the reply
        /// is only logged, so no local bet state depends on it.
        /// </summary>
        public void CreateBet(string totalBet, List<SimpleDraw> draws)
        {
            CreateBetBody body = new CreateBetBody
            {
                userId = PlayerPrefs.GetString("UserId"),
                adminId = PlayerPrefs.GetString("AdminId"),
                gameId = gameId,
                totalBet = totalBet,
                draws = draws
            };

            string jsonBody = JsonUtility.ToJson(body);
            string url = m_BaseUrl + "/createbet";




            Debug.LogError("CreateBet POST URL: " + url + " | BODY: " + jsonBody);

            StartCoroutine(PostRequest(url, jsonBody, (response) =>
            {
                Debug.Log("CreateBet Response: " + response);
               
            }));
        }




        // Wheel Spinned Animation api Call
        public void CheckWheelRandom()
        {
            string adminId = PlayerPrefs.GetString("AdminId");

            string url = m_BaseUrl + "/checkwheel?adminId=" + adminId + "&gameId=" + gameId;

            Debug.Log("📡 Calling CheckWheel: " + url);

            StartCoroutine(GetRequest(url, ProcessCheckWheelResponse));
        }

        /// <summary>
        /// Sets the wheel image to the server's random index, or -1 if the key is missing. It is
        /// skipped once previous bets are known, which leaves ProcessPreviousRandomNumberResponse
        /// as the only handler still changing this image.
        /// </summary>
        void ProcessCheckWheelResponse(string json)
        {
           
            // no angle update "Prev button"
            if (isPrevBetDataValue) 
            {
                Debug.LogError("❌ Previous Bet Data is present. Skipping CheckWheel.");
                return;
            }
            try
            {
                JObject parsed = JObject.Parse(json);
                int random = parsed["random"]?.Value<int>() ?? -1;

                Debug.Log($"🎯 CheckWheel Random Value = {random}");
                UIManager.Instance.FunTargetAnim.SetImageDirectlyByIndex(random);
            }
            catch (Exception ex)
            {
                Debug.LogError("❌ Error parsing CheckWheel response: " + ex.Message);
            }
        }

        /// <summary>
        /// Both getters return the last stored values; before any reply arrives they return 0, the
        /// int default.
        /// </summary>
        public int GetWinningNumberValue()
        {
            return winningNumber;
        }

        public int GetWinAmountValue()
        {
            return winAmount;
        }


        /// <summary>
        /// Asks for the user's last win index. Its handler sets the same wheel image as the
        /// check-wheel handler, so whichever reply arrives last decides the image, unless known
        /// previous bets made the check-wheel handler skip.
        /// </summary>
        public void CheckPreviousRandomNumber()
        {
            string userId = PlayerPrefs.GetString("UserId");

            string url = m_BaseUrl + "/getlastwinnumber?userId=" + userId + "&gameId=" + gameId;

            Debug.Log("📡 Checking Previous Win Number: " + url);

            StartCoroutine(GetRequest(url, ProcessPreviousRandomNumberResponse));
        }

        void ProcessPreviousRandomNumberResponse(string json)
        {
            try
            {
                JObject parsed = JObject.Parse(json);
                bool success = parsed["success"]?.Value<bool>() == true;

                if (success)
                {
                    int random = parsed["random"]?.Value<int>() ?? -1;

                    Debug.LogError($"✅ Prev Random: {random}");
                    UIManager.Instance.FunTargetAnim.SetImageDirectlyByIndex(random);
                }
                else
                {
                    Debug.LogError("❌ No Win Number found.");
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("❌ Error parsing Previous Win Number response: " + ex.Message);
            }
        }


        // Getting Previous Bets
        public void GetPreviousBetData()
        {
            // The reply decides, through ProcessPreviousBetData, whether the round resumes with
            // bets already placed.
            string userId = PlayerPrefs.GetString("UserId");

            string url = $"{m_BaseUrl}/getBetData?userId={userId}&gameId={gameId}";
            Debug.Log("📡 Requesting Bet Data from: " + url);

            StartCoroutine(GetRequest(url, ProcessPreviousBetData));
        }
        /// <summary>
        /// data holds one BetInfo per bet entry; _id is matched against button-name endings, and
        /// resultDrawno is a numeric string.
        /// </summary>
        [Serializable]
        public class PreviousBetDataResponse
        {
            public bool success;
            public List<BetInfo> data;
        }
        [Serializable]
        public class BetInfo
        {
            public string _id;
            public string resultDrawno;
            public int sumDrawQty;
        }


        /// <summary>
        /// With bets on record, it locks betting, marks the bet accepted, clears bets without
        /// returning coins, restores each bet onto its button, then aggregates them. With an empty
        /// list, betting is re-enabled only when more than 10 seconds remain, matching the cutoff
        /// at 10 in UpdateTimerUI. A reply with success false is only logged.
        /// </summary>
        void ProcessPreviousBetData(string json)
        {
            try
            {
                PreviousBetDataResponse response = JsonUtility.FromJson<PreviousBetDataResponse>(json);

                if (response != null && response.success)
                {
                    if (response.data != null && response.data.Count > 0)
                    {
                        isPrevBetDataValue = true;

                        UIManager.Instance.SetButtonInteractable(false);
                        UIManager.Instance.isBetAccepted = true;
                        Debug.LogError("....Prev Bet Ok ..... Raw Previous Bet Data: " + json);
                        BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
                        // resultDrawno to update text win header
                        string resultDrawnoStr = response.data[0].resultDrawno;
                        Debug.Log("✅ First resultDrawno: + " + resultDrawnoStr);

                        // Only the first entry's resultDrawno is used: "7" becomes 7 and sets the
                        // preview, while a non-numeric value is only logged.
                        // hasSetLatestHistoryReward is not touched here, but isPrevBetDataValue is
                        // already set and keeps the history handler from replacing the preview.
                        if (!string.IsNullOrEmpty(resultDrawnoStr))
                        {
                            if (int.TryParse(resultDrawnoStr, out int resultDraw))
                            {
                                latestHistoryReward = resultDraw;
                                UIManager.Instance.soratBetAnim.SetWheelAngle();
                                UIManager.Instance.SetWinPreview(resultDraw);
                            }
                            else
                            {
                                Debug.LogWarning("⚠️ resultDrawno is not a valid integer. Skipping SetPreviousWinGlow.");
                            }
                        }
                        else
                        {
                            Debug.LogWarning("⚠️ resultDrawno is null or empty. Skipping SetPreviousWinGlow.");
                        }

                        foreach (var bet in response.data)
                        {
                            // if needed in future
                            Debug.Log($"🎯 Bet ID: {bet._id}, Qty: {bet.sumDrawQty}");

                            // Find Button by ID
                            Button matchedButton = System.Array.Find(UIManager.Instance.m_BetableButtons, btn =>
                                btn.name.EndsWith(bet._id) || (bet._id == "0" && btn.name.EndsWith("0")));

                            // Array.Find returns the first button, in m_BetableButtons order,
                            // whose name ends with the id, or null when none does; e.g. id "5"
                            // matches a name ending in "5".
                            if (matchedButton != null)
                            {
                                BetAmount betAmount = matchedButton.GetComponent<BetAmount>();
                                if (betAmount != null)
                                {
                                    // The entry's sumDrawQty is handed to BetManager for the
                                    // matched button's BetAmount.
                                    BetManager.Instance.SetPreviousBetData(betAmount, bet.sumDrawQty);
                                }
                                else
                                {
                                    Debug.LogWarning($"⚠️ Button '{matchedButton.name}' does not have a BetAmount component.");
                                }
                            }
                            else
                            {
                                Debug.LogWarning($"⚠️ No Button found for ID: {bet._id} in m_BetableButtons.");
                            }
                        }

                        // Runs after every matched button has received its amount, and before
                        // StoreRebet.
                        BetManager.Instance.AddPlayerPrevBet();
                       
                        BetManager.Instance.StoreRebet();
                    }
                    else
                    {
                        if (currentTime > 10)
                        {
                            UIManager.Instance.SetButtonInteractable(true);
                        }
                        // Clearing the flag lets later history and check-wheel replies update the
                        // wheel and preview again.
                        isPrevBetDataValue = false;
                    }
                }
                else
                {
                    Debug.LogError("⚠️ No valid data found in previous bet response.");
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("❌ Error parsing previous bet data: " + ex.Message);
            }
        }










    }
}
