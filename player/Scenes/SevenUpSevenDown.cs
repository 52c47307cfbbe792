// Scene builder: 7 Up 7 Down.
using System.Linq;
using _7up7Down;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

static partial class Program
{
    // The chips, lowest first: UIManager.GetGlowCount lights 1, 2, 3, 4, 5 of them from 1, 5, 50,
    // 100, 500 coins and all from 1000 (the "Maximum Bet = 1000" of the bottom message).
    static readonly int[] s_SevenUpChips = { 1, 5, 50, 100, 500, 1000 };

    static void SevenUpSevenDownScene()
    {
        // Placed here too (the Login one stays and this one destroys itself), so the scene started
        // on its own still checks the connection.
        Add<NetworkConnectivity>("NetworkConnectivity");
        ApiHandler api = Add<ApiHandler>("ApiHandler");
        api.m_NoTouchObject = Add<Image>("NoTouch").gameObject;
        Add<BetManager>("BetManager");
        Add<SoundManager>("SoundManager");
        PlayerData data = Add<PlayerData>("PlayerData");
        data.m_Coins = Add<TextMeshProUGUI>("Balance", data.transform);
        Set(Add<SevenUpSevenDownSocketManager>("SevenUpSevenDownSocketManager"), "m_SocketUrl", ServerRoot);

        TitleAnim title = Add<TitleAnim>("Title");
        title.titleImage = title.gameObject.AddComponent<Image>();
        title.sprites = new Sprite[3];

        GameHistoryHandler history = Add<GameHistoryHandler>("GameHistoryHandler");
        history.m_HistoryBaseParent = Add<RectTransform>("History");
        history.m_HistoryPrefab = Add<Image>("HistoryItem", history.transform);

        UIManager ui = Add<UIManager>("UIManager");
        ui.isGameExe = true;
        ui.mainMenuScence = "MainMenu";
        ui.m_SocketTimerText = Add<TextMeshProUGUI>("Timer");
        ui.TimerGlowYellow = Add<Image>("TimerGlowYellow").gameObject;
        ui.TimerGlowRed = Add<Image>("TimerGlowRed").gameObject;
        ui.m_BottomMessageBox = Add<TextMeshProUGUI>("BottomMessage");
        ui.m_TotalBetPlaced = Add<TextMeshProUGUI>("TotalBet");
        ui.m_TotalWinAmount = Add<TextMeshProUGUI>("WinAmount");
        ui.m_PopUpMessageBox7up = Add<Image>("PopUp").gameObject;
        ui.m_PopUpMessageText7up = Add<TextMeshProUGUI>("PopUpText", ui.m_PopUpMessageBox7up.transform);
        // The timer glows and the game-over popup start hidden, as in the scene file.
        ui.TimerGlowYellow.SetActive(false);
        ui.TimerGlowRed.SetActive(false);
        ui.m_PopUpMessageBox7up.SetActive(false);

        Transform cards = Add<RectTransform>("HeaderCards");
        Set(ui, "m_ShowCard", Enumerable.Range(0, 3).Select(i => Add<Image>("Card" + i, cards)).ToArray());

        // The chips sit in the bet parent that the first chip click enlarges.
        ui.m_BetParent = Add<RectTransform>("Chips").gameObject;
        Button[] chips = s_SevenUpChips.Select(v =>
        {
            Image image = Add<Image>("Chip" + v, ui.m_BetParent.transform);
            image.gameObject.AddComponent<BetAmount>().betValue = v;
            return image.gameObject.AddComponent<Button>();
        }).ToArray();
        ui.m_DisplayBetButton = chips;
        ui.m_DisplayBetButtonImages = chips.Select(b => b.GetComponent<Image>()).ToArray();

        // The bottom side buttons place the staked bet; they close with the chips.
        ui.m_SevenUpButton = ui.m_Bottom7Up = Button("SevenUp", null, () => { });
        ui.m_SevenDownButton = ui.m_Bottom7Down = Button("SevenDown", null, () => { });
        ui.m_7UpGlowImage = Add<Image>("SevenUpGlow");
        ui.m_7DownGlowImage = Add<Image>("SevenDownGlow");
        ui.m_BetableButtons = chips.Concat(new[] { ui.m_SevenUpButton, ui.m_SevenDownButton }).ToArray();

        // The standard layout's amount options; the desktop layout keeps them hidden.
        ui.m_BetOptionsParent = Add<RectTransform>("BetOptions").gameObject;
        ui.m_Bottom7Up_Zoom = Button("SevenUpZoom", ui.m_BetOptionsParent.transform, () => { });
        ui.m_Bottom7Down_Zoom = Button("SevenDownZoom", ui.m_BetOptionsParent.transform, () => { });

        // The win-amount side buttons, raised and glowing after a win.
        ui.m_GameButtons = Add<RectTransform>("GameButtons").gameObject;
        ui.m_SevenUpButton_WithWinAmount = Button("SevenUpWin", ui.m_GameButtons.transform, () => { });
        ui.m_SevenDownButton_WithWinAmount = Button("SevenDownWin", ui.m_GameButtons.transform, () => { });
        ui.gameButtonImages = new[] { ui.m_SevenUpButton_WithWinAmount.GetComponent<Image>(), ui.m_SevenDownButton_WithWinAmount.GetComponent<Image>() };

        ui.m_TakeButton = Button("Take", null, () => { });
        ui.m_BetButton = Button("Bet", null, () => { });
        ui.m_RebetButton = Button("Rebet", null, () => { });
        ui.m_CloseButton = Button("Close", null, () => { });
        Set(ui, "m_DoubleButton", Button("Double", null, () => { }));
        Button clear = Button("Clear", null, () => { });
        Set(ui, "m_ClearButton", clear);
        Set(ui, "exeCancelBetImage", clear.GetComponent<Image>());
        Set(ui, "CancelSpecificBet", Button("Cancel", null, () => { }));
    }
}
