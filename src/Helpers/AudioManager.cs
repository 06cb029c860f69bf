/*
 * Plays background music and effect and UI clips through three audio sources, following the
 * injected sound settings that every playing method reads. All effect and UI playback goes through
 * PlayClip, which checks the effects switch and the clip, then plays at once, or waits through a
 * coroutine and comes back to itself with no delay. Music is chosen and started in
 * SelectAndStartMusic, and UpdateVolumesFromSoundSettings applies later changes to volumes and the
 * music switch.
 */
using System.Collections;
using UnityEngine;
using Zenject;

namespace Template.Helpers
{
    /// <summary>
    /// Plays the music and the effect and UI clips through its audio sources, following the sound
    /// settings.
    /// </summary>
    public class AudioManager : MonoBehaviour
    {
        public AudioSource musicSource;
        public AudioSource effectsSource;
        public AudioSource uiSource;
        public AudioClip defaultUIClick;
        public SoundSettings soundSettings;

        [Inject]
        public void Construct(SoundSettings soundSettings)
        {
            this.soundSettings = soundSettings;
        }

        public void PauseMusic(bool pause)
        {
            if (pause)
                musicSource.Pause();
            else
                musicSource.UnPause();
        }

        /// <summary>
        /// A null name picks the first music clip, or with randomClip any of them.
        /// </summary>
        public void SelectAndStartMusic(bool randomClip, string musicClipName)
        {
            // A given name goes to ReturnMusicClip whatever randomClip says. With a null name and
            // three clips, randomClip false picks musicClips[0]. An empty list gives null, so
            // nothing plays below.
            AudioClip clip = musicClipName != null ? soundSettings.ReturnMusicClip(musicClipName)
                : soundSettings.musicClips.Count == 0 ? null
                : randomClip ? soundSettings.musicClips.RandomOption() : soundSettings.musicClips[0];
            musicSource.clip = clip;
            musicSource.loop = true;
            if (soundSettings.musicOn && clip != null)
                musicSource.Play();
        }

        public void UpdateVolumesFromSoundSettings()
        {
            musicSource.volume = soundSettings.musicVolume;
            effectsSource.volume = soundSettings.effectsVolume;
            // The UI source shares the effects volume, since the settings hold no UI volume of
            // their own.
            uiSource.volume = soundSettings.effectsVolume;
            // After Stop, Play starts the assigned clip again from its beginning rather than
            // resuming it.
            if (!soundSettings.musicOn)
                musicSource.Stop();
            else if (!musicSource.isPlaying)
                musicSource.Play();
        }

        public void PlayDefaulUIClick(float delay = 0, bool oneShot = true)
        {
            PlayClip(uiSource, defaultUIClick, delay, oneShot);
        }

        public void PlayUIClip(AudioClip audioClip, bool oneShot)
        {
            PlayClip(uiSource, audioClip, 0, oneShot);
        }

        /// <summary>
        /// Without oneShot, the clip found by name replaces whatever the effects source was
        /// playing.
        /// </summary>
        public void PlayEffectClip(float delay, string clipName, bool oneShot = false)
        {
            PlayClip(effectsSource, soundSettings.ReturnEffectClip(clipName), delay, oneShot);
        }

        public void PlayEffectImmediately(AudioClip audioClip, bool oneShot)
        {
            PlayClip(effectsSource, audioClip, 0, oneShot);
        }

        /// <summary>
        /// A one-shot clip plays over what the source plays; otherwise it replaces the source's clip.
        /// Nothing plays with effects off or without a clip.
        /// </summary>
        void PlayClip(AudioSource source, AudioClip clip, float delay, bool oneShot)
        {
            // UI clicks are also silenced by the effects switch, because the UI methods route
            // through here too.
            if (!soundSettings.effectsOn || clip == null)
                return;
            if (delay > 0)
            {
                // The coroutine calls back with a delay of 0, so the effects switch is checked
                // again when the delay ends.
                StartCoroutine(PlayClipDelayed(source, clip, delay, oneShot));
                return;
            }
            if (oneShot)
            {
                source.PlayOneShot(clip);
            }
            else
            {
                source.clip = clip;
                source.Play();
            }
        }

        IEnumerator PlayClipDelayed(AudioSource source, AudioClip clip, float delay, bool oneShot)
        {
            yield return new WaitForSeconds(delay);
            PlayClip(source, clip, 0, oneShot);
        }
    }
}
