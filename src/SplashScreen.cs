using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using System.Collections;

public class SplashScreen : MonoBehaviour
{
    public string loginScreenName; // Set your login scene name in inspector

    /// <summary>
    /// Keeps the screen awake and caps the frame rate at 60 for the whole app, not just the splash.
    /// </summary>
    void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.targetFrameRate = 60;
        StartCoroutine(LoadLoginScene());
    }

    private IEnumerator LoadLoginScene()
    {
        // Wait for splash screen duration (1 second)
        yield return new WaitForSeconds(1f);

        // Total splash time is about 4 s: 1 s from the coroutine plus this 3 s delay.
        DOVirtual.DelayedCall(3f, () =>
        {
            SceneManager.LoadScene(loginScreenName);
        });
    }
}
