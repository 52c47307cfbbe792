using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ButtonHighlight : MonoBehaviour
{
    public Button[] buttons;
    public GameObject[] glows;

    void Start()
    {

        // Deactivate all glows initially
        foreach (GameObject glow in glows)
        {
            if (glow != null)
                glow.SetActive(false);
        }

        // Add click listeners
        for (int i = 0; i < buttons.Length; i++)
        {
            // Copy the loop variable so each listener captures its own index.
            int index = i;
            // A null entry in buttons throws here and skips listeners for the rest.
            buttons[i].onClick.AddListener(() => OnButtonClicked(index));
        }
    }

    void OnButtonClicked(int index)
    {
        // Quick repeated clicks start overlapping coroutines; an earlier one can switch off a glow
        // a later one just lit.
        StartCoroutine(GlowTemporarily(index));
    }

    IEnumerator GlowTemporarily(int index)
    {
        // Turn off all glows
        for (int j = 0; j < glows.Length; j++)
        {
            if (glows[j] != null)
                glows[j].SetActive(false);
        }

        // Turn on the selected glow
        if (glows[index] != null)
            glows[index].SetActive(true);

        yield return new WaitForSeconds(0.1f); // Glow duration

        // Turn off the glow again
        if (glows[index] != null)
            glows[index].SetActive(false);
    }
}
