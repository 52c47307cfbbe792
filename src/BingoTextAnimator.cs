/*
 * Plays two endless DOTween sequences from Start. One spells the word out a letter at a time,
 * fades the text through three colours, then blanks it. The other swaps the butterfly image
 * between two sprites. Both sequences are linked to this GameObject, so DOTween kills them when it
 * is destroyed. Calling either public method again builds a second sequence that runs alongside
 * the first.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
   
public class BingoTextAnimator : MonoBehaviour
    {
        [Header("Text Animation")]
        [SerializeField] private TextMeshProUGUI bingoText;
        [SerializeField] private float stepDuration = 0.5f;
        [SerializeField] private float colorFadeDuration = 0.5f;
        [SerializeField] private float resetDelay = 0.3f;
        
        [Header("Butterfly Image Animation")]
        [SerializeField] private Image butterflyImage;
        [SerializeField] private Sprite sprite1;
        [SerializeField] private Sprite sprite2;
        [SerializeField] private float spriteSwapDuration = 0.5f;

        private string[] bingoSteps = { "B", "Bi", "Bin", "Bing", "Bingo" };
        private Color[] colors = { Color.red, Color.green, Color.blue };

        void Start()
        {
            PlayBingoLoop();
            PlayButterflySpriteLoop();
        }

        /// <summary>
        /// One cycle is five steps at 0.5 s, three fades at 0.5 s and a 0.3 s reset, about 4.3 s by
        /// default, repeating until this object is destroyed.
        /// </summary>
        public void PlayBingoLoop()
        {
            Sequence seq = DOTween.Sequence();

            for (int i = 0; i < bingoSteps.Length; i++)
            {
                // The copy gives each callback its own string; a closure over i would see the
                // loop's final value 5 and index past the array.
                string current = bingoSteps[i];
                seq.AppendCallback(() => bingoText.text = current);
                seq.AppendInterval(stepDuration);
            }

            foreach (var color in colors)
            {
                // Appended tweens run one after another, so the colour goes to red, then green,
                // then blue, 0.5 s each by default.
                seq.Append(bingoText.DOColor(color, colorFadeDuration));
            }

            // Blanking the text means each new cycle begins from an empty label before "B"
            // appears.
            seq.AppendCallback(() => bingoText.text = "");
            seq.AppendInterval(resetDelay);
            seq.SetLoops(-1).SetLink(gameObject);
        }

        /// <summary>
        /// Animates butterfly image sprites continuously
        /// </summary>
        public void PlayButterflySpriteLoop()
        {
            Sequence spriteSeq = DOTween.Sequence();
            
            spriteSeq.AppendCallback(() => butterflyImage.sprite = sprite1);
            spriteSeq.AppendInterval(spriteSwapDuration);
            
            spriteSeq.AppendCallback(() => butterflyImage.sprite = sprite2);
            // The second interval holds sprite2 as long as sprite1 was held, so one cycle lasts
            // twice spriteSwapDuration, 1 s by default.
            spriteSeq.AppendInterval(spriteSwapDuration);
            
            spriteSeq.SetLoops(-1).SetLink(gameObject); // Loop infinitely, until this object is destroyed
        }
    }
