using UnityEngine;

/// <summary>
/// Persistent singleton; MainMenuManager destroys its object at logout.
/// </summary>
public class DeviceCheck : MonoBehaviour
{
    public static DeviceCheck Instance { get; private set; }

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }
}
