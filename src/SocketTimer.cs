/*
 * Keeps one persistent Socket.IO connection that receives round timers for the selected game and
 * runs a local countdown. On connect it sends AdminId and the id of SelectedGame as timerData.
 * Each timer event with a matching gameId is parsed from mm:ss, restarts a realtime countdown that
 * writes timerText, and pushes the seconds into the current game's ApiHandler. Connect and timer
 * callbacks are queued onto Unity's main thread before they touch PlayerPrefs, UI or coroutines.
 * The singleton survives scene loads, so SocketUIBinder rebinds its text and handlers in each
 * scene, and OpenGame forces a reconnect so the server receives the new game id.
 */
using UnityEngine;
using SocketIOClient;
using SocketIOClient.Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using TMPro;
using SELSAVIO;
using PimDeWitte.UnityMainThreadDispatcher;
using System.Collections;
using FunTarget;
using FunRoulette;
using FunTripleChance;
using FunAB;
using TitliSorat;
using Bingo;

public class SocketTimer : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance in Awake; later copies destroy themselves, so Instance stays on
    /// the original across scenes.
    /// </summary>
    public static SocketTimer Instance { get; private set; }
    /// <summary>
    /// Server address from the Inspector; the user id is added as a query parameter on connect.
    /// </summary>
    [SerializeField] private string m_SocketTimerUrl;
    private SocketIOUnity socket;

    // UI Text Mesh Pro component to display the timer
    public TextMeshProUGUI timerText;

    // Reference to the ApiHandler script to update its countdown timer
    public FunTarget.ApiHandler apiHandlerTarget;
    public FunRoulette.ApiHandler apiHandlerRoulette;
    public FunTripleChance.ApiHandler apiHandlerTripleChance;
    public FunAB.ApiHandler apiHandlerFunAB;
    public TitliSorat.ApiHandler apiHandlerTitliSorat;
    public Bingo.ApiHandler apiHandlerBingo;
    public JokerBonus.ApiHandler apiHandlerJokerBonus;
    public GiantJackPot.ApiHandler apiHandlerGiantJackpot;
    /// <summary>
    /// Seconds from the last accepted event and the realtime clock when it arrived; both are
    /// written on every accepted timer event.
    /// </summary>
    private float receivedTimeFromServer;
    private float receivedAtTime;
    /// <summary>
    /// True from an accepted timer event until the local countdown reaches its end.
    /// </summary>
    private bool isTimerActive;
    private Coroutine countdownCoroutine;
    /// <summary>
    /// Last whole second the countdown computed; it starts at -1 so the first computed value always
    /// differs.
    /// </summary>
    private int lastDisplayedSeconds = -1;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }
    /// <summary>
    /// Connects only if internet is available at start; otherwise the first connection is made by
    /// EmitSocketTimerPayload, which OpenGame calls.
    /// </summary>
    void Start()
    {
        if (NetworkConnectivity.Instance != null && NetworkConnectivity.Instance.IsInternetAvailable())
        {
            ConnectSocket();
        }
    }

    /// <summary>
    /// Any running countdown is stopped first, so only one coroutine writes timerText even when
    /// events arrive before the previous countdown ends.
    /// </summary>
    private void StartLocalTimerCountdown(float serverTime)
    {
        if (countdownCoroutine != null)
        {
            StopCoroutine(countdownCoroutine);
        }
        countdownCoroutine = StartCoroutine(RunLocalCountdown(serverTime));
    }

    private IEnumerator RunLocalCountdown(float duration)
    {
        // Realtime clocks keep the countdown independent of Time.timeScale; a 30 s event received
        // at realtime 100 ends at 130.
        float endTime = Time.realtimeSinceStartup + duration;

        while (Time.realtimeSinceStartup < endTime)
        {
            // CeilToInt rounds up, so 12.3 s left shows 13 and the display reads 1 through the
            // last second; Max clamps the value at 0.
            int secondsLeft = Mathf.Max(0, Mathf.CeilToInt(endTime - Time.realtimeSinceStartup));

            if (secondsLeft != lastDisplayedSeconds)
            {
                lastDisplayedSeconds = secondsLeft;
            }

            // ✅ Update timer text
            UpdateFormattedTimerText(secondsLeft);

            // Ticks five times a second, so the display changes within 0.2 s of each whole second.
            yield return new WaitForSecondsRealtime(0.2f);
        }

        Debug.Log("✅ Countdown finished at 0s.");

        // ✅ SHOW 0 AT THE END
        UpdateFormattedTimerText(0);

        isTimerActive = false;
    }

    /// <summary>
    /// The format depends on SelectedGame: Triple Fun shows mm:ss (75 → 01:15), Fun AB pads to two
    /// digits (7 → 07), and every other game shows plain seconds (7 → 7). The text is assigned only
    /// when it changes, which avoids a TextMeshPro rebuild on every tick.
    /// </summary>
    private void UpdateFormattedTimerText(int secondsLeft)
    {
        // timerText is null until a scene's SocketUIBinder assigns it, and it also compares equal
        // to null after that scene's text object is destroyed.
        if (timerText == null)
        {
            return;
        }

        string GameName = PlayerPrefs.GetString("SelectedGame", "Fun Target");
        string formatted;
        if (GameName == "Triple Fun")
        {
            TimeSpan timeSpan = TimeSpan.FromSeconds(secondsLeft);
            formatted = string.Format("{0:00}:{1:00}", timeSpan.Minutes, timeSpan.Seconds);
        }
        else if (GameName == "Fun AB")
        {
            formatted = secondsLeft.ToString("00");
        }
        else
        {
            formatted = secondsLeft.ToString("0");
        }
        if (timerText.text != formatted)
        {
            timerText.text = formatted;
        }
    }

    /// <summary>
    /// Returns early while a live connection exists; otherwise it disposes any old socket and opens
    /// a new one over WebSocket only, with automatic reconnection off, so a dropped connection
    /// stays down until ConnectSocket runs again.
    /// </summary>
    private void ConnectSocket()
    {
        // Check if socket is already connected
        if (socket != null && socket.Connected)
        {
            Debug.Log("...⚠️ Socket already connected. Skipping ConnectSocket.");
            return;
        }

        // Close any previous socket connection
        if (socket != null)
        {
            Debug.Log("..Disposing previous socket connection...");
            socket.Disconnect();
            socket.Dispose();
            socket = null;
        }

        // UserId is read once per connection, so a changed login reaches the server only through a
        // new ConnectSocket.
        string userId = PlayerPrefs.GetString("UserId");
        // Initialize a new socket connection
        socket = new SocketIOUnity(m_SocketTimerUrl, new SocketIOOptions
        {
            Query = new Dictionary<string, string>
            {
                { "userId", userId }
            },
            ExtraHeaders = new Dictionary<string, string>
            {

            },
            Transport = SocketIOClient.Transport.TransportProtocol.WebSocket,
            Reconnection = false
        });

        // Set the JSON serializer for the socket
        socket.JsonSerializer = new NewtonsoftJsonSerializer();

        // Handle successful connection
        socket.OnConnected += (sender, e) =>
        {
            // Socket events arrive off the main thread; Enqueue runs this body on Unity's main
            // thread, where PlayerPrefs and UI calls are allowed.
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                Debug.Log("Socket Successfully connected to the Socket.IO server");

                string gameName = PlayerPrefs.GetString("SelectedGame", "Fun Target");
                // The id comes from the game name, defaulting to Fun Target, so timerData asks for
                // the timer of the game stored as SelectedGame.
                string gameId = GameDataManager.GetGameId(gameName);
                Debug.LogError($"Selected Game SOCKET: {gameName}  -{gameId}");
                string jsonString = JsonConvert.SerializeObject(new TimerPayload
                {
                    adminId = PlayerPrefs.GetString("AdminId"),
                    gameId = gameId
                });
                socket.EmitStringAsJSON("timerData", jsonString);
            });
        };

        // Listen for the "timer" event from the server
        socket.On("timer", (response) =>
        {

            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                try
                {
                    // The payload is read as a JSON array of timer objects, and only the first
                    // element is used; any parse error goes to the catch below and is logged as a
                    // warning.
                    List<TimerData> timerList = JsonConvert.DeserializeObject<List<TimerData>>(response.ToString());
                    if (timerList != null && timerList.Count > 0)
                    {
                        TimerData data = timerList[0];
                        string gameName = PlayerPrefs.GetString("SelectedGame", "Fun Target");
                        string gameId = GameDataManager.GetGameId(gameName);
                        // Events whose gameId differs from the current SelectedGame's id are
                        // ignored.
                        if (data.gameId == gameId)
                        {
                            TimeSpan timeSpan;
                            // Exact mm:ss parsing: "01:30" gives 90 seconds, while a value without
                            // the colon, such as "90", fails and only logs a warning.
                            if (TimeSpan.TryParseExact(data.time, "mm\\:ss", null, out timeSpan))
                            {
                                int totalSeconds = (int)timeSpan.TotalSeconds;

                                receivedTimeFromServer = totalSeconds;
                                receivedAtTime = Time.realtimeSinceStartup;
                                isTimerActive = true;
                                StartLocalTimerCountdown(totalSeconds);

                                switch (gameName)
                                {
                                    // The case labels are the game names stored as SelectedGame,
                                    // such as "Fun Target" or "Triple Fun"; any other game lands in
                                    // the default branch.
                                    case "Fun Target":
                                        // Fun Target also writes the Bingo handler when one is
                                        // bound.
                                        if (apiHandlerTarget != null) apiHandlerTarget.currentTime = totalSeconds;
                                        if (apiHandlerBingo != null) apiHandlerBingo.currentTime = totalSeconds;
                                        break;
                                    case "Fun Roullet": if (apiHandlerRoulette != null) apiHandlerRoulette.currentTime = totalSeconds; break;
                                    case "Triple Fun": if (apiHandlerTripleChance != null) apiHandlerTripleChance.currentTime = totalSeconds; break;
                                    case "Fun AB": if (apiHandlerFunAB != null) apiHandlerFunAB.currentTime = totalSeconds; break;
                                    case "Titli Sorrat": if (apiHandlerTitliSorat != null) apiHandlerTitliSorat.currentTime = totalSeconds; break;
                                    case "Bingo": if (apiHandlerBingo != null) apiHandlerBingo.currentTime = totalSeconds; break;
                                    case "Joker Bonus": if (apiHandlerJokerBonus != null) apiHandlerJokerBonus.currentTime = totalSeconds; break;
                                    case "Giant Jackpot": if (apiHandlerGiantJackpot != null) apiHandlerGiantJackpot.currentTime = totalSeconds; break;
                                    default: Debug.LogWarning("⚠ No matching ApiHandler found for game: " + gameName); break;
                                }
                            }
                            else
                            {
                                Debug.LogWarning($"⛔ Could not parse timer string: '{data.time}'");
                            }
                        }
                        else
                        {
                            Debug.LogError("GameId does not match. Ignoring timer update.");
                        }
                    }
                    else
                    {
                        Debug.LogWarning("Timer data list is empty or null.");
                    }
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Error handling 'timer' event: " + e.Message);
                }
            });
        });

        // Handle disconnection
        socket.OnDisconnected += (sender, e) =>
        {
            // A disconnect is only logged; with Reconnection off, nothing here reconnects.
            Debug.Log($"❌ Disconnected from Socket.IO Server: {e}");
        };

        // Handle reconnection attempts
        socket.OnReconnectAttempt += (sender, e) =>
        {
            Debug.Log("Reconnect attempt...");
        };

        // Connect to the server
        socket.Connect();
    }
    /// <summary>
    /// Drops the current socket and connects again, so OnConnected re-sends timerData for the
    /// current SelectedGame; offline it does nothing and leaves any existing socket as it is.
    /// </summary>
    public void EmitSocketTimerPayload()
    {
        if (NetworkConnectivity.Instance != null && NetworkConnectivity.Instance.IsInternetAvailable())
        {
            socket?.Disconnect(); // Gracefully close previous connection
            socket?.Dispose(); // Free resources
            socket = null;

            ConnectSocket(); // Start fresh
        }
    }

    /// <summary>
    /// Waits on scaled time, then connects only if internet is available; ConnectSocket itself
    /// returns early when already connected.
    /// </summary>
    private IEnumerator DelayedReconnect(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (NetworkConnectivity.Instance != null && NetworkConnectivity.Instance.IsInternetAvailable())
        {
            ConnectSocket();
        }
    }

    // Class to parse the "timer" event JSON data from the server
    [Serializable]
    public class TimerData
    {
        public string gameId;
        /// <summary>
        /// mm:ss text that the timer handler parses into seconds.
        /// </summary>
        public string time;
        public string type;
    }
    [Serializable]
    public class TimerPayload
    {
        /// <summary>
        /// Serialized to JSON and emitted as timerData once the socket connects.
        /// </summary>
        public string adminId;
        public string gameId;
    }
}
