/*
 * Drives a spinning prize wheel in Unity. Rotate starts a physics spin with a fixed angular
 * velocity. SpinThenStop waits three seconds, asks ApiHandler for the winning number and maps it
 * to a slot angle through the paired rewards and angles arrays. SmoothRotate then eases the wheel
 * onto that angle over two seconds. When the wheel lands, GetReward and Win update the sounds and
 * UI from the server's win amount and request a history refresh one second later. The isSpinning
 * flag blocks overlapping spins, and SetWheelAngle places the wheel on the last history result
 * without animation.
 */
using System.Collections;
using TMPro;
using UnityEngine;

namespace TitliSorat
{
    public class Roulette : MonoBehaviour
    {
        private Rigidbody2D rbody;
        /// <summary>
        /// Angular velocity is in degrees per second, and a negative value turns the wheel
        /// clockwise.
        /// </summary>
        private float RotatePower = -600.0f;
        public float StopTime = 2.0f; // Time before wheel stops
        /// <summary>
        /// Starts at 1 and keeps the last winning number until the next spin replaces it with the
        /// server value. GetReward and GetWinNumber read it.
        /// </summary>
        private int TargetReward = 1; // Store reward at runtime

        // Reward values & angles
        private int[] rewards = {1,-1,0,-1,9,-1,8,-1,7,-1,6,-1,5,-1,4,-1,3,-1,2,-1};
        /// <summary>
        /// Each index pairs with the same index in rewards. Slots are 18 degrees apart, so the 20
        /// slots cover 360 degrees; for example, reward 9 sits at index 4, angle -74.
        /// </summary>
        private float[] angles =
        {
            -2f, -20f, -38f, -56f, -74f, -92f, -110f, -128f, -146f, -164f, -182f, -200f, -218f, -236f, -254f, -272f, -290f,
            -308f, -326f, -344f
        };

        private bool isSpinning;
        private bool showRebet;

        // Start is called before the first frame update
        private void Start()
        {
            rbody = GetComponent<Rigidbody2D>();
        }
        
        public void SetWheelAngle()
        {
            print("Roulette SetWheelAngle");
            int latestReward = ApiHandler.Instance.latestHistoryReward;

            // A value of -1 would match the first blank slot, so it is skipped and the wheel keeps
            // its current angle.
            if (latestReward != -1) // Ensure valid reward
            {
                int index = GetIndexForReward(latestReward);
                if (index != -1)
                {
                    float wheelAngle = angles[index];
                    transform.eulerAngles = new Vector3(0, 0, wheelAngle);
                    print($"Wheel initialized to history reward {latestReward} at angle {wheelAngle}");
                }
            }
        }

        public void Rotate()
        {
            if (!isSpinning)
            {
                UIManager.Instance.m_BottomMessageBox.text = "FOR AMUSEMENT ONLY NO CASH VALUE.";
                UIManager.Instance.StopBetWinGlow();
                SoundManager.Instance.PlayWheelRotateSound();
                isSpinning = true;
                // Physics simulation is turned back on here because every stop path turns it off.
                rbody.simulated = true; // Enable physics
                rbody.angularVelocity = RotatePower; // Start rotation
                StartCoroutine(SpinThenStop()); // Wait 3 sec before stopping
            }
        }

        private IEnumerator SpinThenStop()
        {
            yield return new WaitForSeconds(3.0f); // Spin freely for 3s

            // The winning number is read only after the free spin, so the server has three seconds
            // to provide it.
            TargetReward = ApiHandler.Instance.GetWinningNumberValue();
            print("Target Reward After Spin: " + TargetReward);
            int targetIndex = GetIndexForReward(TargetReward);

            // An unknown number stops the wheel at once and returns without calling Win, so the
            // timer and UI are not updated for that round.
            if (targetIndex == -1)
            {
                Debug.LogError($"Invalid Reward Value: {TargetReward}");
                isSpinning = false;
                rbody.angularVelocity = 0;
                rbody.simulated = false;
                yield break;
            }

            rbody.simulated = false; // Stop physics-based spinning
            rbody.angularVelocity = 0;

            // **Check current angle before applying new rotation**
            float currentAngle = transform.eulerAngles.z;
            float targetAngle = angles[targetIndex];

            // Ensure we're rotating forward correctly (clockwise)
            if (targetAngle > currentAngle)
            {
                targetAngle -= 360f;
            }

            // The transform reports z in the range 0 to 360, while the slot angles are negative.
            // For example, with current 100 and target -74, the wheel sweeps 174 degrees
            // clockwise.
            StartCoroutine(SmoothRotate(currentAngle, targetAngle, 2f));
        }


        private IEnumerator StopAtTarget(int targetIndex)
        {
            yield return new WaitForSeconds(StopTime); // Spin freely for `StopTime`

            rbody.simulated = false; // Stop physics-based spinning
            rbody.angularVelocity = 0;

            // Get target angle based on the target index
            float targetAngle = angles[targetIndex];
            float currentAngle = transform.eulerAngles.z;

            // Ensure correct direction (ensure it doesn’t go backwards)
            if (targetAngle < currentAngle)
            {
                targetAngle += 360f; // Adjust if the target angle is behind the current position
            }

            StartCoroutine(SmoothRotate(currentAngle, targetAngle, 2f));
        }
        
        private IEnumerator SmoothRotate(float startAngle, float targetAngle, float duration)
        {
            float elapsedTime = 0f;

            while (elapsedTime < duration)
            {
                // Calculate smooth interpolation (ease-out)
                float t = elapsedTime / duration;
                // Cubic ease-out: at t = 0.5 the wheel has covered 1 - 0.125 = 0.875 of the sweep,
                // so it slows sharply near the end.
                t = 1 - Mathf.Pow(1 - t, 3); // Cubic ease-out effect
                float newAngle = Mathf.Lerp(startAngle, targetAngle, t);

                transform.eulerAngles = new Vector3(0, 0, newAngle);

                elapsedTime += Time.deltaTime;
                yield return null;
            }
            SoundManager.Instance.StopWheelRotateSound();
            // The loop can end before t reaches 1, so this snaps the wheel exactly onto the
            // target. The % operator keeps the sign, so -74 stays -74.
            transform.eulerAngles = new Vector3(0, 0, targetAngle % 360); // Normalize angle
            isSpinning = false;
            GetReward();
            //Check For Win :-
            UIManager.Instance.SetWinValueGlow();
        }

        /// <summary>
        /// Returns the first matching index, so -1 always maps to index 1.
        /// </summary>
        private int GetIndexForReward(int rewardValue)
        {
            for (int i = 0; i < rewards.Length; i++)
            {
                if (rewards[i] == rewardValue)
                    return i;
            }
            return -1; // Return -1 if reward is not found
        }

        public void GetReward()
        {
            Debug.Log("Stopped at Reward: " + TargetReward);
            Win(TargetReward); // Send reward as value
        }
        
        public void Win(int Score)
        {
            // This runs before the blank-slot check, so the timer is fetched even when nothing is
            // won.
            if (!ApiHandler.Instance.isTimerFrozen)
            {
                ApiHandler.Instance.GetTimer();
            }
            if (Score == -1)
            {
                Debug.Log("Stopped at a Null Slot (-1), No Win!");
                return;
            }
            // Whether the player won is decided by the server's win amount, not by Score.
            if (ApiHandler.Instance.GetWinAmountValue() > 0)
            {
                SoundManager.Instance.PlayWinSound();
                UIManager.Instance.GlowTake(true);
                UIManager.Instance.m_BottomMessageBox.text = "Congratulations!!! You Win.";
            }
            else
            {
                UIManager.Instance.m_BottomMessageBox.text = "Please Bet to Start Game . Minimum Bet=5";
                // The lose sound plays only when the player had placed a bet.
                if (BetManager.Instance.GetTotalBetAmount() > 0)
                {
                    SoundManager.Instance.PlayLooseSound();
                }

            }

            UIManager.Instance.isWinAnimCompleted = true;
            UIManager.Instance.SetTotalWinAmountValue();
            StartCoroutine(WaitForSecondsToUpdateHistory());
            UIManager.Instance.isBetAccepted = false;
            
        }

        IEnumerator WaitForSecondsToUpdateHistory()
        {
            yield return new WaitForSeconds(1);
            Debug.LogError("Updatinggg Laast History");
            ApiHandler.Instance.GetHistory(ApiHandler.Instance.gameId);
        }

        /// <summary>
        /// Before any spin, this returns the initial value 1.
        /// </summary>
        public int GetWinNumber()
        {
            print("Winning Number: " + TargetReward); // Send reward as value
            return TargetReward;
        }
    }
}
