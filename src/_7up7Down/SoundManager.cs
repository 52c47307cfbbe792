/*
 * Plays the game's audio through one long-lived component: the first instance becomes the shared
 * Instance and survives scene loads, looping background music runs on musicSource, and every
 * effect goes through soundSource as a one-shot. Each named Play method passes its assigned clip
 * to PlaySound, and Start plays the start clip once.
 */
using UnityEngine;

namespace _7up7Down
{
    public class SoundManager : MonoBehaviour
    {
        public static SoundManager Instance { get; private set; }
        public AudioSource musicSource;
        public AudioSource soundSource;

        [Header("Background Music")]
        public AudioClip backgroundMusic;

        [Header("Sound Effects")]
        public AudioClip m_StartSound;
        public AudioClip m_WheelRotateSound;
        public AudioClip m_ButtonClickSound;
        public AudioClip m_TimerSound;
        public AudioClip m_TakeButton;
        public AudioClip m_WinSound;
        public AudioClip m_LoseSound;
        public AudioClip m_BetSound;
        public AudioClip m_TakeCollect;
        public AudioClip NextGameStarting;

        private const string MusicPrefKey = "Music";
        private const string SoundPrefKey = "Sound";

        private void Awake()
        {
            // Only the first copy claims Instance and is kept across scene loads; any later copy
            // destroys its own GameObject, so a single manager handles audio.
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
            PlayStartSound();
        }

        public void PlayMusic(AudioClip clip)
        {
            // Returns early if the clip is already assigned, so repeated calls neither restart the
            // track nor resume it after PauseMusic.
            if (musicSource.clip == clip) return;

            musicSource.clip = clip;
            musicSource.loop = true;
            musicSource.Play();
        }
        public void PauseMusic()
        {
            musicSource.Pause();
        }

        public void UnPauseMusic() { musicSource.UnPause(); }

        public void MuteSound(bool mute)
        {
            // Mutes effects only; musicSource is unaffected.
            soundSource.mute = mute;
        }
        public void PlaySound(AudioClip clip)
        {
            // PlayOneShot lets several effects overlap on the one source.
            soundSource.PlayOneShot(clip);
        }
        public void PlayWheelRotateSound() { PlaySound(m_WheelRotateSound); }
        public void PlayStartSound() { PlaySound(m_StartSound); }
        public void StopWheelRotateSound()
        {
            // Stop halts everything on soundSource, so any other effect playing at that moment is
            // cut off too.
            if (!soundSource.isPlaying) return;
            soundSource.Stop();
        }
        public void PlayWinSound() { PlaySound(m_WinSound); }
        public void NextGameStartingSound() { PlaySound(NextGameStarting); }
        public void PlayLooseSound() { PlaySound(m_LoseSound); }
        public void PlayButtonClickSound() { PlaySound(m_ButtonClickSound); }
        public void PlayTakeButtonSound() { PlaySound(m_TakeButton); }
        public void PlayTimerSound() { PlaySound(m_TimerSound); }
        public void PlayBetSound() { PlaySound(m_BetSound); }
        public void PlayTickSound() { PlaySound(m_BetSound); }
    }
}
