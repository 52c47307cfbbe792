using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;
using TMPro;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;
using System.Collections;
using SELSAVIO;


public class UserLoginManager : MonoBehaviour
{
    public IPLocationService ipLocationService;
    public string loginScreenName;
    /// <summary>
    /// Only redirectUrl is read through this type, and all other response fields come from the
    /// JObject.
    /// </summary>
    [Serializable]
    public class LoginResponse
    {
        public string redirectUrl;
    }

    public bool isExeBuild;  // Checkbox to toggle EXE mode
    [Header("Custom Keyboard Input Fields Android")]
    public TextMeshProUGUI usernameInput;   // Username/UserID input
    public TextMeshProUGUI passwordInput;   // Password input

    [Header("Exe Input Fields")]
    public bool isExe;
    public TMP_InputField exeUsernameInput;
    public TMP_InputField exePasswordInput;

    [Header("UI Elements")]
    public Button loginButton;             // Login button
    public Button closeButton;             // Close button
    [Header("Message Box")]
    public GameObject messageBox;          // Message box GameObject
    private CanvasGroup messageBoxCanvasGroup; // CanvasGroup for fading
    public TMP_Text messageText;           // Text inside the message box

    [Header("Sprites")]
    public Sprite StartSprite;             // Start button sprite
    public Sprite DefaultStartSprite;      // Default start button sprite
    public Image StartImage;               // Image component for Start button

    public GameObject ClosePanelIdle;      // Idle panel
    public GameObject ClosePanelClicked;   // Clicked panel

    [Header("Login URL")]
    private ApiConfig apiConfig;

    public string m_BaseUrl;

    [Header("Loading UI")]
    public GameObject loadingObject;             // Loading UI shown at startup
    public bool showLoading;

    [Header("Combined Input Fields")]
    public bool useCombined;
    public TMP_InputField combinedUsernameInput;   // Combined UserID input
    public TMP_InputField combinedPasswordInput;   // Combined Password input

    [Header("Final Text Preview")]
    public TextMeshProUGUI finalUsernamePreview;   // Final username display (above input fields)
    public TextMeshProUGUI finalPasswordPreview;   // Final password display (above input fields)
    public bool showPasswordPreview = false;       // Option to show actual password or masked

    // Flag to prevent infinite loops during synchronization
    public bool isUpdatingUsername = false;
    public bool isUpdatingPassword = false;

    [Header("Keyboard Manager Reference")]
    public KeyboardManager keyboardManagerRef;   // Assign in Inspector

    [Header("Contact Us")]
    public GameObject m_ContactUsPanel;

    public Button m_ContactUs, m_Submit, m_ContactClose;
    public GameObject m_ContactUsUnClicked, m_ContactUsClicked;

    public TMP_InputField m_FullName, m_MobileNo, m_Email, m_Message;
    public TextMeshProUGUI m_ResponseBox;

    public KeyboardManager m_passwordKeyboardManager;

    /// <summary>
    /// Both paths are appended to m_BaseUrl, which Awake sets from ApiConfig.
    /// </summary>
    private string m_Balance = "/getbalance";
    private string m_Login = "/login";
    /// <summary>
    /// This handle exists only when Start launched HandleLogout, and LoginRequest waits on it.
    /// </summary>
    private Coroutine m_Logout;

    private void Awake()
    {
        // Coroutines and web requests keep running while the window is not focused.
        Application.runInBackground = true;
        apiConfig = Resources.Load<ApiConfig>("ApiConfig");
        if (apiConfig == null)
        {
            Debug.LogError("ApiConfig not found in Resources");
            // Returning here keeps m_BaseUrl as set in the Inspector, so every request uses that
            // value.
            return;
        }
        m_BaseUrl = apiConfig.baseUrl;
        Debug.Log("Base URL set to: " + m_BaseUrl);
    }

    void Start()
    {
        if (showLoading)
        {
            ShowLoadingAndStartGame();
        }

        if (isExeBuild)
        {
            // The EXE build masks through InputType.Password on a Standard field. The dot masking
            // and the single line are applied before the label is forced to refresh.
            exePasswordInput.contentType = TMP_InputField.ContentType.Standard;
            exePasswordInput.inputType = TMP_InputField.InputType.Password; // optional
            exePasswordInput.asteriskChar = '•'; // dot-style masking
            exePasswordInput.richText = false; // important for proper masking display
            exePasswordInput.lineType = TMP_InputField.LineType.SingleLine;

            // ✅ This ensures the mask is refreshed immediately when field is empty
            exePasswordInput.ForceLabelUpdate();

            // A 10-digit limit matches the ^[0-9]{10}$ check in ValidateForm.
            m_MobileNo.contentType = TMP_InputField.ContentType.IntegerNumber;
            m_MobileNo.characterLimit = 10;
            m_MobileNo.onValueChanged.AddListener(ValidateMobileInput);

            // The Contact Us buttons get listeners only in the EXE build. Otherwise the panel and
            // its buttons are never wired here.
            m_ContactUsPanel.SetActive(false);

            m_ContactUs.onClick.AddListener(() =>
            {
                m_ContactUsClicked.SetActive(true);
                m_ContactUsUnClicked.SetActive(false);
                m_ContactUsPanel.SetActive(true);
            });

            m_ContactClose.onClick.AddListener(() =>
            {
                m_ContactUsClicked.SetActive(false);
                m_ContactUsUnClicked.SetActive(true);
                m_ContactUsPanel.SetActive(false);
                m_FullName.text = "";
                m_MobileNo.text = "";
                m_Email.text = "";
                m_Message.text = "";
            });



            m_Submit.onClick.AddListener(() =>
            {
                Debug.Log("Submit Contact Us Form");
                if (ValidateForm())
                {
                    m_ResponseBox.text = "Mail is not Sent please try again later.";
                }
            });
        }

        Application.targetFrameRate = 60;
        // Subscribe to button clicks
        loginButton.onClick.AddListener(OnLoginClicked);
        closeButton.onClick.AddListener(() => StartCoroutine(CloseGame()));

        // Get CanvasGroup for the message box
        if (messageBox != null)
        {
            // The message box must carry a CanvasGroup, because every show and hide in this class
            // works through its alpha.
            messageBoxCanvasGroup = messageBox.GetComponent<CanvasGroup>();
            messageBoxCanvasGroup.alpha = 0; // Initially hidden
        }

        // Start blinking effect for "Please now login"
        StartCoroutine(ShowInitialMessage());

        // Reset button states
        ResetSprites();

        PrintSavedGames();

        // ✅ Check for device mismatch flag first
        if (PlayerPrefs.HasKey("DeviceMismatchFlag") && PlayerPrefs.GetInt("DeviceMismatchFlag") == 1)
        {
            ShowMessage("EXPIRED");
            Debug.LogError("MESSGAE device mismatch detected");
        }
        else
        {
            Debug.LogError("No device mismatch detected, proceeding with logout if needed.");
            // On success HandleLogout calls PlayerPrefs.DeleteAll, which also wipes Latitude,
            // Longitude, TotalGames and DeviceMismatchFlag. That is why LoginRequest waits on this
            // handle before it writes new keys.
            m_Logout = StartCoroutine(HandleLogout());
        }
        if (isExe)
        {
            // This runs after the isExeBuild block above, so when both flags are set the password
            // field ends with ContentType.Password and a 15-character limit.
            SetupExeInputValidation();
        }
        //This is for Android and Exe
        if (useCombined)
        {
            SetupRealTimeSync();
            SetupPasswordMasking();
            SetupFinalPreview(); // ✅ INITIALIZE FINAL PREVIEW
        }
    }

    public void ResetContactClciked()
    {
        m_ContactUsClicked.SetActive(false);
        m_ContactUsUnClicked.SetActive(true);
    }
    private void ValidateMobileInput(string value)
    {
        // Remove any letters/special chars
        string filtered = "";
        foreach (char c in value)
        {
            if (char.IsDigit(c))
            {
                filtered += c;
            }
        }

        // Only update if filtered value is different
        if (value != filtered)
        {
            m_MobileNo.text = filtered;
        }
    }
    void Update()
    {
        // Keyboard shortcuts are handled only for the EXE input fields.
        if (!isExe) return;
        // ✅ Tab key to switch between fields
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            // Tab alternates between the two fields. With any other selection, or none, it moves
            // to username.
            var currentSelected = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
            if (currentSelected == exeUsernameInput.gameObject)
            {
                exePasswordInput.Select();
                exePasswordInput.ActivateInputField(); // 🔥 force focus & first letter selection
            }
            else if (currentSelected == exePasswordInput.gameObject)
            {
                exeUsernameInput.Select();
                exeUsernameInput.ActivateInputField(); // 🔥 force focus & first letter selection
            }
            else
            {
                // If nothing is selected, default to username
                exeUsernameInput.Select();
                exeUsernameInput.ActivateInputField(); // 🔥 force focus & first letter selection
            }
        }
        // ✅ Enter / NumpadEnter → trigger login button
        if (Input.GetKeyDown(KeyCode.Return) ||
            Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            OnLoginClicked();
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Debug.Log("Back button pressed");
            StartCoroutine(CloseGame());
        }
    }
    #region Exe Support
    private void SetupExeInputValidation()
    {
        if (exeUsernameInput != null)
        {
            exeUsernameInput.contentType = TMP_InputField.ContentType.IntegerNumber;
            exeUsernameInput.characterLimit = 8;
            exeUsernameInput.onValueChanged.AddListener(ValidateExeUsernameInput);
        }

        if (exePasswordInput != null)
        {
            exePasswordInput.contentType = TMP_InputField.ContentType.Password;
            exePasswordInput.characterLimit = 15;
            exePasswordInput.ForceLabelUpdate();
            exePasswordInput.onValueChanged.AddListener(ValidateExePasswordInput);
        }
    }
    private void ValidateExeUsernameInput(string input)
    {
        // Remove all non-digit characters
        string digitsOnly = System.Text.RegularExpressions.Regex.Replace(input, @"[^0-9]", "");
        // Limit to exactly 8 digits
        if (digitsOnly.Length > 8)
        {
            digitsOnly = digitsOnly.Substring(0, 8);
        }
        // Assigning text raises onValueChanged again. The second call finds the text already
        // cleaned and stops, so it runs one extra pass, not a loop.
        if (exeUsernameInput.text != digitsOnly)
        {
            exeUsernameInput.text = digitsOnly;
            // Ensure caret moves to the end
            exeUsernameInput.caretPosition = digitsOnly.Length;
        }
    }
    private void ValidateExePasswordInput(string input)
    {
        // Trimming re-enters this handler once with 15 characters, which then passes unchanged.
        if (input.Length > 15)
        {
            string trimmedInput = input.Substring(0, 15);
            exePasswordInput.text = trimmedInput;
            exePasswordInput.caretPosition = trimmedInput.Length;
        }
    }
    #endregion

    /// <summary>
    /// This needs a UserId saved by a successful login. Without one, no request is made.
    /// </summary>
    public void SetUserData()
    {
        string userId = PlayerPrefs.GetString("UserId");
        if (!string.IsNullOrEmpty(userId))
        {
            StartCoroutine(GetBalance(userId));
        }
        else
        {
            Debug.LogError("User ID is not set in PlayerPrefs.");
        }
    }
    public void RefreshTextBoxexs()
    {
        usernameInput.text = "";
        passwordInput.text = "";
        messageText.text = "";
    }
    void ValidateUsernameInput(string input)
    {
        // Remove non-digits
        string cleaned = System.Text.RegularExpressions.Regex.Replace(input, @"[^0-9]", "");

        // Enforce exactly 8 digits
        if (cleaned.Length > 8)
        {
            cleaned = cleaned.Substring(0, 8);
        }

        if (usernameInput.text != cleaned)
        {
            usernameInput.text = cleaned;
        }
    }

    public void ShowLoadingAndStartGame()
    {
        StartCoroutine(ShowLoadingAndStartGameCoroutine());
    }

    private IEnumerator ShowLoadingAndStartGameCoroutine()
    {
        if (loadingObject != null)
        {
            loadingObject.SetActive(true); // Show loading UI
        }
        yield return new WaitForSeconds(1f); // Adjust delay as needed
        if (loadingObject != null)
        {
            loadingObject.SetActive(false); // Hide loading UI
        }
    }

    private void OnPasswordChanged(string input)
    {
        if (input.Length > 15)
        {
            passwordInput.text = input.Substring(0, 15);
        }
    }

    private void OnLoginClicked()
    {
        if (NetworkConnectivity.Instance.IsInternetAvailable())
        {
            string id = "";
            string password = "";

            if (isExe)
            {
                id = exeUsernameInput.text;
                password = exePasswordInput.text;
            }
            else
            {
                //This Is For Android Also
                if (useCombined)
                {
                    // Login using combined final input fields
                    id = usernameInput.text.Trim();

                    // Get actual combined password - check both combined input and keyboard manager
                    if (useCombined && combinedPasswordInput != null)
                    {
                        password = combinedPasswordInput.text.Trim();
                    }
                    else if (m_passwordKeyboardManager != null && m_passwordKeyboardManager.isPassword)
                    {
                        password = m_passwordKeyboardManager.GetActualText().Trim();
                    }
                    else
                    {
                        password = passwordInput.text.Trim();
                    }

                    Debug.LogError($"Login using combined fields - Username: {id}, Password Length: {password.Length}");
                }
                else
                {
                    id = usernameInput.text.Trim();

                    password = "";

                    if (m_passwordKeyboardManager != null && m_passwordKeyboardManager.isPassword)
                    {
                        password = m_passwordKeyboardManager.GetActualText().Trim();
                    }
                    else
                    {
                        password = passwordInput.text.Trim();
                    }
                }
            }


            print("Login Username: " + id);
            print("Login Password Length: " + password.Length);

            // The checks run in this order. No id and no password asks for the id. An id with no
            // password asks for the password. Any id shorter than 8 characters asks for the id
            // again, including when only a password was typed.
            if (String.IsNullOrEmpty(id) && String.IsNullOrEmpty(password))
            {
                ShowMessage($"Please Enter Ten Digit Login ID");
                return;
            }

            else if (!String.IsNullOrEmpty(id) && String.IsNullOrEmpty(password))
            {
                ShowMessage($"Please Enter correct Password");
                return;
            }
            else if (id.Length < 8)
            {
                ShowMessage($"Please Enter Ten Digit Login ID");
                return;
            }

            StartCoroutine(LoginRequest(id, password));
        }
        else
        {
            Debug.Log("No internet connection.");
            ShowMessage($"Could Not Connect To Server");
        }

    }

    private IEnumerator LoginRequest(string username, string password)
    {
        StartImage.sprite = StartSprite; // Change start button sprite
        // When the device mismatch branch in Start skipped the logout, m_Logout is null and this
        // yield only waits one frame.
        yield return m_Logout; // A startup logout still pending clears PlayerPrefs before this login saves them


        string DeviceId = SystemInfo.deviceUniqueIdentifier;
        string deviceType = GetUserDevice(); // This function detects the platform
        float latitude = PlayerPrefs.GetFloat("Latitude");
        float longitude = PlayerPrefs.GetFloat("Longitude");
        // The server id is the fixed prefix plus the typed digits, so "12345678" is sent as
        // "SELSAVIO12345678". PlayerPrefs.GetFloat returns 0 for a missing key, so the coordinates
        // are 0 when none were stored.
        var data = new { id = "SELSAVIO" + username, password = password, deviceId = DeviceId, deviceType = deviceType, latitude = latitude, longitude = longitude };
        string jsonData = JsonConvert.SerializeObject(data);

        Debug.LogError("Login Request Id: " + data.id);

        string url = m_BaseUrl + m_Login;
        using UnityWebRequest request = new UnityWebRequest(url, "POST");
        byte[] jsonToSend = System.Text.Encoding.UTF8.GetBytes(jsonData);
        request.uploadHandler = new UploadHandlerRaw(jsonToSend);
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json");

        yield return request.SendWebRequest();
        if (request.result == UnityWebRequest.Result.Success)
        {
            // The body is parsed twice. JsonUtility fills only redirectUrl, and the JObject below
            // supplies every other field.
            LoginResponse loginResponse = JsonUtility.FromJson<LoginResponse>(request.downloadHandler.text);
            JObject responseJson = JObject.Parse(request.downloadHandler.text);
            // A missing "success" or any value other than true goes to the failure branch.
            if (responseJson["success"]?.Value<bool>() == true)
            {
                string userId = responseJson["_id"]?.ToString();
                string adminId = responseJson["adminId"]?.ToString();
                PlayerPrefs.SetString("UserId", userId);

                PlayerPrefs.SetString("AdminId", adminId);
                // Any stored password is removed on every successful login.
                PlayerPrefs.DeleteKey("Password");
                PlayerPrefs.SetString("Username", username);


                //from here game list

                JArray games = (JArray)responseJson["games"];
                Debug.Log("....Games Array: " + games?.ToString());
                if (games != null)
                {
                    // TotalGames holds the array count, which PrintSavedGames uses as its loop
                    // bound on the next start.
                    PlayerPrefs.SetInt("TotalGames", games.Count); // Store the count of games
                    int availableGames = 0; // Track how many are actually available
                    for (int i = 0; i < games.Count; i++)
                    {
                        JToken game = games[i];
                        // SaveGameData keys by the server's gameIndex, and a missing index becomes
                        // -1. The name below is also stored by array position i, so the two
                        // numberings can differ.
                        int gameIndex = game["gameIndex"]?.Value<int>() ?? -1;
                        string gameName = game["gameName"]?.ToString() ?? "Unknown";
                        string gameId = game["gameId"]?.ToString() ?? "N/A";
                        // Save according to the actual index from server
                        GameDataManager.SaveGameData(gameName, gameIndex, gameId);
                        // Also save the name with dynamic index for easier lookup
                        PlayerPrefs.SetString($"Game_{i}_Name", gameName);

                        Debug.Log($"✅ Saved Game: {gameName}, Index: {gameIndex}, ID: {gameId}");
                        availableGames++;
                    }
                    Debug.Log("....Total Games Available: " + availableGames);
                }
                //Till Here
                PlayerPrefs.SetString("RedirectUrl", loginResponse.redirectUrl);
                PlayerPrefs.Save();

                Debug.Log("✅ Login successful.");

                // ✅ Clear device mismatch flag on successful login
                PlayerPrefs.SetInt("DeviceMismatchFlag", 0);
                PlayerPrefs.Save();


                StartGame();
                StartCoroutine(GetBalance(userId));

            }
            else
            {
                ResetSprites();
                string message = responseJson["message"]?.ToString();

                if (message == "User Already Login?")
                {
                    ShowMessage("User Already Login");
                }
                else
                {
                    ShowMessage(message ?? "Login failed. Try again.");
                }
            }
        }
        else
        {
            ShowMessage("Check UserId and Password");
            ResetSprites();
            Debug.LogError("Request error: " + request.error);
        }
    }
    // ---------------- Device Detection ----------------
    string GetUserDevice()
    {
        return "Exe";
    }

    private IEnumerator HandleLogout()
    {

        Debug.Log("Logging out...");
        string userId = PlayerPrefs.GetString("UserId", "");
        if (!string.IsNullOrEmpty(userId))
        {
            string url = m_BaseUrl + "/logout?id=" + userId;
            using UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                Debug.Log("Logout request successful");
                PlayerPrefs.DeleteAll();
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
    public void PrintSavedGames()
    {
        // TotalGames defaults to 0, so nothing is printed before a login or after a logout has
        // cleared PlayerPrefs.
        int totalGames = PlayerPrefs.GetInt("TotalGames", 0);
        for (int i = 0; i < totalGames; i++)
        {
            int gameIndex = PlayerPrefs.GetInt($"Game_{i}_Index", -1);
            string gameName = PlayerPrefs.GetString($"Game_{i}_Name", "Unknown");
            string gameId = PlayerPrefs.GetString($"Game_{i}_Id", "N/A");
            Debug.Log($"Stored Game {i}: Index = {gameIndex}, Name = {gameName}, ID = {gameId}");
        }
    }

    //This Is for to print only
    public void GetUserBalance(string userId)
    {
        StartCoroutine(GetBalance(userId));
    }
    public IEnumerator GetBalance(string userId)
    {
        string url = m_BaseUrl + m_Balance + "?id=" + userId;
        using UnityWebRequest request = UnityWebRequest.Get(url);
        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            JObject responseJson = JObject.Parse(request.downloadHandler.text);
            // A response without "balance" logs "0".
            string balance = responseJson["balance"]?.ToString() ?? "0";
            Debug.Log("Balance: " + balance);
        }
        else
        {
            Debug.LogError("Balance request error: " + request.error);
        }
    }

    private void ShowMessage(string message)
    {
        if (messageText != null)
        {
            messageText.text = message;
        }

        if (messageBoxCanvasGroup != null)
        {
            StartCoroutine(FadeMessageBox());
        }
    }

    private IEnumerator ShowInitialMessage()
    {
        messageText.text = "Please Now Login";

        // Five cycles of 0.2 s on and 0.2 s off take 2 s and leave the box visible with the
        // prompt.
        for (int i = 0; i < 5; i++) // Blink five times
        {
            messageBoxCanvasGroup.alpha = 1; // Show
            yield return new WaitForSeconds(0.2f); // Visible for 0.2 seconds
            messageBoxCanvasGroup.alpha = 0; // Hide
            yield return new WaitForSeconds(0.2f); // Hidden for 0.2 seconds
            if (i == 4)
            {
                messageBoxCanvasGroup.alpha = 1; // Final show state
            }
        }
    }

    /// <summary>
    /// The blink lasts 2 s and ends at alpha 1, so the message set by ShowMessage stays on screen.
    /// </summary>
    private IEnumerator FadeMessageBox()
    {
        for (int i = 0; i < 5; i++) // Blink five times
        {
            messageBoxCanvasGroup.alpha = 1; // Show
            yield return new WaitForSeconds(0.2f); // Visible for 0.2 seconds
            messageBoxCanvasGroup.alpha = 0; // Hide
            yield return new WaitForSeconds(0.2f); // Hidden for 0.2 seconds
            if (i == 4)
            {
                messageBoxCanvasGroup.alpha = 1; // Final show state
            }
        }
    }

    public void ResetSprites()
    {
        // Reset buttons to default sprite
        StartImage.sprite = DefaultStartSprite;
    }
    public void StartGame()
    {
        StartCoroutine(StartGameCoroutine());
    }
    private IEnumerator StartGameCoroutine()
    {
        StartImage.sprite = StartSprite; // Change start button sprite
        // The half-second delay lets the pressed sprite render before the scene switch.
        yield return new WaitForSeconds(0.5f); // Optional delay for visual effect

        // ✅ Direct scene load
        SceneManager.LoadScene(loginScreenName);
    }
    private IEnumerator CloseGame()
    {
        ClosePanelIdle.SetActive(false);
        ClosePanelClicked.SetActive(true);
        // Application.Quit is ignored in the Editor. There only the panel swap is visible.
        yield return new WaitForSeconds(0.5f); // Delay before quitting

        ClosePanelClicked.SetActive(false);
        ClosePanelIdle.SetActive(true);
        Application.Quit(); // Quit the game
    }

    public void OnUsernameKeyboardClicked()
    {
        if (useCombined && combinedUsernameInput != null && usernameInput != null)
        {
            // Sync the username text to combined field
            string currentText = usernameInput.text;
            // Assigning text to the combined field raises its onValueChanged.
            // OnCombinedUsernameChanged then writes the value back and refreshes the preview.
            combinedUsernameInput.text = currentText;
            combinedUsernameInput.ForceLabelUpdate();
            Debug.Log($"Synced username text: {currentText}");
        }
    }

    public void OnPasswordKeyboardClicked()
    {
        if (useCombined && combinedPasswordInput != null && passwordInput != null)
        {
            // Get actual password from keyboard manager if available
            string currentPassword = "";
            if (m_passwordKeyboardManager != null && m_passwordKeyboardManager.isPassword)
            {
                currentPassword = m_passwordKeyboardManager.GetActualText();
            }
            else
            {
                currentPassword = passwordInput.text;
            }

            // Sync the actual password text to combined field
            combinedPasswordInput.text = currentPassword;
            combinedPasswordInput.ForceLabelUpdate();
            Debug.Log($"Synced password text length: {currentPassword.Length}");
        }
    }

    private void SetupPasswordMasking()
    {
        // Configure the combined password input to show asterisks
        if (combinedPasswordInput != null)
        {
            // Set input field type to password
            combinedPasswordInput.contentType = TMP_InputField.ContentType.Password;

            // Set the character that will be shown for each typed character
            combinedPasswordInput.asteriskChar = '.'; // You can change this to '*' if you prefer

            // Force update to apply changes
            combinedPasswordInput.ForceLabelUpdate();

            Debug.Log("Combined password input field set to password mode with asterisks");
        }
    }
    private void SetupRealTimeSync()
    {
        // Add listeners for real-time synchronization
        if (combinedUsernameInput != null && usernameInput != null)
        {
            combinedUsernameInput.onValueChanged.AddListener(OnCombinedUsernameChanged);
        }

        if (combinedPasswordInput != null && passwordInput != null)
        {
            combinedPasswordInput.onValueChanged.AddListener(OnCombinedPasswordChanged);
        }
    }
    // Method to manually sync all fields (can be called from keyboard button clicks)
    public void SyncToCombined()
    {
        if (!useCombined)
        {
            return;
        }

        // Sync username
        if (usernameInput != null && combinedUsernameInput != null && !isUpdatingUsername)
        {
            isUpdatingUsername = true;
            // SetTextWithoutNotify raises no change event. The flag also blocks the OnCombined
            // handlers for the duration.
            combinedUsernameInput.SetTextWithoutNotify(usernameInput.text);
            isUpdatingUsername = false;
        }

        // Sync password - get actual text from keyboard manager if available
        if (passwordInput != null && combinedPasswordInput != null && !isUpdatingPassword)
        {
            isUpdatingPassword = true;

            // Get the actual password text from keyboard manager if it exists, otherwise from passwordInput
            string actualPassword = "";
            if (m_passwordKeyboardManager != null && m_passwordKeyboardManager.isPassword)
            {
                actualPassword = m_passwordKeyboardManager.GetActualText();
            }
            else
            {
                actualPassword = passwordInput.text;
            }

            combinedPasswordInput.SetTextWithoutNotify(actualPassword);
            isUpdatingPassword = false;
        }
    }
    // Helper method to get combined text values
    public string GetActualPasswordText()
    {
        // Return the password from combined input if useCombined is true, otherwise from password input
        if (useCombined && combinedPasswordInput != null)
        {
            return combinedPasswordInput.text;
        }
        else if (m_passwordKeyboardManager != null && m_passwordKeyboardManager.isPassword)
        {
            return m_passwordKeyboardManager.GetActualText();
        }
        else
        {
            return passwordInput != null ? passwordInput.text : "";
        }
    }

    // FINAL PREVIEW DISPLAY METHODS
    private void SetupFinalPreview()
    {
        // Initialize the preview fields
        if (finalUsernamePreview != null)
        {
            finalUsernamePreview.text = "";
            Debug.Log("Final username preview field initialized");
        }

        if (finalPasswordPreview != null)
        {
            finalPasswordPreview.text = "";
            Debug.Log("Final password preview field initialized");
        }
    }

    private void OnCombinedUsernameChanged(string newValue)
    {
        // While the flag is set, a change this class caused itself is ignored, so the combined
        // field and usernameInput do not keep writing to each other.
        if (isUpdatingUsername) return;

        isUpdatingUsername = true;

        // Update the main username input
        if (usernameInput != null)
        {
            usernameInput.text = newValue;
        }

        // Update the final preview above the input fields
        UpdateFinalUsernamePreview(newValue);

        // Validate username length
        ValidateUsernameInput(newValue);

        isUpdatingUsername = false;

        Debug.Log($"Username synced: {newValue}");
    }

    private void OnCombinedPasswordChanged(string newValue)
    {
        // This is the same re-entry guard as for the username, held for the whole update including
        // the trim below.
        if (isUpdatingPassword) return;

        isUpdatingPassword = true;

        // Update the main password input
        if (passwordInput != null)
        {
            passwordInput.text = newValue;
        }

        // Update the final preview above the input fields
        UpdateFinalPasswordPreview(newValue);

        // Also update the actual password text in keyboard manager for consistency
        if (m_passwordKeyboardManager != null && m_passwordKeyboardManager.isPassword)
        {
            // The keyboard manager's actual text is kept equal to the combined field, so every
            // password source read at login agrees.
            m_passwordKeyboardManager.SetActualText(newValue);
        }

        // Validate password length
        if (newValue.Length > 15)
        {
            string trimmedPassword = newValue.Substring(0, 15);

            // Update both fields with trimmed password
            combinedPasswordInput.SetTextWithoutNotify(trimmedPassword);
            passwordInput.text = trimmedPassword;

            // Update final preview with trimmed password
            UpdateFinalPasswordPreview(trimmedPassword);

            // Update keyboard manager if it exists
            if (m_passwordKeyboardManager != null)
            {
                m_passwordKeyboardManager.SetActualText(trimmedPassword);
            }
        }

        isUpdatingPassword = false;

        Debug.Log($"Password synced (length: {newValue.Length})");
    }

    // Update final username preview (above input fields)
    private void UpdateFinalUsernamePreview(string username)
    {
        if (finalUsernamePreview != null)
        {
            finalUsernamePreview.text = username;
            finalUsernamePreview.ForceMeshUpdate(); // Ensure text renders immediately
            Debug.Log($"Final username preview updated: {username}");
        }
    }

    // Update final password preview (above input fields)
    private void UpdateFinalPasswordPreview(string password)
    {
        if (finalPasswordPreview != null)
        {
            if (showPasswordPreview)
            {
                print("ppppppppppppppppp11111111111111111111");
                finalPasswordPreview.text = password;
            }
            else
            {
                print("ppppppppppppppppp2222222222222222222");
                // The mask has one '.' per character, so "abc1" shows as "....".
                finalPasswordPreview.text = new string('.', password.Length);
            }
            finalPasswordPreview.ForceMeshUpdate(); // Ensure text renders immediately
            Debug.Log($"Final password preview updated (length: {password.Length})");
        }
    }

    // Method to manually sync all to final preview (can be called from button clicks)
    public void SyncToFinalPreview()
    {
        if (!useCombined) return;

        // Get current username
        string currentUsername = "";
        // usernameInput takes precedence. The combined field is read only when usernameInput is
        // unassigned.
        if (usernameInput != null)
        {
            currentUsername = usernameInput.text;
        }
        else if (combinedUsernameInput != null)
        {
            currentUsername = combinedUsernameInput.text;
        }

        // Get current password
        string currentPassword = GetActualPasswordText();

        // Update both previews
        UpdateFinalUsernamePreview(currentUsername);
        UpdateFinalPasswordPreview(currentPassword);
    }

    // Method to toggle password preview visibility (show/hide password)
    public void TogglePasswordPreviewVisibility()
    {
        // The preview is redrawn at once from the current password so the new setting shows
        // immediately.
        showPasswordPreview = !showPasswordPreview;

        // Update current password preview with new visibility setting
        UpdateFinalPasswordPreview(GetActualPasswordText());

        Debug.Log($"Password preview visibility toggled: {(showPasswordPreview ? "Visible" : "Hidden")}");
    }

    // Optional: Method to get the final values (for validation or other purposes)
    public string GetFinalUsernamePreview()
    {
        return finalUsernamePreview != null ? finalUsernamePreview.text : "";
    }

    public string GetFinalPasswordPreview()
    {
        if (finalPasswordPreview != null)
        {
            // If showing actual password is enabled, return the actual password
            // Otherwise return the actual password anyway (since we need it for login)
            if (showPasswordPreview)
            {
                return finalPasswordPreview.text;
            }
            else
            {
                return GetActualPasswordText(); // Return actual password for login
            }
        }
        return "";
    }

    // Contact Us Portion : 
    public bool ValidateForm()
    {
        // The response box is cleared first, so an earlier error does not stay after a valid
        // submit.
        m_ResponseBox.text = ""; // reset response

        // Name validation
        if (string.IsNullOrWhiteSpace(m_FullName.text))
        {
            ShowError("Please provide Full Name.");
            return false;
        }
        // Only letters and spaces are allowed, with at least three of them: "Al" fails and "Al B"
        // passes.
        if (!Regex.IsMatch(m_FullName.text, @"^[a-zA-Z ]{3,}$"))
        {
            ShowError("Name must contain only letters and minimum 3 characters");
            return false;
        }

        // Mobile validation (10-digit number)
        if (m_MobileNo.text == "")
        {
            ShowError("Please provide valid Mobile Number.");
            return false;
        }
        if (!Regex.IsMatch(m_MobileNo.text, @"^[0-9]{10}$"))
        {
            ShowError("Please provide valid Mobile Number.");
            return false;
        }

        // Email validation
        if (m_Email.text == "")
        {
            ShowError("Please provide Email ID.");
            return false;
        }
        if (!Regex.IsMatch(m_Email.text, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
        {
            ShowError("Please provide valid Email ID.");
            return false;
        }

        // All validations passed
        return true;
    }

    void ShowError(string message)
    {
        m_ResponseBox.text = message;
        Debug.LogError(message);
    }
}
