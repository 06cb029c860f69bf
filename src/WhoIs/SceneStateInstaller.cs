/*
 * Binds the scene state manager, with its interfaces, and the eight scene state classes as single
 * instances, so the manager and any other consumer share one object per state.
 */
using UnityEngine;
using Zenject;

using Template.Helpers;

namespace Template.WhoIs
{
    public class SceneStateInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            InstallManager();
            InstallStates();
        }

        private void InstallManager()
        {
            // BindInterfacesAndSelfTo lets Zenject call any lifecycle interfaces the manager
            // implements.
            Container.BindInterfacesAndSelfTo<SceneStateManager>().AsSingle();
        }

        private void InstallStates()
        {
            Container.Bind<SceneStateInit>().AsSingle();
            Container.Bind<SceneStateMenu>().AsSingle();
            Container.Bind<SceneStateLogin>().AsSingle();
            Container.Bind<SceneStateLevelSelection>().AsSingle();
            Container.Bind<SceneStatePlay>().AsSingle();
            Container.Bind<SceneStateOptions>().AsSingle();
            Container.Bind<SceneStateResults>().AsSingle();
            Container.Bind<SceneStateCollection>().AsSingle();
        }
    }
}
