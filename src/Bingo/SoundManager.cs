/*
 * Plays background music and one-shot effects through two AudioSources, reached through a static
 * Instance that survives scene loads. Most public methods pass a fixed clip to PlaySound, which
 * uses PlayOneShot so effects can overlap on soundSource; the take-collect sequence is a coroutine
 * that repeats one clip and then plays another.
 */
using System.Collections;
using UnityEngine;

namespace Bingo
{
    public class SoundManager : MonoBehaviour
    {
        public AudioSource musicSource;
        public AudioSource soundSource;

        [Header("Background Music")] public AudioClip backgroundMusic;

        [Header("Sound Effects")] public AudioClip m_TakeButton;
        public AudioClip m_TakeStop;
        public AudioClip m_BetSound;
        public AudioClip m_NumberAnimStartSound;
        public AudioClip m_SlotEnd;
        public AudioClip m_Lose;
        public AudioClip m_Win;
        public AudioClip m_CardFlipWin;
        public AudioClip m_CardFlipLoss;
        public AudioClip m_TakeCollect;

        private const string MusicPrefKey = "Music";
        private const string SoundPrefKey = "Sound";

        public static SoundManager Instance { get; private set; }

        private void Awake()
        {
            // The first instance becomes Instance and persists; any later copy destroys its own
            // game object.
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }

            PlayMusic(backgroundMusic);
        }

        private void Start()
        {
        }

        public void PlayMusic(AudioClip clip)
        {
            // Returns early when the clip is already assigned, so a repeat call does not restart
            // playback; with loop off the clip plays once.
            if (musicSource.clip == clip)
                return;
            musicSource.clip = clip;
            musicSource.loop = false;
            musicSource.Play();
        }


        public void PauseMusic()
        {
            musicSource.Pause();
        }

        public void UnPauseMusic()
        {
            musicSource.UnPause();
        }

        /// <summary>
        /// Mutes only the effects source; music keeps playing.
        /// </summary>
        public void MuteSound(bool mute)
        {
            soundSource.mute = mute;
        }

        public void PlaySound(AudioClip clip)
        {
            // PlayOneShot overlaps with clips already playing and leaves soundSource.clip
            // unchanged.
            soundSource.PlayOneShot(clip);
        }

        public void PlayWinNumberStartSound()
        {
            PlaySound(m_NumberAnimStartSound);
        }

        public void PlaySlotEndSound()
        {
            PlaySound(m_SlotEnd);
        }

        public void PlaySlotEndSoundWithDelay()
        {
            StartCoroutine(PlaySlotEndSoundDelayed());
        }

        private IEnumerator PlaySlotEndSoundDelayed()
        {
            // The slot-end clip sounds 0.2 s after the call.
            yield return new WaitForSeconds(0.2f);
            PlaySound(m_SlotEnd);
        }

        public void StopWinNumberStartSound()
        {
            // Stop halts everything playing on soundSource, including other one-shots.
            if (soundSource.isPlaying) soundSource.Stop();
        }

        public void PlayWinSound()
        {
            PlaySound(m_Win);
        }

        public void PlayLooseSound()
        {
            PlaySound(m_Lose);
        }

        public void PlayCardFlipWinSound()
        {
            PlaySound(m_CardFlipWin);
        }

        public void PlayCardFlipLossSound()
        {
            PlaySound(m_CardFlipLoss);
        }

        public void PlayBetSound()
        {
            PlaySound(m_BetSound);
        }

        public void PlayTakeButtonSound()
        {
            PlaySound(m_TakeButton);
        }

        public void PlayTakConinSound()
        {
            TakeCollectedSound();
        }

        public void TakeCollectedSound()
        {
            // Five take clicks 0.15 s apart, then the stop clip, about 0.75 s in all.
            StartCoroutine(PlayTakeButtonSoundMultipleTimes(5, 0.15f));
        }

        private IEnumerator PlayTakeButtonSoundMultipleTimes(int times, float delay)
        {
            for (var i = 0; i < times; i++)
            {
                PlaySound(m_TakeButton);
                yield return new WaitForSeconds(delay);
            }

            print("Take Collected Sound Played " + times + " times with " + delay +
                  " seconds delay between each sound.");
            PlayTaakeStopSound();
        }

        public void PlayTaakeStopSound()
        {
            PlaySound(m_TakeStop);
        }

        public void PlayTickSound()
        {
            // Reuses the bet clip.
            PlaySound(m_BetSound);
        }
    }
}
