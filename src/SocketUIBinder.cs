/*
 * Hands a scene's timer text and game ApiHandlers to the persistent SocketTimer when the scene
 * starts, because that singleton outlives scenes and cannot keep Inspector links to objects in
 * them. Every field is copied, null ones included, so a scene without a given handler clears the
 * previous scene's link to it.
 */
using UnityEngine;
using TMPro;
using FunTarget;
using FunRoulette;
using FunTripleChance;
using PimDeWitte.UnityMainThreadDispatcher;
using FunAB;
using TitliSorat;
using Bingo;

public class SocketUIBinder : MonoBehaviour
{

    // UI Text Mesh Pro component to display the timer
    public TextMeshProUGUI timerText;

    // Reference to the ApiHandler script to update its countdown timer
    public FunTarget.ApiHandler apiHandlerTarget;
    public FunRoulette.ApiHandler apiHandlerRoulette;
    public FunTripleChance.ApiHandler apiHandlerTripleChance;
    public FunAB.ApiHandler apiHandlerFunAB;
    public TitliSorat.ApiHandler apiHandlerTitliSorat;
    public Bingo.ApiHandler apiHandlerBingo;
    public JokerBonus.ApiHandler apiHandlerJokerBonus;
    public GiantJackPot.ApiHandler apiHandlerGiantJackpot;

    void Start()
    {
        // When no SocketTimer instance exists, nothing is bound; Awake runs before Start for
        // objects loaded with the scene, so a SocketTimer in this same scene is already
        // registered.
        if (SocketTimer.Instance != null)
        {
            SocketTimer.Instance.timerText = timerText;
            SocketTimer.Instance.apiHandlerTarget = apiHandlerTarget;
            SocketTimer.Instance.apiHandlerRoulette = apiHandlerRoulette;
            SocketTimer.Instance.apiHandlerTripleChance = apiHandlerTripleChance;
            SocketTimer.Instance.apiHandlerFunAB = apiHandlerFunAB;
            SocketTimer.Instance.apiHandlerTitliSorat = apiHandlerTitliSorat;
            SocketTimer.Instance.apiHandlerBingo = apiHandlerBingo;
            SocketTimer.Instance.apiHandlerJokerBonus = apiHandlerJokerBonus;
            SocketTimer.Instance.apiHandlerGiantJackpot = apiHandlerGiantJackpot;
        }
    }
}
