/*
 * Binds one shared ReportManager instance, reachable through its own type and through each
 * interface it implements.
 */
using UnityEngine;
using Zenject;
using Template.Helpers;


namespace Template.Client
{
  public class ProjectInstaller : MonoInstaller<ProjectInstaller>
  {
    public override void InstallBindings()
    {
      Container.BindInterfacesAndSelfTo<ReportManager>().AsSingle();
    }
  }
}
