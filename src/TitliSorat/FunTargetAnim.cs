/*
 * Cycles the center ball through its sprites every 0.05 seconds and, once asked to stop, keeps
 * cycling until it reaches an allowed index. StopMiddleAnimation raises the stop request half a
 * second later. The coroutine then stops on the first shown index listed in validStopIndices,
 * which SetValidStopIndices or EnableZeroStopOnly must supply. SetImageDirectlyByIndex sets a
 * sprite without any animation.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace TitliSorat
{

    public class FunTargetAnim : MonoBehaviour
    {
        public Image CenterBall;
        public Sprite[] CenterBallSprites;
        private float middleChangeInterval = 0.05f;
        private Coroutine middleSpriteChangeCoroutine;
        private bool isMiddleAnimating = false;
        private bool requestStop = false;
        /// <summary>
        /// Indices the animation may stop on. With an empty list a stop request is never met and
        /// cycling goes on.
        /// </summary>
        private int[] validStopIndices = new int[0];

        public void SetValidStopIndices(int[] indices)
        {
            validStopIndices = indices;
        }

        public void StartMiddleAnimation()
        {
            // A second start while running is ignored, so only one coroutine drives the sprite.
            if (!isMiddleAnimating && CenterBallSprites.Length > 0)
            {
                isMiddleAnimating = true;
                requestStop = false;
                middleSpriteChangeCoroutine = StartCoroutine(ChangeSpriteContinuously());
            }
        }

        public void StopMiddleAnimation()
        {
            if (isMiddleAnimating)
            {
                // Invoke looks up StopSet by name, so renaming that method breaks the stop.
                Invoke("StopSet", 0.5f);
            }
        }
        void StopSet()
        {
            requestStop = true;
        }
        private IEnumerator ChangeSpriteContinuously()
        {
            int index = 0;

            while (isMiddleAnimating)
            {
                CenterBall.sprite = CenterBallSprites[index];

                // The check comes after the sprite is shown, so the ball rests on the stopping
                // index. The allowed list is then emptied, so each run needs new indices.
                if (requestStop && IsValidStopIndex(index))
                {
                    isMiddleAnimating = false;
                    validStopIndices = new int[0];
                    yield break; // Stop the coroutine here
                }

                // Example with 12 sprites: the index goes 0 to 11 and then back to 0.
                index = (index + 1) % CenterBallSprites.Length;
                yield return new WaitForSeconds(middleChangeInterval);
            }
        }

        private bool IsValidStopIndex(int index)
        {
            foreach (int i in validStopIndices)
            {
                if (index == i) return true;
            }
            return false;
        }

        public void EnableZeroStopOnly()
        {
            validStopIndices = new int[] { 0 }; // Only allow index 0
        }

        public void SetImageDirectlyByIndex(int index)
        {
            if (CenterBallSprites != null && index >= 0 && index < CenterBallSprites.Length)
            {
                CenterBall.sprite = CenterBallSprites[index];
                Debug.Log($"🎯 Set CenterBall sprite directly to index: {index}");
            }
            else
            {
                Debug.LogWarning($"❌ Invalid sprite index: {index}. Available sprites: {CenterBallSprites?.Length}");
            }
        }
    }
}
