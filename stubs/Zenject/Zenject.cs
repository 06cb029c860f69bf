// Stand-in for Zenject (Extenject), the dependency injection framework: a small reflection container
// with the bindings the game makes (Bind, BindInterfacesAndSelfTo, BindInstance, FromInstance,
// WithId, AsSingle, BindFactory ... FromComponentInNewPrefab), [Inject] on constructors, methods,
// fields and parameters (with Id), the installer base classes, PlaceholderFactory, and a context
// that installs, injects the scene's MonoBehaviours, calls Initialize and ticks every frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
    /// <summary>
    /// This stub's attribute has only Id; Zenject's InjectAttribute also has Optional, which lets
    /// an unbound dependency be skipped instead of failing.
    /// </summary>
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter)]
    public class InjectAttribute : Attribute
    {
        public object Id { get; set; }
    }

    public interface IInitializable
    {
        void Initialize();
    }

    public interface ITickable
    {
        void Tick();
    }

    public interface IFixedTickable
    {
        void FixedTick();
    }

    /// <summary>A binding that can't be resolved or an error in an inject method.</summary>
    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message)
        {
        }
    }

    /// <summary>One contract (type and id) and how its object is had.</summary>
    internal class Binding
    {
        public Type contract;
        public object id;
        public Provider provider;
    }

    internal class Provider
    {
        public Type concrete;
        public bool single;
        public bool hasInstance;
        public object instance;
        public Func<object> create;
    }

    public class ScopeConcreteIdArgConditionCopyNonLazyBinder
    {
        internal readonly List<Binding> bindings;

        internal ScopeConcreteIdArgConditionCopyNonLazyBinder(List<Binding> bindings)
        {
            this.bindings = bindings;
        }

        public ConcreteIdArgConditionCopyNonLazyBinder AsSingle()
        {
            bindings.ForEach(binding => binding.provider.single = true);
            return new ConcreteIdArgConditionCopyNonLazyBinder();
        }
    }

    public class ConcreteIdArgConditionCopyNonLazyBinder
    {
    }

    public class IdScopeConcreteIdArgConditionCopyNonLazyBinder : ScopeConcreteIdArgConditionCopyNonLazyBinder
    {
        internal IdScopeConcreteIdArgConditionCopyNonLazyBinder(List<Binding> bindings) : base(bindings)
        {
        }

        public ScopeConcreteIdArgConditionCopyNonLazyBinder WithId(object id)
        {
            bindings.ForEach(binding => binding.id = id);
            return this;
        }
    }

    public class FromBinderNonGeneric : ScopeConcreteIdArgConditionCopyNonLazyBinder
    {
        internal FromBinderNonGeneric(List<Binding> bindings) : base(bindings)
        {
        }
    }

    public class ConcreteIdBinderGeneric<TContract> : IdScopeConcreteIdArgConditionCopyNonLazyBinder
    {
        internal ConcreteIdBinderGeneric(List<Binding> bindings) : base(bindings)
        {
        }

        public new ConcreteIdBinderGeneric<TContract> WithId(object id)
        {
            base.WithId(id);
            return this;
        }

        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromInstance(TContract instance)
        {
            bindings.ForEach(binding => { binding.provider.hasInstance = true; binding.provider.instance = instance; });
            return this;
        }
    }

    public class FactoryToChoiceIdBinder<TContract>
    {
        readonly DiContainer container;
        readonly Provider provider;

        internal FactoryToChoiceIdBinder(DiContainer container, Provider provider)
        {
            this.container = container;
            this.provider = provider;
        }

        /// <summary>Each Create() copies the prefab, injects the copy and returns its TContract.</summary>
        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromComponentInNewPrefab(UnityEngine.Object prefab)
        {
            var go = prefab is Component component ? component.gameObject : (GameObject)prefab;
            provider.create = () =>
            {
                var factory = (PlaceholderFactory<TContract>)Activator.CreateInstance(provider.concrete);
                factory.create = () => container.InstantiatePrefab<TContract>(go);
                return factory;
            };
            return new ScopeConcreteIdArgConditionCopyNonLazyBinder(new List<Binding>());
        }
    }

    public class PlaceholderFactory<TValue>
    {
        internal Func<object> create;

        public virtual TValue Create()
        {
            return (TValue)create();
        }
    }

    public class DiContainer
    {
        readonly List<Binding> bindings = new List<Binding>();
        readonly Dictionary<Type, object> singles = new Dictionary<Type, object>();

        public FromBinderNonGeneric BindInterfacesAndSelfTo<T>()
        {
            var provider = new Provider { concrete = typeof(T) };
            var added = new[] { typeof(T) }.Concat(typeof(T).GetInterfaces()).Select(contract => Add(contract, provider)).ToList();
            return new FromBinderNonGeneric(added);
        }

        public ConcreteIdBinderGeneric<TContract> Bind<TContract>()
        {
            return new ConcreteIdBinderGeneric<TContract>(new List<Binding> { Add(typeof(TContract), new Provider { concrete = typeof(TContract) }) });
        }

        public IdScopeConcreteIdArgConditionCopyNonLazyBinder BindInstance<TContract>(TContract instance)
        {
            var provider = new Provider { concrete = typeof(TContract), hasInstance = true, instance = instance };
            return new IdScopeConcreteIdArgConditionCopyNonLazyBinder(new List<Binding> { Add(typeof(TContract), provider) });
        }

        public FactoryToChoiceIdBinder<TContract> BindFactory<TContract, TFactory>() where TFactory : PlaceholderFactory<TContract>
        {
            var provider = new Provider { concrete = typeof(TFactory), single = true };
            Add(typeof(TFactory), provider);
            return new FactoryToChoiceIdBinder<TContract>(this, provider);
        }

        Binding Add(Type contract, Provider provider)
        {
            var binding = new Binding { contract = contract, provider = provider };
            bindings.Add(binding);
            return binding;
        }

        public T Resolve<T>(object id = null)
        {
            return (T)Resolve(typeof(T), id);
        }

        public object Resolve(Type contract, object id = null)
        {
            var found = bindings.Where(binding => binding.contract == contract && Equals(binding.id, id)).ToList();
            if (found.Count == 0)
                throw new ZenjectException("Unable to resolve '" + contract.Name + "'" + (id != null ? " with id '" + id + "'" : ""));
            if (found.Select(binding => binding.provider).Distinct().Count() > 1)
                throw new ZenjectException("Found multiple matches when only one was expected for type '" + contract.Name + "'");
            return Get(found[0].provider);
        }

        public List<T> ResolveAll<T>()
        {
            return bindings.Where(binding => binding.contract == typeof(T)).Select(binding => binding.provider).Distinct().Select(provider => (T)Get(provider)).ToList();
        }

        object Get(Provider provider)
        {
            if (provider.hasInstance)
                return provider.instance;
            object created;
            // A factory binding makes its factory once.
            if (provider.create != null)
            {
                created = provider.create();
                provider.instance = created;
                provider.hasInstance = true;
                Inject(created);
                return created;
            }
            if (typeof(Component).IsAssignableFrom(provider.concrete))
                throw new ZenjectException("'" + provider.concrete.Name + "' is a component: bind the scene's instance");
            // AsSingle bindings of one concrete type share one object, as in Zenject. It is kept
            // before its inject methods run, so two singles may depend on each other.
            if (provider.single && singles.TryGetValue(provider.concrete, out created))
                return created;
            created = Construct(provider.concrete);
            if (provider.single)
                singles[provider.concrete] = created;
            Inject(created);
            return created;
        }

        object Construct(Type type)
        {
            var constructors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var constructor = constructors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute)))
                ?? constructors.Where(c => c.IsPublic).OrderBy(c => c.GetParameters().Length).First();
            return constructor.Invoke(constructor.GetParameters().Select(ResolveParameter).ToArray());
        }

        object ResolveParameter(ParameterInfo parameter)
        {
            return Resolve(parameter.ParameterType, parameter.GetCustomAttribute<InjectAttribute>()?.Id);
        }

        /// <summary>Fills [Inject] fields and calls [Inject] methods, base class first.</summary>
        public void Inject(object target)
        {
            // Only fields and methods are injected in this stub; a property marked [Inject] is
            // left unset, unlike Zenject, which injects such properties too.
            var types = new List<Type>();
            for (var type = target.GetType(); type != null && type != typeof(object); type = type.BaseType)
                types.Insert(0, type);
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (var type in types)
            {
                foreach (var field in type.GetFields(flags).Where(f => f.IsDefined(typeof(InjectAttribute))))
                    field.SetValue(target, Resolve(field.FieldType, field.GetCustomAttribute<InjectAttribute>().Id));
                foreach (var method in type.GetMethods(flags).Where(m => m.IsDefined(typeof(InjectAttribute))))
                {
                    try
                    {
                        method.Invoke(target, method.GetParameters().Select(ResolveParameter).ToArray());
                    }
                    catch (TargetInvocationException e) when (!(e.InnerException is ZenjectException))
                    {
                        throw new ZenjectException("Error in " + type.Name + "." + method.Name + ": " + e.InnerException);
                    }
                }
            }
        }

        /// <summary>Injects every MonoBehaviour of an object tree, inactive ones too.</summary>
        public void InjectGameObject(GameObject gameObject)
        {
            foreach (var behaviour in gameObject.GetComponentsInChildren<MonoBehaviour>(true))
                Inject(behaviour);
        }

        internal object InstantiatePrefab(GameObject prefab)
        {
            // The copy stays inactive while it is injected, so Awake comes after injection.
            var copy = (GameObject)Cloner.Clone(prefab, null, false)[prefab];
            InjectGameObject(copy);
            copy.SetActive(prefab.activeSelf);
            return copy;
        }

        internal object InstantiatePrefab<T>(GameObject prefab)
        {
            return ((GameObject)InstantiatePrefab(prefab)).GetComponentInChildren<T>(true);
        }
    }

    public abstract class MonoInstallerBase : MonoBehaviour
    {
        public DiContainer Container { get; internal set; }

        public virtual void InstallBindings()
        {
        }
    }

    public class MonoInstaller : MonoInstallerBase
    {
    }

    public class MonoInstaller<TDerived> : MonoInstaller where TDerived : MonoInstaller<TDerived>
    {
    }

    public abstract class ScriptableObjectInstallerBase : ScriptableObject
    {
        public DiContainer Container { get; internal set; }

        public virtual void InstallBindings()
        {
        }
    }

    public class ScriptableObjectInstaller : ScriptableObjectInstallerBase
    {
    }

    public class ScriptableObjectInstaller<TDerived> : ScriptableObjectInstaller where TDerived : ScriptableObjectInstaller<TDerived>
    {
    }

    /// <summary>The scene's context: runs the installers in order, injects the scene, initializes and
    /// then ticks every frame through its kernel object.</summary>
    public class SceneContext
    {
        /// <summary>
        /// SceneContext is a plain class in this stub, which is driven by calls to Install,
        /// InjectScene and Initialize; Zenject's SceneContext is a MonoBehaviour placed in the
        /// scene.
        /// </summary>
        public DiContainer Container { get; } = new DiContainer();
        List<ITickable> tickables = new List<ITickable>();
        List<IFixedTickable> fixedTickables = new List<IFixedTickable>();

        public void Install(MonoInstallerBase installer)
        {
            installer.Container = Container;
            Container.Inject(installer);
            installer.InstallBindings();
        }

        public void Install(ScriptableObjectInstallerBase installer)
        {
            installer.Container = Container;
            Container.Inject(installer);
            installer.InstallBindings();
        }

        public void InjectScene()
        {
            foreach (var root in PlayerLoop.sceneRoots.ToList())
                Container.InjectGameObject(root);
        }

        public void Initialize()
        {
            foreach (var initializable in Container.ResolveAll<IInitializable>())
                initializable.Initialize();
            tickables = Container.ResolveAll<ITickable>();
            fixedTickables = Container.ResolveAll<IFixedTickable>();
            new GameObject("SceneKernel").AddComponent<SceneKernel>().context = this;
        }

        internal void Tick()
        {
            foreach (var tickable in tickables)
                tickable.Tick();
            // FixedTick runs here once per Update, right after Tick, unlike Zenject, which calls
            // it from FixedUpdate at the fixed physics step.
            foreach (var tickable in fixedTickables)
                tickable.FixedTick();
        }
    }

    internal class SceneKernel : MonoBehaviour
    {
        internal SceneContext context;

        void Update()
        {
            context.Tick();
        }
    }
}
