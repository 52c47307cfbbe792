/*
 * Runs the draw reveal for five number slots plus one special slot, and manages the
 * previous-result strip and the round flags. PlayWinAnim writes the result texts and hands the
 * dash-joined result to the grid glow manager. StartSpinEffect then resets the revealed objects,
 * starts the colour loop and one sprite-cycling coroutine per slot, and launches SequentialStop.
 * SequentialStop reveals the slots one by one, setting glow numbers from the slot texts, then
 * reveals the special slot and ends in WinCheck. The stop flags are the state shared between the
 * spinners and that stop schedule.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Bingo
{
    public class NumberAnim : MonoBehaviour
    {
        [Header("UI References")] public List<Image> Targets;
        public List<Sprite> randomSprites;
        public List<GameObject> finalNumbers;
        /// <summary>
        /// Result texts, one per revealed slot; SequentialStop parses their text back into glow
        /// numbers, so they must hold plain numbers by then.
        /// </summary>
        public List<TextMeshProUGUI> finalNumbersValues;

        // ------------------- 6th Slot - Special Number -------------------
        [Header("6th slot - Special")] public Image Targets_Special;
        public GameObject finalNumber_Normal;
        public GameObject finalNumber_Joker;
        public List<Sprite> randomSprites_Special;

        // ------------------- 1 = Normal, 2 = Joker -------------------
        [Tooltip("1 = Normal, 2 = Joker")] public int specialIndex;
        private Coroutine specialSpinner;

        // Flag to stop the special spinner
        private bool stopSpinningSpecial;

        /// <summary>
        /// Captured once in Start from the Normal object and reused for both special objects on
        /// every reset, so both start each reveal from the same spot.
        /// </summary>
        private Vector3 originalSpecialPosition;

        // ------------------------------------------------------------------

        [Header("Previous Result Numbers")] public List<GameObject> prevResultNumbers;
        public GameObject m_PrevNormalRes;
        public GameObject m_PrevJokerRes;

        [Header("Spin Settings")] public float spinDuration = 1f;
        public float m_DelayForNextSlot = 0.3f;
        public float moveDuration = 0.3f;
        /// <summary>
        /// Start positions of finalNumbers, captured in Start so ResetFinalNumbers can undo the
        /// tweens of the last reveal before the next one.
        /// </summary>
        private List<Vector3> originalFinalPositions = new();
        private List<Coroutine> activeSpinners = new();
        private Coroutine animateTextClourRoutine;
        public BetAmount[] betAmounts;

        /// <summary>
        /// Dash-separated result read by SetPreviousResult; part i goes to box i, and the first
        /// five parts also feed the glow numbers.
        /// </summary>
        public string prevResultNumbersString = "0-0-0-0-0";

        /// <summary>
        /// One flag per Targets entry, recreated on each StartSpinEffect; SpinSingleTarget reads it
        /// every tick and StopAfterDelay sets it.
        /// </summary>
        private bool[] stopSpinningFlags;

        public bool isBetManuallyPlaced = false;

        // ------------------- Setup -------------------
        private void Start()
        {
            // Hides every revealed number so nothing shows before the first draw.
            foreach (var t in finalNumbers)
                if (t)
                    t.SetActive(false);

            foreach (var t in finalNumbers)
                if (t)
                {
                    originalFinalPositions.Add(t.transform.localPosition);
                    t.SetActive(false);
                }

            // ResetFinalNumbers moves both special objects back to this position before each
            // reveal.
            originalSpecialPosition = finalNumber_Normal.transform.localPosition;
            DisablePreviousResult();
        }

        public void ShowPreviousResult()
        {
            if (prevResultNumbers != null && prevResultNumbers.Count > 0)
                foreach (var t in prevResultNumbers)
                    if (t)
                        t.SetActive(true);
        }

        public void SetPreviousResult()
        {
            ShowPreviousResult();
            if (prevResultNumbers != null && prevResultNumbers.Count > 0)
            {
                // Splits on '-', e.g. "12-5-33-7-20" gives five parts; boxes beyond the number of
                // parts keep their old text.
                var numbers = prevResultNumbersString.Split('-');

                for (var i = 0; i < prevResultNumbers.Count && i < numbers.Length; i++)
                {
                    var box = prevResultNumbers[i];
                    if (!box) continue;

                    var text = box.GetComponentInChildren<TextMeshProUGUI>();
                    if (text)
                    {
                        text.text = numbers[i];
                        // The glow numbers always come from parts 0 to 4, so float.Parse needs at
                        // least five numeric parts here.
                        UIManager.Instance.winNumberGlow.GlowNum_1 = float.Parse(numbers[0]);
                        UIManager.Instance.winNumberGlow.GlowNum_2 = float.Parse(numbers[1]);
                        UIManager.Instance.winNumberGlow.GlowNum_3 = float.Parse(numbers[2]);
                        UIManager.Instance.winNumberGlow.GlowNum_4 = float.Parse(numbers[3]);
                        UIManager.Instance.winNumberGlow.GlowNum_5 = float.Parse(numbers[4]);
                    }
                    else
                    {
                        Debug.LogWarning($"No TextMeshProUGUI found in child of prevResultNumbers[{i}]");
                    }
                }

                // Glows switch on once, after the loop, using the last values written.
                UIManager.Instance.winNumberGlow.ActivateGlowObjectsInstant();
            }
        }

        public void DisablePreviousResult()
        {
            if (prevResultNumbers != null && prevResultNumbers.Count > 0)
                foreach (var t in prevResultNumbers)
                    if (t)
                        t.SetActive(false);

            // Both special result markers are hidden whatever the list holds, so these two
            // references must be assigned before Start runs.
            m_PrevNormalRes.SetActive(false);
            m_PrevJokerRes.SetActive(false);
        }

        public void SetPreviousSpecialResult(int value)
        {
            // Values other than 1 or 2 leave both markers as they were.
            if (value == 1)
            {
                m_PrevNormalRes.SetActive(true);
                m_PrevJokerRes.SetActive(false);
            }
            else if (value == 2)
            {
                m_PrevJokerRes.SetActive(true);
                m_PrevNormalRes.SetActive(false);
            }
        }

        // ------------------- Win Animation -------------------
        public void PlayWinAnim(string[] stops)
        {
            // Copies the first five stops into the slot texts before spinning, so SequentialStop
            // can parse them later; stops needs at least five entries.
            for (var i = 0; i < 5; i++) finalNumbersValues[i].text = stops[i].ToString();

            Debug.Log("Win Stops: " + string.Join(", ", stops));
            // E.g. stops {"3","17","8","21","40"} becomes "3-17-8-21-40", the same dash-joined
            // form as prevResultNumbersString.
            var winStops = string.Join("-", stops);
            Debug.Log("Win Stops: " + winStops);
            UIManager.Instance.multiGridMatchGlowManager.inputString = winStops;
            SoundManager.Instance.PlayWinNumberStartSound();
            StartSpinEffect();
        }

        public void StartSpinEffect()
        {
            // Reset must come first so numbers revealed in the last draw are hidden and back at
            // their start positions before this reveal tweens them again.
            ResetFinalNumbers();
            AnimateText();
            // New flags on every start, all false, so this run's spinners are not stopped by flags
            // left set by the previous run.
            stopSpinningFlags = new bool[Targets.Count];
            activeSpinners = new List<Coroutine>();

            // Spin single targets
            for (var i = 0; i < Targets.Count; i++)
            {
                activeSpinners.Add(StartCoroutine(SpinSingleTarget(i)));
            }

            // Spin the special (single image) target in place
            stopSpinningSpecial = false;
            // The special slot has its own flag and handle and is stopped only after all regular
            // slots.
            specialSpinner = StartCoroutine(SpinSpecialTarget());

            // SequentialStop runs alongside the spinners and drives all stopping, revealing and
            // the final WinCheck.
            StartCoroutine(SequentialStop());
        }

        /// <summary>
        /// Swaps the special image to a random sprite about every 0.02 s until stopSpinningSpecial
        /// is set; with no sprites or no image it just keeps waiting.
        /// </summary>
        private IEnumerator SpinSpecialTarget()
        {
            while (!stopSpinningSpecial)
            {
                if (randomSprites_Special.Count > 0 && Targets_Special != null)
                {
                    var randomIndex = Random.Range(0, randomSprites_Special.Count);
                    Targets_Special.sprite = randomSprites_Special[randomIndex];
                }

                yield return new WaitForSeconds(0.02f);
            }
            // Do NOT move the image. It will be swapped to the correct final number at the end.
        }

        // Coroutine to spin a single target until its stop flag is set
        private IEnumerator SpinSingleTarget(int index)
        {
            // The flag is checked before each swap, so a slot stops within one 0.02 s tick after
            // StopAfterDelay sets it.
            while (!stopSpinningFlags[index])
            {
                if (randomSprites.Count > 0 && Targets[index] != null)
                {
                    var randomIndex = Random.Range(0, randomSprites.Count);
                    Targets[index].sprite = randomSprites[randomIndex];
                }

                yield return new WaitForSeconds(0.02f);
            }
        }

        /// <summary>
        /// Example with spinDuration 1 and m_DelayForNextSlot 0.3: slot i is revealed at 1 + 0.3·i
        /// s and its spinner stops 0.5 s later, so slot 4 shows at 2.2 s, the loop ends at 2.5 s,
        /// and the special slot and WinCheck follow at 2.8 s.
        /// </summary>
        private IEnumerator SequentialStop()
        {
            yield return new WaitForSeconds(spinDuration);

            // Indexes the stop flags and finalNumbersValues by the finalNumbers index, so Targets
            // and finalNumbersValues need at least as many entries as finalNumbers.
            for (var i = 0; i < finalNumbers.Count; i++)
            {
                // Started, not awaited: the spinner behind this slot keeps cycling for half a
                // second after its number appears.
                StartCoroutine(StopAfterDelay(i, 0.5f));


                // Indices past 4 fall to the default case and set no glow number; a text that
                // fails to parse is logged and that glow number keeps its old value.
                if (float.TryParse(finalNumbersValues[i].text, out var targetValue))
                {
                    switch (i)
                    {
                        case 0:
                            UIManager.Instance.winNumberGlow.GlowNum_1 = targetValue;
                            break;
                        case 1:
                            UIManager.Instance.winNumberGlow.GlowNum_2 = targetValue;
                            break;
                        case 2:
                            UIManager.Instance.winNumberGlow.GlowNum_3 = targetValue;
                            break;
                        case 3:
                            UIManager.Instance.winNumberGlow.GlowNum_4 = targetValue;
                            break;
                        case 4:
                            UIManager.Instance.winNumberGlow.GlowNum_5 = targetValue;
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    Debug.LogError($"Failed to parse GlowNum from index {i}: {finalNumbersValues[i].text}");
                }

                // Called once per slot, so the glow activation and end sound repeat for each
                // revealed number.
                UIManager.Instance.winNumberGlow.ActivateGlowObjectsWithDelayNumberAnim();
                SoundManager.Instance.PlaySlotEndSoundWithDelay();
                MoveFinalNumberToTargetPosition(finalNumbers[i], i);

                // Add delay between each number stopping
                yield return new WaitForSeconds(m_DelayForNextSlot);
            }

            // Wait a bit before stopping the special wheel
            yield return new WaitForSeconds(0.3f);
            // Set before the move so the special spinner stops on its next tick while the final
            // object tweens in.
            stopSpinningSpecial = true;
            MoveSpecialFinalNumber();

            // WinCheck runs right after the special tween starts, not after it finishes.
            WinCheck();
        }


        private void MoveSpecialFinalNumber()
        {
            // Only a value of 2 picks the Joker; the object not picked stays hidden from
            // ResetFinalNumbers.
            var selectedSpecial = specialIndex == 2 ? finalNumber_Joker : finalNumber_Normal;
            if (selectedSpecial == null) return;

            selectedSpecial.SetActive(true);

            // Both targets keep the current x and z and are computed before tweening: y goes to 0
            // first, then to 9.5 once that tween completes, each moveDuration long with an OutBack
            // overshoot.
            var centerPos = new Vector3(selectedSpecial.transform.localPosition.x, 0f,
                selectedSpecial.transform.localPosition.z);
            var upPos = new Vector3(selectedSpecial.transform.localPosition.x, 9.5f,
                selectedSpecial.transform.localPosition.z);

            selectedSpecial.transform.DOLocalMove(centerPos, moveDuration)
                .SetEase(Ease.OutBack)
                .OnComplete(() =>
                {
                    selectedSpecial.transform.DOLocalMove(upPos, moveDuration)
                        .SetEase(Ease.OutBack);
                });
        }


        private IEnumerator StopAfterDelay(int index, float delay)
        {
            yield return new WaitForSeconds(delay);
            // Sets the flag only; SpinSingleTarget sees it on its next loop check.
            stopSpinningFlags[index] = true;
        }

        private void MoveFinalNumberToTargetPosition(GameObject finalNumber, int index)
        {
            // Same two-step tween as the special slot, so one slot's move takes twice moveDuration
            // in all.
            finalNumber.SetActive(true);

            var centerPos = new Vector3(finalNumber.transform.localPosition.x, 0f,
                finalNumber.transform.localPosition.z);
            var upPos = new Vector3(finalNumber.transform.localPosition.x, 9.5f, finalNumber.transform.localPosition.z);

            finalNumber.transform.DOLocalMove(centerPos, moveDuration)
                .SetEase(Ease.OutBack)
                .OnComplete(() => { finalNumber.transform.DOLocalMove(upPos, moveDuration).SetEase(Ease.OutBack); });
        }

        private void ResetFinalNumbers()
        {
            // Positions are restored only for indices captured in Start; any further entries are
            // hidden but left where they are.
            for (var i = 0; i < finalNumbers.Count; i++)
                if (finalNumbers[i])
                {
                    finalNumbers[i].SetActive(false);
                    if (i < originalFinalPositions.Count)
                        finalNumbers[i].transform.localPosition = originalFinalPositions[i];
                }

            if (finalNumber_Normal)
            {
                finalNumber_Normal.SetActive(false);
                // Both special objects go back to originalSpecialPosition, kept for them.
                finalNumber_Normal.transform.localPosition = originalSpecialPosition;
            }

            if (finalNumber_Joker)
            {
                finalNumber_Joker.SetActive(false);
                finalNumber_Joker.transform.localPosition = originalSpecialPosition;
            }
        }
        // ------------------------------------------------------------------

        public void AnimateText()
        {
            // Stopping the running loop first keeps at most one colour loop alive, since
            // AnimateTextRedThenGreenLoop never exits by itself.
            if (animateTextClourRoutine != null)
                StopCoroutine(animateTextClourRoutine);

            animateTextClourRoutine = StartCoroutine(AnimateTextRedThenGreenLoop());
        }


        private IEnumerator AnimateTextRedThenGreenLoop()
        {
            var redColor = new Color32(175, 15, 1, 255); // Dark red
            var greenColor = new Color32(34, 66, 8, 255); // Dark green
            var delay = 0.14f;

            // Each pass fades every text red from the last index to the first, then green the same
            // way, 0.14 s per text; with five texts one red-and-green cycle takes 1.4 s, and each
            // 0.15 s fade slightly overlaps the next step.
            while (true)
            {
                // RED Step (right-to-left)
                for (var i = finalNumbersValues.Count - 1; i >= 0; i--)
                {
                    var text = finalNumbersValues[i];
                    if (text) text.DOColor(redColor, 0.15f);
                    yield return new WaitForSeconds(delay);
                }

                // GREEN Step (right-to-left)
                for (var i = finalNumbersValues.Count - 1; i >= 0; i--)
                {
                    var text = finalNumbersValues[i];
                    if (text) text.DOColor(greenColor, 0.15f);
                    yield return new WaitForSeconds(delay);
                }
            }
        }

        public void RestBetAmount()
        {
            // Resets each bet display and clears the BetManager bet lists.
            foreach (var t in betAmounts)
            {
                if (t) t.ResetBetAmount();
                BetManager.Instance.playerPlacedBets.Clear();
                BetManager.Instance.playerBets.Clear();
            }
        }

        public void RestAllIsOnce()
        {
            foreach (var t in betAmounts)
                if (t)
                    t.RestIsOnce();
        }

        public void WinCheck()
        {
            // Stopping the source cuts any one-shot still playing on it, not only the start sound.
            SoundManager.Instance.StopWinNumberStartSound();
            ApiHandler.Instance.ApplyBoxesWin();

            UIManager.Instance.multiGridMatchGlowManager.CheckInputAgainstAllGrids();
            // A win plays the win sound; otherwise the lose sound plays only if a bet was placed,
            // so a round without bets stays silent.
            if (ApiHandler.Instance.GetWinAmountValue() > 0)
                SoundManager.Instance.PlayWinSound();
            else if (BetManager.Instance.GetTotalBetAmount() > 0) SoundManager.Instance.PlayLooseSound();

            // Marks the round finished and clears the bet-accepted and manual-bet flags.
            UIManager.Instance.isWinAnimCompleted = true;
            UIManager.Instance.isBetAccepted = false;
            isBetManuallyPlaced = false;
            UIManager.Instance.numerAnim.RestAllIsOnce();
        }

        public void CheckTake()
        {
            if (ApiHandler.Instance.GetWinAmountValue() > 0)
            {
                UIManager.Instance.GlowTake(true);
                UIManager.Instance.m_BottomMessageBox.text = "Congratulations!!! You Win.";
                // Invoke looks the method up by name, so renaming TestMsg breaks this delayed
                // prompt without any compile error.
                Invoke("TestMsg", 1f);
            }
            else
            {
                UIManager.Instance.m_BottomMessageBox.text = "YOU CAN EITHER MAKE BETS OR START";
            }
        }

        private void TestMsg()
        {
            UIManager.Instance.m_BottomMessageBox.text = "PRESS 'BIG', 'SMALL OR 'TAKE' BUTTON";
        }
    }
}
