using System;
using System.Collections;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Main menu points transfer: sends the typed receiver id and amount and shows the server's
/// answer. A successful transfer refreshes the menu's balance.
/// </summary>
public class PointsTransfer : MonoBehaviour
{
    [SerializeField] private TMP_InputField m_ReceiverIdInput;
    [SerializeField] private TMP_InputField m_AmountInput;
    [SerializeField] private TextMeshProUGUI m_MessageText;
    [SerializeField] private MainMenuManager m_MainMenuManager;

    private string m_TransferPoints = "/transferpoints";
    private ApiConfig m_ApiConfig;
    private string m_BaseUrl;

    private void Awake()
    {
        m_ApiConfig = Resources.Load<ApiConfig>("ApiConfig");
        if (m_ApiConfig == null)
        {
            Debug.LogError("ApiConfig not found in Resources");
            return;
        }
        m_BaseUrl = m_ApiConfig.baseUrl;
    }

    /// <summary>
    /// The receiver id gets the same "SELSAVIO" prefix the login sends. An amount that does not
    /// parse is sent as 0, so the server's message tells the player what is wrong.
    /// </summary>
    public void OnTransferClicked()
    {
        float.TryParse(m_AmountInput.text, out float amount);
        string receiverId = "SELSAVIO" + m_ReceiverIdInput.text.Trim();
        StartCoroutine(TransferPoints(PlayerPrefs.GetString("UserId"), receiverId, amount));
    }

    private IEnumerator TransferPoints(string userId, string receiverId, float amount)
    {
        var data = new { userId = userId, receiverId = receiverId, amount = amount };
        string jsonData = JsonConvert.SerializeObject(data);
        Debug.Log("Transfer Request: " + jsonData);

        UnityWebRequest request = new UnityWebRequest(m_BaseUrl + m_TransferPoints, "POST");
        request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(jsonData));
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json");

        yield return request.SendWebRequest();

        // A refused transfer may come with an error status; its body still carries the message.
        JObject json = null;
        try
        {
            json = JObject.Parse(request.downloadHandler.text);
        }
        catch (Exception e)
        {
            Debug.LogError("Error parsing transfer response: " + e.Message);
        }

        if (json == null)
        {
            Debug.LogError("Transfer request error: " + request.error);
            m_MessageText.text = request.error;
            yield break;
        }

        m_MessageText.text = json["message"]?.ToString();
        if (json["success"]?.Value<bool>() == true)
        {
            Debug.Log("Transfer successful: " + m_MessageText.text);
            m_MainMenuManager.UpdateUserBalance();
        }
        else
        {
            Debug.LogError("Transfer failed: " + m_MessageText.text);
        }
    }
}
