/*
 * Wires the assigned close button to load the MainMenu scene by name; without a button it only
 * logs a warning.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TestClose : MonoBehaviour
{
    public Button closeButton; 

    private void Start()
    {
        if (closeButton != null)
        {
            closeButton.onClick.AddListener(OnCloseButtonClicked);
        }
        else
        {
            Debug.LogWarning("Close Button not assigned in Inspector!");
        }
    }

    private void OnCloseButtonClicked()
    {
        SceneManager.LoadScene("MainMenu");
    }
}
