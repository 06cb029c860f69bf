/*
 * Lets a settings installer asset be created from the editor's Create menu; its binding step
 * registers nothing with the container.
 */
using UnityEngine;
using Zenject;
using Template.Helpers;


namespace Template.Client
{
  [CreateAssetMenu(fileName = "ProjectSettingsInstaller", menuName = "Installers/ProjectSettingsInstaller")]
  public class ProjectSettingsInstaller : ScriptableObjectInstaller<ProjectSettingsInstaller>
  {
    public override void InstallBindings() {
    }
  }
}
