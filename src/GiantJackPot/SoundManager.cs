/*
 * Plays game clips as one-shots on one shared AudioSource, so a new sound layers over any still
 * playing instead of stopping it; each Play method just picks its assigned clip.
 */
using UnityEngine;

namespace GiantJackPot
{
    /// <summary>
    /// A single instance that persists across scene loads. Every game sound goes through its
    /// sound source.
    /// </summary>
    public class SoundManager : MonoBehaviour
    {
        public static SoundManager Instance { get; private set; }

        public AudioSource soundSource;

        [Header("Sound Effects")]
        public AudioClip m_ButtonClickSound;
        public AudioClip m_TimerSound;
        public AudioClip m_TakeButton;
        public AudioClip m_BetSound;
        public AudioClip m_TakeCollect;

        private void Awake()
        {
            // The first instance claims Instance and survives scene loads; a later one destroys
            // itself, so clips assigned on it are never used.
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }

        public void PlaySound(AudioClip clip)
        {
            soundSource.PlayOneShot(clip);
        }

        public void PlayButtonClickSound()
        {
            PlaySound(m_ButtonClickSound);
        }

        public void PlayTakeCollectSound()
        {
            PlaySound(m_TakeCollect);
        }

        /// <summary>
        /// Two clips play in sequence; destroying this object before the delay ends drops the
        /// second.
        /// </summary>
        public void PlayTakeButtonSound()
        {
            PlaySound(m_TakeButton);
            // The collect sound follows 0.4 s later.
            Invoke(nameof(PlayTakeCollectSound), .4f);
        }

        public void PlayTimerSound()
        {
            PlaySound(m_TimerSound);
        }

        public void PlayBetSound()
        {
            PlaySound(m_BetSound);
        }
    }
}
