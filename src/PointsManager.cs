/*
 * Fills two lists of points transfers for the user id stored in PlayerPrefs. One public call
 * starts a GET coroutine for each list. Each coroutine that gets a successful JSON answer destroys
 * that list's old rows and clones the row prefab once per data entry, passing the entry's fields
 * to the receivable or transfer component. A transport, parse or server failure is only logged.
 * Awake must have read the base URL before any request starts.
 */
using System.Collections;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Main menu lists of points transfers: one RecieveData row per transfer sent to this user and one
/// TransferData row per transfer this user sent. Each row is a clone of the row object, which
/// carries both components.
/// </summary>
public class PointsManager : MonoBehaviour
{
    [SerializeField] private GameObject m_RowPrefab;
    [SerializeField] private Transform m_ReceivablesParent;
    [SerializeField] private Transform m_TransferablesParent;

    private string m_Receivables = "/getreceivables";
    private string m_Transferables = "/gettransferables";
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
        // Without ApiConfig, m_BaseUrl stays null and each request URL begins with the endpoint
        // path alone.
        m_BaseUrl = m_ApiConfig.baseUrl;
    }

    /// <summary>
    /// Requests both lists; each list is replaced when its answer arrives, so a reload never
    /// doubles the rows.
    /// </summary>
    public void GetReceivablesAndGetTransferables()
    {
        string userId = PlayerPrefs.GetString("UserId");
        // The two requests run independently, so either list may fill first.
        StartCoroutine(GetPointsList(m_BaseUrl + m_Receivables + "?id=" + userId, m_ReceivablesParent, true));
        StartCoroutine(GetPointsList(m_BaseUrl + m_Transferables + "?id=" + userId, m_TransferablesParent, false));
    }

    public void ClearGetReceivablesAndGetTransferables()
    {
        ClearRows(m_ReceivablesParent);
        ClearRows(m_TransferablesParent);
    }

    private void ClearRows(Transform parent)
    {
        // Destroy takes effect at the end of the frame, so the children stay in place while this
        // loop enumerates them.
        foreach (Transform row in parent)
        {
            Destroy(row.gameObject);
        }
    }

    private IEnumerator GetPointsList(string url, Transform parent, bool isReceivable)
    {
        UnityWebRequest request = UnityWebRequest.Get(url);
        yield return request.SendWebRequest();

        if (request.result != UnityWebRequest.Result.Success)
        {
            Debug.LogError("Points list request error: " + request.error);
            yield break;
        }

        JObject json;
        try
        {
            json = JObject.Parse(request.downloadHandler.text);
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error parsing points list: " + e.Message);
            yield break;
        }

        // A missing success field gives null, which fails this check just as false does.
        if (json["success"]?.Value<bool>() != true)
        {
            Debug.LogError("Points list request failed: " + json["message"]);
            yield break;
        }

        // Clearing only after a valid answer keeps the old rows on any error, but an answer
        // without a data array still empties the list.
        ClearRows(parent);
        JArray data = json["data"] as JArray;
        if (data == null)
        {
            yield break;
        }

        foreach (JToken item in data)
        {
            GameObject row = Instantiate(m_RowPrefab, parent);
            row.SetActive(true);

            // A missing field yields a null string rather than an exception.
            string username = item["username"]?.ToString();
            string amount = item["amount"]?.ToString();
            string status = item["status"]?.ToString();
            string itemId = item["_id"]?.ToString();

            if (isReceivable)
            {
                row.GetComponent<RecieveData>().SetData(username, amount, status, itemId);
            }
            else
            {
                row.GetComponent<TransferData>().SetData(username, amount, status, itemId);
            }
        }
        Debug.Log((isReceivable ? "Receivables: " : "Transferables: ") + data.Count);
    }
}
