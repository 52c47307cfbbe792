using UnityEngine;
using System.Collections;
using TMPro;

public class LocationManager : MonoBehaviour
{
    [Header("Assign your UI Text here")]
    public TextMeshProUGUI statusText;

    private bool permissionRequested = false;

    /// <summary>
    /// Old coordinates are deleted first, so a failed or timed-out fix leaves no Latitude or
    /// Longitude keys at all.
    /// </summary>
    void Start()
    {
        // Clear old location data at start
        PlayerPrefs.DeleteKey("Latitude");
        PlayerPrefs.DeleteKey("Longitude");
        PlayerPrefs.Save();
        UpdateStatus("Previous location cleared.");
        UpdateStatus("Non-Android platform, skipping permission.");
        StartCoroutine(GetLocation());
    }

    // Called when permission is granted by user
    void OnPermissionGranted(string permissionName)
    {
        UpdateStatus("Location permission GRANTED!");
        StartCoroutine(GetLocation());
    }

    // Called when permission is denied
    void OnPermissionDenied(string permissionName)
    {
        UpdateStatus("Location permission DENIED.\nCannot get location.");
    }

    /// <summary>
    /// Every outcome is reported through UpdateStatus, and only a successful fix writes
    /// PlayerPrefs.
    /// </summary>
    IEnumerator GetLocation()
    {
        // Check if location service is enabled on device
        if (!Input.location.isEnabledByUser)
        {
            UpdateStatus("ERROR: Location services\ndisabled on device.");
            yield break;
        }

        UpdateStatus("Starting location service...");

        Input.location.Start();

        // Up to 20 one-second polls while the service initializes, with the status showing 20 down
        // to 1 seconds remaining.
        int maxWait = 20; // timeout seconds
        while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)
        {
            UpdateStatus("Waiting for GPS fix...\n(" + maxWait + "s remaining)");
            yield return new WaitForSeconds(1f);
            maxWait--;
        }

        if (Input.location.status == LocationServiceStatus.Initializing)
        {
            UpdateStatus("ERROR: Location service timed out.");
            Input.location.Stop();
            yield break;
        }

        if (Input.location.status == LocationServiceStatus.Failed)
        {
            UpdateStatus("ERROR: Unable to get location.");
            Input.location.Stop();
            yield break;
        }

        // Location found!
        float lat = Input.location.lastData.latitude;
        float lon = Input.location.lastData.longitude;

        // Save to PlayerPrefs
        PlayerPrefs.SetFloat("Latitude", lat);
        PlayerPrefs.SetFloat("Longitude", lon);
        PlayerPrefs.Save();

        UpdateStatus("Location Found!\n\n" +
            "Latitude: " + lat + "\n" +
            "Longitude: " + lon + "\n\n" +
            "[Saved to PlayerPrefs]"
        );

        // The service is stopped once a fix has been read and saved, as on a timeout or failure.
        Input.location.Stop();
    }

    /// <summary>
    /// Always logs the message; the text field is optional.
    /// </summary>
    void UpdateStatus(string message)
    {
        Debug.Log(message);

        if (statusText != null)
        {
            statusText.text = message;
        }
    }
}
