/*
 * Keeps one audio player alive for the whole game: the first instance becomes Instance and
 * survives scene loads, and later copies destroy themselves. Looping music goes through
 * musicSource and every effect is a one-shot on soundSource, so stopping that source silences all
 * effects at once. A few methods space effects out in time with a coroutine or Invoke.
 */
using UnityEngine;

namespace TitliSorat
{
    public class SoundManager : MonoBehaviour
    {
        public static SoundManager Instance { get; private set; }

        public AudioSource musicSource;
        public AudioSource soundSource;

        [Header("Background Music")]
        public AudioClip backgroundMusic;

        [Header("Sound Effects")]

        public AudioClip m_WheelRotateSound;
        public AudioClip m_ButtonClickSound;
        public AudioClip m_TimerSound;
        public AudioClip m_TakeButton;
        public AudioClip m_WinSound;
        public AudioClip m_LoseSound;
        public AudioClip m_BetSound;
        public AudioClip m_TakeCollect;

        private const string MusicPrefKey = "Music";
        private const string SoundPrefKey = "Sound";
        private void Awake()
        {
            // A SoundManager arriving with a newly loaded scene destroys its whole GameObject, so
            // only the first one's clips and sources are used through Instance.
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

        private void Start()
        {
        }
        public void PlayMusic(AudioClip clip)
        {
            // Returns even when the same clip is paused or stopped, so asking for the current
            // track never restarts it; UnPauseMusic resumes it.
            if (musicSource.clip == clip) return; // avoid replaying same music
            musicSource.clip = clip;
            musicSource.loop = true;
            musicSource.Play();
        }

        public void PauseMusic() => musicSource.Pause();
        public void UnPauseMusic() => musicSource.UnPause();
        public void MuteSound(bool mute) => soundSource.mute = mute;

        public void PlaySound(AudioClip clip)
        {
            // PlayOneShot lets effects overlap on one source instead of cutting each other off.
            soundSource.PlayOneShot(clip);
        }

        public void PlayWheelRotateSound()
        {
            PlaySound(m_WheelRotateSound);
        }
        public void StopWheelRotateSound()
        {
            // Stop halts everything on soundSource, not only the wheel clip, so any win, bet or
            // click effect still sounding is cut too.
            if (soundSource.isPlaying)
            {
                soundSource.Stop();
            }
        }
        // Plays the bet sound 5 times with a 0.2f delay between each
        public void TakeCollectedSound()
        {
            // Five bet sounds 0.2 seconds apart last about one second, driven by a coroutine on
            // this object.
            StartCoroutine(PlayBetSoundMultipleTimes(5, 0.2f));
        }

        // Coroutine to play the sound multiple times with a delay
        private System.Collections.IEnumerator PlayBetSoundMultipleTimes(int times, float delay)
        {
            for (int i = 0; i < times; i++)
            {
                PlaySound(m_BetSound);
                yield return new WaitForSeconds(delay);
            }
        }

        public void PlayWinSound()
        {
            PlaySound(m_WinSound);
        }
        public void PlayLooseSound()
        {
            PlaySound(m_LoseSound);
        }

        public void PlayButtonClickSound()
        {
            PlaySound(m_ButtonClickSound);
        }
        public void PlayTakeCollectSound()
        {
            PlaySound(m_TakeCollect);
        }
        public void PlayTakeButtonSound()
        {
            PlaySound(m_TakeButton);
            // The collect sound starts 0.4 seconds after the take button sound, scheduled by
            // method name through Invoke.
            Invoke(nameof(PlayTakeCollectSound),.4f);
        }
        
        public void PlayTakConinSound()
        {
            TakeCollectedSound();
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
