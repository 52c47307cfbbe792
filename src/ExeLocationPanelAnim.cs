/*
 * Moves a single highlight color across the assigned images in order, giving a looping loading
 * indicator. Enabling the object starts the loop coroutine, and disabling it stops that coroutine
 * and puts every image back to the default color.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class ExeLocationPanelAnim : MonoBehaviour
{
    public List<Image> loadingImages; // Assign your LoadingImage1 to LoadingImage6 here
    public float stepInterval = 0.3f; // Time between each light shift

    private Color defaultColor = new Color(109f / 255f, 116f / 255f, 156f / 255f);
    private Color highlightColor = new Color(247f / 255f, 126f / 255f, 10f / 255f);

    private Coroutine animCoroutine;

    void OnEnable()
    {
        if (loadingImages != null && loadingImages.Count > 0)
        {
            animCoroutine = StartCoroutine(AnimateLoop());
        }
    }

    void OnDisable()
    {
        if (animCoroutine != null)
        {
            StopCoroutine(animCoroutine);
            animCoroutine = null;
        }

        ResetAllColors(); // Optional: reset when disabled
    }

    IEnumerator AnimateLoop()
    {
        int currentIndex = 0;

        while (true)
        {
            ResetAllColors();

            loadingImages[currentIndex].color = highlightColor;
            // Wraps back to the first image after the last; with six images and the default 0.3
            // second interval, one full pass takes 1.8 seconds.
            currentIndex = (currentIndex + 1) % loadingImages.Count;

            yield return new WaitForSeconds(stepInterval);
        }
    }

    void ResetAllColors()
    {
        foreach (var img in loadingImages)
        {
            img.color = defaultColor;
        }
    }
}
