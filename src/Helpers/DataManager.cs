using System;
using Zenject;

namespace Template.Helpers
{
    /// <summary>
    /// Names the data folders inside Resources and keeps the language of the content files.
    /// </summary>
    public class DataManager
    {
        [Serializable]
        public class Settings
        {
            public bool debugOn;
            public string contentFolder;
            public string imagesFolder;
            public string fileNameSeparator;
            public string language;
        }

        public Settings settings;

        [Inject]
        public void Construct(Settings settings)
        {
            this.settings = settings;
        }

        /// <summary>
        /// The folder ends with its separator, so a file name can be appended directly.
        /// </summary>
        public string ReturnFolderPath(PathFolderType pathFolderType)
        {
            return pathFolderType == PathFolderType.content ? settings.contentFolder : settings.imagesFolder;
        }
    }
}
