using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The on-screen keyboard's target text. With isPassword the real text is kept here and the
/// target shows one mask character per letter.
/// </summary>
public class KeyboardManager : MonoBehaviour
{
    public TextMeshProUGUI targetText;
    public bool isPassword;

    [Header("Themes")]
    public int currentTheme;
    public Sprite[] themeSprites;   // One key sprite per theme, in theme order
    public Image[] keyImages;

    private string m_ActualText = "";

    public string GetActualText()
    {
        return m_ActualText;
    }

    public void SetActualText(string text)
    {
        m_ActualText = text ?? "";
        if (targetText != null)
        {
            targetText.text = isPassword ? new string('.', m_ActualText.Length) : m_ActualText;
        }
    }

    /// <summary>
    /// Puts the current theme's sprite on every key. A theme index outside themeSprites is
    /// logged and leaves the keys as they are.
    /// </summary>
    public void InitKeyboard()
    {
        if (currentTheme < 0 || currentTheme >= themeSprites.Length)
        {
            Debug.LogWarning("KeyboardManager: no sprite for theme " + currentTheme);
            return;
        }

        foreach (Image key in keyImages)
        {
            if (key != null)
            {
                key.sprite = themeSprites[currentTheme];
            }
        }
    }
}
