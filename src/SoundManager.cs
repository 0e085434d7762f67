/*
 * Each call first creates, once, a host object that survives scene loads and carries two
 * AudioSources: a looping one for music and one for one-shot sounds, so effects don't stop the
 * music.
 */
using UnityEngine;

namespace Dordevel
{
    /// <summary>
    /// Music and sounds by name, from Resources/Sounds, played on one kept object.
    /// </summary>
    public static class SoundManager
    {
        private static AudioSource _music;
        private static AudioSource _sounds;

        public static void PlayMusic(string musicName)
        {
            Init();
            AudioClip clip = Resources.Load<AudioClip>("Sounds/" + musicName);
            // The same clip already playing is left alone, so repeated calls don't restart the
            // track.
            if (_music.clip == clip && _music.isPlaying)
                return;
            _music.clip = clip;
            _music.loop = true;
            _music.Play();
        }

        public static void Play(string soundName)
        {
            Init();
            _sounds.PlayOneShot(Resources.Load<AudioClip>("Sounds/" + soundName));
        }

        public static void PlayClick()
        {
            Play("click");
        }

        private static void Init()
        {
            // Both sources are created together, so checking _music covers _sounds as well.
            if (_music != null)
                return;
            var host = new GameObject("SoundManager");
            Object.DontDestroyOnLoad(host);
            _music = host.AddComponent<AudioSource>();
            _sounds = host.AddComponent<AudioSource>();
        }
    }
}
