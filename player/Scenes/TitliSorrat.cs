// Scene builder: Titli Sorrat.
using TMPro;
using TitliSorat;
using UnityEngine;
using UnityEngine.UI;

static partial class Program
{
    static readonly float[] s_TitliChips = { 1, 5, 10, 50, 100, 500, 1000, 5000 };

    static void TitliSorratScene()
    {
        ApiHandler api = Add<ApiHandler>("ApiHandler");
        UIManager ui = Add<UIManager>("UIManager");
        ui.mainMenuScence = "MainMenu";
        ui.m_TimerText = Add<TextMeshProUGUI>("m_TimerText", ui.transform);

        // The betting squares: Bet1 to Bet12, their number read from the name after "Bet".
        Transform board = Add<RectTransform>("Board");
        ui.m_BetableButtons = new Button[12];
        for (int i = 0; i < 12; i++)
        {
            Button square = Add<Image>("Bet" + (i + 1), board).gameObject.AddComponent<Button>();
            square.gameObject.AddComponent<BetAmount>();
            ui.m_BetableButtons[i] = square;
        }

        BetManager bets = Add<BetManager>("BetManager");
        foreach (float chip in s_TitliChips) Button("Chip" + chip, bets.transform, () => bets.SetCurrentBet(chip));

        // PlayerData sits on the balance text inside the scene's UI, so it goes with the scene.
        TextMeshProUGUI balance = Add<TextMeshProUGUI>("Balance", ui.transform);
        balance.gameObject.AddComponent<PlayerData>().m_Coins = balance;
        Add<SoundManager>("SoundManager");

        // The history strip's item is a prefab: it waits, inactive, outside the strip.
        GameHistoryHandler history = Add<GameHistoryHandler>("GameHistoryHandler");
        history.m_HistoryBaseParent = Add<RectTransform>("HistoryStrip", history.transform);
        Transform prefabs = Add<RectTransform>("Prefabs");
        prefabs.gameObject.SetActive(false);
        ui.historyPrefab = Add<Image>("HistoryItem", prefabs).gameObject.AddComponent<HistoryBase>();

        // The wheel: twelve slots, each with the CanvasGroup that the result's blink fades.
        SoratBetAnim wheel = Add<SoratBetAnim>("SoratBetAnim");
        wheel.items = new GameObject[12];
        for (int i = 0; i < 12; i++)
        {
            GameObject item = Add<Image>("Item" + (i + 1), wheel.transform).gameObject;
            item.AddComponent<CanvasGroup>();
            wheel.items[i] = item;
        }
        ui.soratBetAnim = wheel;

        FunTargetAnim centre = Add<FunTargetAnim>("FunTargetAnim");
        centre.CenterBallSprites = new Sprite[12];
        ui.FunTargetAnim = centre;

        Add<InfoPanel>("InfoPanel");
        // Kept from the Login scene when the game is reached from the menu (this copy then goes);
        // the game asks it whether it is online.
        Add<NetworkConnectivity>("NetworkConnectivity");

        SocketUIBinder binder = Add<SocketUIBinder>("SocketUIBinder");
        // SocketTimer's own countdown text, apart from UIManager's, which ApiHandler drives and freezes.
        binder.timerText = Add<TextMeshProUGUI>("SocketTimerText");
        binder.apiHandlerTitliSorat = api;
        PlayerHost.LeaveUnset(binder, "apiHandlerTarget", "apiHandlerRoulette", "apiHandlerTripleChance", "apiHandlerFunAB",
            "apiHandlerBingo", "apiHandlerJokerBonus", "apiHandlerGiantJackpot");
    }
}
