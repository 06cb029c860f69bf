/*
 * Groups the settings objects for the shared helper services; GameInstaller.InstallHelpers binds
 * each under its own type, and InstallHelperFactories reads the effect, pop-up and language item
 * prefabs from three of them.
 */
using UnityEngine;
using Zenject;

using Template.Helpers;

namespace Template.WhoIs
{
    [System.Serializable]
    public class HelpersSettings
    {
        public TimerSettings timerSettings;
        public SoundSettings soundSettings;
        public DataManager.Settings dataSettings;
        public SaveUtility.Settings saveUtilitySettings;
        public GameInfo.Settings gameInfoSettings;
        public Localization.Settings localizationSettings;
        public MenuManager.Settings menuSettings;
        public UISelectorInstaller.Settings uISelectorSettings;
        public LanguagePanel.Settings languagePanelSettings;
        public FxManager.Settings fxManagerSettings;
        public PopUpManager.Settings popupManagerSettings;
        public PlayerGUI.Settings playerGUISettings;
    }
}
