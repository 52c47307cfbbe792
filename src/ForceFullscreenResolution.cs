/*
 * On Awake, asks for a 1024x768 fullscreen mode, or the monitor's reported size when either
 * monitor dimension is smaller, logging each step.
 */
using UnityEngine;

public class ForceFullscreenResolution : MonoBehaviour
{
    void Awake()
    {
        // Desired resolution
        int targetWidth = 1024;
        int targetHeight = 768;

        // Get monitor resolution
        int monitorWidth = Display.main.systemWidth;
        int monitorHeight = Display.main.systemHeight;

        Debug.Log($"🖥 Monitor Reported Size: {monitorWidth}x{monitorHeight}");
        Debug.Log($"🎯 Requested Fullscreen Resolution: {targetWidth}x{targetHeight}");

        // If monitor is smaller → clamp
        if (monitorWidth < targetWidth || monitorHeight < targetHeight)
        {
            Debug.Log("⚠️ Monitor smaller than 1024x768. Clamping to fit screen.");

            // Both axes take the monitor size even when only one is short, so a 1280x720 monitor
            // gets 1280x720, not 1024x720.
            targetWidth = monitorWidth;
            targetHeight = monitorHeight;
        }

        // Apply fullscreen at correct size
        Screen.SetResolution(targetWidth, targetHeight, true);

        Debug.Log($"✅ Fullscreen Resolution Applied: {targetWidth}x{targetHeight}");
    }
}
