/*
 * Singleton MonoBehaviour that runs one round-based game screen. At start it fetches draw history
 * and the player's previous bets over HTTP, then passes each timer tick from the socket manager to
 * the timer UI; at zero it hands the stored win result and amount to UIManager. A monitor
 * coroutine checks once per second for internet and for a tick within the last two seconds; if
 * either is missing it runs a local one-second countdown seeded from the last tick, and it
 * switches back once both return. An unclaimed winAmount freezes the timer after the first
 * completed round until a take reply or a new bet clears it.
 */
using DG.Tweening;
using SELSAVIO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace _7up7Down
{
    public class ApiHandler : MonoBehaviour
    {
        /// <summary>
        /// Loaded from Resources in Awake; only its baseUrl is read.
        /// </summary>
        private ApiConfig apiConfig;

        /// <summary>
        /// Overwritten in Awake when ApiConfig loads, so an Inspector value survives only if the
        /// config is missing; every request URL starts with it.
        /// </summary>
        public string m_BaseUrl;
        private string m_Take = "/take";
        private string m_Balance = "/getbalance";

        [HideInInspector]
        public float playerBalance;

        /// <summary>
        /// Set only from a numeric drawno in ProcessWinCardResponse; it keeps its old value
        /// otherwise.
        /// </summary>
        private int winningNumber;
        /// <summary>
        /// Non-zero means a win not yet taken: CountdownTimer freezes on it, and
        /// ProcessSetTakeResponse or CreateBet reset it to 0.
        /// </summary>
        public int winAmount;

        bool isPrevBetDataValue, isPreviousHeaderCardSet;
        /// <summary>
        /// Assigned by the first instance to run Awake; later instances destroy their own
        /// GameObject.
        /// </summary>
        public static ApiHandler Instance { get; private set; }

        [Header("No Touch Object")]
        public GameObject m_NoTouchObject;
        /// <summary>
        /// Lets the first processed tick hide the no-touch overlay once, without touching it again
        /// on later ticks.
        /// </summary>
        private bool hasNoTouchBeenDisabled;

        /// <summary>
        /// Read by HandleZeroTime as the header card value and reset to "0" by every tick of 14 or
        /// more.
        /// </summary>
        public string m_SocketWinResult = "";
        /// <summary>
        /// Copied into winAmount at zero time; at zero it also decides whether the first-round flag
        /// gets saved.
        /// </summary>
        public int m_SocketWinAmount;

        /// <summary>
        /// Ensures CheckPreviousWinnValue runs only after the first successful win-amount reply.
        /// </summary>
        public bool m_IsPrevWinAmountChecked;

        /// <summary>
        /// While m_IsSocketGameOver is true, zero time is not handled and the timer blink states
        /// are not changed; ticks of 14 or more clear it.
        /// </summary>
        public bool m_IsSocketGameOver, m_IsSocketPreviousRoundSet;
        private int _currentTime;
        private Coroutine countdownCoroutine;
        /// <summary>
        /// Pairs the yellow blink start at 5 with its stop at 2, so each transition fires once per
        /// round.
        /// </summary>
        private bool isBlinked;
        bool noMoreBetsCalled;

        private Coroutine timerCoroutine;
        /// <summary>
        /// Last socket value, kept even while frozen; the monitor seeds the local countdown from
        /// it.
        /// </summary>
        public float currentTime;
        public string gameId;

        /// <summary>
        /// Shows the no-touch overlay before any tick arrives. If ApiConfig is missing, it logs and
        /// returns with Instance already set.
        /// </summary>
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                m_NoTouchObject.SetActive(true);

                apiConfig = Resources.Load<ApiConfig>("ApiConfig");
                if (apiConfig == null)
                {
                    Debug.LogError("ApiConfig not found in Resources");
                    return;
                }

                m_BaseUrl = apiConfig.baseUrl;
            }
            else
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Seconds allowed between processed ticks before the monitor falls back to the local
        /// countdown.
        /// </summary>
        private float socketUpdateTimeout = 2f;
        private bool isUsingLocalTimer = false;
        private Coroutine localTimerCoroutine = null;
        private float localTimer = 0f;
        /// <summary>
        /// Starts at 0, so before the first tick the gap grows with Time.time; after two seconds
        /// the monitor starts the local timer from currentTime.
        /// </summary>
        private float lastSocketTimerUpdateTime = 0f;
        private Coroutine internetMonitorCoroutine;

        void Start()
        {

            // Clearing this lets the first win-card reply lay out the previous header cards.
            isPreviousHeaderCardSet = false;
            StartGame();
        }


        /// <summary>
        /// On resume it stops timerCoroutine and closes the screen through UIManager; pausing only
        /// logs.
        /// </summary>
        void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                Debug.Log("App paused. Disconnecting...");
            }
            else
            {
                Debug.Log("App resumed. Re-fetching timer...");

                if (timerCoroutine != null)
                    StopCoroutine(timerCoroutine);
                UIManager.Instance.OnCloseButtonClicked();
            }
        }

        /// <summary>
        /// Does the same as resume when focus returns, so both handlers can run on one return to
        /// the app.
        /// </summary>
        void OnApplicationFocus(bool hasFocus)
        {
            if (hasFocus)
            {
                Debug.Log("Focus gained — resume or refresh timer");

                if (timerCoroutine != null)
                    StopCoroutine(timerCoroutine);
                UIManager.Instance.OnCloseButtonClicked();
            }
            else
            {
                Debug.Log("Focus lost — maybe user opened notification panel");
            }
        }

        /// <summary>
        /// The monitor starts before any tick, so the fallback check runs from the first second.
        /// </summary>
        public void StartGame()
        {
            // Monitor internet and local timer continuity
            internetMonitorCoroutine = StartCoroutine(CheckInternetAndTimerContinuity());

            // gameId must be set here before the two requests below, because both put it into
            // their URLs.
            gameId = GameDataManager.GetGameId(PlayerPrefs.GetString("SelectedGame", "None"));
            PlayerData.Instance.SetPlayerBalance(false);
            GetHistory(gameId);
            GetPreviousBetData();
        }

        /// <summary>
        /// Reuses the general popup box with a fixed font size and text; HideConnectionPopup only
        /// deactivates it.
        /// </summary>
        public void ShowConnectionPopup()
        {
            UIManager.Instance.m_PopUpMessageText7up.fontSize = 50;
            UIManager.Instance.m_PopUpMessageBox7up.SetActive(true);
            UIManager.Instance.m_PopUpMessageText7up.text = "Connecting...please wait";
        }
        public void HideConnectionPopup()
        {
            UIManager.Instance.m_PopUpMessageBox7up.SetActive(false);
        }

        // --- SOCKET TIMER UPDATE FUNCTION ---
        public void ProcessSocketTimer(float currentTime)
        {
            // Stored before the freeze check, so the local fallback seed stays current even while
            // the UI is frozen.
            this.currentTime = currentTime;
            CountdownTimer(currentTime);
        }

        public bool isTimerFrozen;
        /// <summary>
        /// A frozen timer returns before HandleTimerUpdate, so lastSocketTimerUpdateTime stops
        /// advancing and the monitor moves to the local countdown about two seconds later.
        /// </summary>
        private void CountdownTimer(float currentTime)
        {
            if (isTimerFrozen)
            {
                return; // ⛔ Stop updating UI if timer is frozen
            }

            UpdateTimerUI(currentTime);

            // Safe Zero Handling
            if (currentTime <= 0)
            {
                // Worked case: on a first round with m_SocketWinAmount 50, the flag is saved and
                // HandleZeroTime copies 50 into winAmount. At the next zero the flag is 1 and
                // winAmount is 50, so the timer freezes until a take.
                if (PlayerPrefs.GetInt("FirstRoundCompleted7Up7Down", 0) == 1)
                {
                    if (winAmount > 0)
                    {
                        Debug.Log("🛑 Timer frozen. Win amount exists after first round.");
                        UIManager.Instance.m_BottomMessageBox.text = "Please Take the Winning Points.";
                        isTimerFrozen = true;
                        return;
                    }
                    else
                    {
                        Debug.Log("🔁 No win amount. Continue next round.");
                    }
                }
                else if (m_SocketWinAmount > 0)
                {
                    Debug.Log("✅ First round completed. Saving PlayerPrefs.");
                    PlayerPrefs.SetInt("FirstRoundCompleted7Up7Down", 1);
                    PlayerPrefs.Save();
                }
                else
                {
                    Debug.Log("🔁 First round completed but no win.");
                }

                // Negative ticks reach the handler as 0, so they trigger zero handling the same
                // way.
                HandleTimerUpdate(0);
                return; // ✅ Exit here safely
            }

            HandleTimerUpdate(currentTime);
        }

        private void HandleTimerUpdate(float time)
        {
            // Every processed tick refreshes this timestamp, which keeps the monitor on the socket
            // timer.
            lastSocketTimerUpdateTime = Time.time;  // ✅ mark fresh socket update

            if (!hasNoTouchBeenDisabled)
            {
                m_NoTouchObject.SetActive(false);
                hasNoTouchBeenDisabled = true;
            }

            // If a tick arrives while the local countdown still runs, zero is left unhandled until
            // the monitor switches back within a second.
            if (isUsingLocalTimer)
                return;

            if (time == 0 && !m_IsSocketGameOver)
                HandleZeroTime();
        }

        /// <summary>
        /// ToString("00") pads and rounds: 9 shows as "09" and 7.6 as "08". The text is written
        /// only when it changes, except that zero always rewrites "00".
        /// </summary>
        private void UpdateTimerUI(float time)
        {
            if (UIManager.Instance != null)
            {
                string newText = time.ToString("00");
                if (UIManager.Instance.m_SocketTimerText.text != newText)
                    UIManager.Instance.m_SocketTimerText.text = newText;
                else if (time == 0)
                    UIManager.Instance.m_SocketTimerText.text = "00";
            }

            // The tick sound plays on every update once the win animation has completed.
            if (UIManager.Instance.isWinAnimCompleted && SoundManager.Instance != null)
                SoundManager.Instance.PlayTimerSound();

            // Exact float comparisons, so the blink changes only when a tick lands on exactly 5 or
            // 2.
            if (time == 5 && !isBlinked && !m_IsSocketGameOver)
            {
                UIManager.Instance.StartTimerYellowBlink();
                isBlinked = true;
            }

            if (time == 2 && isBlinked && !m_IsSocketGameOver)
            {
                UIManager.Instance.StopTimerYellowBlink();
                UIManager.Instance.TimerGlowRed.SetActive(true);
                isBlinked = false;
            }
            // At 2 seconds the socket manager is asked for the win amount and betting is disabled,
            // whatever the game-over flag says.
            if (time == 2)
            {
                SevenUpSevenDownSocketManager.Instance.FetchWinAmount();
                DisableGameButtons();
            }


            // Any tick of 14 or more counts as a new round and resets the per-round flags; ticks
            // of 14, 15 and so on repeat the reset.
            if (time >= 14)
            {
                isBlinked = false;
                noMoreBetsCalled = false;
                m_IsSocketGameOver = false;
                m_SocketWinResult = "0";
            }
        }
        /// <summary>
        /// Restarts from startTime, discarding any previous local countdown. It is fed from the
        /// public currentTime field, which ProcessSocketTimer keeps in step with each tick.
        /// </summary>
        private void StartLocalTimer(float startTime)
        {
            // Stopping the old coroutine keeps only one local countdown running.
            if (localTimerCoroutine != null)
                StopCoroutine(localTimerCoroutine);

            localTimer = startTime;
            localTimerCoroutine = StartCoroutine(LocalTimerCoroutine());

            // Set last; HandleTimerUpdate reads it to skip zero handling while the local countdown
            // is active.
            isUsingLocalTimer = true;
        }

        /// <summary>
        /// Clears the handle and flag, so a later fallback starts a fresh countdown.
        /// </summary>
        private void StopLocalTimer()
        {
            if (localTimerCoroutine != null)
                StopCoroutine(localTimerCoroutine);

            localTimerCoroutine = null;
            isUsingLocalTimer = false;
        }

        /// <summary>
        /// Shows the truncated value, then subtracts one each second. From a seed of 3 it shows 3,
        /// 2, 1, then hits exactly 0 and runs the offline check. From 3.7 it shows 3, 2, 1, 0, goes
        /// to -0.3 and never runs the check.
        /// </summary>
        private IEnumerator LocalTimerCoroutine()
        {
            while (localTimer > 0f)
            {
                UpdateTimerUI((int)localTimer);
                yield return new WaitForSeconds(1f);
                localTimer -= 1f;

                if (localTimer == 0f)
                {
                    Debug.Log("🕛 Local timer 0 — back to lobby");
                    // When offline at zero, it closes the screen and stores NoInternet as 1; when
                    // online it does nothing more.
                    if (NetworkConnectivity.Instance != null && !NetworkConnectivity.Instance.IsInternetAvailable())
                    {
                        UIManager.Instance.OnCloseButtonClicked();
                        PlayerPrefs.SetInt("NoInternet", 1);
                    }
                }
            }
        }

        /// <summary>
        /// Runs for the object's lifetime and is checked once per second.
        /// </summary>
        private IEnumerator CheckInternetAndTimerContinuity()
        {
            while (true)
            {
                bool internetAvailable = NetworkConnectivity.Instance != null && NetworkConnectivity.Instance.IsInternetAvailable();
                float timeSinceSocketUpdate = Time.time - lastSocketTimerUpdateTime;

                // Either condition alone triggers the fallback; a missing NetworkConnectivity
                // counts as no internet.
                if (!internetAvailable || timeSinceSocketUpdate > socketUpdateTimeout)
                {
                    if (!isUsingLocalTimer)
                    {
                        Debug.Log("⚠️ No Internet or socket updates. Switching to Local Timer!");
                        // Guarded by isUsingLocalTimer so the countdown isn't restarted every
                        // second while already in fallback.
                        StartLocalTimer(currentTime); // ✅ Continue from last socket time
                    }
                }
                else
                {
                    if (isUsingLocalTimer)
                    {
                        Debug.Log("✅ Internet restored. Switching back to Socket Timer.");
                        // Both internet and a fresh tick are required before returning to socket
                        // time.
                        StopLocalTimer();
                    }
                }

                yield return new WaitForSeconds(1f);
            }
        }

        // --- Handle when timer hits zero ---
        public void HandleZeroTime()
        {
            if (UIManager.Instance != null)
            {
                var winResult = m_SocketWinResult;  // store before it gets cleared
                winAmount = m_SocketWinAmount;
                
                UIManager.Instance.TimerGlowRed.SetActive(false);
                UIManager.Instance.StopBetAmountDisplayGlow();
                UIManager.Instance.SetHeaderCard(winResult);
                UIManager.Instance.Set7UpBetPlaced(false);
                UIManager.Instance.Set7DownBetPlaced(false);
                UIManager.Instance.WinCheck();
            }
        }


        /// <summary>
        /// Runs at the two-second mark; it leaves selection, animations, glow and interactability
        /// all off.
        /// </summary>
        public void DisableGameButtons()
        {
            UIManager.Instance.OnOptionSelectedClicked();
            UIManager.Instance.HideGameButtonAnim();
            UIManager.Instance.StopGlowBottomGameButton();
            UIManager.Instance.SetButtonInteractable(false);
        }


        /// <summary>
        /// Builds the history URL from AdminId in PlayerPrefs and the given game id.
        /// </summary>
        public void GetHistory(string gameId)
        {
            string adminId = PlayerPrefs.GetString("AdminId");
            string url = $"{m_BaseUrl}/lastresults?adminId={adminId}&gameId={gameId}";
            StartCoroutine(GetRequest(url, ProcessGameHistoryResponse));
        }

        /// <summary>
        /// The callback runs only on success; failures are only logged, so the caller's handler
        /// never runs for them.
        /// </summary>
        private IEnumerator GetRequest(string url, Action<string> callback)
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
        /// JsonUtility maps keys by field name onto DrawHistoryResponse. Only a successful,
        /// non-empty reply clears the old history, then entries are added in reply order.
        /// </summary>
        private void ProcessGameHistoryResponse(string json)
        {
            var historyResponse = JsonUtility.FromJson<DrawHistoryResponse>(json);

            if (historyResponse != null && historyResponse.success && historyResponse.data != null && historyResponse.data.Length > 0)
            {
                GameHistoryHandler.Instance.ClearAllData();

                foreach (var item in historyResponse.data)
                {
                    GameHistoryHandler.Instance.AddHistoryItem(item.drawno);
                }

                // Captures the latest reward only once, and only if previous bet data had not set
                // isPrevBetDataValue. The latest entry is the last one, however many the reply
                // holds.
                if (!hasSetLatestHistoryReward && !isPrevBetDataValue)
                {
                    hasSetLatestHistoryReward = true;
                    latestHistoryReward = historyResponse.data[historyResponse.data.Length - 1].drawno;
                }
            }
            else
            {
                Debug.LogError("Game history response is null or empty.");
            }
        }

        /// <summary>
        /// Parses the reply twice: with JObject just to log the first randomvalue, then with
        /// JsonUtility to log the first drawno and booster.
        /// </summary>
        private void ProcessWinResultResponse(string json)
        {
            print(".............");
            print($"Win Result Response: {json}");

            // ✅ Parse and log values
            try
            {
                var root = JObject.Parse(json);
                var dataArray = root["data"];

                int randomValue = -1;

                if (dataArray != null && dataArray.Type == JTokenType.Array && dataArray.HasValues)
                {
                    var firstItem = dataArray[0];
                    // Evaluates to -1 when the first item or its randomvalue key is missing.
                    randomValue = firstItem?["randomvalue"]?.Value<int>() ?? -1;
                }

                Debug.Log($"randomValues = {randomValue}");
            }
            catch (Exception ex)
            {
                Debug.LogError("❌ Failed to parse randomValues: " + ex.Message);
            }
            var winResultResponse = JsonUtility.FromJson<WinResultResponse>(json);

            if (winResultResponse != null && winResultResponse.success && winResultResponse.data != null && winResultResponse.data.Length > 0)
            {
                string drawno = winResultResponse.data[0].drawno;
                int booster = winResultResponse.data[0].booster;
                Debug.Log("WIN-NUMBER = " + drawno);
                Debug.Log("BOOSTER = " + booster.ToString());
            }
            else
            {
                Debug.LogError("Win Number response is null or empty.");
            }
        }

        /// <summary>
        /// Reads the reply into the wrapper after WrapArray has rewritten it. The last result sets
        /// winningNumber, and every result sets a header card, in order, on the first call only.
        /// </summary>
        private void ProcessWinCardResponse(string json)
        {
            print($"Win Card Response: {json}");

            var response = JsonUtility.FromJson<WinCardResponseRootWrapper>(WrapArray(json));
            if (response.results != null && response.results.Count > 0)
            {
                var lastResult = response.results[response.results.Count - 1];

                // A non-numeric drawno is logged and leaves winningNumber unchanged.
                if (int.TryParse(lastResult.drawno, out int drawNumber))
                {
                    winningNumber = drawNumber;
                    print("Last Draw Number : " + winningNumber);
                }
                else
                {
                    print("❌ Failed to convert drawno to int: " + lastResult.drawno);
                }
            }
            else
            {
                print("❌ No results found!");
            }

            print("---- DRAW NUMBERS ----");
            foreach (var result in response.results)
            {
                print($"Draw No: {result.drawno}");
                // Checked per item, so on the first call every result becomes a header card before
                // the flag is set below.
                if (!isPreviousHeaderCardSet)
                {
                    UIManager.Instance.SetHeaderCard(result.drawno);
                }
            }

            if (!isPreviousHeaderCardSet)
            {
                isPreviousHeaderCardSet = true;
                print("✔ All previous header cards are now set");
            }
        }


        /// <summary>
        /// Each successful reply overwrites winAmount, even with 0.
        /// </summary>
        private void ProcessWinAmountResponse(string json)
        {
            var winAmountResponse = JsonUtility.FromJson<WinAmountResponse>(json);

            if (winAmountResponse != null && winAmountResponse.success)
            {
                int amount = winAmountResponse.winamount;
                Debug.Log("WIN-AMOUNT = " + amount.ToString());
                winAmount = amount;

                if (!m_IsPrevWinAmountChecked)
                {
                    m_IsPrevWinAmountChecked = true;
                    UIManager.Instance.CheckPreviousWinnValue();
                }
            }
            else
            {
                Debug.LogError("Win amount response is null or failed.");
            }
        }

        /// <summary>
        /// The take reply is handled by ProcessSetTakeResponse, which clears the pending win.
        /// </summary>
        public void SetTake()
        {
            string userId = PlayerPrefs.GetString("UserId");
            string url = m_BaseUrl + m_Take;

            var body = new TakeRequestBody()
            {
                id = userId,
                gameId = gameId
            };

            string jsonBody = JsonUtility.ToJson(body);
            StartCoroutine(PostRequest(url, jsonBody, ProcessSetTakeResponse));
        }

        /// <summary>
        /// Sends the text as a UTF-8 JSON body. The buffer download handler is what makes
        /// downloadHandler.text readable in the callback.
        /// </summary>
        private IEnumerator PostRequest(string url, string jsonBody, Action<string> callback)
        {
            using (UnityWebRequest request = new UnityWebRequest(url, "POST"))
            {
                byte[] bodyRaw = new UTF8Encoding().GetBytes(jsonBody);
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
        /// On success, a missing updatedBalance becomes 0. Clearing winAmount, the freeze and the
        /// first-round flag lets the next win arm a new freeze. Failure or a parse error leaves all
        /// of these unchanged.
        /// </summary>
        private void ProcessSetTakeResponse(string json)
        {
            try
            {
                var response = JObject.Parse(json);
                bool success = response["success"]?.Value<bool>() ?? false;

                if (success)
                {
                    playerBalance = response["updatedBalance"]?.Value<float>() ?? 0f;
                    PlayerData.Instance.SetPlayerBalance(true);
                    winAmount = 0;
                    isTimerFrozen = false; // ✅ Resume timer properly
                    PlayerPrefs.SetInt("FirstRoundCompleted7Up7Down", 0);
                    PlayerPrefs.Save();
                    Debug.Log("🔄 FirstRoundCompleted7Up7Down reset after Take.");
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

        /// <summary>
        /// Only disables the game buttons.
        /// </summary>
        public void ContinueGame()
        {
            UIManager.Instance.SetButtonInteractable(false);
        }

        public void GetUserBalance(Action<float> onBalanceReceived)
        {
            string userId = PlayerPrefs.GetString("UserId");
            StartCoroutine(GetUserPointsBalance(userId, onBalanceReceived));
        }

        /// <summary>
        /// The balance is read as text and parsed, so a numeric or string value both work. A
        /// missing key becomes "0", text that won't parse becomes 0, and a failed request also
        /// reports 0.
        /// </summary>
        public IEnumerator GetUserPointsBalance(string userId, Action<float> onBalanceReceived)
        {
            string url = $"{m_BaseUrl}{m_Balance}?id={userId}";
            using UnityWebRequest request = UnityWebRequest.Get(url);

            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                var response = JObject.Parse(request.downloadHandler.text);
                string balanceStr = response["balance"]?.ToString() ?? "0";

                float balance = float.TryParse(balanceStr, out var parsedBalance) ? parsedBalance : 0f;
                onBalanceReceived?.Invoke(balance);
            }
            else
            {
                Debug.LogError("Balance request error: " + request.error);
                onBalanceReceived?.Invoke(0f);
            }
        }

        /// <summary>
        /// Called by name through Invoke from CreateBet, two seconds after a bet that carries a
        /// win.
        /// </summary>
        public void SetWinAmountTake()
        {
            UIManager.Instance.OnTakeButtonClicked(true);
        }

        /// <summary>
        /// A pending win replaces the stake: with winAmount 120 and totalBet "50", the request
        /// sends "120". The win, freeze and first-round flag are then cleared, and the take UI is
        /// scheduled.
        /// </summary>
        public void CreateBet(string totalBet, List<SimpleDraw> draws)
        {

            if (winAmount > 0)
            {
                Debug.LogError("Creating bet with win amount included: " + winAmount);
                totalBet = winAmount.ToString();
                winAmount = 0;
                isTimerFrozen = false; // ✅ Resume timer properly
                PlayerPrefs.SetInt("FirstRoundCompleted7Up7Down", 0);
                PlayerPrefs.Save();
                Debug.Log("🔄 FirstRoundCompleted7Up7Down reset after Take.");
                // Invoke looks the method up by its string name, so renaming SetWinAmountTake
                // breaks this call without a compile error.
                Invoke("SetWinAmountTake", 2f);
            }
            var data = new CreateBetBody
            {
                userId = PlayerPrefs.GetString("UserId"),
                adminId = PlayerPrefs.GetString("AdminId"),
                gameId = gameId,
                totalBet = totalBet,
                draws = draws
            };
            // JsonUtility writes the public fields, including the draws list, using the field
            // names as keys.
            var jsonString = JsonUtility.ToJson(data);

            string url = $"{m_BaseUrl}/createbet";
            Debug.LogError("CreateBet POST URL: " + url + " | BODY: " + jsonString);

            // The bet reply is only logged; nothing checks its success.
            StartCoroutine(PostRequest(url, jsonString, response => {
                Debug.Log("CreateBet Response: " + response);
            }));
        }

        public int GetWinningNumberValue()
        {
            return winningNumber;
        }

        public int GetWinAmountValue()
        {
            return winAmount;
        }

        /// <summary>
        /// Reads the gameId field, so it must run after StartGame has set it.
        /// </summary>
        public void GetPreviousBetData()
        {
            string userId = PlayerPrefs.GetString("UserId");
            string url = $"{m_BaseUrl}/getBetData?userId={userId}&gameId={gameId}";
            Debug.Log("📡 Requesting Bet Data from: " + url);

            StartCoroutine(GetRequest(url, ProcessPreviousBetData));
        }


        /// <summary>
        /// Bet markers are restored only when data is present and winBalance is 0 or less. Labels
        /// other than "7up" and "7down" are ignored.
        /// </summary>
        private void ProcessPreviousBetData(string json)
        {
            try
            {

                var response = JsonUtility.FromJson<PreviousBetDataResponse>(json);
                print($"Previous Bet Data Response: {json}");
                if (response != null && response.success)
                {
                    Debug.Log("Win Balance: " + response.winBalance);
                    if (response.data != null && response.data.Count > 0 && response.winBalance <= 0)
                    {
                        UIManager.Instance.isBetAccepted = true;
                        foreach (var bet in response.data)
                        {
                            Debug.Log("label: " + bet.label);
                            if (bet.label == "7down")
                            {
                                UIManager.Instance.Set7DownBetPlaced(true);
                            }
                            else if (bet.label == "7up")
                            {
                                UIManager.Instance.Set7UpBetPlaced(true);
                            }
                        }
                    }
                    else
                    {
                        Debug.LogError("NO DATA ❕ The data array is empty.");
                    }
                }
                else
                {
                    Debug.LogError("⚠️ No valid data found in previous bet response.");
                }

                // Runs whether or not the reply succeeded, but not when parsing throws.
                if (UIManager.Instance.socketBetAllowed)
                {
                    UIManager.Instance.SetButtonInteractable(UIManager.Instance.socketBetAllowed);
                }
                // We set buttons interactable at the end

            }
            catch (Exception ex)
            {
                Debug.LogError("❌ Error parsing previous bet data: " + ex.Message);
            }
        }






        /// <summary>
        /// Field names must match the reply's JSON keys, because JsonUtility maps by name.
        /// </summary>
        [System.Serializable]
        public class PreviousBetDataResponse
        {
            public bool success;
            public int winBalance;
            public List<BetInfo> data;
        }

        [System.Serializable]
        public class BetInfo
        {
            public string _id;
            public string label;
            public int sumDrawQty;
            public string resultDrawno;
            public string resultBooster;
        }

        /// <summary>
        /// Serialized by SetTake into a body with id and gameId keys.
        /// </summary>
        [Serializable]
        private class TakeRequestBody
        {
            public string id;
            public string gameId;
        }

        [Serializable]
        private class UserIdBody
        {
            public string id;
        }

        /// <summary>
        /// Shared by the history and win-result replies; history reads only drawno.
        /// </summary>
        [System.Serializable]
        public class DrawItem
        {
            public string _id;
            public string drawno;
            public int booster;
            public int randomvalue;
        }

        [System.Serializable]
        public class DrawHistoryResponse
        {
            public bool success;
            public DrawItem[] data;
        }

        [System.Serializable]
        public class WinResultResponse
        {
            public bool success;
            public DrawItem[] data;
        }

        [System.Serializable]
        public class WinAmountResponse
        {
            public bool success;
            public int winamount;
        }

        /// <summary>
        /// One entry in the draws list that CreateBet sends.
        /// </summary>
        [System.Serializable]
        public class SimpleDraw
        {
            public string drawno;
            public string label;
            public int drawqty;
            public int drawtotal;
        }

        [System.Serializable]
        public class CreateBetBody
        {
            public string userId;
            public string adminId;
            public string gameId;
            public string totalBet;
            public List<SimpleDraw> draws;
        }

        [System.Serializable]
        public class WinResult
        {
            public string drawno;
        }

        [System.Serializable]
        private class TimeApiResponse
        {
            public string time;
            public string gameId;
            public string type;
        }

        // Wrapper Class
        [System.Serializable]
        public class WinCardResponseRootWrapper : WinCardResponseRoot
        {
        }

        /// <summary>
        /// Base of the wrapper type that ProcessWinCardResponse reads into; results comes before
        /// the last-result and header-card logic.
        /// </summary>
        [System.Serializable]
        public class WinCardResponseRoot
        {
            public bool success;
            public string message;
            public string roundId;
            public int repeatCount;
            public int currentStep;
            public bool isCompleted;
            public List<WinResult> results;
        }

        /// <summary>
        /// Plain text replacement over the whole string: each "results":{ becomes "results":[ and
        /// each "}}" becomes "}]}", wherever they occur.
        /// </summary>
        string WrapArray(string json)
        {
            return json.Replace("\"results\":{", "\"results\":[")
                       .Replace("}}", "}]}");
        }

        string m_Timer = "/gettimer?gameId=";

        /// <summary>
        /// Guards latestHistoryReward so only the first qualifying history reply sets it.
        /// </summary>
        bool hasSetLatestHistoryReward = false;
        /// <summary>
        /// Holds the drawno of the last history entry as text; it stays empty until a qualifying
        /// reply arrives.
        /// </summary>
        public string latestHistoryReward = "";

    }

}
