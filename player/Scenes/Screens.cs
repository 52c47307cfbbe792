// Scene builders: Aviator, Video and Test.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

static partial class Program
{
    static void AviatorScene()
    {
        AvaitorClose aviator = Add<AvaitorClose>("AvaitorClose");
        aviator.m_LoadingSprites = new List<Sprite>();
        for (int i = 0; i < 4; i++) aviator.m_LoadingSprites.Add(new Sprite { name = "Loading" + i });
    }

    static void VideoScene()
    {
        Add<VideoTest>("VideoTest");
    }

    static void TestScene()
    {
        Add<TestClose>("TestClose");

        UIManager_Test glows = Add<UIManager_Test>("UIManager_Test");
        glows.glow7Up = Glow("7Up", glows.transform);
        glows.glow7Down = Glow("7Down", glows.transform);
        glows.glowTake = Glow("Take", glows.transform);
        Button("Start7UpGlow", glows.transform, glows.Start7UpGlow);
        Button("Stop7UpGlow", glows.transform, glows.Stop7UpGlow);
        Button("Start7DownGlow", glows.transform, glows.Start7DownGlow);
        Button("Stop7DownGlow", glows.transform, glows.Stop7DownGlow);
        Button("StartTakeGlow", glows.transform, glows.StartTakeGlow);
        Button("StopTakeGlow", glows.transform, glows.StopTakeGlow);

        // Three themes: one key sprite each, and one theme button each whose fifth child is its marker.
        KeyboardManager keyboard = Add<KeyboardManager>("KeyboardManager");
        // This array's length sets how many theme buttons the loop below makes.
        keyboard.themeSprites = new Sprite[3];
        keyboard.keyImages = new Image[4];
        ThemesChangerForTest themes = Add<ThemesChangerForTest>("ThemesChangerForTest");
        themes.keyboardManager = keyboard;
        for (int i = 0; i < keyboard.themeSprites.Length; i++)
        {
            // Each lambda needs its own copy. The for variable is shared, so capturing i would
            // make every button select theme 3.
            int theme = i;
            Transform button = Button("Theme" + i, themes.transform, () => themes.SelectTheme(theme)).transform;
            // Keep Selected fifth in this list, since each theme button's marker is its fifth
            // child.
            foreach (string part in new[] { "Background", "Preview", "Label", "Frame", "Selected" }) Add<Image>(part, button);
        }
    }

    /// <summary>
    /// The image and both sprites take the glow name: "7Up" gives an image named 7Up and sprites
    /// 7UpDefault and 7UpGlow.
    /// </summary>
    static UIManager_Test.GlowItem Glow(string name, Transform parent) => new UIManager_Test.GlowItem
    {
        name = name,
        targetImage = Add<Image>(name, parent),
        defaultSprite = new Sprite { name = name + "Default" },
        glowSprite = new Sprite { name = name + "Glow" },
    };
}
