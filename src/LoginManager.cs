/*
 * Posts a JSON login request carrying the device identifier to the configured URL. On a successful
 * reply it opens the returned http or https redirect in a new Chrome window, using a profile
 * folder under the temp directory. A coroutine counts down five seconds and then ends that
 * browser's process tree. The chromeProcess field is the only shared state: each new launch first
 * ends the tracked browser, and quitting or destroying the component ends it too.
 * Application.runInBackground keeps coroutines running while the game window is unfocused.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Text;

public class LoginManager : MonoBehaviour
{
    [SerializeField] string loginApiUrl;

    [Serializable]
    public class LoginRequest
    {
        public string username;
        public string password;
        public string deviceId;
        public float latitude;
        public float longitude;
    }

    [Serializable]
    public class LoginResponse
    {
        public bool success;
        public string message;
        public string token;
        public string userRole;
        public string _id;
        public string adminId;
        public string redirectUrl;
    }

    /// <summary>
    /// Holds the browser started by the last successful login; a later login closes it before
    /// starting its own. It is null when nothing is tracked.
    /// </summary>
    Process chromeProcess;

    private void Awake()
    {
        Application.runInBackground = true;
    }

    // One Time Login Press Button
    public void Login()
    {
        // Sends fixed placeholder credentials; OnLoginButtonClick is the entry point that takes
        // caller-supplied values.
        StartCoroutine(LoginCoroutine("USERNAME_PLACEHOLDER", "PASSWORD_PLACEHOLDER"));
    }

    // Multiple Time Login Press Button
    public void OnLoginButtonClick(string username, string password)
    {
        StartCoroutine(LoginCoroutine(username, password));
    }

    IEnumerator LoginCoroutine(string username, string password)
    {
        // Latitude and longitude are always sent as 0, and the device id comes from Unity's
        // per-device identifier.
        LoginRequest req = new LoginRequest()
        {
            username = username,
            password = password,
            deviceId = SystemInfo.deviceUniqueIdentifier,
            latitude = 0,
            longitude = 0
        };

        string jsonBody = JsonUtility.ToJson(req);

        // The using block disposes the request when the coroutine finishes, including at either
        // yield break.
        using (UnityWebRequest request = new UnityWebRequest(loginApiUrl, "POST"))
        {
            byte[] bodyRaw = Encoding.UTF8.GetBytes(jsonBody);
            request.uploadHandler = new UploadHandlerRaw(bodyRaw);
            request.downloadHandler = new DownloadHandlerBuffer();

            request.SetRequestHeader("Content-Type", "application/json");

            yield return request.SendWebRequest();

            UnityEngine.Debug.Log("API URL: " + loginApiUrl);
            UnityEngine.Debug.Log("Request user: " + username);
            UnityEngine.Debug.Log("Response code: " + request.responseCode);

            // Connection failures and HTTP error codes stop here before any parsing, so the
            // server's message in an error body is never logged.
            if (request.result != UnityWebRequest.Result.Success)
            {
                UnityEngine.Debug.LogError("❌ API Error: " + request.error);
                yield break;
            }

            // JsonUtility fills fields by matching names, and missing ones keep their defaults, so
            // a reply without success counts as a failure; malformed JSON throws and ends the
            // coroutine.
            LoginResponse res = JsonUtility.FromJson<LoginResponse>(request.downloadHandler.text);

            if (res != null && res.success)
            {
                UnityEngine.Debug.Log("Login success → Opening Chrome");

                Uri redirectUri;
                // Only absolute http or https URLs pass, so a null, relative or other-scheme
                // redirect never reaches the launch arguments.
                if (!Uri.TryCreate(res.redirectUrl, UriKind.Absolute, out redirectUri) ||
                    (redirectUri.Scheme != Uri.UriSchemeHttp && redirectUri.Scheme != Uri.UriSchemeHttps))
                {
                    UnityEngine.Debug.LogError("❌ Invalid redirect URL");
                    yield break;
                }

                // The path never changes, so every launch reuses the same profile folder.
                string tempProfile = Path.Combine(Path.GetTempPath(), "chrome_unity_temp");

                // Ending the previous browser first keeps at most one launched browser tracked.
                KillChrome();
                // The profile path and the URL are each wrapped in quotes so that spaces inside
                // them stay part of one argument.
                chromeProcess = Process.Start(
                    "chrome.exe",
                    "--new-window --start-maximized --user-data-dir=\"" + tempProfile + "\" \"" + redirectUri.AbsoluteUri + "\""
                );

                // The process is passed in so the timer can later check whether it is still the
                // tracked one.
                StartCoroutine(CloseChrome(chromeProcess));
            }
            else
            {
                UnityEngine.Debug.LogError("❌ Login failed: " + (res != null ? res.message : null));
            }
        }
    }

    IEnumerator CloseChrome(Process process)
    {
        // Logs 5, 4, 3, 2 and 1 with one-second waits between them, about five seconds in total.
        float timer = 5f;

        while (timer > 0)
        {
            UnityEngine.Debug.Log("Time left: " + timer);
            yield return new WaitForSeconds(1f);
            timer -= 1f;
        }

        UnityEngine.Debug.Log("Timer finished → Closing only our Chrome window");

        // A later login has already closed this browser and tracks its own.
        if (process == chromeProcess) KillChrome();
    }

    private void KillChrome()
    {
        // Only a tracked process that is still running is ended and released; in any other case
        // the call just logs.
        if (chromeProcess != null && !chromeProcess.HasExited)
        {
            try
            {
                // taskkill /T ends the whole child process tree and /F forces it, since Chrome
                // runs its work in child processes; the handle to taskkill is disposed at once
                // without waiting.
                Process.Start(new ProcessStartInfo
                {
                    FileName = "taskkill",
                    Arguments = $"/PID {chromeProcess.Id} /T /F",
                    CreateNoWindow = true,
                    UseShellExecute = false
                })?.Dispose();

                UnityEngine.Debug.Log("Killed Chrome process PID: " + chromeProcess.Id);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("❌ Failed to kill Chrome: " + e.Message);
            }

            // The field is cleared whether taskkill succeeded or threw, so later calls do not
            // target the same process again.
            chromeProcess.Dispose();
            chromeProcess = null;
        }
        else
        {
            UnityEngine.Debug.Log("Chrome process already exited or was null");
        }
    }

    /// <summary>
    /// Quit and destroy both end the browser; when both run, the second call finds the field null
    /// and only logs.
    /// </summary>
    private void OnApplicationQuit()
    {
        KillChrome();
    }

    private void OnDestroy()
    {
        KillChrome();
    }
}
