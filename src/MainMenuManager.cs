/*
 * Runs the main menu scene. On Start it shows the stored username and fetches the points balance
 * from the server, or shows the last cached balance when offline. It pulses the auth indicator
 * only on the first visit and wires each button to a sprite swap or a coroutine. The balance,
 * logout and location-status requests all build GET URLs from m_BaseUrl, which Awake reads from an
 * ApiConfig asset in Resources. PlayerPrefs carries state between scenes: UserId, Username,
 * SelectedGame, NoInternet and the cached balance are read here, and a successful logout deletes
 * all of it. In the desktop build, a one-time location check opens Chrome, polls the server until
 * the location is saved, then ends that browser.
 */
#pragma warning disable 0219
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Networking;
using DG.Tweening; // Make sure DOTween is installed
using Newtonsoft.Json.Linq;
using UnityEngine.SceneManagement;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;


public class MainMenuManager : MonoBehaviour
{
    /// <summary>
    /// Set for the desktop build: it turns on the one-time Chrome location check in Start and skips
    /// the auth-indicator pulse in CheckAuthAnim.
    /// </summary>
    public bool isExeBuild = false;
    public PointsManager pointsManager;
    public PointsTransfer pointsTransfer;
    /// <summary>
    /// Bottom status line; SetBottomMessageNoInternet writes either the could-not-connect text or
    /// OK into it.
    /// </summary>
    public TextMeshProUGUI m_bottomMessageBoxTnternet;
    public Button ReceiveButton;
    public Button ReceivablesRejectButton;
    public Button TransferableRejectButton;
    public Button LogoutButton;
    public Button RefreshButton;
    public Button PointTransferButton;
    public Button TransferPointsButton;
    public Button CloseTransferPointsButton;

    /// <summary>
    /// These images are the visible faces of the buttons above; only their assigned Sprite changes,
    /// and the buttons keep their listeners.
    /// </summary>
    [Header("Images (the ones whose sprites will change)")]
    public Image ReceiveImage;
    public Image ReceivablesRejectImage;
    public Image TransferableRejectImage;
    public Image LogoutImage;
    public Image RefreshImage;
    public Image PointTransferImage;

    [Header("Sprites")]
    public Sprite ReceiveSprite;
    public Sprite ReceivablesRejectSprite;
    public Sprite TransferableRejectSprite;
    public Sprite LogoutSprite;
    public Sprite RefreshSprite;
    public Sprite PointTransferSprite;

    /// <summary>
    /// Unpressed-look sprites that ResetSprites and ResetAllSprites put back on all six images.
    /// </summary>
    public Sprite DefaultReceiveSprite;
    public Sprite DefaultReceivablesRejectSprite;
    public Sprite DefaultTransferableRejectSprite;
    public Sprite DefaultLogoutSprite;
    public Sprite DefaultRefreshSprite;
    public Sprite DefaultPointTransferSprite;

    /// <summary>
    /// HandlePointTransfer shows the panel and HandleCloseTransferPoints hides it; each
    /// Unclicked/Clicked pair is toggled to fake a press, and Start leaves the Unclicked objects
    /// visible.
    /// </summary>
    public GameObject PointTransferPanel;
    public GameObject TransferUnclicked;
    public GameObject TransferClicked;
    public GameObject CloseTransferUnclicked;
    public GameObject CloseTransferClicked;

    public GameObject SettingsPanel;
    public Button SettingsButton;
    public Button CloseSettingsButton;

    /// <summary>
    /// Indicator whose alpha CheckAuthAnim pulses without end; DisableAuthAnim forces full alpha
    /// and stops the tween.
    /// </summary>
    public Image CheckAuth;

    public TextMeshProUGUI UserName;
    public TextMeshProUGUI UserBalance;
    /// <summary>
    /// Seconds the pressed Transfer image stays visible, and the wait between a successful logout
    /// response and wiping PlayerPrefs.
    /// </summary>
    public float delayTime = 0.5f;

    /// <summary>
    /// Joined as base + path + "?id=" + UserId, so with UserId 42 the request is
    /// &lt;base&gt;/getbalance?id=42.
    /// </summary>
    private string m_Balance = "/getbalance";
    ApiConfig apiConfig;
    public string m_BaseUrl;

    /// <summary>
    /// If ApiConfig is missing from Resources, m_BaseUrl keeps its serialized Inspector value and
    /// every request below uses that value.
    /// </summary>
    private void Awake()
    {
        apiConfig = Resources.Load<ApiConfig>("ApiConfig");

        if (apiConfig == null)
        {
            Debug.LogError("ApiConfig not found in Resources");
            return;
        }

        m_BaseUrl = apiConfig.baseUrl;

        Debug.Log($"Base URL set to: {m_BaseUrl}");
    }

    public GameObject m_ExeLocationPanel;
    /// <summary>
    /// Handle to the browser started by CheckLocationEXE; KillChrome uses its Id to end the process
    /// tree and then sets it to null.
    /// </summary>
    private Process chromeProcess;
    private void Start()
    {
        // LocationChecked is set right after Chrome launches, before the server confirms anything,
        // so the check runs once per stored prefs; PlayerPrefs.DeleteAll on logout makes it run
        // again.
        if (isExeBuild && PlayerPrefs.GetInt("LocationChecked", 0) == 0)
        {
            m_ExeLocationPanel.SetActive(true);
            CheckLocationEXE();
            PlayerPrefs.SetInt("LocationChecked", 1);
            PlayerPrefs.Save();
        }
        UserName.text = "SELSAVIO" + PlayerPrefs.GetString("Username");
        // Online, the balance arrives asynchronously and is shown with two decimals, e.g. 125.5
        // becomes 125.50; offline, the balance last cached by GetUserPointsBalance is shown, or
        // 0.00 if none was cached.
        if (NetworkConnectivity.Instance.IsInternetAvailable())
        {
            GetUserBalance(balance =>
            {
                UserBalance.text = balance.ToString("F2");
            });
        }
        else
        {
            float storedBalance = PlayerPrefs.GetFloat("NoInternetUserBalance", 0f);
            UserBalance.text = storedBalance.ToString("F2");
            UnityEngine.Debug.Log(".........Using NoInternetUserBalance: " + storedBalance.ToString());
        }

        // FirstTimeMainMenu defaults to 1, so the pulse runs on the first menu visit only; later
        // visits show the indicator steady until a logout deletes the key.
        if (PlayerPrefs.GetInt("FirstTimeMainMenu", 1) == 1)
        {
            CheckAuthAnim();
            PlayerPrefs.SetInt("FirstTimeMainMenu", 0);
            PlayerPrefs.Save();
        }
        else
        {
            DisableAuthAnim();
        }
        pointsManager.GetReceivablesAndGetTransferables();

        PointTransferPanel.SetActive(false);
        SettingsPanel.SetActive(false);
        // Make sure default sprites are set initially
        ReceiveButton.onClick.AddListener(() => ChangeSprite(ReceiveImage, ReceiveSprite));
        ReceivablesRejectButton.onClick.AddListener(() => ChangeSprite(ReceivablesRejectImage, ReceivablesRejectSprite));
        TransferableRejectButton.onClick.AddListener(() => ChangeSprite(TransferableRejectImage, TransferableRejectSprite));
        // Logout and point transfer are coroutines because they wait on timers or web requests;
        // the other buttons only swap sprites.
        LogoutButton.onClick.AddListener(() => StartCoroutine(HandleLogout()));
        RefreshButton.onClick.AddListener(() => ChangeSprite(RefreshImage, RefreshSprite));
        PointTransferButton.onClick.AddListener(() => StartCoroutine(HandlePointTransfer()));

        // Add listener for Transfer Points button with animation
        TransferPointsButton.onClick.AddListener(() => StartCoroutine(HandleTransferPoints()));

        // Add listener for Close Transfer Points button with animation
        CloseTransferPointsButton.onClick.AddListener(() => StartCoroutine(HandleCloseTransferPoints()));

        // Initialize panel as hidden
        PointTransferPanel.SetActive(false);

        // Ensure initial state
        TransferUnclicked.SetActive(true);
        TransferClicked.SetActive(false);
        CloseTransferUnclicked.SetActive(true);
        CloseTransferClicked.SetActive(false);

        SettingsButton.onClick.AddListener(SettingButtonClicked);
        CloseSettingsButton.onClick.AddListener(CloseSettingsButtonClicked);

        pointsManager.ClearGetReceivablesAndGetTransferables();
        // Leaves every image on its default sprite, whatever the scene had assigned.
        ResetSprites();
        // Invoke calls the method by its string name 0.3 s later, so renaming
        // SetBottomMessageNoInternet breaks this call without a compile error.
        Invoke("SetBottomMessageNoInternet", 0.3f);
    }

    void Update()
    {
        // Check if the Escape key or any other key is pressed (for Android, this will map to the back button)
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Debug.Log("Back button pressed");
            // A back or Escape press takes the same logout path as LogoutButton.
            StartCoroutine(HandleLogout());
        }
    }

    /// <summary>
    /// Only a NoInternet value of 1 shows the could-not-connect text, and any other value shows OK;
    /// the flag is then reset to 0, so the message appears once each time the flag is raised.
    /// </summary>
    public void SetBottomMessageNoInternet()
    {
        int noInternet = PlayerPrefs.GetInt("NoInternet");
        Debug.LogError("PlayerPrefs NoInternet Value: " + noInternet);
        m_bottomMessageBoxTnternet.text = PlayerPrefs.GetInt("NoInternet") == 1 ? "Could Not Connect To Server" : "OK";
        PlayerPrefs.SetInt("NoInternet", 0);
    }
    /// <summary>
    /// Refreshes the label through the same request Start uses; a failed request shows 0.00.
    /// </summary>
    public void UpdateUserBalance()
    {
        GetUserBalance(balance =>
            {
                Debug.Log("User balance fetched: " + balance.ToString());
                UserBalance.text = balance.ToString("F2");
            });
    }
    /// <summary>
    /// UserId is read from PlayerPrefs, and the request runs as a coroutine on this MonoBehaviour,
    /// so the callback does not run if this object is destroyed first.
    /// </summary>
    public void GetUserBalance(Action<float> onBalanceReceived)
    {
        string userId = PlayerPrefs.GetString("UserId");
        StartCoroutine(GetUserPointsBalance(userId, onBalanceReceived));
    }
    public IEnumerator GetUserPointsBalance(string userId, System.Action<float> onBalanceReceived)
    {
        // An empty UserId still sends the request, with an empty id value.
        string url = m_BaseUrl + m_Balance + "?id=" + userId;
        using UnityWebRequest request = UnityWebRequest.Get(url);
        yield return request.SendWebRequest();
        if (request.result == UnityWebRequest.Result.Success)
        {
            JObject json = JObject.Parse(request.downloadHandler.text);
            // A missing or non-numeric balance field gives 0; both {"balance":42.5} and
            // {"balance":"42.5"} give 42.5.
            float balance = float.TryParse(json["balance"]?.ToString(), out float result) ? result : 0;
            Debug.Log("Balance: " + balance.ToString());
            // Only successful responses refresh the offline cache that Start reads when there is
            // no internet.
            PlayerPrefs.SetFloat("NoInternetUserBalance", balance);
            onBalanceReceived?.Invoke(balance);
        }
        else
        {
            Debug.LogError("Balance request error: " + request.error);
            // On failure the callback still runs, with 0, so the label shows 0.00 rather than the
            // cached value.
            onBalanceReceived?.Invoke(0);
        }
    }

    // Resets all images back to their default sprites
    private void ResetSprites()
    {
        ReceiveImage.sprite = DefaultReceiveSprite;
        ReceivablesRejectImage.sprite = DefaultReceivablesRejectSprite;
        TransferableRejectImage.sprite = DefaultTransferableRejectSprite;
        LogoutImage.sprite = DefaultLogoutSprite;
        RefreshImage.sprite = DefaultRefreshSprite;
        PointTransferImage.sprite = DefaultPointTransferSprite;
    }

    private void SettingButtonClicked()
    {
        SettingsPanel.SetActive(true);
    }

    private void CloseSettingsButtonClicked()
    {
        SettingsPanel.SetActive(false);
    }

    /// <summary>
    /// Loads the scene named in mainMenuScence; logout calls this after a successful server logout
    /// and also in the offline path.
    /// </summary>
    void LoadMenu()
    {
        SceneManager.LoadScene(mainMenuScence);
    }

    /// <summary>
    /// A game button calls this with the game's name, which is also its scene's name: it is
    /// stored as SelectedGame and the socket timer resubscribes for it before the scene loads.
    /// </summary>
    public void OpenGame(string gameName)
    {
        PlayerPrefs.SetString("SelectedGame", gameName);
        PlayerPrefs.Save();
        if (SocketTimer.Instance != null)
        {
            // Reconnecting makes the socket's OnConnected handler send timerData for the new
            // SelectedGame, so the name must be saved before this call.
            SocketTimer.Instance.EmitSocketTimerPayload();
        }
        SceneManager.LoadScene(gameName);
    }

    /// <summary>
    /// Destroys the persistent socket, dispatcher and device-check objects before any network step,
    /// so they are gone whatever the server answers. On a failed request or a missing UserId the
    /// coroutine ends without a scene change, and the Logout image keeps its pressed sprite.
    /// Offline, the scene changes but PlayerPrefs, including UserId, stays untouched.
    /// </summary>
    private IEnumerator HandleLogout()
    {
        Debug.LogError("Logging out...");
        if (SocketIOManager.Instance != null)
        {
            GameObject.Destroy(SocketIOManager.Instance.gameObject);
        }

        if (Dispatcher != null)
        {
            GameObject.Destroy(Dispatcher);
        }

        if (DeviceCheck.Instance != null)
        {
            GameObject.Destroy(DeviceCheck.Instance.gameObject);
        }

        pointsManager.ClearGetReceivablesAndGetTransferables();
        // The pressed sprite stays while the request is in flight; only the success path puts the
        // default back.
        LogoutImage.sprite = LogoutSprite;

        if (NetworkConnectivity.Instance.IsInternetAvailable())
        {

            print("Internet connection available. Proceeding with logout request.");
            string userId = PlayerPrefs.GetString("UserId", "");

            if (!string.IsNullOrEmpty(userId))
            {
                string url = m_BaseUrl + "/logout" + "?id=" + userId;

                UnityWebRequest request = UnityWebRequest.Get(url);
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.Success)
                {
                    Debug.Log("Logout request successful");
                    yield return new WaitForSeconds(delayTime);
                    LogoutImage.sprite = DefaultLogoutSprite;
                    // DeleteAll clears every key, including UserId, LocationChecked,
                    // FirstTimeMainMenu and the cached balance, so the next session gets the
                    // first-visit pulse and, in the desktop build, the location check again.
                    PlayerPrefs.DeleteAll();
                    LoadMenu();
                }
                else
                {
                    Debug.LogError("⚠️ Logout request failed: " + request.error);
                }
            }
            else
            {
                Debug.LogError("⚠️ No UserId found in PlayerPrefs for logout.");
            }
        }
        else
        {
            print("No internet connection. Proceeding with logout locally.");
            LoadMenu();
        }
    }

    // Changes the target image sprite when an option is selected
    private void ChangeSprite(Image targetImage, Sprite newSprite)
    {
        // Reset all images to default first
        ResetAllSprites();
        // Change the selected image sprite
        targetImage.sprite = newSprite;
    }

    // Resets all images to their default sprites
    private void ResetAllSprites()
    {
        ReceiveImage.sprite = DefaultReceiveSprite;
        ReceivablesRejectImage.sprite = DefaultReceivablesRejectSprite;
        TransferableRejectImage.sprite = DefaultTransferableRejectSprite;
        LogoutImage.sprite = DefaultLogoutSprite;
        RefreshImage.sprite = DefaultRefreshSprite;
        PointTransferImage.sprite = DefaultPointTransferSprite;
    }

    /// <summary>
    /// Flashes the pressed sprite for 0.2 s, restores the default and only then opens the transfer
    /// panel.
    /// </summary>
    private IEnumerator HandlePointTransfer()
    {
        ResetAllSprites();
        PointTransferImage.sprite = PointTransferSprite;
        yield return new WaitForSeconds(0.2f);
        PointTransferImage.sprite = DefaultPointTransferSprite;
        PointTransferPanel.SetActive(true);
    }

    /// <summary>
    /// The transfer starts only after the press animation, so with the default delayTime of 0.5 s
    /// the call happens half a second after the click.
    /// </summary>
    private IEnumerator HandleTransferPoints()
    {
        // Handle Transfer Points button sprite animation
        TransferUnclicked.SetActive(false);
        TransferClicked.SetActive(true);
        yield return new WaitForSeconds(delayTime);
        TransferClicked.SetActive(false);
        TransferUnclicked.SetActive(true);

        // Call the OnTransferClicked method from PointsTransfer script
        pointsTransfer.OnTransferClicked();
    }

    private IEnumerator HandleCloseTransferPoints()
    {
        UnityEngine.Debug.Log("Close Transfer Points button clicked");
        // Receivables and transferables are requested again as the panel closes, before the 0.1 s
        // close animation.
        pointsManager.GetReceivablesAndGetTransferables();
        // Handle Close Transfer Points button sprite animation
        CloseTransferUnclicked.SetActive(false);
        CloseTransferClicked.SetActive(true);
        yield return new WaitForSeconds(0.1f);
        CloseTransferClicked.SetActive(false);
        CloseTransferUnclicked.SetActive(true);

        // Close the panel
        PointTransferPanel.SetActive(false);
    }

    /// <summary>
    /// The desktop build skips the pulse, so CheckAuth keeps its scene alpha there.
    /// </summary>
    private void CheckAuthAnim()
    {

        if (isExeBuild)
        {
            return;
        }
        // DOFade will still animate from 1 → 0 → 1 automatically
        DOTweenModuleUI.DOFade(CheckAuth, 0f, 0.2f)
            .SetLoops(-1, LoopType.Yoyo); // Yoyo will reverse after each fade
    }

    private void DisableAuthAnim()
    {
        // Alpha is set to 1 before the tweens on CheckAuth are killed, so the indicator ends fully
        // visible and nothing fades it afterwards.
        CheckAuth.color = new Color(CheckAuth.color.r, CheckAuth.color.g, CheckAuth.color.b, 1f);
        CheckAuth.DOKill();
    }

    /// <summary>
    /// Scene that LoadMenu opens after logout.
    /// </summary>
    public string mainMenuScence;
    /// <summary>
    /// Destroyed on logout together with the socket and device-check singletons.
    /// </summary>
    public GameObject Dispatcher;

    /// <summary>
    /// Starts chrome.exe in a new maximized window with its own profile folder under the system
    /// temp directory, so it runs apart from the user's usual browser profile, then begins polling
    /// for the saved location.
    /// </summary>
    public void CheckLocationEXE()
    {
        UnityEngine.Debug.Log("Login success → Opening Chrome");

        // Create a separate temp folder for Unity's Chrome launch
        string unityChromeTemp = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "chrome_unity_temp");
        // Double quotes are stripped so the URL can be wrapped in quotes on the command line below
        // without breaking the argument.
        string redirectUrl = PlayerPrefs.GetString("RedirectUrl").Replace("\"", string.Empty);

        // Start Chrome and store the process
        chromeProcess = System.Diagnostics.Process.Start(
            "chrome.exe",
            $"--new-window --start-maximized --user-data-dir=\"{unityChromeTemp}\" \"{redirectUrl}\""
        );

        // Start coroutine that closes Chrome once the location is saved
        StartCoroutine(CloseChrome());
    }

    /// <summary>
    /// Waits 2.5 s, then polls location-status every 2 s. elapsed counts only the 2 s sleeps, not
    /// request time, so at most 20 polls run (at elapsed 0, 2, …, 38) and the real wait is 40 s
    /// plus request durations. Chrome is ended as soon as locationSaved is true, or after the limit
    /// in any case.
    /// </summary>
    private IEnumerator CloseChrome()
    {
        yield return new WaitForSeconds(2.5f);
        string userId = PlayerPrefs.GetString("UserId");
        string statusUrl = m_BaseUrl + "/location-status?userId=" + userId;
        const float maxWaitTime = 40f; // seconds
        float elapsed = 0f;

        while (elapsed < maxWaitTime)
        {
            using UnityWebRequest request = UnityWebRequest.Get(statusUrl);
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                JObject json = JObject.Parse(request.downloadHandler.text);
                // Only a JSON true counts; a missing or false field keeps the loop polling.
                bool locationSaved = json["locationSaved"]?.Value<bool>() == true;

                if (locationSaved)
                {
                    UnityEngine.Debug.Log("Location saved → Closing Chrome");
                    KillChrome();
                    yield break;
                }
            }
            else
            {
                UnityEngine.Debug.LogError("Location status check failed: " + request.error);
            }

            yield return new WaitForSeconds(2f); // poll every 2 sec
            elapsed += 2f;
        }

        UnityEngine.Debug.LogError("Timed out waiting for locationSaved. Closing Chrome anyway.");
        KillChrome();
    }

    /// <summary>
    /// taskkill with /T /F force-ends the launched process and its child processes, since Chrome
    /// runs several; the location panel is hidden 1.5 s later through Invoke whether or not the
    /// kill worked.
    /// </summary>
    private void KillChrome()
    {
        if (chromeProcess != null && !chromeProcess.HasExited)
        {
            try
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName = "taskkill",
                    Arguments = $"/PID {chromeProcess.Id} /T /F",
                    CreateNoWindow = true,
                    UseShellExecute = false
                });
                UnityEngine.Debug.Log($"Killed Chrome process PID: {chromeProcess.Id}");
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogError("❌ Failed to kill Chrome: " + e.Message);
            }
            // Cleared so a second call takes the already-exited branch.
            chromeProcess = null;
        }
        else
        {
            UnityEngine.Debug.Log("Chrome process already exited or was null");
        }
        Invoke("ResetLocationPanel", 1.5f);
    }

    private void ResetLocationPanel()
    {
        m_ExeLocationPanel.SetActive(false);
    }
}
