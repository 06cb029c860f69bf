/*
 * Registers the game's scene services with Zenject. The installer is itself field-injected with
 * GameSettings and HelpersSettings, which GameSettingsInstaller binds, and InstallBindings spreads
 * their nested settings objects into the container so each manager can receive its own Settings in
 * its Construct method. Managers are bound as single shared instances, settings are bound as the
 * existing asset objects, and factories build components from prefabs named in those same
 * settings.
 */
using UnityEngine;
using Zenject;

using Template.Helpers;
using Template.WhoIs;

namespace Template.WhoIs
{
    public class GameInstaller : MonoInstaller<GameInstaller>
    {
        /// <summary>
        /// Filled by Zenject before InstallBindings runs, from the binding made in
        /// GameSettingsInstaller; every bind method dereferences these fields, so that binding must
        /// be reachable from this container.
        /// </summary>
        [Inject]
        private GameSettings gameSettings;

        [Inject]
        private HelpersSettings helpersSettings;

        /// <summary>
        /// Settings bound later in this call still reach managers bound earlier, because Zenject
        /// resolves dependencies when objects are created, not in binding order.
        /// </summary>
        public override void InstallBindings()
        {
            InstallHelpers();
            InstallManagers();
            InstallSettings();
            InstallHelperFactories();
            InstallFactories();
        }

        private void InstallHelpers()
        {
            // BindInterfacesAndSelfTo also exposes each class under every interface it implements,
            // so Zenject lifecycle interfaces such as IInitializable get their callbacks; AsSingle
            // makes every consumer share one instance.
            Container.BindInterfacesAndSelfTo<StateManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<DataManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<GameSavedSettings>().AsSingle();
            Container.BindInterfacesAndSelfTo<Localization>().AsSingle();
            Container.BindInterfacesAndSelfTo<GameInfo>().AsSingle();
            Container.BindInterfacesAndSelfTo<SaveUtility>().AsSingle();
            // FromInstance binds the very object held in the settings asset, so every consumer
            // reads the same instance.
            Container.Bind<TimerSettings>().FromInstance(helpersSettings.timerSettings);
            Container.Bind<SoundSettings>().FromInstance(helpersSettings.soundSettings);
            Container.Bind<DataManager.Settings>().FromInstance(helpersSettings.dataSettings);
            Container.Bind<SaveUtility.Settings>().FromInstance(helpersSettings.saveUtilitySettings);
            Container.Bind<Localization.Settings>().FromInstance(helpersSettings.localizationSettings);
            Container.Bind<GameInfo.Settings>().FromInstance(helpersSettings.gameInfoSettings);
            Container.Bind<MenuManager.Settings>().FromInstance(helpersSettings.menuSettings);
            Container.Bind<UISelectorInstaller.Settings>().FromInstance(helpersSettings.uISelectorSettings);
            Container.Bind<LanguagePanel.Settings>().FromInstance(helpersSettings.languagePanelSettings);
            Container.Bind<FxManager.Settings>().FromInstance(helpersSettings.fxManagerSettings);
            Container.Bind<PopUpManager.Settings>().FromInstance(helpersSettings.popupManagerSettings);
            Container.Bind<PlayerGUI.Settings>().FromInstance(helpersSettings.playerGUISettings);
            Container.BindInterfacesAndSelfTo<PopUpManager>().AsSingle();
        }

        private void InstallManagers()
        {
            Container.BindInterfacesAndSelfTo<ContentManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<GameManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<LoginManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<AvatarManager>().AsSingle();
        }

        private void InstallSettings()
        {
            Container.Bind<ContentManager.Settings>().FromInstance(gameSettings.contentManagerSettings);
            Container.Bind<GameManager.Settings>().FromInstance(gameSettings.gameManagerSettings);
            Container.Bind<LoginManager.Settings>().FromInstance(gameSettings.loginManagerSettings);
            Container.Bind<NewUserPanel.Settings>().FromInstance(gameSettings.newUserPanelSettings);
            Container.Bind<AvatarManager.Settings>().FromInstance(gameSettings.avatarManagerSettings);
            Container.Bind<AvatarPanel.Settings>().FromInstance(gameSettings.avatarPanelSettings);
            Container.Bind<PlayManager.Settings>().FromInstance(gameSettings.playManagerSettings);
            Container.Bind<QuestionGUI.Settings>().FromInstance(gameSettings.questionGUISettings);
            Container.Bind<AnswerGUI.Settings>().FromInstance(gameSettings.answerGUISettings);
            Container.Bind<LevelGUI.Settings>().FromInstance(gameSettings.levelGUISettings);
            Container.Bind<HelperManager.Settings>().FromInstance(gameSettings.helperManagerSettings);
            Container.Bind<LevelManager.Settings>().FromInstance(gameSettings.levelManagerSettings);
            
        }

        private void InstallHelperFactories()
        {
            // Each Create call on these factories instantiates a new copy of the prefab and
            // returns its component of the given type; the prefab reference is read from the
            // settings when the binding is made.
            Container.BindFactory<FxItem, FxItem.Factory>().FromComponentInNewPrefab(helpersSettings.fxManagerSettings.fxPrefab);
            Container.BindFactory<CollectiblePopUp, CollectiblePopUp.Factory>().FromComponentInNewPrefab(helpersSettings.popupManagerSettings.popUpPrefab);
            Container.BindFactory<LanguageItem, LanguageItem.Factory>().FromComponentInNewPrefab(helpersSettings.languagePanelSettings.itemPrefab);
        }

        private void InstallFactories()
        {
            Container.BindFactory<AvatarItem, AvatarItem.Factory>().FromComponentInNewPrefab(gameSettings.avatarPanelSettings.avatarItemPrefab);
            Container.BindFactory<ParticleTarget, ParticleTarget.Factory>().FromComponentInNewPrefab(gameSettings.answerGUISettings.timerParticlePrefab);
        }
    }
}
