using UnityEngine;

/// <summary>
/// Persistent singleton that every screen asks whether the device can reach the network.
/// </summary>
public class NetworkConnectivity : MonoBehaviour
{
    public static NetworkConnectivity Instance { get; private set; }

    private void Awake()
    {
        // A duplicate placed by a later scene destroys itself, so the first instance persists.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public bool IsInternetAvailable()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }
}
