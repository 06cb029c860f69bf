using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using Zenject;

namespace Template.Helpers
{
    /// <summary>
    /// Keeps the player's sound settings in a default file under Application.persistentDataPath, as
    /// string values grouped by section.
    /// </summary>
    public class GameSavedSettings
    {
        const string audioSection = "audio";
        const string defaultFileName = "gameSettings.json";

        /// <summary>
        /// Null until a default file was read or defaults were built.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> settingsDictionaries;

        SoundSettings soundSettings;

        [Inject]
        public void Construct(SoundSettings soundSettings)
        {
            this.soundSettings = soundSettings;
        }

        string DefaultFilePath => Path.Combine(Application.persistentDataPath, defaultFileName);

        /// <summary>
        /// A missing or unreadable file leaves settingsDictionaries null.
        /// </summary>
        public void LoadSettingsFromDefaultFile()
        {
            settingsDictionaries = null;
            if (!File.Exists(DefaultFilePath))
                return;
            try
            {
                settingsDictionaries = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(DefaultFilePath));
            }
            catch (JsonException e)
            {
                Debug.LogWarning("Settings file not readable: " + e.Message);
            }
        }

        /// <summary>
        /// The current sound settings are written out first, so changes made since are kept.
        /// </summary>
        public void SaveSettingsToDefaultFile()
        {
            if (settingsDictionaries == null)
                InitDefaultSettings(soundSettings);
            settingsDictionaries[audioSection] = ReturnAudioDictionary(soundSettings);
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(DefaultFilePath, JsonConvert.SerializeObject(settingsDictionaries, Formatting.Indented));
        }

        public void InitDefaultSettings(SoundSettings soundSettings)
        {
            settingsDictionaries = new Dictionary<string, Dictionary<string, string>>() { { audioSection, ReturnAudioDictionary(soundSettings) } };
        }

        /// <summary>
        /// Entries the saved file lacks are added from the given defaults; saved values stay.
        /// </summary>
        public void UpdateDefaultAudioSettings(SoundSettings soundSettings)
        {
            if (!settingsDictionaries.TryGetValue(audioSection, out var saved) || saved == null)
                settingsDictionaries[audioSection] = saved = new Dictionary<string, string>();
            foreach (var entry in ReturnAudioDictionary(soundSettings))
                saved.TryAdd(entry.Key, entry.Value);
        }

        /// <summary>
        /// Copies the saved values into the sound settings object.
        /// </summary>
        public void UpdateSoundSettings(SoundSettings soundSettings)
        {
            var saved = settingsDictionaries[audioSection];
            soundSettings.musicOn = bool.Parse(saved[nameof(soundSettings.musicOn)]);
            soundSettings.effectsOn = bool.Parse(saved[nameof(soundSettings.effectsOn)]);
            soundSettings.musicVolume = float.Parse(saved[nameof(soundSettings.musicVolume)], CultureInfo.InvariantCulture);
            soundSettings.effectsVolume = float.Parse(saved[nameof(soundSettings.effectsVolume)], CultureInfo.InvariantCulture);
        }

        Dictionary<string, string> ReturnAudioDictionary(SoundSettings soundSettings)
        {
            return new Dictionary<string, string>()
            {
                { nameof(soundSettings.musicOn), soundSettings.musicOn.ToString() },
                { nameof(soundSettings.effectsOn), soundSettings.effectsOn.ToString() },
                { nameof(soundSettings.musicVolume), soundSettings.musicVolume.ToString(CultureInfo.InvariantCulture) },
                { nameof(soundSettings.effectsVolume), soundSettings.effectsVolume.ToString(CultureInfo.InvariantCulture) }
            };
        }
    }
}
