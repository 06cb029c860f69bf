using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Template.Helpers
{
    /// <summary>
    /// Shows the sound settings with a toggle each for music and effects; a change applies at
    /// once.
    /// </summary>
    public class OptionsPanel : MonoBehaviour
    {
        public Toggle musicToggle;
        public Toggle effectsToggle;

        SoundSettings soundSettings;
        AudioManager audioManager;

        [Inject]
        public void Construct(AudioManager audioManager)
        {
            this.audioManager = audioManager;
        }

        public void Init(SoundSettings soundSettings)
        {
            // Kept null while the toggles are set, so only a player's change applies.
            this.soundSettings = null;
            musicToggle.isOn = soundSettings.musicOn;
            effectsToggle.isOn = soundSettings.effectsOn;
            this.soundSettings = soundSettings;
        }

        public void Show(bool enable)
        {
            gameObject.SetActive(enable);
        }

        public void MusicToggleChanged(bool value)
        {
            if (soundSettings == null) return;
            soundSettings.musicOn = value;
            audioManager.UpdateVolumesFromSoundSettings();
        }

        public void EffectsToggleChanged(bool value)
        {
            if (soundSettings == null) return;
            soundSettings.effectsOn = value;
            audioManager.UpdateVolumesFromSoundSettings();
        }
    }
}
