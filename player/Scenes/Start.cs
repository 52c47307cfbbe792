// Scene builders: Splash, Login and MainMenu.
using System.Collections.Generic;
using PimDeWitte.UnityMainThreadDispatcher;
using UnityEngine;
using UnityEngine.UI;

static partial class Program
{
    static readonly string[] s_Games = { "Titli Sorrat", "Bingo", "7 Up 7 Down", "Joker Bonus", "Giant Jackpot" };

    static void Splash()
    {
        Add<SplashScreen>("SplashScreen").loginScreenName = "Login";
        Add<ForceFullscreenResolution>("ForceFullscreenResolution");
    }

    static void Login()
    {
        UserLoginManager login = Add<UserLoginManager>("UserLoginManager");
        login.isExeBuild = true;
        login.isExe = true;
        login.loginScreenName = "MainMenu";
        login.messageBox = Add<CanvasGroup>("messageBox", login.transform).gameObject;

        LoginManager browser = Add<LoginManager>("LoginManager");
        // ApiConfig must be in Resources. Load returns null when it is absent, and reading baseUrl
        // then throws.
        Set(browser, "loginApiUrl", Resources.Load<ApiConfig>("ApiConfig").baseUrl + "/login");
        Button("BrowserLogin", null, browser.Login);
        Add<LocationManager>("LocationManager");

        Add<NetworkConnectivity>("NetworkConnectivity");
        SocketTimer timer = Add<SocketTimer>("SocketTimer");
        Set(timer, "m_SocketTimerUrl", ServerRoot);
        PlayerHost.LeaveUnset(timer, "apiHandlerTarget", "apiHandlerRoulette", "apiHandlerTripleChance", "apiHandlerFunAB",
            "apiHandlerTitliSorat", "apiHandlerBingo", "apiHandlerJokerBonus", "apiHandlerGiantJackpot");
        Add<UnityMainThreadDispatcher>("UnityMainThreadDispatcher");
        Add<InactivityDetector>("InactivityDetector");
        Add<DeviceCheck>("DeviceCheck");
        Add<SocketIOManager>("SocketIOManager");
    }

    static void MainMenu()
    {
        Add<NetworkConnectivity>("NetworkConnectivity");
        MainMenuManager menu = Add<MainMenuManager>("MainMenuManager");
        menu.isExeBuild = true;
        menu.mainMenuScence = "Login";
        // This only finds a dispatcher that is already loaded, such as the one Login adds. With
        // none, Dispatcher stays null.
        menu.Dispatcher = Object.FindObjectOfType<UnityMainThreadDispatcher>()?.gameObject;
        menu.pointsManager = Add<PointsManager>("PointsManager");
        // The row object PointsManager clones (kept inactive) carries both row components on one set of texts.
        RecieveData row = Add<RecieveData>("PointsRow", menu.pointsManager.transform);
        TransferData rowData = row.gameObject.AddComponent<TransferData>();
        row.usernameText = rowData.usernameText = Add<TMPro.TextMeshProUGUI>("Username", row.transform);
        row.amountText = rowData.amountText = Add<TMPro.TextMeshProUGUI>("Amount", row.transform);
        row.statusText = rowData.statusText = Add<TMPro.TextMeshProUGUI>("Status", row.transform);
        // PointsManager activates each clone, so only the template stays hidden. The template sits
        // under PointsManager itself, outside Receivables and Transferables, so clearing those
        // lists never destroys it.
        row.gameObject.SetActive(false);
        Set(menu.pointsManager, "m_RowPrefab", row.gameObject);
        Set(menu.pointsManager, "m_ReceivablesParent", Add<RectTransform>("Receivables", menu.pointsManager.transform));
        Set(menu.pointsManager, "m_TransferablesParent", Add<RectTransform>("Transferables", menu.pointsManager.transform));
        menu.pointsTransfer = Add<PointsTransfer>("PointsTransfer");
        Set(menu.pointsTransfer, "m_ReceiverIdInput", Add<Image>("ReceiverIdInput", menu.pointsTransfer.transform).gameObject.AddComponent<TMPro.TMP_InputField>());
        Set(menu.pointsTransfer, "m_AmountInput", Add<Image>("AmountInput", menu.pointsTransfer.transform).gameObject.AddComponent<TMPro.TMP_InputField>());
        ExeLocationPanelAnim locationPanel = Add<ExeLocationPanelAnim>("ExeLocationPanelAnim");
        locationPanel.loadingImages = new List<Image>();
        for (int i = 1; i <= 6; i++) locationPanel.loadingImages.Add(Add<Image>("LoadingImage" + i, locationPanel.transform));
        locationPanel.gameObject.SetActive(false);
        menu.m_ExeLocationPanel = locationPanel.gameObject;
        Add<AnimateBottomText>("AnimateBottomText");
        ButtonHighlight highlight = Add<ButtonHighlight>("ButtonHighlight");
        highlight.buttons = new Button[3];
        highlight.glows = new GameObject[3];
        // Object names drop the spaces ("7 Up 7 Down" becomes 7Up7Down), while OpenGame gets the
        // full name. Each lambda captures its own foreach value.
        foreach (string game in s_Games) Button(game.Replace(" ", ""), null, () => menu.OpenGame(game));
    }
}
