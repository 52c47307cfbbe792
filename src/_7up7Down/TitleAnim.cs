/*
 * Cycles the title image through the sprites array at a fixed interval, forever, from a coroutine
 * started in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace _7up7Down
{

    public class TitleAnim : MonoBehaviour
    {
        public Image titleImage;
        public Sprite[] sprites;
        public float changeInterval = 1.0f;

        private int currentSpriteIndex = 0;

        void Start()
        {
            StartCoroutine(ChangeSpriteCoroutine());
        }

        IEnumerator ChangeSpriteCoroutine()
        {
            while (true)
            {
                // With an empty array nothing is shown, but the loop still waits each interval.
                if (sprites.Length > 0)
                {
                    titleImage.sprite = sprites[currentSpriteIndex];
                    currentSpriteIndex++;

                    // Wraps back to the first sprite; with three sprites the order is 0, 1, 2, 0.
                    if (currentSpriteIndex >= sprites.Length)
                    {
                        currentSpriteIndex = 0;
                    }
                }

                yield return new WaitForSeconds(changeInterval);
            }
        }
    }
}
