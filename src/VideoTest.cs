/*
 * Loads the scene named in GameNamee, MainMenu by default, when either exit button is clicked or
 * Escape is pressed, which Unity also reports for Android's back button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class VideoTest : MonoBehaviour
{
    public Button ExitButton;
    public Button ExitButton2;
    public string GameNamee = "MainMenu";

    void Start()
    {
        print("VideoTest Start");
        ExitButton.onClick.AddListener(LoadGameScene);
        ExitButton2.onClick.AddListener(LoadGameScene);
    }

    void LoadGameScene()
    {
        print("Loading game scene: " + GameNamee);
        SceneManager.LoadScene(GameNamee);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Debug.Log("Back button pressed");
            LoadGameScene();
        }
    }
}
