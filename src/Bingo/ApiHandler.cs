/*
 * Talks to the game server over HTTP for a bingo-style round and pushes the parsed results into
 * the UIManager, BetManager and PlayerData singletons. StartGame resolves gameId from the saved
 * game selection and then fires three independent GETs: last draw result, previous bets and win
 * amount. Their responses can arrive in any order. CreateBet's POST response triggers
 * GetStartResult, whose winning boxes are held in lastBoxesWin until ApplyBoxesWin hands them to
 * the red boxes. Every request runs as a coroutine through GetRequest or PostRequest, which invoke
 * the handler only on transport success, and every URL depends on gameId having been set by
 * StartGame first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace Bingo
{
    /// <summary>
    /// Single shared instance reached through Instance; requests are started with StartCoroutine,
    /// so this component's GameObject must be active for any of them to run.
    /// </summary>
    public class ApiHandler : MonoBehaviour
    {
        /// <summary>
        /// Endpoint paths are appended directly to m_BaseUrl, so the base URL must not end with a
        /// slash or the path gets a double slash.
        /// </summary>
        private String m_Take = "/take";
        private String m_Balance = "/getbalance";
        private String m_StartResult = "/startResult";
        private String m_UpdateWinAmount = "/updateamountbyuser";

        private String m_ResultByUser = "/resultbyuser";

        /// <summary>
        /// Stays -1 until a result-by-user response with draw results arrives, then holds that
        /// entry's booster, or 0 when the booster field is missing.
        /// </summary>
        public int latestHistoryReward = -1;


        // 🔧 Make instance accessible from anywhere
        public static ApiHandler Instance { get; private set; }
        /// <summary>
        /// Loaded from Resources in Awake and used only to supply the base URL.
        /// </summary>
        private ApiConfig apiConfig;
        public RedBoxes redBoxes;
        /// <summary>
        /// Prefix for every request URL; Awake overwrites the inspector value only when the
        /// ApiConfig asset is found.
        /// </summary>
        public string m_BaseUrl;
        [HideInInspector]
        public float playerBalance;
        /// <summary>
        /// Holds the first draw result from the win-result response as text.
        /// </summary>
        string winningNumber;
        /// <summary>
        /// Last amount reported by /win; it is reset to 0 after a successful take and decides which
        /// branch HandlePreviousBetUIWithDelay takes.
        /// </summary>
        int winAmount;
        /// <summary>
        /// True only when the previous-bet response carried a non-empty data object.
        /// </summary>
        bool isPrevBetDataValue;
        /// <summary>
        /// Replaced only when a start-result response contains boxes, so a response without boxes
        /// leaves the earlier list in place and sets isNoBox instead.
        /// </summary>
        private List<BoxWinData> lastBoxesWin = new List<BoxWinData>();
        private int _currentTime;


        /// <summary>
        /// The first instance claims Instance and any later copy destroys its own GameObject. If
        /// ApiConfig is missing, the method returns with Instance already set and m_BaseUrl left at
        /// its serialized value.
        /// </summary>
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;

                apiConfig = Resources.Load<ApiConfig>("ApiConfig");
                if (apiConfig == null)
                {
                    Debug.LogError("ApiConfig not found in Resources");
                    return;
                }
                m_BaseUrl =  apiConfig.baseUrl;
                Debug.Log("Base URL set to: " + m_BaseUrl);
            }
            else
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Written by other code; ProcessPreviousBetData re-enables the bet buttons only while this
        /// value is above 10.
        /// </summary>
        public int currentTime
        {
            get => _currentTime;
            set
            {
                _currentTime = value;
            }
        }
        /// <summary>
        /// Makes CheckPreviousWinnValue run on the first successful win-amount response only;
        /// nothing shown resets it, so later StartGame calls skip it.
        /// </summary>
        bool isPrevChecked;

        public string gameId;
        string[] latestDrawResults; //last 3 draw results
        /// <summary>
        /// True only when the latest win result's booster is exactly 2.
        /// </summary>
        public bool isJoker;
        /// <summary>
        /// Set by the start-result response: true when boxesWin is missing or empty.
        /// </summary>
        public bool isNoBox;

        [Header("Test Matching Bet")]
        string m_BetKey = "";


        /// <summary>
        /// Kicks off the initial fetches once the component is live.
        /// </summary>
        private void Start()
        {
            StartGame();
        }

        /// <summary>
        /// Each resume re-issues every StartGame request. If focus is also regained,
        /// OnApplicationFocus issues them again, so the handlers may run twice for one resume.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                Debug.Log("App paused. Disconnecting...");
            }
            else
            {
                Debug.Log("App resumed. Re-fetching timer...");
                StartGame();
            }
        }

        /// <summary>
        /// Regaining focus restarts the full set of fetches; losing focus only logs.
        /// </summary>
        void OnApplicationFocus(bool hasFocus)
        {
            if (hasFocus)
            {
                Debug.Log("Focus gained — resume or refresh timer");
                StartGame();
            }
            else
            {
                Debug.Log("Focus lost — maybe user opened notification panel");
            }
        }
        
        /// <summary>
        /// The three requests are not chained, so any handler may run before the others. For
        /// example, HandlePreviousBetUIWithDelay can read winAmount before the /win response has
        /// updated it.
        /// </summary>
        public void StartGame()
        {
            // Falls back to "None" when no game was saved, and that string is passed to GetGameId
            // unchanged.
            string selectedGame = PlayerPrefs.GetString("SelectedGame", "None");
            gameId = SELSAVIO.GameDataManager.GetGameId(selectedGame);
            Debug.Log("🎯 Game ID for Fun Roullet: " + gameId);
            PlayerData.Instance.SetPlayerBalance(false);
            GetLastDrawResult(); // get previous draw result and  booster value 
            GetPreviousBetData(); // get previous bet data
            GetWinAmount(); //get win amount


        }

        // Example: Get Win Number
        public void GetWinNumber(string gameId)
        {
            print("StartResult3");
            string adminId = PlayerPrefs.GetString("AdminId");

            // Builds the URL from the gameId argument rather than the field, and also sends the
            // saved AdminId.
            string url = m_BaseUrl + $"/winresultbyuser?userId={PlayerPrefs.GetString("UserId")}&adminId={adminId}&gameId={gameId}";
            StartCoroutine(GetRequest(url, ProcessWinResultForUserResponse));

        }

        public void GetWinAmount()
        {
            string userId = PlayerPrefs.GetString("UserId");
            // This endpoint takes the user under the query name id, not userId.
            string url = $"{m_BaseUrl}/win?id={userId}&gameId={gameId}";
            StartCoroutine(GetRequest(url, ProcessWinAmountResponse));
        }

        public string[] GetLatestDrawResults()
        {
            // Returns null until a win-result response with draw results has been parsed.
            return latestDrawResults;
        }

        /// <summary>
        /// Only the first element of data is used. Its drawresults fill latestDrawResults and
        /// winningNumber, and its booster drives the animator and isJoker before PlayWinAnimation
        /// runs. Any early return skips the animation. A non-object element in data throws an
        /// InvalidCastException, which the catch only logs.
        /// </summary>
        void ProcessWinResultForUserResponse(string json)
        {
            Debug.LogError("Win result response: " + json);
            try
            {
                JObject root = JObject.Parse(json);

                if (!(root["success"]?.Value<bool>() ?? false))
                {
                    Debug.LogError("❌ Win result response indicates failure.");
                    return;
                }

                JArray resultDataArray = root["data"] as JArray;
                if (resultDataArray == null || resultDataArray.Count == 0)
                {
                    Debug.LogError("❌ data array is null or empty.");
                    return;
                }

                JObject firstResult = (JObject)resultDataArray[0];
                JArray drawResults = firstResult["drawresults"] as JArray;

                if (drawResults == null || drawResults.Count == 0)
                {
                    Debug.LogError("❌ drawresults is null or empty.");
                    return;
                }

                // ✅ Extract all draw results
                latestDrawResults = drawResults.Select(jt => jt.ToString()).ToArray();

                // ✅ Optional: keep first one as "winningNumber"
                winningNumber = drawResults[0]?.ToString();

                // ✅ Optional: Booster if you want to use it
                int booster = firstResult["booster"]?.Value<int>() ?? 0;

                // The booster, or 0 when the field is absent, is handed to the number animation
                // before it is used to set isJoker.
                UIManager.Instance.numerAnim.specialIndex = booster;

                Debug.Log($"Booster value: {booster}");




                // Example: a booster of 2 sets isJoker; 0, 1, 3 or a missing field clear it.
                if (booster == 2)
                {
                    isJoker = true;
                    
                }
                else
                {
                    isJoker = false;
                }

                Debug.Log($"✅ drawresults: {string.Join(", ", latestDrawResults)} | 🚀 Booster: {booster}");

                // Runs only after latestDrawResults, the booster and isJoker are all set, because
                // the animation step relies on them.
                UIManager.Instance.PlayWinAnimation(); //play nummber animations and check prev savedbets
            }
            catch (Exception e)
            {
                Debug.LogError("❌ Exception while parsing win result: " + e.Message);
            }
        }




        //---------------GET WIN AMOUNT
        void ProcessWinAmountResponse(string json)
        {

            // JsonUtility matches fields by exact name, so the key must be lowercase winamount. A
            // missing key leaves 0 and a missing success leaves false, which takes the failure
            // branch.
            WinAmountResponse data = JsonUtility.FromJson<WinAmountResponse>(json);
            if (data != null && data.success)
            {
                Debug.Log("Win amount response: " + json);
                Debug.Log("WIN-AMOUNT = " + data.winamount);
                winAmount = data.winamount;

                // The first success flips the flag before the UI check, so repeated StartGame
                // calls do not repeat CheckPreviousWinnValue.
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
        /// <summary>
        /// Called from CreateBet's response callback, so it always follows a bet submission that
        /// succeeded at the HTTP level.
        /// </summary>
        public void GetStartResult()
        {
            print("StartResult");

            string userId = PlayerPrefs.GetString("UserId");

            // Build the request URL using the m_StartResult endpoint (e.g., "/startResult")
            string url = $"{m_BaseUrl}{m_StartResult}?userId={userId}&gameId={gameId}";
            StartCoroutine(GetRequest(url, ProcessStartResultResponse));
        }

        /// <summary>
        /// Reads boxesWin into BoxWinData entries, keeping winAmount as a string.
        /// OnStartResultSuccess is called both when boxes are present and when none are, but not
        /// when success is false or parsing throws.
        /// </summary>
        private void ProcessStartResultResponse(string json)
        {
            Debug.LogError("StartResult Response: " + json);
            try
            {
                JObject root = JObject.Parse(json);

                // Check if the response is successful.
                if (!(root["success"]?.Value<bool>() ?? false))
                {
                    Debug.LogWarning("❌ StartResult response indicates failure.");
                    return;
                }

                // Parse the "boxesWin" array instead of winningNumber.
                JArray boxesWinArray = root["boxesWin"] as JArray;
                List<BoxWinData> boxesWin = new List<BoxWinData>();

                if (boxesWinArray != null && boxesWinArray.Count > 0)
                {
                    // Each element is cast to JObject, so a non-object entry throws and is caught
                    // below. In that case lastBoxesWin is not replaced and OnStartResultSuccess is
                    // not called.
                    foreach (JObject boxObj in boxesWinArray)
                    {
                        BoxWinData winData = new BoxWinData
                        {
                            boxName = boxObj["boxName"]?.Value<string>(),
                            winAmount = boxObj["winAmount"]?.Value<string>()
                        };

                        boxesWin.Add(winData);
                        Debug.Log($"✅ Parsed box: {winData.boxName} with amount: {winData.winAmount}");
                    }

                    isNoBox = false;
                    // The list is stored rather than applied; it reaches the UI only when
                    // ApplyBoxesWin is called.
                    lastBoxesWin = boxesWin;
                }
                else
                {
                    Debug.Log("ℹ️ No winBoxes found in response." );
                    // lastBoxesWin keeps its previous content here, so ApplyBoxesWin may still
                    // find boxes from an earlier round.
                    isNoBox = true;
                }

                UIManager.Instance.OnStartResultSuccess();
            }
            catch (Exception e)
            {
                Debug.LogError("❌ Error processing StartResult response: " + e.Message);
            }
        }


        /// <summary>
        /// Hands the boxes to UIManager.Instance.redBoxes, not to this class's redBoxes field. With
        /// no stored boxes it only refreshes the total win amount.
        /// </summary>
        public void ApplyBoxesWin()
        {
            if (lastBoxesWin != null && lastBoxesWin.Count > 0)
            {
                UIManager.Instance.redBoxes.SetBoxesWin(lastBoxesWin);
            }
            else
            {
                Debug.LogError("⚠️ ApplyBoxesWin called but no boxesWin data available.");
                UIManager.Instance.SetTotalWinAmountValue();
            }
        }
        /// <summary>
        /// Invokes the callback with the raw body only on transport success. On failure it just
        /// logs, so the handler and any UI step chained after it never run. The request is disposed
        /// when the using block ends.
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

        // ****************** SetTake Endpoint ******************
        public void SetTake()
        {
            // The body is serialized with JsonUtility from TakeRequestBody, so the server receives
            // the keys id and gameId.
            string userId = PlayerPrefs.GetString("UserId");
            string url = m_BaseUrl + m_Take;
            string jsonBody = JsonUtility.ToJson(new TakeRequestBody { id = userId, gameId = gameId });
            StartCoroutine(PostRequest(url, jsonBody, ProcessSetTakeResponse));
        }

        /// <summary>
        /// A UnityWebRequest built with this constructor has no handlers attached, so the raw UTF-8
        /// upload handler, the buffer download handler and the JSON content type are all set here.
        /// Without the download handler, downloadHandler.text could not be read in the callback.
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
        /// On success the balance comes from updatedBalance, with 0 when it is absent, and the UI
        /// is refreshed. winAmount is then cleared, so a later HandlePreviousBetUIWithDelay treats
        /// the round as having no win.
        /// </summary>
        void ProcessSetTakeResponse(string json)
        {
            Debug.Log("SetTake Response: " + json);
            try
            {
                JObject root = JObject.Parse(json);
                if (root["success"]?.Value<bool>() ?? false)
                {
                    playerBalance = root["updatedBalance"]?.Value<int>() ?? 0;
                    Debug.Log($"✅ Balance updated: {playerBalance}");
                    PlayerData.Instance.SetPlayerBalance(true); // update balance in UI

                    // ✅ Reset win amount after collecting
                    winAmount = 0;
                }
                else
                {
                    Debug.LogError("❌ SetTake response indicates failure.");
                }
            }
            catch (Exception e)
            {
                Debug.LogError("❌ Error parsing SetTake response: " + e.Message);
            }
        }

        //-----------------------GET USER POINTS
        public void GetUserBalance(Action<float> onBalanceReceived)
        {
            string userId = PlayerPrefs.GetString("UserId");

            // Start the coroutine and pass the callback through
            StartCoroutine(GetUserPointsBalance(userId, onBalanceReceived));
        }


        /// <summary>
        /// The balance is read as text and parsed. For example, "250.5" gives 250.5, while a
        /// missing or non-numeric value gives 0. A transport error also reports 0, so the caller
        /// cannot tell a zero balance from a failure. JObject.Parse is not wrapped in a try/catch
        /// here, so a non-JSON body throws inside the coroutine and the callback is never called.
        /// </summary>
        public IEnumerator GetUserPointsBalance(string userId, Action<float> onBalanceReceived)
        {
            string url = m_BaseUrl + m_Balance + $"?id={userId}";
            using UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                JObject resultJson = JObject.Parse(request.downloadHandler.text);
                float balance = float.TryParse(resultJson["balance"]?.ToString() ?? "0", out float parsedValue) ? parsedValue : 0f;
                Debug.Log($"Balance: {balance}");

                onBalanceReceived?.Invoke(balance); // Call the callback with the fetched balance
            }
            else
            {
                Debug.LogError("Balance request error: " + request.error);
                onBalanceReceived?.Invoke(0f); // Call the callback with a fallback value
            }
        }





        //----------Create BET
        public void CreateBet(string totalBet, List<SimpleDraw> draws)
        {
            // totalBet is a string, so JsonUtility emits it as a JSON string, and draws serializes
            // because SimpleDraw is marked Serializable.
            var body = new CreateBetBody
            {
                userId = PlayerPrefs.GetString("UserId"),
                adminId = PlayerPrefs.GetString("AdminId"),
                gameId = gameId,
                totalBet = totalBet,
                draws = draws
            };

            string json = JsonUtility.ToJson(body);
            string url = m_BaseUrl + "/createbet";

            Debug.Log("CreateBet POST URL: " + url + " | BODY: " + json);

            // The response body is only logged. GetStartResult follows any HTTP-level success,
            // even when the server's success field is false.
            StartCoroutine(PostRequest(url, json, response =>
            {
                Debug.Log("CreateBet Response: " + response);
                GetStartResult();
            }));


        }

        /// <summary>
        /// Returns the cached value from the last /win response, or 0 after a take.
        /// </summary>
        public int GetWinAmountValue()
        {
            return winAmount;
        }

        //update user winamount properly
        public void UpdateUserWinAmount(int amount)
        {
            // Fire-and-forget: the response is only logged and no local state changes.
            string userId = PlayerPrefs.GetString("UserId");

            var body = new UpdateAmountRequestBody
            {
                userId = userId,
                gameId = gameId,
                amount = amount
            };

            string json = JsonUtility.ToJson(body);
            string url = m_BaseUrl + m_UpdateWinAmount;
            print($"📡 UpdateUserWinAmount URL: {url} | BODY: {json}");
            Debug.Log("Sending UpdateUserWinAmount: " + json);

            StartCoroutine(PostRequest(url, json, response =>
            {
                Debug.Log("UpdateUserWinAmount Response: " + response);
            }));
        }

        //-----------------------------------SHOW PREVIOUS BET DATA
        public void GetPreviousBetData()
        {
            string userId = PlayerPrefs.GetString("UserId");

            // The response goes to ProcessPreviousBetData, which rebuilds the restored bets from
            // scratch.
            string url = m_BaseUrl + $"/bingopreviousdata?userId={userId}&gameId={gameId}";
            Debug.Log("📡 Requesting Bet Data from: " + url);

            StartCoroutine(GetRequest(url, ProcessPreviousBetData));
        }


        /// <summary>
        /// Looks for the first bet button whose BetId text equals label and restores the amount on
        /// it. Buttons without a BetAmount or with no BetValues are skipped. It does nothing when
        /// m_BetKey is empty, which is why the caller sets m_BetKey just before calling.
        /// </summary>
        public void TestAddBetFromKey(string label, float amount)
        {
            if (string.IsNullOrEmpty(m_BetKey)) { Debug.LogWarning("testBetKey is empty or null."); return; }

            var keyLabels = new HashSet<string>(m_BetKey.Split('-'));

            bool matched = false;
            foreach (var button in UIManager.Instance.m_BetableButtons)
            {
                var betAmount = button.GetComponent<BetAmount>();
                if (betAmount == null || betAmount.BetValues.Count == 0) continue;

                if (betAmount.BetId.ToString() == label)
                {
                    BetManager.Instance.SetPreviousBetData(betAmount, amount);
                    matched = true;
                    break;
                }
            }

            if (!matched)
            {
                Debug.LogWarning($"❌ No matching button found for label: '{label}'");
            }
        }

        /// <summary>
        /// Existing bets are cleared before anything is parsed, so even a failed or empty response
        /// leaves no restored bets. data must be an object keyed by bet label, each value holding
        /// an array of entries; an array there makes the cast throw, which the catch handles.
        /// </summary>
        void ProcessPreviousBetData(string json)
        {
            try
            {
                Debug.Log(".......Previous Bet Data: " + json);

                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();

                JObject root = JObject.Parse(json);

                if (!(root["success"]?.Value<bool>() ?? false))
                {
                    Debug.LogWarning("⚠️ No previous bet data found.");
                    return;
                }

                JObject dataList = (JObject)root["data"];

                // Buttons are re-enabled only while currentTime is above 10. For example, at 8
                // they stay as they were.
                if (dataList == null || dataList.Count == 0)
                {
                    Debug.LogError("NO DATA ❕ The data array is empty.");
                    isPrevBetDataValue = false;
                    if (currentTime > 10)
                    {
                        UIManager.Instance.SetButtonInteractable(true);
                    }
                    return;
                }

                // ✅ Mark flag
                isPrevBetDataValue = true;
                // A non-empty response marks the bet as already accepted and locks the buttons;
                // the delayed check below may unlock them again.
                UIManager.Instance.isBetAccepted = true;
                UIManager.Instance.SetButtonInteractable(false);

                // Only the very first entry across all labels has its resultDrawno logged.
                bool resultPrinted = false;

                foreach (var item in dataList)
                {
                    string label = item.Key;
                    JArray betArray = (JArray)item.Value;

                    float amount = 0f;
                    foreach (JToken betEntry in betArray)
                    {
                        // Quantities are summed per label. For example, "7":
                        // [{"sumDrawQty":10},{"sumDrawQty":5}] restores 15 on the button whose
                        // BetId is 7; a missing sumDrawQty counts as 0.
                        amount += betEntry["sumDrawQty"]?.Value<float>() ?? 0f;

                        if (!resultPrinted)
                        {
                            string resultDrawno = betEntry["resultDrawno"]?.ToString();
                            if (!string.IsNullOrEmpty(resultDrawno))
                                Debug.Log("🎯 Result Draw Number: " + resultDrawno);
                            else
                                Debug.LogWarning("⚠️ resultDrawno is null or empty.");
                            resultPrinted = true;
                        }
                    }

                    Debug.Log(label + " x " + amount.ToString("0.##"));
                    m_BetKey = label;
                    TestAddBetFromKey(label, amount);
                }

                // The short wait lets the restored bets settle in BetManager before the total is
                // read.
                StartCoroutine(HandlePreviousBetUIWithDelay(0.2f));
            }
            catch (Exception e)
            {
                Debug.LogError("❌ Error parsing previous bet data: " + e.Message);
            }
        }




        /// <summary>
        /// Chooses the glow and button state from isTakeCompleted, winAmount and the restored
        /// total. Example: taken, winAmount 50, total 10 turns the glow on and unlocks the buttons,
        /// while a total of exactly 5 fails the strict check. Not taken, winAmount 0, total 1 also
        /// glows. Taken with no win, or not taken with a win, only clears the glow, and the buttons
        /// stay locked from the earlier step.
        /// </summary>
        IEnumerator HandlePreviousBetUIWithDelay(float delay)
        {
            yield return new WaitForSeconds(delay);

            // ✅ CASE 1: Spin is done, and has winnings → Increase multiplier
            if (UIManager.Instance.isTakeCompleted && winAmount > 0)
            {
                if (BetManager.Instance.GetTotalBetAmount() > 5f)
                {
                    Debug.LogError("Previous bet data WIN");
                    UIManager.Instance.SetButtonInteractable(true);
                    UIManager.Instance.GlowBetOk(true);
                }
                else
                {
                    UIManager.Instance.GlowBetOk(false);
                    Debug.LogError("Previous bet data noWIN");

                }

            }

            // ✅ CASE 2: Spin is NOT done, and has bet but no win → Double bet
            else if (!UIManager.Instance.isTakeCompleted && winAmount <= 0)
            {
                if (BetManager.Instance.GetTotalBetAmount() >= 1f)
                {
                    Debug.LogError("Previous bet data BIG2");
                    UIManager.Instance.SetButtonInteractable(true);
                    UIManager.Instance.GlowBetOk(true);


                }
                else
                {
                    UIManager.Instance.GlowBetOk(false);
                    Debug.LogError("Previous bet data no BIG2");

                }

            }
            else
            {
                Debug.LogError("ELSE ");
                UIManager.Instance.GlowBetOk(false);

            }


        }

        //-----------------------------------SHOW PREVIOUS RESULT DATA - Booster
        public void GetLastDrawResult()
        {
            // Sends gameId and the user under the name id to the result-by-user endpoint.
            string userId = PlayerPrefs.GetString("UserId");

            // Construct the new URL using the resultByUser endpoint
            string url = $"{m_BaseUrl}{m_ResultByUser}?gameId={gameId}&id={userId}";
            Debug.Log("📡 Calling New DrawResults Endpoint: " + url);

            StartCoroutine(GetRequest(url, ProcessNewResultByUserResponse));
        }


        /// <summary>
        /// Uses only the first resultData entry. Its draw results are joined with dashes, so
        /// ["12","5","30"] becomes "12-5-30". The booster is passed to the animator before
        /// SetPreviousResult reads prevResultNumbersString.
        /// </summary>
        void ProcessNewResultByUserResponse(string json)
        {
            try
            {
                Debug.Log("📦 Raw JSON Response: " + json);
                JObject root = JObject.Parse(json);

                // Check for success
                if (!(root["success"]?.Value<bool>() ?? false))
                {
                    Debug.LogError("❌ resultByUser response indicates failure.");
                    return;
                }

                // Check if resultData exists and has at least 1 entry
                JArray resultData = root["resultData"] as JArray;
                if (resultData == null || resultData.Count == 0)
                {
                    Debug.LogWarning("⚠️ No result data found.");
                    return;
                }

                JObject firstEntry = (JObject)resultData[0];
                JArray drawResults = firstEntry["drawresults"] as JArray;

                if (drawResults != null && drawResults.Count > 0)
                {
                    string drawResult = string.Join("-", drawResults.Select(d => d.ToString()));

                    Debug.Log("🎯 Draw Results (formatted): " + drawResult);
                    // Stored on the field so latestHistoryReward keeps the previous round's
                    // booster after the animator has received it.
                    latestHistoryReward = firstEntry["booster"]?.Value<int>() ?? 0;

                    Debug.Log($"🚀Previous Booster: {latestHistoryReward}");

                    // ✅ Pass booster to animator for glow
                    UIManager.Instance.numerAnim.SetPreviousSpecialResult(latestHistoryReward);

                    UIManager.Instance.numerAnim.prevResultNumbersString = drawResult;
                    UIManager.Instance.numerAnim.SetPreviousResult();
                }
                else
                {
                    Debug.LogWarning("⚠️ drawresults array is null or empty.");
                }
            }
            catch (Exception e)
            {
                Debug.LogError("❌ Error parsing new resultByUser response: " + e.Message);
            }
        }

        // --- Data Models ---
        [Serializable]
        public class DrawItem
        {
            /// <summary>
            /// Field names mirror the server's JSON keys, because JsonUtility maps only by exact
            /// public field name.
            /// </summary>
            public string _id;
            public string drawno;
            public int booster;
            public string color;
        }

        [Serializable]
        public class DrawHistoryResponse
        {
            /// <summary>
            /// Pairs a success flag with an array of DrawItem entries.
            /// </summary>
            public bool success;
            public DrawItem[] data;
        }

        [Serializable]
        public class NewWinResultResponse
        {
            /// <summary>
            /// Carries the same lowercase winamount key as WinAmountResponse, plus a list of result
            /// items.
            /// </summary>
            public bool success;
            public int winamount;
            public List<NewWinResultItem> resultData;
        }

        [Serializable]
        public class NewWinResultItem
        {

            /// <summary>
            /// Draw results are held as strings, matching how the handlers turn each token into
            /// text.
            /// </summary>
            public string drawno;
            public List<string> drawresults;


        }

        // --- Helper Classes ---
        [Serializable]
        private class TakeRequestBody
        {
            /// <summary>
            /// Serialized for the take endpoint as the keys id and gameId.
            /// </summary>
            public string id;
            public string gameId;
        }

        [Serializable]
        private class UserIdBody
        {
            /// <summary>
            /// Serializes to a body holding only the key id.
            /// </summary>
            public string id;
        }
        [Serializable]
        public class BetInfo
        {
            public string _id;         // The unique ID of this bet entry (e.g. "1" for "Panel 1")
            public int sumDrawQty;     // The amount of coins the player bet on this box
        }
        [Serializable]
        private class UpdateAmountRequestBody
        {
            /// <summary>
            /// Produces the keys userId, gameId and amount, with amount sent as a JSON number.
            /// </summary>
            public string userId;
            public string gameId;
            public int amount;
        }

        [Serializable]
        public class WinAmountResponse
        {
            /// <summary>
            /// Filled by JsonUtility in ProcessWinAmountResponse; absent keys stay false and 0.
            /// </summary>
            public bool success;
            public int winamount;
        }


        [Serializable]
        public class SimpleDraw
        {
            /// <summary>
            /// One entry in the CreateBet draws list; each public field becomes a key of the same
            /// name in the request body.
            /// </summary>
            public string drawno;
            public float drawqty;
            public float drawtotal;
            public string label;
        }

        [Serializable]
        public class CreateBetBody
        {
            /// <summary>
            /// Serialized whole by JsonUtility in CreateBet. userId and adminId come from
            /// PlayerPrefs and gameId from the field set in StartGame.
            /// </summary>
            public string userId;
            public string adminId;
            public string gameId;
            public string totalBet;
            public List<SimpleDraw> draws;
        }
    }
}
