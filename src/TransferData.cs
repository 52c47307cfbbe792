/*
 * Transfer row view showing username, amount and status, keeping the item id for GetId; its log
 * line carries a "[Transferable]" prefix.
 */
using UnityEngine;
using TMPro;

public class TransferData : MonoBehaviour
{
    public TextMeshProUGUI usernameText;
    public TextMeshProUGUI amountText;
    public TextMeshProUGUI statusText;

    private string id;

    public void SetData(string username, string amount, string status, string itemId)
    {
        usernameText.text = username;
        amountText.text = amount;
        // Only the exact lowercase "pending" becomes P; every other status value is displayed as
        // given.
        if (status == "pending")
        {
            statusText.text = "P";
        }
        else
        {
            statusText.text = status;
        }
        id = itemId;
    }

    public void PrintDetails()
    {
        Debug.Log("[Transferable] Username: " + usernameText.text + ", Amount: " + amountText.text + ", Status: " + statusText.text + ", ID: " + id);
    }

    public string GetId()
    {
        return id;
    }
}
