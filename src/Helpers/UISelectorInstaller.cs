using Zenject;

namespace Template.Helpers
{
    /// <summary>
    /// Installer of the UI selector; its settings are bound for it by GameInstaller.
    /// </summary>
    public class UISelectorInstaller : MonoInstaller<UISelectorInstaller>
    {
        [System.Serializable]
        public class Settings
        {
        }
    }
}
