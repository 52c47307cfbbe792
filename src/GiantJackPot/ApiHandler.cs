/*
 * Runs a round-based wheel game against an HTTP backend. It builds GET and POST requests from a
 * base URL loaded in Awake plus ids kept in PlayerPrefs, and hands each successful reply's text to
 * a parser that updates local fields and the UI singletons. Timer values written to currentTime
 * drive each round: at 59 it requests the win number and win amount, at 15 and 10 it starts and
 * stops the timer blink, from 10 down it locks betting, and at 0 it spins the wheel. A monitor
 * coroutine checks every second for lost connectivity or stale timer values and swaps to a local
 * countdown until they resume. A pending win amount freezes the timer at 0 until a successful take
 * request clears it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace GiantJackPot
{
    public class ApiHandler : MonoBehaviour
    {
        ApiConfig apiConfig;
        /// <summary>
        /// Prefix of every request URL; Awake overwrites any inspector value with
        /// ApiConfig.baseUrl, except when the asset is missing.
        /// </summary>
        public string m_BaseUrl;

        /// <summary>
        /// Path segments appended to m_BaseUrl by SetTake and GetUserPointsBalance.
        /// </summary>
        string m_Take = "/take";
        string m_Balance = "/getbalance";

        [HideInInspector]
        public float playerBalance;  // To store the player's current balance
        /// <summary>
        /// Set on the first successful win-amount reply so CheckPreviousWinnValue runs only once
        /// per instance.
        /// </summary>
        bool isPrevChecked;

        /// <summary>
        /// Latest draw number and win amount from the server; a winAmount above zero makes the
        /// timer freeze at 0, and a successful take sets it back to 0.
        /// </summary>
        int winningNumber;
        int winAmount;



        /// <summary>
        /// True once the previous-bet reply holds entries; while true the history latch and the
        /// check-wheel parser leave their state alone.
        /// </summary>
        bool isPrevBetDataValue;

        [Header("No Touch Object")]
        public GameObject m_NoTouchObject;  // Reference to the No Touch object

        /// <summary>
        /// Makes the no-touch overlay, shown from Awake, come down on the first timer value that
        /// reaches HandleTimerUpdate while the local timer is off.
        /// </summary>
        private bool hasNoTouchBeenDisabled = false;
        private int _currentTime;

        private Coroutine countdownCoroutine;

        /// <summary>
        /// Per-round latches reset whenever the timer shows 59 or more, so the blink and the bet
        /// lock each fire once per round.
        /// </summary>
        bool isBlinked = false;
        bool noMoreBetsCalled = false;

        /// <summary>
        /// While true, incoming timer values are not displayed and LocalTimerCoroutine drives the
        /// timer UI instead.
        /// </summary>
        private bool isUsingLocalTimer = false;
        private Coroutine localTimerCoroutine;
        private float localTimer;

        /// <summary>
        /// Time.time of the last value that reached HandleTimerUpdate; the monitor coroutine
        /// compares its age with socketUpdateTimeout, in seconds.
        /// </summary>
        private float lastSocketTimerUpdateTime;

        private Coroutine internetMonitorCoroutine;

        float socketUpdateTimeout = 2f;

        /// <summary>
        /// Set when the timer hits 0 with a win amount pending; the currentTime setter drops every
        /// value until ProcessSetTakeResponse clears it.
        /// </summary>
        bool isTimerFrozen = false;

        /// <summary>
        /// Singleton claimed in Awake; any later instance destroys its own GameObject.
        /// </summary>
        public static ApiHandler Instance { get; private set; }



        private void Awake()
        {
            // The first instance claims the singleton, shows the no-touch overlay and loads the
            // base URL; Awake runs before Start, so the requests sent from Start already see
            // m_BaseUrl.
            if (Instance == null)
            {
                Instance = this;
                m_NoTouchObject.SetActive(true);
                apiConfig = Resources.Load<ApiConfig>("ApiConfig");

                if (apiConfig == null)
                {
                    UnityEngine.Debug.LogError("ApiConfig not found in Resources");
                    // With no config asset the URL keeps whatever was assigned in the inspector.
                    return;
                }

                m_BaseUrl = apiConfig.baseUrl;
                UnityEngine.Debug.Log("Base URL set to: " + m_BaseUrl);
            }
            else
            {
                Destroy(gameObject);
            }
        }
        /// <summary>
        /// Entry point for timer values; each accepted value goes through HandleTimerUpdate.
        /// Example: with winAmount 40 and the local timer off, writing 0 spins the wheel once,
        /// shows the take message and freezes, so a following 59 is dropped until the take
        /// succeeds.
        /// </summary>
        public int currentTime
        {
            get => _currentTime;
            set
            {
                // If Frozen
                if (isTimerFrozen)
                {
                    // A dropped value also leaves lastSocketTimerUpdateTime unchanged, so after
                    // socketUpdateTimeout the monitor coroutine switches to the local timer.
                    return;
                }

                _currentTime = value;
                if (currentTime == 0 && winAmount > 0)
                {
                    HandleTimerUpdate(0);
                    UnityEngine.Debug.LogError("Timer is Frozen");
                    UIManager.Instance.m_BottomMessageBox.text = "Please Take the Winning Points.";
                    isTimerFrozen = true;
                    return;
                }

                HandleTimerUpdate(_currentTime);
            }
        }

        private void HandleTimerUpdate(int time)
        {
            // Stamped before the local-timer check, so values still count as fresh while the local
            // timer runs and the monitor can switch back once they arrive again.
            lastSocketTimerUpdateTime = Time.time;
            // Fallback to Local Timer if Internet not Available
            if (isUsingLocalTimer)
            {
                return;
            }

            UpdateTimerUI(time);

            // Only an incoming value of 0 spins the wheel; the local countdown never calls
            // HandleZeroTime.
            if (time == 0)
            {
                UnityEngine.Debug.Log("🕛 Socket Timer reached 0. Local Timer also considered 0");
                HandleZeroTime();
            }

            if (!hasNoTouchBeenDisabled)
            {
                m_NoTouchObject.SetActive(false);
                hasNoTouchBeenDisabled = true;
            }
        }
        private void UpdateTimerUI(int time)
        {
            if (UIManager.Instance != null)
            {
                string toSetTime = time.ToString("0");
                // Check: only assign if different
                if (UIManager.Instance.m_TimerText.text != toSetTime)
                {
                    UIManager.Instance.m_TimerText.text = toSetTime;
                    UnityEngine.Debug.Log($"🕒 Timer Updated: {toSetTime}");
                }
            }

            // The tick sound plays on every call, repeated equal values included, once the win
            // animation has finished.
            if (UIManager.Instance.isWinAnimCompleted && SoundManager.Instance != null)
            {
                SoundManager.Instance.PlayTimerSound();
            }

            // 15th second Blink Logic
            if (time == 15 && !isBlinked)
            {
                UIManager.Instance.StartTimerBlink();
                isBlinked = true;
            }

            // Stops only a blink this round started; with the isBlinked pair, counting down from
            // 59 starts the blink at 15 and stops it at 10 exactly once.
            if (time == 10 && isBlinked)
            {
                UIManager.Instance.StopTimerBlink();
                isBlinked = false;
            }

            // 10th second No More Bets
            if (time <= 10 && !noMoreBetsCalled)
            {
                // Bets lock only while the Take button is not interactable; otherwise
                // noMoreBetsCalled stays false and this check repeats on every later value of 10
                // or less.
                if (!UIManager.Instance.m_TakeButton.interactable)
                {
                    print("No Autoo Called");
                    // A player who has not confirmed bets gets OnBetButtonClicked called for them
                    // before the buttons are disabled.
                    if (!UIManager.Instance.isBetAccepted)
                    {
                        UnityEngine.Debug.LogError("Auto Bet Placed");
                        UIManager.Instance.OnBetButtonClicked();
                    }
                    UIManager.Instance.SetButtonInteractable(false);
                    noMoreBetsCalled = true;
                    // A total under 1 counts as no bet for the message.
                    if (BetManager.Instance.GetTotalBetAmount() < 1f)
                    {
                        UIManager.Instance.m_BottomMessageBox.text = "Bet Time Over.";
                    }

                    // When the rebet button and its glow both show, the rebet button is swapped
                    // back for the bet button because betting is closed.
                    if (UIManager.Instance.m_RebetButton.gameObject.activeSelf && UIManager.Instance.PrevGlow.activeSelf)
                    {
                        print("Rebet Button is UNSABLE manking it UNActive");
                        UIManager.Instance.m_RebetButton.gameObject.SetActive(false);
                        UIManager.Instance.m_BetButton.gameObject.SetActive(true);
                    }
                }
            }

            // 59th second Win Logic
            if (time == 59)
            {
                // Both requests finish asynchronously; winningNumber and winAmount change only
                // when their replies succeed.
                GetWinNumber(gameId);   // Winning Number provider.
                GetWinAmount();
            }

            // Reset flags for next round
            if (time >= 59)
            {
                isBlinked = false;
                noMoreBetsCalled = false;
            }
        }
        /// <summary>
        /// Restarts the countdown from startTime, stopping any earlier coroutine first so only one
        /// decrements localTimer.
        /// </summary>
        private void StartLocalTimer(int startTime)
        {
            if (localTimerCoroutine != null)
            {
                StopCoroutine(localTimerCoroutine);
            }

            localTimer = startTime;
            localTimerCoroutine = StartCoroutine(LocalTimerCoroutine());
            isUsingLocalTimer = true;
        }

        /// <summary>
        /// Hands the display back to incoming timer values; localTimer keeps its last value until
        /// the next StartLocalTimer.
        /// </summary>
        private void StopLocalTimer()
        {
            if (localTimerCoroutine != null)
            {
                StopCoroutine(localTimerCoroutine);
            }
            localTimerCoroutine = null;
            isUsingLocalTimer = false;
        }
        /// <summary>
        /// Counts down once per second through UpdateTimerUI, so the blink, bet lock and 59-second
        /// requests still fire offline. Example: from 3 it shows 3, 2, 1; after the decrement to 0
        /// the loop ends without showing 0 or spinning the wheel.
        /// </summary>
        private IEnumerator LocalTimerCoroutine()
        {
            while (localTimer > 0)
            {
                UpdateTimerUI((int)localTimer);  // Re-use UpdateTimerUI!

                yield return new WaitForSeconds(1f);
                localTimer -= 1f;

                if (localTimer == 0)
                {
                    UnityEngine.Debug.Log("🕛 Local timer 0 — back to lobby");

                    // Reaching 0 returns to the lobby only if connectivity is still missing,
                    // recording NoInternet as 1 in PlayerPrefs; otherwise the countdown just ends.
                    if (NetworkConnectivity.Instance != null && !NetworkConnectivity.Instance.IsInternetAvailable())
                    {
                        UIManager.Instance.OnCloseButtonClicked();
                        PlayerPrefs.SetInt("NoInternet", 1);
                    }
                }
            }
        }



        /// <summary>
        /// Started once from Start and polls every second for the object's lifetime.
        /// lastSocketTimerUpdateTime starts at 0, so before any timer value arrives the staleness
        /// test measures time since startup.
        /// </summary>
        private IEnumerator CheckInternetAndTimerContinuity()
        {
            while (true)
            {
                bool isConnected = NetworkConnectivity.Instance != null && NetworkConnectivity.Instance.IsInternetAvailable();
                float timeSinceLastSocketUpdate = Time.time - lastSocketTimerUpdateTime;

                // Either condition switches: lost connectivity, or more than 2 seconds without a
                // timer value. Example: last value at 10.0 s and a check at 12.5 s gives 2.5 > 2,
                // so the local timer starts from the current value.
                if (!isConnected || timeSinceLastSocketUpdate > socketUpdateTimeout)
                {
                    if (!isUsingLocalTimer)
                    {
                        UnityEngine.Debug.Log("⚠\uFE0F No Internet or socket updates. Switching to Local Timer!");
                        StartLocalTimer(currentTime); // Start from current socket time
                    }
                }
                else
                {
                    // Switching back needs both connectivity and a timer value within the timeout.
                    if (isUsingLocalTimer)
                    {
                        UnityEngine.Debug.Log("✅ Internet restored. Switching back to Socket Timer.");

                        StopLocalTimer();
                    }
                }

                yield return new WaitForSeconds(1f);
            }
        }

        /// <summary>
        /// Writes the stored time, which is 0 when called from HandleTimerUpdate, and starts the
        /// wheel spin.
        /// </summary>
        private void HandleZeroTime()
        {
            if (UIManager.Instance != null)
            {
                UIManager.Instance.m_TimerText.text = _currentTime.ToString("0");
                UIManager.Instance.RotateWheel();
            }
        }
        /// <summary>
        /// -1 means not yet known; it is set either from the newest history entry or from the
        /// previous bet's result number.
        /// </summary>
        public int latestHistoryReward = -1; // To be set from GetHistory()
        bool hasSetLatestHistoryReward = false;

     


        /// <summary>
        /// gameId is resolved from the saved game name before any request embeds it. The requests
        /// then run as separate coroutines, so their replies arrive in any order; the history
        /// latch, for one, depends on whether the previous-bet reply came first.
        /// </summary>
        private void Start()
        {
            internetMonitorCoroutine = StartCoroutine(CheckInternetAndTimerContinuity());
            string gameName = PlayerPrefs.GetString("SelectedGame", "None");
            gameId = SELSAVIO.GameDataManager.GetGameId(gameName); // dynamically gets ID

            UnityEngine.Debug.Log("🎯 Game ID for Fun Target: " + gameId);
            PlayerData.Instance.SetPlayerBalance();

            GetHistory(gameId);
            GetWinAmount();
            GetPreviousBetData();
            CheckWheelRandom();

            CheckPreviousRandomNumber();
        }

        
        /// <summary>
        /// Public, but Start overwrites it from the saved game name.
        /// </summary>
        public string gameId;

        /// <summary>
        /// Query built from the saved AdminId and the passed gameId; GetWinNumber follows the same
        /// pattern with another endpoint.
        /// </summary>
        public void GetHistory(string gameId)
        {
            string adminId = PlayerPrefs.GetString("AdminId");
            string url = $"{m_BaseUrl}/lastresults?adminId={adminId}&gameId={gameId}";

            StartCoroutine(GetRequest(url, ProcessGameHistoryResponse));
        }

        public void GetWinNumber(string gameId)
        {
            string adminId = PlayerPrefs.GetString("AdminId");
            string url = $"{m_BaseUrl}/winresult?adminId={adminId}&gameId={gameId}";

            StartCoroutine(GetRequest(url, ProcessWinResultResponse));
        }

        /// <summary>
        /// Uses the gameId field rather than a parameter, plus the saved UserId.
        /// </summary>
        public void GetWinAmount()
        {
            string userId = PlayerPrefs.GetString("UserId");
            string url = $"{m_BaseUrl}/win?id={userId}&gameId={gameId}";

            StartCoroutine(GetRequest(url, ProcessWinAmountResponse));
        }

        /// <summary>
        /// Shared GET path: the callback gets the body text only on a successful result; on failure
        /// the error is logged and no parser runs, so fields from earlier replies stay. The using
        /// block disposes the request after the callback returns.
        /// </summary>
        IEnumerator GetRequest(string url, System.Action<string> callback)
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
                    UnityEngine.Debug.LogError("GET Error: " + request.error);
                }
            }
        }



        #region Game History

        /// <summary>
        /// JsonUtility fills these by matching field names to JSON keys; keys absent from a reply
        /// leave 0 or null.
        /// </summary>
        [System.Serializable]
        public class DrawItem
        {
            public string _id;
            public int drawno;
            public int booster;
            public int randomvalue;
        }

        [System.Serializable]
        public class DrawHistoryResponse
        {
            public bool success;
            public DrawItem[] data;
        }

        /// <summary>
        /// Rebuilds the history display in reply order after clearing it; a failed, empty or
        /// unsuccessful reply leaves the previous display untouched.
        /// </summary>
        void ProcessGameHistoryResponse(string json)
        {
            DrawHistoryResponse response = JsonUtility.FromJson<DrawHistoryResponse>(json);
            print("Game History Response: " + json);

            if (response != null && response.success && response.data != null && response.data.Length > 0)
            {
                GameHistoryHandler.Instance.ClearAllData();

                foreach (var draw in response.data)
                {
                    GameHistoryHandler.Instance.AddHistoryItem(draw.drawno);
                }

                // Latched once, from the last entry: the latest draw, however many the reply holds.
                if (!hasSetLatestHistoryReward)
                {
                    // Skipped when previous bet data is already loaded, since
                    // ProcessPreviousBetData can set latestHistoryReward itself; the latch then
                    // stays open.
                    if (!isPrevBetDataValue)
                    {
                        hasSetLatestHistoryReward = true;
                        latestHistoryReward = response.data[response.data.Length - 1].drawno;
                    }
                }
            }
            else
            {
                UnityEngine.Debug.LogError("Game history response is null or empty.");
            }
        }
        #endregion

        #region Winning Number

        [System.Serializable]
        public class WinResultResponse
        {
            public bool success;
            public DrawItem[] data;
        }


        /// <summary>
        /// Parses the reply twice: a Newtonsoft pass that only logs the first item's randomvalue,
        /// -1 if absent or the array is empty, and a JsonUtility pass that stores the first item's
        /// drawno. Example: data [{drawno:7, booster:2}] gives winningNumber 7; the booster is only
        /// logged.
        /// </summary>
        void ProcessWinResultResponse(string json)
        {
            print(".............");
            print("Win Result Response: " + json);
            try
            {
                var jsonObject = JObject.Parse(json);

                // Find 'data' array
                var dataArray = jsonObject["data"];
                int resultRandomValue = -1;

                if (dataArray != null && dataArray.Type == JTokenType.Array && dataArray.HasValues)
                {
                    resultRandomValue = dataArray[0]?["randomvalue"]?.Value<int>() ?? -1;
                }

                Debug.Log($"randomValues = {resultRandomValue}");
            }
            catch (System.Exception e)
            {
                Debug.LogError("❌ Failed to parse randomValues: " + e.Message);
            }

            WinResultResponse response = JsonUtility.FromJson<WinResultResponse>(json);


            if (response != null && response.success && response.data != null && response.data.Length > 0)
            {

                int winNumber = response.data[0].drawno;
                int booster = response.data[0].booster;

                UnityEngine.Debug.Log("WIN-NUMBER = " + winNumber.ToString());

                UnityEngine.Debug.Log("BOOSTER = " + booster.ToString());

                winningNumber = winNumber;
            }
            else
            {
                UnityEngine.Debug.LogError("Win Number response is null or empty.");
            }
        }

        #endregion

        #region Get WinAmount


        [System.Serializable]
        public class WinAmountResponse
        {
            public bool success;
            public int winamount;
        }
        /// <summary>
        /// Stores the amount on any successful reply, 0 included; a positive value makes the next
        /// timer 0 freeze the round.
        /// </summary>
        private void ProcessWinAmountResponse(string json)
        {
            WinAmountResponse response = JsonUtility.FromJson<WinAmountResponse>(json);

            if (response != null && response.success)
            {
                UnityEngine.Debug.Log("WIN-AMOUNT = " + response.winamount.ToString());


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


                // Runs CheckPreviousWinnValue only on the first successful reply of this instance.
                if (!isPrevChecked)
                {
                    isPrevChecked = true;
                    UIManager.Instance.CheckPreviousWinnValue();
                }
            }
            else
            {
                UnityEngine.Debug.LogError("Win amount response is null or failed.");
            }
        }
        #endregion

        #region Take Points

        [System.Serializable]
        private class TakeRequestBody
        {
            public string id;
            public string gameId;
        }

        [System.Serializable]
        private class UserIdBody
        {
            public string id;
        }

        /// <summary>
        /// Posts the saved UserId and current gameId as a JSON object with keys id and gameId; the
        /// reply unfreezes the timer only when it reports success.
        /// </summary>
        public void SetTake()
        {
            string userId = PlayerPrefs.GetString("UserId");
            string url = $"{m_BaseUrl}{m_Take}"; // Directly use m_BaseUrl

            var requestBody = new TakeRequestBody
            {
                id = userId,
                gameId = gameId
            };

            string jsonBody = JsonUtility.ToJson(requestBody);
            StartCoroutine(PostRequest(url, jsonBody, ProcessSetTakeResponse));
        }


        /// <summary>
        /// Shared POST path: the body goes out as UTF-8 bytes with a JSON content type and the
        /// reply is buffered as text; as with GetRequest, the callback runs only on success.
        /// </summary>
        IEnumerator PostRequest(string url, string jsonBody, System.Action<string> callback)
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
                    UnityEngine.Debug.LogError("POST Error: " + request.error);
                }
            }
        }
        /// <summary>
        /// success defaults to false when the key is missing, so such replies take the failure
        /// branch and leave the timer frozen.
        /// </summary>
        void ProcessSetTakeResponse(string json)
        {
            try
            {
                var jsonObject = JObject.Parse(json);
                bool success = jsonObject["success"]?.Value<bool>() ?? false;

                if (success)
                {
                    // Get updated balance
                    playerBalance = jsonObject["updatedBalance"]?.Value<float>() ?? 0f;
                    PlayerData.Instance.SetPlayerBalance(true);
                    // Clearing winAmount and the freeze together lets the currentTime setter
                    // accept and display values again.
                    winAmount = 0;
                    isTimerFrozen = false;
                }
                else
                {
                    UnityEngine.Debug.LogError("❌ SetTake response indicates failure.");
                }
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogError("❌ Error parsing SetTake response: " + e.Message);
            }
        }
        #endregion

        #region CheckWheel

        /// <summary>
        /// Endpoint keyed by AdminId and gameId; the reply is only logged.
        /// </summary>
        public void CheckWheelRandom()
        {
            string adminId = PlayerPrefs.GetString("AdminId");

            string url = $"{m_BaseUrl}/checkwheel?adminId={adminId}&gameId={gameId}";
            UnityEngine.Debug.Log("📡 Calling CheckWheel: " + url);

            StartCoroutine(GetRequest(url, ProcessCheckWheelResponse));
        }
        /// <summary>
        /// Ignored entirely once previous bet data is loaded; otherwise random is read with -1 as
        /// its default and logged.
        /// </summary>
        void ProcessCheckWheelResponse(string json)
        {
            if (isPrevBetDataValue)
            {
                UnityEngine.Debug.LogError("❌ Previous Bet Data is present. Skipping CheckWheel.");
                return;
            }
            try
            {
                var jsonObject = JObject.Parse(json);
                int randomValue = jsonObject["random"]?.Value<int>() ?? -1;

                UnityEngine.Debug.Log($"🎯 CheckWheel Random Value = {randomValue}");
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogError("❌ Error parsing CheckWheel response: " + e.Message);
            }
        }

        /// <summary>
        /// Looks up the player's last win number for this game; the reply is only logged, with -1
        /// when success is true but random is missing.
        /// </summary>
        public void CheckPreviousRandomNumber()
        {
            string userId = PlayerPrefs.GetString("UserId");

            string url = $"{m_BaseUrl}/getlastwinnumber?userId={userId}&gameId={gameId}";
            UnityEngine.Debug.Log("📡 Checking Previous Win Number: " + url);

            StartCoroutine(GetRequest(url, ProcessPreviousRandomNumberResponse));
        }
        void ProcessPreviousRandomNumberResponse(string json)
        {

            try
            {
                var jsonObject = JObject.Parse(json);
                bool success = jsonObject["success"]?.Value<bool>() ?? false;

                if (success)
                {
                    int randomValue = jsonObject["random"]?.Value<int>() ?? -1;
                    UnityEngine.Debug.LogError($"✅ Prev Random: {randomValue}");
                }
                else
                {
                    UnityEngine.Debug.LogError("❌ No Win Number found.");
                }
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogError("❌ Error parsing Previous Win Number response: " + e.Message);
            }
        }


        #endregion

        #region User Balance

        /// <summary>
        /// Wrapper that supplies the saved UserId; the callback runs once the request finishes.
        /// </summary>
        public void GetUserBalance(System.Action<float> onBalanceReceived)
        {
            string userId = PlayerPrefs.GetString("UserId");
            StartCoroutine(GetUserPointsBalance(userId, onBalanceReceived));
        }
        /// <summary>
        /// The balance is read through ToString, so a string or a numeric JSON value both parse.
        /// Callers receive 0 both when the request fails and when balance is missing or not a
        /// float.
        /// </summary>
        public IEnumerator GetUserPointsBalance(string userId, System.Action<float> onBalanceReceived)
        {
            string url = $"{m_BaseUrl}{m_Balance}?id={userId}";

            using UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                JObject response = JObject.Parse(request.downloadHandler.text);
                float balance = 0f;
                float.TryParse(response["balance"]?.ToString() ?? "0", out balance);
                onBalanceReceived?.Invoke(balance);
            }
            else
            {
                UnityEngine.Debug.LogError("Balance request error: " + request.error);
                onBalanceReceived?.Invoke(0);
            }
        }

        #endregion

        #region Create Bet

        [System.Serializable]
        public class SimpleDraw
        {
            public int drawno;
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

        /// <summary>
        /// Serializes the ids, the totalBet string and the draw list into one JSON object;
        /// JsonUtility writes the List&lt;SimpleDraw&gt; as an array because SimpleDraw is
        /// serializable. The reply is only logged, and failures reach only PostRequest's error log.
        /// </summary>
        public void CreateBet(string totalBet, List<SimpleDraw> draws)
        {
            var body = new CreateBetBody
            {
                userId = PlayerPrefs.GetString("UserId"),
                adminId = PlayerPrefs.GetString("AdminId"),
                gameId = gameId,
                totalBet = totalBet,
                draws = draws
            };

            string jsonBody = JsonUtility.ToJson(body);
            string url = $"{m_BaseUrl}/createbet";

            Debug.LogError("CreateBet POST URL: " + url + " | BODY: " + jsonBody);

            StartCoroutine(PostRequest(url, jsonBody, (response) => {
                Debug.Log("CreateBet Response: " + response);
            }));
        }

        #endregion


        #region Get WinNumber WinAmount and UpdateUI
        /// <summary>
        /// Read-only access for other components; they return what the latest successful replies
        /// stored, 0 before any.
        /// </summary>
        public int GetWinningNumberValue() => winningNumber;
        public int GetWinAmountValue() => winAmount;
        #endregion

        #region Set Prev Bet

        /// <summary>
        /// resultDrawno and resultBooster arrive as strings and are parsed where they are used.
        /// </summary>
        [System.Serializable]
        public class PreviousBetDataResponse
        {
            public bool success;
            public List<BetInfo> data;
        }
        [System.Serializable]
        public class BetInfo
        {
            public string _id;
            public int sumDrawQty;
            public string resultDrawno;
            public string resultBooster;
        }

        public void GetPreviousBetData()
        {
            string userId = PlayerPrefs.GetString("UserId");

            string url = $"{m_BaseUrl}/getBetData?userId={userId}&gameId={gameId}";
            UnityEngine.Debug.Log("📡 Requesting Bet Data from: " + url);

            StartCoroutine(GetRequest(url, ProcessPreviousBetData));
        }
        /// <summary>
        /// A non-empty list locks betting, sets isPrevBetDataValue and restores each entry as
        /// chips. An empty list reopens betting, and an unsuccessful reply changes nothing.
        /// </summary>
        void ProcessPreviousBetData(string json)
        {
            try
            {
                PreviousBetDataResponse response = JsonUtility.FromJson<PreviousBetDataResponse>(json);
                print("Previous Bet Data Response: " + json);
                if (response != null && response.success)
                {
                    if (response.data != null && response.data.Count > 0)
                    {
                        UIManager.Instance.isBetAccepted = true;
                        UIManager.Instance.SetButtonInteractable(false);
                        isPrevBetDataValue = true;
                        UnityEngine.Debug.LogError($"....Prev Bet Ok ..... Raw Previous Bet Data: {json}");

                        // Only the first entry's resultDrawno drives the glow and
                        // latestHistoryReward; later entries are used for chips only.
                        BetInfo prevWinningBet = response.data[0];
                        UnityEngine.Debug.Log($"✅ First resultDrawno: {prevWinningBet.resultDrawno}, resultBooster: {prevWinningBet.resultBooster}");

                        // Set glow if resultDrawno is valid
                        if (!string.IsNullOrEmpty(prevWinningBet.resultDrawno))
                        {
                            if (int.TryParse(prevWinningBet.resultDrawno, out int prevWinNumberInt))
                            {
                                UIManager.Instance.SetPreviousWinGlow(prevWinNumberInt);
                                latestHistoryReward = prevWinNumberInt;
                            }
                            else
                            {
                                UnityEngine.Debug.LogWarning("⚠\uFE0F resultDrawno is not a valid integer. Skipping SetPreviousWinGlow.");
                            }
                        }
                        else
                        {
                            UnityEngine.Debug.LogWarning("⚠\uFE0F resultDrawno is null or empty. Skipping SetPreviousWinGlow.");
                        }

                        // Loop through bets to place chips normally
                        foreach (var bet in response.data)
                        {
                            // Buttons are matched by name suffix, and Array.Find returns the first
                            // hit in m_BetableButtons order; sumDrawQty becomes that button's
                            // restored stake.
                            Button matchingButton = System.Array.Find(UIManager.Instance.m_BetableButtons, btn => btn.name.EndsWith(bet._id) || (bet._id == "0" && btn.name.EndsWith("0")));

                            if (matchingButton != null)
                            {
                                var betAmountComponent = matchingButton.GetComponent<BetAmount>();
                                if (betAmountComponent != null)
                                {
                                    BetManager.Instance.SetPreviousBetData(betAmountComponent, bet.sumDrawQty);
                                }
                                else
                                {
                                    UnityEngine.Debug.LogWarning($"⚠\uFE0F Button '{matchingButton.name}' does not have a BetAmount component.");
                                }
                            }
                            else
                            {
                                UnityEngine.Debug.LogWarning($"⚠\uFE0F No Button found for ID: {bet._id} in m_BetableButtons.");
                            }
                        }
                        // Called once, after every entry has been applied to the buttons.
                        BetManager.Instance.AddPlayerPrevBet();
                        BetManager.Instance.StoreRebet();
                    }
                    else
                    {
                        UnityEngine.Debug.LogError("NO DATA ❕ The data array is empty.");
                        UIManager.Instance.SetButtonInteractable(true);
                        isPrevBetDataValue = false;

                    }
                }
                else
                {
                    UnityEngine.Debug.LogError("⚠\uFE0F No valid data found in previous bet response.");
                }
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogError("❌ Error parsing previous bet data: " + e.Message);
            }
        }
        #endregion
    }
}
