using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Zenject;

namespace Template.Helpers
{
    /// <summary>
    /// The texts of the selected language, one file per language in the Resources folder, looked
    /// up by key.
    /// </summary>
    public class Localization
    {
        [Serializable]
        public class Settings
        {
            public bool debugOn;
            public string defaultLanguage;
            public string textsFile;
            public string fileNameSeparator;
            public List<Language> languages = new List<Language>();
        }

        /// <summary>
        /// A language's key, as used in file names, and its own name for it.
        /// </summary>
        [Serializable]
        public class Language
        {
            public string key;
            public string name;
        }

        public Settings settings;
        public string selectedLanguage;
        Dictionary<string, string> texts = new Dictionary<string, string>();

        [Inject]
        public void Construct(Settings settings)
        {
            this.settings = settings;
            SetLanguage(settings.defaultLanguage);
        }

        public void SetLanguage(string language)
        {
            TextAsset textsFile = Resources.Load<TextAsset>(settings.textsFile + settings.fileNameSeparator + language);
            if (textsFile == null)
            {
                Debug.LogWarning("No texts for language: " + language);
                return;
            }
            texts = JsonConvert.DeserializeObject<Dictionary<string, string>>(textsFile.text);
            selectedLanguage = language;
            if (settings.debugOn) Debug.Log("Language: " + language);
        }

        /// <summary>
        /// A key with no text gives the key itself, so a missing text shows where it is used.
        /// </summary>
        public string Txt(string key)
        {
            if (key != null && texts.TryGetValue(key, out var txt))
                return txt;
            if (settings.debugOn) Debug.LogWarning("Missing text: " + key);
            return key;
        }
    }
}
