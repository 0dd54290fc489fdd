using System.Collections;
using UnityEngine;

namespace _SmashCube
{
    /// <summary>
    /// Plays sound effects and the background music; the sound and music switches are kept in
    /// PlayerPrefs.
    /// </summary>
    public class SoundManager : MonoBehaviour
    {
        public static SoundManager Instance { get; private set; }

        private const string SoundOffKey = "SOUND_OFF";
        private const string MusicOffKey = "MUSIC_OFF";

        [Header("Sounds")]
        public Sound background;
        public Sound button;
        public Sound gameWin;
        public Sound gameOver;

        [Header("Sources")]
        [SerializeField]
        private AudioSource sfxSource, musicSource;

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            sfxSource.mute = IsSoundOff();
            musicSource.mute = IsMusicOff();

            musicSource.clip = background.clip;
            musicSource.loop = true;
            musicSource.Play();
        }

        public void PlaySound(Sound sound, bool loop = false, bool autoScaleVolume = true)
        {
            if (IsSoundOff() || sound.clip == null)
            {
                return;
            }

            // Each copy already playing lowers the volume of the new one.
            float volume = autoScaleVolume && sound.simultaneousPlayCount > 0
                ? 1f / (sound.simultaneousPlayCount + 1)
                : 1f;

            if (loop)
            {
                sfxSource.clip = sound.clip;
                sfxSource.loop = true;
                sfxSource.volume = volume;
                sfxSource.Play();
            }
            else
            {
                sfxSource.PlayOneShot(sound.clip, volume);
                StartCoroutine(CR_CountPlaying(sound));
            }
        }

        /// <summary>
        /// Counts the sound as playing for the length of its clip.
        /// </summary>
        private IEnumerator CR_CountPlaying(Sound sound)
        {
            sound.simultaneousPlayCount++;
            yield return new WaitForSecondsRealtime(sound.clip.length);
            sound.simultaneousPlayCount--;
        }

        public void ButtonClickSound()
        {
            PlaySound(button);
        }

        public bool IsSoundOff()
        {
            return PlayerPrefs.GetInt(SoundOffKey, 0) == 1;
        }

        public bool IsMusicOff()
        {
            return PlayerPrefs.GetInt(MusicOffKey, 0) == 1;
        }

        public void ToggleSound()
        {
            bool off = !IsSoundOff();
            PlayerPrefs.SetInt(SoundOffKey, off ? 1 : 0);
            sfxSource.mute = off;
        }

        public void ToggleMusic()
        {
            bool off = !IsMusicOff();
            PlayerPrefs.SetInt(MusicOffKey, off ? 1 : 0);
            musicSource.mute = off;
        }
    }
}
