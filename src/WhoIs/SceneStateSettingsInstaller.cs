/*
 * Asset holding the settings for the scene state manager and seven of the scene states;
 * SceneStateInit has no entry here. InstallBindings registers each object under its own nested
 * Settings type so each state class can receive its settings by injection.
 */
using UnityEngine;
using Zenject;

using Template.Helpers;

namespace Template.WhoIs
{
    [CreateAssetMenu(fileName = "SceneStateSettingsInstaller", menuName = "Installers/Sphinx/SceneStateSettingsInstaller")]
    public class SceneStateSettingsInstaller : ScriptableObjectInstaller<SceneStateSettingsInstaller>
    {
        public SceneStateManager.Settings sceneStateManagerSettings;
        public SceneStateLogin.Settings sceneStateLoginSettings;
        public SceneStateMenu.Settings sceneStateMenuSettings;
        public SceneStateLevelSelection.Settings sceneStateLevelSelectionSettings;
        public SceneStatePlay.Settings sceneStatePlaySettings;
        public SceneStateOptions.Settings sceneStateOptionsSettings;
        public SceneStateResults.Settings sceneStateResultsSettings;
        public SceneStateCollection.Settings sceneStateCollectionSettings;
        
        /// <summary>
        /// Each field is bound as the asset's own object, so the values edited in the asset are
        /// what the states read at runtime; the explicit type argument fixes the contract to the
        /// declared Settings class.
        /// </summary>
        public override void InstallBindings()
        {
            Container.BindInstance<SceneStateManager.Settings>(sceneStateManagerSettings);
            Container.BindInstance<SceneStateLogin.Settings>(sceneStateLoginSettings);
            Container.BindInstance<SceneStateMenu.Settings>(sceneStateMenuSettings);
            Container.BindInstance<SceneStateLevelSelection.Settings>(sceneStateLevelSelectionSettings);
            Container.BindInstance<SceneStatePlay.Settings>(sceneStatePlaySettings);
            Container.BindInstance<SceneStateOptions.Settings>(sceneStateOptionsSettings);
            Container.BindInstance<SceneStateResults.Settings>(sceneStateResultsSettings);
            Container.BindInstance<SceneStateCollection.Settings>(sceneStateCollectionSettings);
        }         
    }
}
