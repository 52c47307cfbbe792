/*
 * Shows each winning box's amount in its field, then counts those fields down to zero one box at a
 * time while adding what is taken off to a running total shown in the UI. SetBoxesWin stores the
 * list, fills the fields at once and starts AnimateAll, which awaits each box's AnimateCountdown
 * in list order, clears the list, then asks UIManager to set the total and NumberAnim to check the
 * take prompt. totalFinalAmount is shared by the countdowns and zeroed at the start of each run.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Bingo
{
    public class RedBoxes : MonoBehaviour
    {
        // You should manually assign the TextMeshPro fields for each box in inspector (in correct order)
        public TextMeshProUGUI[] drawResultFields;
        public List<BoxWinData> boxesWin = new List<BoxWinData>();
        private float totalFinalAmount = 0f;

        public void SetBoxesWin(List<BoxWinData> boxes)
        {
            // The list is kept by reference, so the Clear at the end of AnimateAll also empties
            // the caller's list.
            boxesWin = boxes;
            Debug.Log("Setting boxes that won:");
            foreach (var box in boxesWin) Debug.Log("Box " + box.boxName + ": " + box.winAmount);

            DisplayWinAmounts();
            StartCoroutine(AnimateAll());
        }


        private void DisplayWinAmounts()
        {
            // Clear all first
            for (var i = 0; i < drawResultFields.Length; i++) drawResultFields[i].text="0";

            // Assign actual win values
            foreach (var b in boxesWin)
            {
                var idx = b.GetBoxIndex() - 1; // e.g. Box1 → index 0
                var val = b.GetWinAmount();

                // Indices outside the fields are skipped, leaving that field at 0.
                if (idx >= 0 && idx < drawResultFields.Length)
                {
                    drawResultFields[idx].text = val.ToString("F0"); // show full amount
                    Debug.Log($"Set Box {b.boxName} (index {idx}) to: {val:F0}");
                }
            }
        }

        private IEnumerator AnimateAll()
        {
            totalFinalAmount = 0f;


            yield return new WaitForSeconds(0.1f);

            for (var i = 0; i < boxesWin.Count; i++)
            {
                var idx = boxesWin[i].GetBoxIndex() - 1;
                var amt = boxesWin[i].GetWinAmount();

                if (idx >= 0 && idx < drawResultFields.Length)
                {
                    // Tiered speed: faster for bigger amounts
                    float speed;
                    int skipStep;
                    string tier;

                    // The chosen speed is both the wait between countdown steps and the divisor
                    // that sets how much each step takes off, so bigger amounts drain in larger
                    // bites.
                    if (amt >= 10000)
                    {
                        speed = 0.00001f;
                        skipStep = 500;
                        tier = "ULTRA FAST";
                    }
                    else if (amt >= 5000)
                    {
                        speed = 0.00005f;
                        skipStep = 200;
                        tier = "VERY FAST";
                    }
                    else if (amt >= 2000)
                    {
                        speed = 0.0001f;
                        skipStep = 100;
                        tier = "FAST";
                    }
                    else if (amt >= 1000)
                    {
                        speed = 0.0005f;
                        skipStep = 50;
                        tier = "MEDIUM-FAST";
                    }
                    else if (amt >= 800)
                    {
                        speed = 0.001f;
                        skipStep = 20;
                        tier = "MEDIUM";
                    }
                    else if (amt >= 80)
                    {
                        speed = 0.005f;
                        skipStep = 1;
                        tier = "MEDIUM-SLOW";
                    }
                    else
                    {
                        speed = 0.02f;
                        skipStep = 0;
                        tier = "SLOW";
                    }

                    Debug.Log($"[AnimateAll] Box {i} | WinAmount: {amt} | Speed: {speed} | SkipStep: {skipStep} | Tier: {tier}");

                    // Awaited, so boxes count down one after another rather than together.
                    yield return StartCoroutine(
                        AnimateCountdown(drawResultFields[idx], amt, idx, speed));
                }
            }

            boxesWin.Clear();

            Debug.LogError("All boxes finished countdown. Total final amount: " + totalFinalAmount);

            UIManager.Instance.SetTotalWinAmountValue();
            UIManager.Instance.numerAnim.CheckTake();
        }


        private IEnumerator AnimateCountdown(TextMeshProUGUI textField, float winAmount, int fieldIndex, float speed)
        {
            var current = winAmount;

            // Example: speed 0.0005 with a 60 fps frame of about 0.0167 s gives floor(33.3) = 33
            // taken per step, so 1500 empties in about 46 steps; a remainder such as 0.4 is taken
            // whole by the Min with current.
            while (current > 0)
            {
                textField.text = current.ToString("F0");

                // As many steps of one as speed fits into the last frame, at least one; a fraction
                // below one is taken in a single last step.
                var deduct = Mathf.Min(Mathf.Max(1, Mathf.FloorToInt(Time.deltaTime / speed)), current);
                current -= deduct;
                totalFinalAmount += deduct;

                // Update total UI immediately after deduction
                if (UIManager.Instance.m_TotalWinAmount != null)
                    UIManager.Instance.m_TotalWinAmount.text = totalFinalAmount.ToString("F0");

                // A wait shorter than a frame resumes on the next frame, which is why the step
                // size is scaled by Time.deltaTime.
                yield return new WaitForSeconds(speed);
            }

            textField.text = "0";

            // In Joker rounds the running sum shown is replaced by ApiHandler's win amount after
            // each box.
            if (ApiHandler.Instance.isJoker && UIManager.Instance.m_TotalWinAmount != null)
                UIManager.Instance.m_TotalWinAmount.text = ApiHandler.Instance.GetWinAmountValue().ToString();
        }
    }
}
