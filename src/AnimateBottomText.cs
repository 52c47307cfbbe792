using UnityEngine;
using TMPro;
using DG.Tweening;

public class AnimateBottomText : MonoBehaviour
{
    public TextMeshProUGUI bottomText; // Assign in inspector, or will auto-find TMP component
    public float duration = 1f; // Time to change color

    void Start()
    {
        if (bottomText == null)
            bottomText = GetComponent<TextMeshProUGUI>();

        if (bottomText != null)
            LoopTextColor();
        else
            Debug.LogWarning("TextMeshProUGUI component not assigned or found.");
    }

    /// <summary>
    /// Yoyo fades back to the colour the text had at Start. Each half takes duration seconds, so a
    /// full cycle is 2 s by default.
    /// </summary>
    void LoopTextColor()
    {
         Color targetColor = new Color(0.035f, 1f, 0.831f); // #09FFD4

        bottomText
            .DOColor(targetColor, duration)
            .SetLoops(-1, LoopType.Yoyo) // Loop forever, yoyo back to original color
            .SetEase(Ease.InOutSine); // Smooth in and out effect
    }
}
