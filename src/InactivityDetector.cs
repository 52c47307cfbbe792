/*
 * Returns the app to a configured scene after a stretch with no input, counting only outside
 * scenes whose names start with "MainMenu". One instance lives across scene loads, and each scene
 * load either pauses the count or restarts it from that moment.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class InactivityDetector : MonoBehaviour
{
    public static InactivityDetector Instance;

    public float inactivityThreshold = 180f;
    public string sceneName = "Login";

    private float lastActivityTime;
    private bool hasLoggedInactivity = false;
    private bool timerPaused = false;

    void Awake()
    {
        // Singleton pattern
        if (Instance != null && Instance != this)
        {
            // A second copy removes its whole GameObject so only the first instance keeps
            // listening to scene loads.
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void OnEnable()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name.StartsWith("MainMenu"))
        {
            timerPaused = true; // ⏸️ Pause inactivity detection
            hasLoggedInactivity = false;
        }
        else
        {
            timerPaused = false; // ▶️ Resume inactivity detection
            lastActivityTime = Time.time;
            hasLoggedInactivity = false;
        }
    }

    void Start()
    {
        lastActivityTime = Time.time;

        // Also pause if we're already in MainMenu on start
        if (SceneManager.GetActiveScene().name.StartsWith("MainMenu"))
        {
            timerPaused = true;
        }
        else
        {
            timerPaused = false;
        }
    }

    void Update()
    {
        if (timerPaused) return; // 🚫 Don't count inactivity in MainMenu

        if (Input.anyKeyDown || Input.GetMouseButtonDown(0) || Input.touchCount > 0)
        {
            lastActivityTime = Time.time;
            hasLoggedInactivity = false;
        }

        float timeSinceLastActivity = Time.time - lastActivityTime;

        // Example: with last input at 10 seconds and the default threshold of 180, the scene loads
        // on the first frame after 190 seconds; the flag keeps later frames from loading it again
        // until a scene load or new input clears it.
        if (!hasLoggedInactivity && timeSinceLastActivity > inactivityThreshold)
        {
            hasLoggedInactivity = true;

            SceneManager.LoadScene(sceneName);
        }
    }
}
