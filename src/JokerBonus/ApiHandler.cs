/*
 * Runs one game screen's round clock and its server calls. Socket ticks set currentTime, which
 * passes each value through HandleTimerUpdate to UpdateTimerUI; that method blinks the timer,
 * locks betting at 10 seconds and requests the win number and win amount at 59, and the socket
 * path spins the wheel at 0. A monitor coroutine started in Start compares the time of the last
 * tick with a 2-second timeout and the internet status, and runs a one-second local countdown
 * while ticks are missing. Every REST call goes through GetRequest or PostRequest, which pass the
 * reply text to a Process callback only when the request succeeds. Start fires the history, win
 * amount, previous bet and two random-check requests together, so the replies can arrive in any
 * order; previous bet data sets isPrevBetDataValue, which the history and check-wheel handlers
 * read. A positive win amount freezes the clock at 0 until a successful SetTake reply clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace JokerBonus
{
    /// <summary>
    /// Singleton component: Awake keeps the first instance in the static Instance and destroys the
    /// GameObject of any later one.
    /// </summary>
    public class ApiHandler : MonoBehaviour
    {
        /// <summary>
        /// Loaded from Resources in Awake and only used there, to read baseUrl.
        /// </summary>
        private ApiConfig apiConfig;
        /// <summary>
        /// Prefix for every endpoint URL built below; Awake overwrites it whenever ApiConfig is
        /// found.
        /// </summary>
        public string m_BaseUrl;
        /// <summary>
        /// Appended to m_BaseUrl for the POST that SetTake sends.
        /// </summary>
        private string m_Take = "/take";
        private string m_Balance = "/getbalance";
        /// <summary>
        /// Written only by ProcessSetTakeResponse, from the reply's updatedBalance, with 0 when
        /// that key is missing.
        /// </summary>
        [HideInInspector] public float playerBalance;
        /// <summary>
        /// Makes CheckPreviousWinnValue run only on the first successful win-amount reply in this
        /// component's life.
        /// </summary>
        private bool isPrevChecked = false;
        /// <summary>
        /// drawno of the first entry in the /winresult reply, returned by GetWinningNumberValue.
        /// </summary>
        int winningNumber;
        /// <summary>
        /// Server win for the current user and game; while it is above 0, a tick of 0 freezes the
        /// clock, and a successful take resets it to 0.
        /// </summary>
        int winAmount;
        /// <summary>
        /// True once /getBetData returns at least one bet; history then leaves latestHistoryReward
        /// alone and the check-wheel reply is skipped.
        /// </summary>
        bool isPrevBetDataValue = false;

        /// <summary>
        /// Activated in Awake so it blocks touches, then hidden by the first timer update that
        /// reaches HandleTimerUpdate.
        /// </summary>
        [Header("No Touch Object")] public GameObject m_NoTouchObject; // Assign in Inspector

        /// <summary>
        /// Makes sure the no-touch object is hidden only once rather than on every tick.
        /// </summary>
        private bool hasNoTouchBeenDisabled = false;
        private int _currentTime;
        private Coroutine countdownCoroutine;
        /// <summary>
        /// Set in Awake to the first instance; later copies destroy themselves.
        /// </summary>
        public static ApiHandler Instance { get; private set; }
        /// <summary>
        /// True between the tick that starts the blink at 15 and the one that stops it at 10; it is
        /// also cleared on any tick of 59 or more.
        /// </summary>
        private bool isBlinked = false;
        /// <summary>
        /// Cleared again on any tick of 59 or more, so the bet lock runs once per round.
        /// </summary>
        private bool noMoreBetsCalled = false; // Track if the method was called

        /// <summary>
        /// Socket-fed clock. For example, with winAmount 20 a value of 0 is still processed once,
        /// so the zero is shown and the wheel spins; the clock then freezes and ignores later
        /// values until a take succeeds.
        /// </summary>
        public int currentTime
        {
            get { return _currentTime; }
            set
            {
                // While frozen the value is dropped before anything runs, so _currentTime stays 0
                // and lastSocketTimerUpdateTime is not refreshed.
                if (isTimerFrozen) return;

                _currentTime = value;

                // Reads back through the getter, which returns the value just stored.
                if (currentTime == 0 && winAmount > 0)
                {
                    // The zero tick is handled before freezing, so the wheel spin and timer text
                    // still happen for this round.
                    HandleTimerUpdate(0);
                    Debug.LogError("Timer is Frozen");
                    UIManager.Instance.m_BottomMessageBox.text = "Please Take the Winning Points.";
                    isTimerFrozen = true;
                    return;
                }

                HandleTimerUpdate(_currentTime);
            }
        }

// Centralized logic for handling timer updates
        private void HandleTimerUpdate(int time)
        {
            // Refreshed even while the local timer owns the UI, so the monitor can see that socket
            // ticks have resumed.
            lastSocketTimerUpdateTime = Time.time; // Always update
            // While the local countdown runs, it alone updates the UI, so the two clocks never
            // write the timer text at the same time.
            if (isUsingLocalTimer) return; // Skip UI if local timer is driving

            UpdateTimerUI(time);

            // Only this socket path calls HandleZeroTime; the local countdown never spins the
            // wheel.
            if (time == 0)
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

// All UI updates and game triggers for timer events
        private void UpdateTimerUI(int time)
        {
            // Format "0" prints the whole number, so 7 becomes "7"; the text is only rewritten
            // when it changes.
            if (UIManager.Instance != null)
            {
                string formatted = time.ToString("0");
                if (UIManager.Instance.m_TimerText.text != formatted)
                {
                    UIManager.Instance.m_TimerText.text = formatted;
                    Debug.Log("🕒 Timer Updated: " + formatted);
                }
            }

            // The per-tick sound plays only once the win animation flag is set, which
            // ProcessWinAmountResponse sets after a spin.
            if (UIManager.Instance.isWinAnimCompleted && SoundManager.Instance != null)
            {
                SoundManager.Instance.PlayTimerSound();
            }

            // Exact matches: a tick of 15 starts the blink and a tick of 10 stops it, so the blink
            // covers the last five seconds before betting closes.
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

            // From 10 seconds down, once per round, and only while the Take button is not
            // interactable, betting is closed.
            if (time <= 10 && !noMoreBetsCalled && !UIManager.Instance.m_TakeButton.interactable)
            {
                print("No Autoo Called");
                // Bets the player has not yet submitted are sent automatically before the buttons
                // are locked.
                if (!UIManager.Instance.isBetAccepted)
                {
                    Debug.LogError("Auto Bet Placed");
                    UIManager.Instance.OnBetButtonClicked();
                }

                UIManager.Instance.SetButtonInteractable(false);
                noMoreBetsCalled = true;

                // A total below 1 means nothing was staked this round, so the message changes to
                // say betting time is over.
                if (BetManager.Instance.GetTotalBetAmount() < 1)
                {
                    UIManager.Instance.m_BottomMessageBox.text = "Bet Time Over.";
                }

                // When the rebet button and the previous-bet glow are both showing, the bet button
                // takes the rebet button's place once betting closes.
                if (UIManager.Instance.m_RebetButton.gameObject.activeSelf && UIManager.Instance.PrevGlow.activeSelf)
                {
                    print("Rebet Button is UNSABLE manking it UNActive");
                    UIManager.Instance.m_RebetButton.gameObject.SetActive(false);
                    UIManager.Instance.m_BetButton.gameObject.SetActive(true);
                }
            }

            // Only an exact 59 fetches the round's win number and win amount; a round whose ticks
            // skip 59 fetches neither here.
            if (time == 59)
            {
                GetWinNumber(gameId);
                GetWinAmount();
            }

            // Any tick at or above 59 counts as a new round and re-arms the blink and the bet
            // lock.
            if (time >= 59)
            {
                isBlinked = false;
                noMoreBetsCalled = false;
            }
        }

        /// <summary>
        /// True while LocalTimerCoroutine drives the UI; HandleTimerUpdate reads it to stay silent.
        /// </summary>
        private bool isUsingLocalTimer = false;
        private Coroutine localTimerCoroutine;
        /// <summary>
        /// Float countdown decremented by whole seconds, so the exact comparison with 0 in the
        /// coroutine holds.
        /// </summary>
        private float localTimer;
        private float lastSocketTimerUpdateTime;
        private Coroutine internetMonitorCoroutine;
        /// <summary>
        /// Seconds without a socket tick before the monitor switches to the local timer.
        /// </summary>
        private float socketUpdateTimeout = 2f;

        /// <summary>
        /// Set when a tick of 0 arrives while winAmount is positive; only a successful take clears
        /// it.
        /// </summary>
        private bool isTimerFrozen = false;


        /// <summary>
        /// Any running countdown is stopped first, so a restart never leaves two coroutines
        /// decrementing localTimer.
        /// </summary>
        private void StartLocalTimer(int startTime)
        {
            if (localTimerCoroutine != null)
                StopCoroutine(localTimerCoroutine);

            localTimer = startTime;
            localTimerCoroutine = StartCoroutine(LocalTimerCoroutine());
            isUsingLocalTimer = true;
        }

        /// <summary>
        /// Clears the handle and the flag together, so the next tick through HandleTimerUpdate
        /// updates the UI again.
        /// </summary>
        private void StopLocalTimer()
        {
            if (localTimerCoroutine != null)
                StopCoroutine(localTimerCoroutine);

            localTimerCoroutine = null;
            isUsingLocalTimer = false;
        }

        /// <summary>
        /// Shows the value, waits a second, then decrements. Starting from 3, it shows 3, 2 and 1;
        /// the loop then ends at 0 without showing 0 or spinning the wheel.
        /// </summary>
        private IEnumerator LocalTimerCoroutine()
        {
            while (localTimer > 0)
            {
                UpdateTimerUI((int)localTimer);
                yield return new WaitForSeconds(1f);
                localTimer--;

                // At 0 the player is sent back only when connectivity reports no internet; the
                // NoInternet preference records why.
                if (localTimer == 0)
                {
                    Debug.Log("🕛 Local timer 0 — back to lobby");
                    if (NetworkConnectivity.Instance != null && !NetworkConnectivity.Instance.IsInternetAvailable())
                    {
                        UIManager.Instance.OnCloseButtonClicked();
                        PlayerPrefs.SetInt("NoInternet", 1);
                    }
                }
            }
        }

        /// <summary>
        /// Checks once a second. For example, with the last tick at 10.0 s and a check at 12.5 s,
        /// the 2.5 s gap exceeds the 2 s timeout, so the local timer takes over.
        /// </summary>
        private IEnumerator CheckInternetAndTimerContinuity()
        {
            while (true)
            {
                bool hasInternet = NetworkConnectivity.Instance != null &&
                                   NetworkConnectivity.Instance.IsInternetAvailable();
                float timeSinceSocketUpdate = Time.time - lastSocketTimerUpdateTime;

                if (!hasInternet || timeSinceSocketUpdate > socketUpdateTimeout)
                {
                    if (!isUsingLocalTimer)
                    {
                        Debug.Log("⚠\uFE0F No Internet or socket updates. Switching to Local Timer!");
                        // The local countdown resumes from the last value the socket delivered.
                        StartLocalTimer(currentTime);
                    }
                }
                else if (isUsingLocalTimer)
                {
                    Debug.Log("✅ Internet restored. Switching back to Socket Timer.");
                    StopLocalTimer();
                }

                yield return new WaitForSeconds(1f);
            }
        }


        /// <summary>
        /// Writes the stored value, not the parameter; both are 0 when this runs from
        /// HandleTimerUpdate.
        /// </summary>
        private void HandleZeroTime()
        {
            if (UIManager.Instance != null)
            {
                UIManager.Instance.m_TimerText.text = _currentTime.ToString("0");
                UIManager.Instance.RotateWheel(); // Rotate only when sockets timer hits 0
            }
        }

        /// <summary>
        /// Filled in Start from the selected game; every query string and request body below
        /// includes it.
        /// </summary>
        public string gameId;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;

                // Blocks input until the first timer update hides the object again.
                m_NoTouchObject.SetActive(true);
                apiConfig = Resources.Load<ApiConfig>("ApiConfig");
                if (apiConfig == null)
                {
                    Debug.LogError("ApiConfig not found in Resources");
                    // Instance stays set, but m_BaseUrl keeps its inspector value.
                    return;
                }

                // Directly assign base URL from API config
                m_BaseUrl = apiConfig.baseUrl;
                Debug.Log("Base URL set to: " + m_BaseUrl);
            }
            else
            {
                Destroy(gameObject);
            }
        }


        private void Start()
        {
            // The monitor starts before any request, so timer continuity is checked from the first
            // frame.
            internetMonitorCoroutine = StartCoroutine(CheckInternetAndTimerContinuity());
            string selectedGame = PlayerPrefs.GetString("SelectedGame", "None");
            // The game name saved in PlayerPrefs, or "None", is turned into the id used by every
            // request.
            gameId = SELSAVIO.GameDataManager.GetGameId(selectedGame);

            Debug.Log($"🎯 Game ID for Fun Target: {gameId}");


            PlayerData.Instance.SetPlayerBalance(false);

            // These requests are sent back to back without waiting; each handler runs whenever its
            // reply arrives.
            GetHistory(gameId);

            GetWinAmount();
            GetPreviousBetData();

            CheckWheelRandom();
            CheckPreviousRandomNumber();
        }

        #region Get Game History 

        public void GetHistory(string gameId)
        {
            string adminId = PlayerPrefs.GetString("AdminId");
            string url = m_BaseUrl + "/lastresults?adminId=" + adminId + "&gameId=" + gameId;
            StartCoroutine(GetRequest(url, ProcessGameHistoryResponse));
        }

        /// <summary>
        /// Uses the gameId argument, while GetWinAmount uses the gameId field.
        /// </summary>
        public void GetWinNumber(string gameId)
        {
            string adminId = PlayerPrefs.GetString("AdminId");
            string url = m_BaseUrl + "/winresult?adminId=" + adminId + "&gameId=" + gameId;
            StartCoroutine(GetRequest(url, ProcessWinResultResponse));
        }

        public void GetWinAmount()
        {
            string userId = PlayerPrefs.GetString("UserId");
            string url = m_BaseUrl + "/win?id=" + userId + "&gameId=" + gameId;
            StartCoroutine(GetRequest(url, ProcessWinAmountResponse));
        }

        /// <summary>
        /// The callback runs only on success; on failure the error is logged and the callback is
        /// skipped. The using block disposes the request once the coroutine finishes.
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
        /// Replaces the whole history list, in reply order, and only when the reply has success set
        /// and a non-empty data array.
        /// </summary>
        void ProcessGameHistoryResponse(string json)
        {
            var response = JsonUtility.FromJson<DrawHistoryResponse>(json);
            print("Game History Response: " + json);
            if (response != null && response.success && response.data != null && response.data.Length > 0)
            {
                GameHistoryHandler.Instance.ClearAllData();
                foreach (var item in response.data)
                {
                    GameHistoryHandler.Instance.AddHistoryItem(item.drawno);
                }

                // The last entry is the latest draw, however many the reply holds. It is set once,
                // and skipped when previous bet data has already marked a bet.
                if (!hasSetLatestHistoryReward && !isPrevBetDataValue)
                {
                    hasSetLatestHistoryReward = true;
                    latestHistoryReward = response.data[response.data.Length - 1].drawno;
                }
            }
            else
            {
                Debug.LogError("Game history response is null or empty.");
            }
        }


        /// <summary>
        /// The JObject pass only logs the first entry's randomvalue; if it fails to parse, the
        /// exception is logged and the JsonUtility parse below still runs.
        /// </summary>
        void ProcessWinResultResponse(string json)
        {
            print(".............");
            print("Win Result Response: " + json);

            try
            {
                var jsonObj = JObject.Parse(json);
                JToken dataToken = jsonObj["data"];

                // -1 stays when data is missing, not an array, empty, or its first entry has no
                // randomvalue.
                int randomValues = -1;
                if (dataToken != null && dataToken.Type == JTokenType.Array && dataToken.HasValues)
                {
                    // Get "randomvalue" from the first item in the "data" array
                    randomValues = (int?)dataToken[0]?["randomvalue"] ?? -1;
                }

                Debug.Log($"randomValues = {randomValues}");
                // Then parse the rest normally
            }
            catch (Exception ex)
            {
                Debug.LogError("❌ Failed to parse randomValues: " + ex.Message);
            }

            var response = JsonUtility.FromJson<WinResultResponse>(json);
            // Only the first entry is read; its drawno becomes winningNumber and its booster is
            // only logged.
            if (response != null && response.success && response.data != null && response.data.Length > 0)
            {
                int winNumber = response.data[0].drawno;
                int booster = response.data[0].booster;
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
        /// The win amount is stored on every successful reply, and reply success alone decides this
        /// branch.
        /// </summary>
        void ProcessWinAmountResponse(string json)
        {
            var response = JsonUtility.FromJson<WinAmountResponse>(json);
            if (response != null && response.success)
            {
                Debug.Log("WIN-AMOUNT = " + response.winamount);
                winAmount = response.winamount;

                // A spin that RotateWheel started ends here, once the round's win amount is known;
                // the next round's bets must be accepted anew.
                if (!UIManager.Instance.isWinAnimCompleted)
                {
                    UIManager.Instance.isWinAnimCompleted = true;
                    UIManager.Instance.SetTotalWinAmountValue();
                    UIManager.Instance.isBetAccepted = false;
                    GetHistory(gameId);
                }

                // CheckPreviousWinnValue runs on the first successful reply only, including the
                // one from Start.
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

        #endregion


        #region Balance Area

        /// <summary>
        /// The body is JSON with keys id and gameId, taken from the TakeRequestBody field names.
        /// </summary>
        public void SetTake()
        {
            string userId = PlayerPrefs.GetString("UserId");
            string url = m_BaseUrl + m_Take;

            // Create the body using the TakeRequestBody class
            string jsonBody = JsonUtility.ToJson(new TakeRequestBody { id = userId, gameId = gameId });

            // Send the POST request
            StartCoroutine(PostRequest(url, jsonBody, ProcessSetTakeResponse));
        }

        /// <summary>
        /// The body is sent as raw UTF-8 with a JSON content type; the buffer download handler is
        /// what makes the reply text readable in the callback.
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

        void ProcessSetTakeResponse(string json)
        {
            try
            {
                var jsonObj = JObject.Parse(json);
                // A missing success key casts to null, which is not true, so it lands in the
                // failure branch.
                if ((bool?)jsonObj["success"] == true)
                {
                    playerBalance = (float?)jsonObj["updatedBalance"] ?? 0;
                    PlayerData.Instance.SetPlayerBalance(true);
                    winAmount = 0;
                    // Unfreezing lets the next socket tick through to the currentTime setter.
                    isTimerFrozen = false;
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


        // Request body class for SETTAKE API
        [Serializable]
        private class TakeRequestBody
        {
            /// <summary>
            /// JsonUtility uses these field names as the JSON keys.
            /// </summary>
            public string id;
            public string gameId;
        }

        // Optional: Request body class for Get/Set Balance API (if needed)
        [Serializable]
        private class UserIdBody
        {
            public string id;
        }

        #endregion


        #region Random Value test

        /// <summary>
        /// JsonUtility fills fields by name, so each field must match its JSON key; keys absent
        /// from a reply keep default values.
        /// </summary>
        [Serializable]
        public class DrawItem
        {
            public string _id;
            public int drawno;
            public int booster;
            public int randomvalue;
        }

        [Serializable]
        public class DrawHistoryResponse
        {
            public bool success;
            public DrawItem[] data;
        }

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

        public void CheckWheelRandom()
        {
            string adminId = PlayerPrefs.GetString("AdminId");
            string url = m_BaseUrl + "/checkwheel?adminId=" + adminId + "&gameId=" + gameId;

            Debug.Log("📡 Calling CheckWheel: " + url);

            StartCoroutine(GetRequest(url, ProcessCheckWheelResponse));
        }

        void ProcessCheckWheelResponse(string json)
        {
            // Once previous bet data has arrived, the check-wheel reply is ignored; if it arrives
            // first, the random value is only logged.
            if (isPrevBetDataValue)
            {
                Debug.LogError("❌ Previous Bet Data is present. Skipping CheckWheel.");
                return; // Skip CheckWheel if previous bet data is present
            }

            try
            {
                var jsonObj = JObject.Parse(json);
                // -1 when the reply has no random key.
                int random = (int?)jsonObj["random"] ?? -1;

                Debug.Log($"🎯 CheckWheel Random Value = {random}");
            }
            catch (Exception ex)
            {
                Debug.LogError("❌ Error parsing CheckWheel response: " + ex.Message);
            }
        }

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
                var jsonObj = JObject.Parse(json);
                // A missing success key counts as false; the random value is only logged either
                // way.
                bool success = (bool?)jsonObj["success"] ?? false;

                if (success)
                {
                    int random = (int?)jsonObj["random"] ?? -1;
                    Debug.LogError($"✅ Prev Random: {random}");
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

        #endregion

        public void GetUserBalance(Action<float> onBalanceReceived)
        {
            string userId = PlayerPrefs.GetString("UserId");

            StartCoroutine(GetUserPointsBalance(userId, onBalanceReceived));
        }

        /// <summary>
        /// The balance token is turned into a string and then parsed, so "120.5" gives 120.5 while
        /// a missing or non-numeric value gives 0; a failed request also reports 0.
        /// </summary>
        public IEnumerator GetUserPointsBalance(string userId, Action<float> onBalanceReceived)
        {
            string url = m_BaseUrl + m_Balance + "?id=" + userId;

            using UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                var jsonObj = JObject.Parse(request.downloadHandler.text);

                // Cast JToken to string and then parse to float
                var balanceToken = jsonObj["balance"];
                float balance = (balanceToken != null && float.TryParse(balanceToken.ToString(), out float bal))
                    ? bal
                    : 0;

                onBalanceReceived?.Invoke(balance);
            }
            else
            {
                Debug.LogError("Balance request error: " + request.error);
                onBalanceReceived?.Invoke(0);
            }
        }


        #region Create Bet

        // Create Bet API
        [Serializable]
        public class SimpleDraw
        {
            public int drawno;
            public int drawqty;
            public int drawtotal;
        }

        [Serializable]
        public class CreateBetBody
        {
            public string userId;
            public string adminId;
            public string gameId;
            /// <summary>
            /// totalBet is sent as a string, as passed by the caller.
            /// </summary>
            public string totalBet;
            public List<SimpleDraw> draws;
        }

        /// <summary>
        /// The reply is only logged; nothing here changes balance or bet state based on it.
        /// </summary>
        public void CreateBet(string totalBet, List<SimpleDraw> draws)
        {
            string jsonBody = JsonUtility.ToJson(new CreateBetBody
            {
                userId = PlayerPrefs.GetString("UserId"),
                adminId = PlayerPrefs.GetString("AdminId"),
                gameId = gameId,
                totalBet = totalBet,
                draws = draws
            });

            string url = m_BaseUrl + "/createbet";
            Debug.LogError("CreateBet POST URL: " + url + " | BODY: " + jsonBody);

            StartCoroutine(PostRequest(url, jsonBody, (response) =>
            {
                Debug.Log("CreateBet Response: " + response);
            }));
        }

        #endregion

        public int GetWinningNumberValue()
        {
            return winningNumber;
        }

        public int GetWinAmountValue()
        {
            return winAmount;
        }

        public void GetPreviousBetData()
        {
            string userId = PlayerPrefs.GetString("UserId");
            string url = m_BaseUrl + "/getBetData?userId=" + userId + "&gameId=" + gameId;
            Debug.Log("📡 Requesting Bet Data from: " + url);
            StartCoroutine(GetRequest(url, ProcessPreviousBetData));
        }

        /// <summary>
        /// Restores an accepted bet after a reload: a non-empty list locks betting, highlights the
        /// previous win and puts each stake back on its button; an empty list unlocks the buttons.
        /// </summary>
        void ProcessPreviousBetData(string json)
        {
            try
            {
                var response = JsonUtility.FromJson<PreviousBetDataResponse>(json);
                print("Previous Bet Data Response: " + json);
                if (response != null && response.success)
                {
                    if (response.data != null && response.data.Count > 0)
                    {
                        UIManager.Instance.isBetAccepted = true;
                        UIManager.Instance.SetButtonInteractable(false);
                        isPrevBetDataValue = true;
                        Debug.LogError("....Prev Bet Ok ..... Raw Previous Bet Data: " + json);

                        var firstBet = response.data[0];
                        Debug.Log("✅ First resultDrawno: " + firstBet.resultDrawno + ", resultBooster: " +
                                  firstBet.resultBooster);
                        // resultDrawno is a string: "12" highlights 12 and also becomes
                        // latestHistoryReward, while an empty or non-numeric value only logs a
                        // warning.
                        if (!string.IsNullOrEmpty(firstBet.resultDrawno))
                        {
                            if (int.TryParse(firstBet.resultDrawno, out int value))
                            {
                                UIManager.Instance.SetPreviousWinGlow(value);
                                // This can overwrite a value already taken from the history reply.
                                latestHistoryReward = value;
                            }
                            else
                            {
                                Debug.LogWarning(
                                    "⚠\uFE0F resultDrawno is not a valid integer. Skipping SetPreviousWinGlow.");
                            }
                        }
                        else
                        {
                            Debug.LogWarning("⚠\uFE0F resultDrawno is null or empty. Skipping SetPreviousWinGlow.");
                        }

                        foreach (var bet in response.data)
                        {
                            // Find the button whose name ends with the bet ID
                            Button btn = Array.Find(UIManager.Instance.m_BetableButtons,
                                button => button.name.EndsWith(bet._id) ||
                                          bet._id == "0" && button.name.EndsWith("0"));
                            if (btn != null)
                            {
                                BetAmount betHandler = btn.GetComponent<BetAmount>();
                                if (betHandler != null)
                                {
                                    // sumDrawQty is the total staked on that entry, applied to the
                                    // matching button's BetAmount.
                                    BetManager.Instance.SetPreviousBetData(betHandler, bet.sumDrawQty);
                                }
                                else
                                {
                                    Debug.LogWarning("⚠\uFE0F Button '" + btn.name + "' does not have a BetAmount component.");
                                }
                            }
                            else
                            {
                                Debug.LogWarning("⚠\uFE0F No Button found for ID: " + bet._id + " in m_BetableButtons.");
                            }
                        }

                        //Set Prev Bet Data
                        BetManager.Instance.AddPlayerPrevBet();
                        // Runs once, after AddPlayerPrevBet and after every entry has been applied
                        // to its button.
                        BetManager.Instance.StoreRebet();
                    }
                    else
                    {
                        Debug.LogError("NO DATA ❕ The data array is empty.");
                        // With no saved bets the buttons are unlocked, and the flag is cleared so
                        // later history and check-wheel replies are not skipped.
                        UIManager.Instance.SetButtonInteractable(true);
                        isPrevBetDataValue = false;
                    }
                }
                else
                {
                    Debug.LogError("⚠\uFE0F No valid data found in previous bet response.");
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("❌ Error parsing previous bet data: " + ex.Message);
            }
        }
        
        /// <summary>
        /// -1 until set, either once from the newest history draw or from a previous bet's
        /// resultDrawno.
        /// </summary>
        public int latestHistoryReward = -1;
        /// <summary>
        /// Keeps the history reply from setting latestHistoryReward more than once.
        /// </summary>
        private bool hasSetLatestHistoryReward = false;
        
        #region Data Structures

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
            /// <summary>
            /// The total staked on that bet entry, handed to BetManager as the amount to restore.
            /// </summary>
            public int sumDrawQty;
            /// <summary>
            /// Kept as a string and parsed with int.TryParse in ProcessPreviousBetData.
            /// </summary>
            public string resultDrawno;
            public string resultBooster;
        }

        #endregion
    }
}
