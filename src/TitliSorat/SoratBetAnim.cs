/*
 * Drives a ring of highlight objects where one item is lit at a time. StartBetAnimation locks the
 * buttons and starts AnimateItems, which moves the light around the ring. Halfway through, it asks
 * ApiHandler for the winning number and shortens the run so the light stops on that item. Win then
 * settles the round through UIManager, SoundManager, BetManager and ApiHandler, and BlinkItem
 * flashes the stopped item until StopBlinking is called. Winning numbers, targetIndex and history
 * rewards are 1-based while items is indexed from 0, so lookups by those numbers subtract one.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace TitliSorat
{
    public class SoratBetAnim : MonoBehaviour
    {
        public GameObject[] items;
        /// <summary>
        /// Seconds each item stays lit before the light moves on; with 12 items and loop 8 the
        /// planned run is 96 steps, about 19 seconds, before the halfway cut shortens it.
        /// </summary>
        public float delay = 0.2f;
        /// <summary>
        /// Full passes around the ring that the planned run is sized from; zero or less makes
        /// StartBetAnimation return without animating.
        /// </summary>
        int loop = 8;
        /// <summary>
        /// 1-based winning number fetched halfway through the spin; -1 marks an empty slot that Win
        /// treats as no win.
        /// </summary>
        int targetIndex;
        /// <summary>
        /// Set when bets were on the table at spin start, so rebet is offered once after the spin,
        /// then cleared.
        /// </summary>
        bool showRebet;
        Coroutine animCoroutine;
        Coroutine blinkCoroutine;


        void Start()
        {
            foreach (GameObject item in items)
            {
                if (item != null)
                {
                    item.SetActive(false);
                }
            }
        }

        public void ClearAllData()
        {
            foreach (GameObject item in items)
            {
                if (item != null)
                {
                    item.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Lights only the item for the latest history reward, so the wheel shows the last result;
        /// reward 3 lights items[2], and -1 changes nothing.
        /// </summary>
        public void SetWheelAngle()
        {
            // Get the history reward number from ApiHandler
            int historyReward = ApiHandler.Instance.latestHistoryReward;
            Debug.LogError("History Reward: " + historyReward.ToString());
            // If a valid history reward is found
            if (historyReward != -1)
            {
                // Since items array uses 0-based indexing and reward is 1-based,
                // subtract 1 to get the correct index
                int index = historyReward - 1;

                // Activate only the item at that index
                for (int i = 0; i < items.Length; i++)
                {
                    items[i].SetActive(i == index);
                }
            }
        }


        // >>>>>>>>>>>. Bet Animation
        public void StartBetAnimation()
        {
            UIManager.Instance.SetButtonInteractable(false);
            UIManager.Instance.FunTargetAnim.StartMiddleAnimation();
            // The bet total is read at spin start, before Win runs, so the rebet choice reflects
            // the bets placed for this spin.
            if (BetManager.Instance.GetTotalBetAmount() > 0)
            {
                showRebet = true;
            }
            SoundManager.Instance.PlayWheelRotateSound();
            // Guarantees the modulo by items.Length in AnimateItems never divides by zero.
            if (items.Length == 0 || loop <= 0)
            {
                Debug.LogWarning("Invalid configuration.");
                return;
            }

            // Stops a spin already running so two coroutines never toggle the same items.
            if (animCoroutine != null)
            {
                StopCoroutine(animCoroutine);
            }

            animCoroutine = StartCoroutine(AnimateItems());
        }

        IEnumerator AnimateItems()
        {
            int index = 0;
            bool halfDonePrinted = false;

            // Total number of item activations (not visits)
            int totalCycles = loop * items.Length;

            for (int i = 0; i < totalCycles; i++)
            {
                // The index advances only after the wait, so after each pass index already names
                // the next item to light.
                ShowItem(index);
                yield return new WaitForSeconds(delay);
                index = (index + 1) % items.Length;

                // Check for halfway point exactly
                if (!halfDonePrinted && i >= totalCycles / 2)
                {
                    Debug.Log("Half done");
                    int winningNumber = ApiHandler.Instance.GetWinningNumberValue();
                    MonoBehaviour.print("...Fetched Target Index: " + winningNumber.ToString());

                    // Distance from the next item to winningNumber; with 12 items, index 1 after
                    // step 48 and winningNumber 5 gives 4, so steps 49 to 52 light indices 1 to 4
                    // and the light stops on items[4], the 1-based fifth item.
                    int stepsNeeded = (winningNumber - index + items.Length) % items.Length;
                    // The +1 counts the current step, so exactly stepsNeeded more steps run; this
                    // can also shorten the run well below loop passes.
                    totalCycles = i + stepsNeeded + 1; // Extend loop to reach main winner

                    targetIndex = winningNumber;
                    halfDonePrinted = true;
                }
            }

            Debug.Log("Animation complete at index: " + targetIndex);
            // The middle animation stops and rebet is offered before Win, so the win message and
            // sounds follow the end of the spin.
            UIManager.Instance.FunTargetAnim.StopMiddleAnimation();
            if (showRebet)
            {
                UIManager.Instance.ActiveReBet();
                showRebet = false;
            }
            Win(targetIndex);
            UIManager.Instance.SetWinPreview(targetIndex);

            // An out-of-range number, including -1, skips blinking because there is no item to
            // flash.
            if (targetIndex < 1 || targetIndex > items.Length)
            {
                yield break;
            }

            CanvasGroup canvasGroup = items[targetIndex - 1].GetComponent<CanvasGroup>();

            if (canvasGroup != null)
            {
                blinkCoroutine = StartCoroutine(BlinkItem(canvasGroup));
            }
        }


        /// <summary>
        /// Turns every item off and lights one; an out-of-range index leaves all items dark.
        /// </summary>
        void ShowItem(int index)
        {
            for (int i = 0; i < items.Length; i++)
                items[i].SetActive(false);
            if (index >= 0 && index < items.Length)
                items[index].SetActive(true);
        }



        /// <summary>
        /// Toggles alpha every 0.3 seconds with no exit; only StopBlinking ends it through the
        /// stored handle.
        /// </summary>
        IEnumerator BlinkItem(CanvasGroup canvasGroup)
        {
            while (true)
            {

                canvasGroup.alpha = 1f; // Fully visible
                yield return new WaitForSeconds(0.3f);
                canvasGroup.alpha = 0.2f; // Fade out
                yield return new WaitForSeconds(0.3f);

            }

        }

        /// <summary>
        /// Restores full alpha so the item is not left faded the next time it is lit, then hides
        /// the winning item.
        /// </summary>
        public void StopBlinking()
        {
            if (blinkCoroutine != null)
            {
                StopCoroutine(blinkCoroutine);
                blinkCoroutine = null;
            }

            // Optionally reset visibility and disable that item
            if (targetIndex >= 1 && targetIndex <= items.Length)
            {
                GameObject selectedItem = items[targetIndex - 1];
                CanvasGroup canvasGroup = selectedItem.GetComponent<CanvasGroup>();

                if (canvasGroup != null)
                {
                    canvasGroup.alpha = 1f;
                }

                selectedItem.SetActive(false);
            }
        }

        /// <summary>
        /// Score is only checked for -1; whether the player won is decided by the win amount
        /// ApiHandler reports.
        /// </summary>
        public void Win(int Score)
        {
            if (!ApiHandler.Instance.isTimerFrozen)
            {
                // The timer request is skipped while ApiHandler reports the timer as frozen.
                ApiHandler.Instance.GetTimer(); // To Change the Timer , Trigger api for win

            }
            SoundManager.Instance.StopWheelRotateSound();
            // Returning here also skips the flag updates and history fetch below, so
            // isWinAnimCompleted and isBetAccepted keep their earlier values.
            if (Score == -1)
            {
                Debug.Log("Stopped at a Null Slot (-1), No Win!");
                return;
            }
            if (ApiHandler.Instance.GetWinAmountValue() > 0)
            {
                SoundManager.Instance.PlayWinSound();

                UIManager.Instance.GlowTake(true); // false will call disable glow , true will call for enable

                //  Display Message for win
                UIManager.Instance.m_BottomMessageBox.text = "Congratulations!!! You Win.";
            }
            else
            {
                UIManager.Instance.m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet=5";
                // The lose sound plays only if the player actually bet this round.
                if (BetManager.Instance.GetTotalBetAmount() > 0)
                {
                    SoundManager.Instance.PlayLooseSound();

                }
            }
            // These steps mark the round as finished, refresh the total win display and request
            // fresh history for the current game.
            UIManager.Instance.isWinAnimCompleted = true;
            UIManager.Instance.SetTotalWinAmountValue();
            ApiHandler.Instance.GetHistory(ApiHandler.Instance.gameId);
            UIManager.Instance.isBetAccepted = false;
        }
        /// <summary>
        /// Waits one second before requesting history for the current game.
        /// </summary>
        IEnumerator WaitForSecondsToUpdateHistory()
        {

            yield return new WaitForSeconds(1f);

            Debug.LogError("Updatinggg Laast History");
            ApiHandler.Instance.GetHistory(ApiHandler.Instance.gameId);

        }



        // >>>>>>>>. Winning Number Animation

        public int GetWinNumber()
        {
            // Returns the 1-based number from the last halfway fetch, or 0 before any spin has
            // reached it.
            return targetIndex;
        }

    }
}
