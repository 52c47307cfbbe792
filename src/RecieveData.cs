/*
 * Row view that shows a username, amount and status in three text fields and keeps the row's item
 * id for lookup through GetId.
 */
using UnityEngine;
using TMPro;

public class RecieveData : MonoBehaviour
{
    public TextMeshProUGUI usernameText;
    public TextMeshProUGUI amountText;
    public TextMeshProUGUI statusText;

    private string id;

    public void SetData(string username, string amount, string status,string itemId)
    {
        usernameText.text = username;
        amountText.text = amount;
        // Only the exact lowercase "pending" is shortened to P; any other status value is shown
        // unchanged.
        if (status == "pending")
        {
            statusText.text = "P";
        }
        else
        {
            statusText.text = status;
        }
         id     = itemId;
    }

    public void PrintDetails()
    {
        Debug.Log("Username: " + usernameText.text + ", Amount: " + amountText.text + ", Status: " + statusText.text + ", ID: " + id);
    }

    public string GetId()
    {
        return id;
    }
}
