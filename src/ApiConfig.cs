/*
 * Asset, created from the editor's Config menu, holding the API base URL.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ApiConfig", menuName = "Config/ApiConfig")]
public class ApiConfig : ScriptableObject
{
    [Header("Base URL for the API")]
    public string baseUrl = "https://api.config.example/api/app";
}
