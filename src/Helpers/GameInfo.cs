using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Zenject;

namespace Template.Helpers
{
    /// <summary>
    /// Reads the game info file (entries such as the version) from the Resources folder.
    /// </summary>
    public class GameInfo
    {
        [Serializable]
        public class Settings
        {
            public bool debugOn;
            public string infoFile;
        }

        Settings settings;
        Dictionary<string, string> entries = new Dictionary<string, string>();

        [Inject]
        public void Construct(Settings settings)
        {
            this.settings = settings;
            LoadInfoFiles();
        }

        public void LoadInfoFiles()
        {
            TextAsset infoFile = Resources.Load<TextAsset>(settings.infoFile);
            if (infoFile == null)
            {
                Debug.LogWarning("Game info file missing: " + settings.infoFile);
                return;
            }
            entries = JsonConvert.DeserializeObject<Dictionary<string, string>>(infoFile.text);
            if (settings.debugOn) Debug.Log("Game info: " + infoFile.text);
        }

        /// <summary>
        /// Null when the file has no such entry.
        /// </summary>
        public string ReturnEntry(string key)
        {
            return entries.TryGetValue(key, out var value) ? value : null;
        }
    }
}
