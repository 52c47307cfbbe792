// Scene builder: Bingo.
using System.Collections.Generic;
using System.Linq;
using Bingo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

static partial class Program
{
    /// <summary>
    /// The six 5×5 cards, row by row: each holds 1-25, card k in the order (a·i mod 25) + 1 for
    /// a = 1, 2, 3, 4, 6, 7, so the cards' straight lines differ.
    /// </summary>
    static readonly int[] s_BingoCardSteps = { 1, 2, 3, 4, 6, 7 };

    static void BingoScene()
    {
        // A game scene also places a NetworkConnectivity, so it runs when started on its own; the
        // persistent one from Login keeps its place and this copy destroys itself.
        Add<NetworkConnectivity>("NetworkConnectivity");

        Bingo.ApiHandler api = Add<Bingo.ApiHandler>("ApiHandler");
        Add<BetManager>("BetManager");
        // PlayerData sits on the balance text inside the scene's UI, not on a root object, so it
        // is not kept across scenes.
        TextMeshProUGUI balance = Add<TextMeshProUGUI>("Balance", Add<RectTransform>("TopBar"));
        balance.gameObject.AddComponent<PlayerData>().m_Coins = balance;
        Add<Bingo.SoundManager>("SoundManager");

        // The six cards: one glow per number and card, named as WinNumberGlow names them.
        WinNumberGlow glow = Add<WinNumberGlow>("WinNumberGlow");
        MultiGridMatchGlowManager grids = Add<MultiGridMatchGlowManager>("MultiGridMatchGlowManager");
        var glows = new List<GameObject>();
        var tables = new List<GameObject>[6];
        for (int k = 0; k < 6; k++)
        {
            string numbers = string.Join(",", Enumerable.Range(0, 25).Select(i => s_BingoCardSteps[k] * i % 25 + 1));
            grids.gridStrings[k] = numbers;
            Set(glow, $"Table{k + 1}Values", numbers);
            Transform card = Add<RectTransform>($"Card{k + 1}");
            tables[k] = numbers.Split(',').Select(n => Add<Image>($"NumberGlow_{n}_G{k + 1}", card).gameObject).ToList();
            Set(glow, $"Table{k + 1}List", tables[k]);
            glows.AddRange(tables[k]);
        }

        // The bet spots: spot k holds the numbers 5k-4 to 5k, its label (BetId) is k, and its win
        // shows in box k.
        var spots = new BetAmount[5];
        var spotGlows = new GameObject[5];
        var boxes = new TextMeshProUGUI[5];
        for (int k = 1; k <= 5; k++)
        {
            BetAmount spot = Add<BetAmount>($"Spot{k}");
            spot.gameObject.AddComponent<Image>();
            spot.BetButton = spot.gameObject.AddComponent<Button>();
            spot.BetId = k;
            spot.HighlightIndex = k - 1;
            spot.BetValues = Enumerable.Range(5 * k - 4, 5).Select(n => (float)n).ToList();
            spot.BetHighligts = new List<Image> { Add<Image>("Highlight", spot.transform) };
            spot.totalBetPlaced = Add<TextMeshProUGUI>("Amount", spot.transform);
            spots[k - 1] = spot;
            spotGlows[k - 1] = Add<Image>("Glow", spot.transform).gameObject;
            boxes[k - 1] = Add<TextMeshProUGUI>($"Box{k}");
        }
        RedBoxes redBoxes = Add<RedBoxes>("RedBoxes");
        redBoxes.drawResultFields = boxes;

        // The draw: five spinners, each with its final number, and the sixth slot's normal and
        // joker symbols; the previous result beside them.
        NumberAnim anim = Add<NumberAnim>("NumberAnim");
        anim.Targets = new List<Image>();
        anim.finalNumbers = new List<GameObject>();
        anim.finalNumbersValues = new List<TextMeshProUGUI>();
        anim.prevResultNumbers = new List<GameObject>();
        for (int i = 1; i <= 5; i++)
        {
            Image slot = Add<Image>($"Slot{i}", anim.transform);
            TextMeshProUGUI number = Add<TextMeshProUGUI>("Number", slot.transform);
            anim.Targets.Add(slot);
            anim.finalNumbers.Add(number.gameObject);
            anim.finalNumbersValues.Add(number);
            anim.prevResultNumbers.Add(Add<TextMeshProUGUI>($"Prev{i}", anim.transform).gameObject);
        }
        anim.randomSprites = Enumerable.Range(1, 25).Select(n => new Sprite { name = $"Ball{n}" }).ToList();
        anim.Targets_Special = Add<Image>("Slot6", anim.transform);
        anim.finalNumber_Normal = Add<Image>("Normal", anim.Targets_Special.transform).gameObject;
        anim.finalNumber_Joker = Add<Image>("Joker", anim.Targets_Special.transform).gameObject;
        anim.randomSprites_Special = new List<Sprite> { new Sprite { name = "NormalSymbol" }, new Sprite { name = "JokerSymbol" } };
        anim.m_PrevNormalRes = Add<Image>("PrevNormal", anim.transform).gameObject;
        anim.m_PrevJokerRes = Add<Image>("PrevJoker", anim.transform).gameObject;
        anim.betAmounts = spots;

        UIManager ui = Add<UIManager>("UIManager");
        Set(ui, "m_CloseButton", BingoButton("CloseButton"));
        ui.m_TotalBetPlaced = Add<TextMeshProUGUI>("TotalBet");
        ui.m_TotalWinAmount = Add<TextMeshProUGUI>("TotalWin");
        ui.m_BottomMessageBox = Add<TextMeshProUGUI>("Message");
        ui.m_TakeButton = BingoButton("TakeButton");
        ui.m_BetButton = BingoButton("BetButton");
        ui.m_BigButton = BingoButton("BigButton");
        ui.m_SmallButton = BingoButton("SmallButton");
        ui.BetOkGlow = Add<Image>("Glow", ui.m_BetButton.transform).gameObject;
        ui.TakeGlow = Add<Image>("Glow", ui.m_TakeButton.transform).gameObject;
        ui.BigGlow = Add<Image>("Glow", ui.m_BigButton.transform).gameObject;
        ui.SmallGlow = Add<Image>("Glow", ui.m_SmallButton.transform).gameObject;
        ui.m_BetableButtons = spots.Select(s => s.BetButton).ToArray();
        ui.m_BetAmountGlow = spotGlows;
        ui.m_NumberGlow = glows.ToArray();
        ui.mainMenuScence = "MainMenu";

        // Big/Small: the card shows the chosen side on a win, the other on a loss.
        CardReveal reveal = Add<CardReveal>("CardReveal");
        reveal.smallButton = ui.m_SmallButton;
        reveal.bigButton = ui.m_BigButton;
        reveal.pressCountText = Add<TextMeshProUGUI>("PressCount", reveal.transform);
        reveal.cardImage = Add<Image>("Card", reveal.transform);
        reveal.backSprite = new Sprite { name = "CardBack" };
        reveal.smallCardSprites = new List<Sprite> { new Sprite { name = "SmallCard" } };
        reveal.bigCardSprites = new List<Sprite> { new Sprite { name = "BigCard" } };
        reveal.heartObjects = Enumerable.Range(1, 5).Select(i => Add<Image>($"Heart{i}", reveal.transform).gameObject).ToList();

        BingoTextAnimator title = Add<BingoTextAnimator>("BingoTextAnimator");
        Set(title, "bingoText", Add<TextMeshProUGUI>("Title", title.transform));

        SocketUIBinder binder = Add<SocketUIBinder>("SocketUIBinder");
        binder.timerText = Add<TextMeshProUGUI>("Timer");
        binder.apiHandlerBingo = api;
        PlayerHost.LeaveUnset(binder, "apiHandlerTarget", "apiHandlerRoulette", "apiHandlerTripleChance", "apiHandlerFunAB",
            "apiHandlerTitliSorat", "apiHandlerJokerBonus", "apiHandlerGiantJackpot");
    }

    /// <summary>A button whose listeners its scripts add.</summary>
    static Button BingoButton(string name) => Add<Image>(name).gameObject.AddComponent<Button>();
}
