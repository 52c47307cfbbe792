// Scene builder: Giant Jackpot.
using GiantJackPot;
using UnityEngine;
using UnityEngine.UI;

static partial class Program
{
    static void GiantJackpotScene()
    {
        // A later scene's NetworkConnectivity destroys itself; it persists from here when the game is
        // the first scene (started by name).
        Add<NetworkConnectivity>("NetworkConnectivity");
        ApiHandler api = Add<ApiHandler>("ApiHandler");
        Add<BetManager>("BetManager");
        Add<PlayerData>("PlayerData");
        Add<SoundManager>("SoundManager");
        Add<GameHistoryHandler>("GameHistoryHandler").m_HistoryBaseParent = Add<RectTransform>("History");

        UIManager ui = Add<UIManager>("UIManager");
        ui.mainMenuScence = "MainMenu";
        ui.RedPin = Add<Image>("RedPin", ui.transform).gameObject;
        ui.RedPin.SetActive(false); // shown only while the previous result's pin blinks
        ui.historyPrefab = Add<HistoryBase>("HistoryItem", Add<RectTransform>("Prefabs"));
        ui.m_BetButton = PlainButton("BetOk");
        ui.m_RebetButton = PlainButton("Rebet");
        ui.m_TakeButton = PlainButton("Take");
        Set(ui, "m_DoubleButton", PlainButton("Double"));
        Set(ui, "m_ClearButton", PlainButton("Clear"));
        Set(ui, "m_CloseButton", PlainButton("Close"));
        Set(ui, "CancelSpecificBet", PlainButton("Cancel"));

        // The numbers 0-9: BetManager reads each number from its name after "Bet".
        Transform board = Add<RectTransform>("Board");
        ui.m_BetableButtons = new Button[10];
        for (int i = 0; i < 10; i++) (ui.m_BetableButtons[i] = PlainButton("Bet" + i, board)).gameObject.AddComponent<BetAmount>();
        foreach (int chip in new[] { 1, 10, 100, 1000 }) Button("Chip" + chip, board, () => BetManager.Instance.SetCurrentBet(chip));

        SocketUIBinder binder = Add<SocketUIBinder>("SocketUIBinder");
        // SocketTimer's own countdown text, apart from UIManager's, which ApiHandler drives and freezes.
        binder.timerText = Add<TMPro.TextMeshProUGUI>("SocketTimerText");
        binder.apiHandlerGiantJackpot = api;
        PlayerHost.LeaveUnset(binder, "apiHandlerTarget", "apiHandlerRoulette", "apiHandlerTripleChance", "apiHandlerFunAB",
            "apiHandlerTitliSorat", "apiHandlerBingo", "apiHandlerJokerBonus");
    }
}
