using System;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using Zenject;

namespace Template.Helpers
{
    /// <summary>
    /// Saves, loads and deletes JSON files under Application.persistentDataPath: one user list, and
    /// one data file per user, named after the active user.
    /// </summary>
    public class SaveUtility
    {
        [Serializable]
        public class Settings
        {
            public bool debugOn;
            public string userListFileName;
            public string userDataFolder;
            public string fileExtension;
            public string userDataFileName;
        }

        public Settings settings;

        [Inject]
        public void Construct(Settings settings)
        {
            this.settings = settings;
        }

        /// <summary>
        /// User data is read from and written to the active user's file from now on.
        /// </summary>
        public void SetActiveUser(string userName)
        {
            settings.userDataFileName = userName;
        }

        /// <summary>
        /// Returns null (the type's default) when there is no file.
        /// </summary>
        public T Load<T>(SaveFileType saveFileType, bool debugOn)
        {
            string path = ReturnFilePath(saveFileType, null);
            if (!File.Exists(path))
            {
                if (debugOn) Debug.Log("No save file: " + path);
                return default;
            }
            if (debugOn) Debug.Log("Load: " + path);
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
        }

        public void Save<T>(T data, SaveFileType saveFileType, bool debugOn)
        {
            string path = ReturnFilePath(saveFileType, null);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(data, Formatting.Indented));
            if (debugOn) Debug.Log("Saved: " + path);
        }

        /// <summary>
        /// Deletes the named file of that type, in the given folder or, with null, in the type's own
        /// folder. False when there was no such file.
        /// </summary>
        public bool Delete(string fileName, SaveFileType saveFileType, string folder, bool debugOn)
        {
            string path = ReturnFilePath(saveFileType, fileName);
            if (folder != null)
                path = Path.Combine(Application.persistentDataPath, folder, Path.GetFileName(path));
            if (!File.Exists(path))
            {
                if (debugOn) Debug.Log("Nothing to delete: " + path);
                return false;
            }
            File.Delete(path);
            if (debugOn) Debug.Log("Deleted: " + path);
            return true;
        }

        string ReturnFilePath(SaveFileType saveFileType, string fileName)
        {
            if (saveFileType == SaveFileType.userList)
                return Path.Combine(Application.persistentDataPath, (fileName ?? settings.userListFileName) + settings.fileExtension);
            return Path.Combine(Application.persistentDataPath, settings.userDataFolder, (fileName ?? settings.userDataFileName) + settings.fileExtension);
        }
    }
}
