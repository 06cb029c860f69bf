/*
 * Asset-based configuration. GameSettingsInstaller, created from the asset menu, binds the whole
 * HelpersSettings and GameSettings objects into the container; GameInstaller receives them by
 * injection and binds each nested Settings field under its own type. GameSettings only groups the
 * per-manager settings edited in the asset.
 */
using UnityEngine;
using Zenject;

using Template.Helpers;

namespace Template.WhoIs
{
    [CreateAssetMenu(fileName = "GameSettingsInstaller", menuName = "Installers/Sphinx/GameSettingsInstaller")]
    public class GameSettingsInstaller : ScriptableObjectInstaller<GameSettingsInstaller>
    {
        public HelpersSettings helpersSettings;
        public GameSettings gameSettings;

        public override void InstallBindings()
        {
            // BindInstance registers the asset's existing objects under their own types, so
            // consumers get this data rather than new instances.
            Container.BindInstance(helpersSettings);
            Container.BindInstance(gameSettings);
        }
    }

    [System.Serializable]
    public class GameSettings
    {
        public ContentManager.Settings contentManagerSettings;
        public GameManager.Settings gameManagerSettings;
        public LoginManager.Settings loginManagerSettings;
        public NewUserPanel.Settings newUserPanelSettings;
        public AvatarManager.Settings avatarManagerSettings;
        public AvatarPanel.Settings avatarPanelSettings;
        public PlayManager.Settings playManagerSettings;
        public QuestionGUI.Settings questionGUISettings;
        public AnswerGUI.Settings answerGUISettings;
        public LevelGUI.Settings levelGUISettings;
        public HelperManager.Settings helperManagerSettings;
        public LevelManager.Settings levelManagerSettings;
    }
}
