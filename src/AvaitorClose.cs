using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class AvaitorClose : MonoBehaviour
{
    public Button m_CloseButton; // Assign the Close Button in inspector
    public string m_MainMenuSceneName = "MainMenu"; // Scene name for MainMenu

    [Header("Loading UI")]
    public Image m_LoadingImage;
    public List<Sprite> m_LoadingSprites;
    public float m_FrameRate = 0.1f; // Time per frame in seconds

    /// <summary>
    /// m_CloseButton and m_LoadingImage must both be assigned, since neither is null-checked.
    /// </summary>
    private void Start()
    {
        // Add Listener for the Close Button
        m_CloseButton.onClick.AddListener(OnCloseButtonClicked);

        // Start the loading animation
        StartCoroutine(LoadingAnimation());
    }

    void OnCloseButtonClicked()
    {
        // Load the MainMenu Scene
        SceneManager.LoadScene(m_MainMenuSceneName);
    }

    System.Collections.IEnumerator LoadingAnimation()
    {
        int iCurrentFrame = 0;

        // With an empty list the loop never runs and the image keeps its sprite. For example, 4
        // sprites at 0.1 s cycle 0,1,2,3 every 0.4 s.
        while (m_LoadingSprites.Count > 0)
        {
            m_LoadingImage.sprite = m_LoadingSprites[iCurrentFrame];

            // Move to the next frame, loop back to 0 if at the end
            iCurrentFrame = (iCurrentFrame + 1) % m_LoadingSprites.Count;

            yield return new WaitForSeconds(m_FrameRate);
        }
    }
}
