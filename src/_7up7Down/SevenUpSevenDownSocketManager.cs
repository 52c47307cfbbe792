using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using PimDeWitte.UnityMainThreadDispatcher;
using SELSAVIO;
using SocketIOClient;
using SocketIOClient.Newtonsoft.Json;
using UnityEngine;

namespace _7up7Down
{
    /// <summary>
    /// The 7 Up 7 Down scene's round driver: one Socket.IO connection that relays the game's
    /// `timer` ticks (betting phase to ApiHandler, result phase to the game-over popup) and asks
    /// the server for this user's win of the round.
    /// </summary>
    public class SevenUpSevenDownSocketManager : MonoBehaviour
    {
        public static SevenUpSevenDownSocketManager Instance { get; private set; }
        [SerializeField] private string m_SocketUrl;
        private SocketIOUnity m_Socket;
        private string m_GameId;

        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;
        }

        void Start()
        {
            m_GameId = GameDataManager.GetGameId(PlayerPrefs.GetString("SelectedGame", "None"));
            if (NetworkConnectivity.Instance != null && NetworkConnectivity.Instance.IsInternetAvailable())
            {
                ConnectSocket();
            }
        }

        /// <summary>
        /// The connection belongs to this scene, so it is closed when the scene goes and no tick
        /// reaches the next scene's objects.
        /// </summary>
        private void OnDestroy()
        {
            if (m_Socket != null)
            {
                m_Socket.Disconnect();
                m_Socket.Dispose();
                m_Socket = null;
            }
            if (Instance == this)
            {
                Instance = null;
            }
        }

        private void ConnectSocket()
        {
            string userId = PlayerPrefs.GetString("UserId");
            m_Socket = new SocketIOUnity(m_SocketUrl, new SocketIOOptions
            {
                Query = new Dictionary<string, string>
                {
                    { "userId", userId }
                },
                Transport = SocketIOClient.Transport.TransportProtocol.WebSocket,
                Reconnection = false
            });
            m_Socket.JsonSerializer = new NewtonsoftJsonSerializer();

            // Socket callbacks arrive off the main thread, so everything that touches Unity is
            // enqueued on the dispatcher.
            m_Socket.OnConnected += (sender, e) =>
            {
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    Debug.Log("7Up7Down socket connected, gameId: " + m_GameId);
                    string jsonString = JsonConvert.SerializeObject(new TimerPayload
                    {
                        adminId = PlayerPrefs.GetString("AdminId"),
                        gameId = m_GameId
                    });
                    m_Socket?.EmitStringAsJSON("timerData", jsonString);
                });
            };

            m_Socket.On("timer", (response) =>
            {
                UnityMainThreadDispatcher.Instance().Enqueue(() => ProcessTimer(response.ToString()));
            });

            m_Socket.On("winAmount", (response) =>
            {
                UnityMainThreadDispatcher.Instance().Enqueue(() => ProcessWinAmount(response.ToString()));
            });

            m_Socket.OnDisconnected += (sender, e) =>
            {
                Debug.Log($"❌ 7Up7Down socket disconnected: {e}");
            };

            m_Socket.Connect();
        }

        /// <summary>
        /// Only ticks of this game are used. "bet" ticks open betting and drive ApiHandler's round
        /// clock; "result" ticks close betting and count down the game-over popup.
        /// </summary>
        private void ProcessTimer(string json)
        {
            if (this == null || UIManager.Instance == null || ApiHandler.Instance == null)
            {
                return;
            }
            try
            {
                List<TimerData> timerList = JsonConvert.DeserializeObject<List<TimerData>>(json);
                if (timerList == null || timerList.Count == 0 || timerList[0].gameId != m_GameId)
                {
                    return;
                }
                TimerData data = timerList[0];
                if (!TimeSpan.TryParseExact(data.time, "mm\\:ss", null, out TimeSpan timeSpan))
                {
                    Debug.LogWarning($"⛔ Could not parse timer string: '{data.time}'");
                    return;
                }
                int totalSeconds = (int)timeSpan.TotalSeconds;
                // An untaken win holds the round until Take: no tick reopens betting or shows the
                // game-over popup meanwhile, and the first betting tick after Take opens betting.
                bool frozen = ApiHandler.Instance.isTimerFrozen;

                if (data.type == "bet")
                {
                    // ApiHandler opens the bet buttons on its previous-bet reply only if a tick
                    // has already allowed betting; when the reply came first, the first betting
                    // tick after entering opens them (not in the last 2 s, when betting closes).
                    if (!UIManager.Instance.socketBetAllowed && totalSeconds > 2 && !frozen)
                    {
                        UIManager.Instance.SetButtonInteractable(true);
                    }
                    UIManager.Instance.socketBetAllowed = !frozen;
                    ApiHandler.Instance.ProcessSocketTimer(totalSeconds);
                }
                else if (data.type == "result")
                {
                    UIManager.Instance.socketBetAllowed = false;
                    if (!frozen)
                    {
                        UIManager.Instance.UpdateGameOverTimer(totalSeconds);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("Error handling 'timer' event: " + e.Message);
            }
        }

        /// <summary>
        /// Asks the server for this user's win of the round; the answer comes as a `winAmount`
        /// event.
        /// </summary>
        public void FetchWinAmount()
        {
            if (m_Socket == null || !m_Socket.Connected)
            {
                Debug.LogWarning("7Up7Down socket not connected; win amount not requested.");
                return;
            }
            string jsonString = JsonConvert.SerializeObject(new WinAmountPayload
            {
                userId = PlayerPrefs.GetString("UserId"),
                gameId = m_GameId
            });
            m_Socket.EmitStringAsJSON("winAmount", jsonString);
        }

        private void ProcessWinAmount(string json)
        {
            if (this == null || ApiHandler.Instance == null)
            {
                return;
            }
            try
            {
                List<WinAmountData> winList = JsonConvert.DeserializeObject<List<WinAmountData>>(json);
                if (winList == null || winList.Count == 0 || winList[0].gameId != m_GameId)
                {
                    return;
                }
                WinAmountData data = winList[0];
                Debug.Log($"Socket win: result {data.result}, amount {data.winAmount}");
                ApiHandler.Instance.m_SocketWinResult = data.result;
                ApiHandler.Instance.m_SocketWinAmount = data.winAmount;
            }
            catch (Exception e)
            {
                Debug.LogWarning("Error handling 'winAmount' event: " + e.Message);
            }
        }

        [Serializable]
        public class TimerData
        {
            public string gameId;
            public string time;
            public string type;
        }

        [Serializable]
        public class TimerPayload
        {
            public string adminId;
            public string gameId;
        }

        [Serializable]
        public class WinAmountPayload
        {
            public string userId;
            public string gameId;
        }

        [Serializable]
        public class WinAmountData
        {
            public string gameId;
            public string result;
            public int winAmount;
        }
    }
}
