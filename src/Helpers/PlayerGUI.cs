using UnityEngine;

namespace Template.Helpers
{
    /// <summary>
    /// The player's info display; its settings are bound for it by GameInstaller.
    /// </summary>
    public class PlayerGUI : MonoBehaviour
    {
        [System.Serializable]
        public class Settings
        {
        }
    }
}
