using System.Collections.Generic;

namespace Template.WhoIs
{
    /// <summary>
    /// The levels of one content file.
    /// </summary>
    [System.Serializable]
    public class ContentData
    {
        public List<LevelData> levels = new List<LevelData>();
    }
}
