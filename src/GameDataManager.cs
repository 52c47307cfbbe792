using UnityEngine;

namespace SELSAVIO
{
    /// <summary>
    /// Keeps each game's id and index from the login's games list in PlayerPrefs, by game name.
    /// </summary>
    public static class GameDataManager
    {
        public static void SaveGameData(string gameName, int gameIndex, string gameId)
        {
            PlayerPrefs.SetInt($"Game_{gameName}_Index", gameIndex);
            PlayerPrefs.SetString($"Game_{gameName}_Id", gameId);
        }

        /// <summary>
        /// Returns an empty string for a game the games list did not name.
        /// </summary>
        public static string GetGameId(string gameName)
        {
            return PlayerPrefs.GetString($"Game_{gameName}_Id", "");
        }
    }
}
