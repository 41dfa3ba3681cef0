// Stand-in for VContainer (not VContainer itself): a small container with constructor and [Inject]
// member injection, parent scopes, and the Unity entry points this project uses.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using StubHost;
using UnityEngine;
using Object = UnityEngine.Object;

namespace VContainer
{
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Field | AttributeTargets.Property)]
    public class InjectAttribute : Attribute { }

    public enum Lifetime { Singleton, Scoped }

    public class VContainerException : Exception
    {
        public VContainerException(string message) : base(message) { }
    }

    public interface IObjectResolver : IDisposable
    {
        object Resolve(Type type);
    }

    public static class ObjectResolverExtensions
    {
        public static T Resolve<T>(this IObjectResolver resolver) => (T)resolver.Resolve(typeof(T));
    }

    public interface IContainerBuilder
    {
        RegistrationBuilder Register<T>(Lifetime lifetime);
        RegistrationBuilder RegisterInstance<T>(T instance);
        RegistrationBuilder RegisterComponent<T>(T component) where T : Component;
        RegistrationBuilder RegisterComponentInNewPrefab<T>(T prefab, Lifetime lifetime) where T : Component;
    }

    internal class Registration
    {
        public Type implementationType;
        public readonly List<Type> types = new();
        public object instance;
        public bool injectInstance;
        public Component prefab;
    }

    public class RegistrationBuilder
    {
        internal readonly Registration registration;

        internal RegistrationBuilder(Registration registration) => this.registration = registration;

        public RegistrationBuilder AsSelf()
        {
            registration.types.Add(registration.implementationType);
            return this;
        }

        public RegistrationBuilder AsImplementedInterfaces()
        {
            registration.types.AddRange(registration.implementationType.GetInterfaces());
            return this;
        }
    }

    internal class ContainerBuilder : IContainerBuilder
    {
        internal readonly List<Registration> registrations = new();

        private RegistrationBuilder Add(Registration registration)
        {
            registrations.Add(registration);
            return new RegistrationBuilder(registration);
        }

        public RegistrationBuilder Register<T>(Lifetime lifetime) =>
            Add(new Registration { implementationType = typeof(T) });

        public RegistrationBuilder RegisterInstance<T>(T instance) =>
            Add(new Registration { implementationType = typeof(T), instance = instance });

        public RegistrationBuilder RegisterComponent<T>(T component) where T : Component =>
            Add(new Registration { implementationType = typeof(T), instance = component, injectInstance = true });

        public RegistrationBuilder RegisterComponentInNewPrefab<T>(T prefab, Lifetime lifetime) where T : Component =>
            Add(new Registration { implementationType = typeof(T), prefab = prefab });
    }

    internal class Container : IObjectResolver
    {
        private readonly Container _parent;
        private readonly List<Registration> _registrations;
        private readonly Dictionary<Type, Registration> _byType = new();
        private readonly Dictionary<Registration, object> _created = new();
        private readonly List<IDisposable> _disposables = new();

        internal Container(List<Registration> registrations, Container parent)
        {
            _registrations = registrations;
            _parent = parent;
            foreach (var r in registrations)
            {
                if (r.types.Count == 0) r.types.Add(r.implementationType);
                foreach (var t in r.types) _byType[t] = r;
            }
        }

        public object Resolve(Type type)
        {
            if (type == typeof(IObjectResolver)) return this;
            if (_byType.TryGetValue(type, out var registration)) return Get(registration);
            if (_parent != null) return _parent.Resolve(type);
            throw new VContainerException($"No such registration of type: {type}");
        }

        internal IEnumerable<T> All<T>() =>
            _registrations.Where(r => r.types.Contains(typeof(T))).Select(Get).Cast<T>().ToList();

        private object Get(Registration r)
        {
            if (r.instance != null) return r.instance;
            if (_created.TryGetValue(r, out var existing)) return existing;
            object made;
            if (r.prefab != null)
            {
                made = Object.Instantiate(r.prefab, null, null, null, InjectGameObject);
            }
            else
            {
                made = Construct(r.implementationType);
                Inject(made);
                if (made is IDisposable d) _disposables.Add(d);
            }
            _created[r] = made;
            return made;
        }

        private object Construct(Type type)
        {
            var ctors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var ctor = ctors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute)))
                       ?? ctors.Where(c => c.IsPublic).OrderByDescending(c => c.GetParameters().Length).First();
            return ctor.Invoke(ctor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        }

        private void Inject(object instance)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var type = instance.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (var f in type.GetFields(flags).Where(f => f.IsDefined(typeof(InjectAttribute))))
                    f.SetValue(instance, Resolve(f.FieldType));
                foreach (var m in type.GetMethods(flags).Where(m => m.IsDefined(typeof(InjectAttribute))))
                    m.Invoke(instance, m.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
            }
        }

        internal void InjectComponents()
        {
            foreach (var r in _registrations.Where(r => r.injectInstance)) Inject(r.instance);
        }

        internal void InjectGameObject(GameObject go)
        {
            foreach (var c in go.GetComponentsInChildren<MonoBehaviour>(true)) Inject(c);
        }

        public void Dispose()
        {
            for (var i = _disposables.Count - 1; i >= 0; i--) _disposables[i].Dispose();
            _disposables.Clear();
        }
    }
}

namespace VContainer.Unity
{
    public interface IInitializable { void Initialize(); }
    public interface IPostInitializable { void PostInitialize(); }
    public interface ITickable { void Tick(); }

    public static class ObjectResolverUnityExtensions
    {
        /// <summary>Copies the prefab and injects into the copy before it wakes.</summary>
        public static T Instantiate<T>(this IObjectResolver resolver, T prefab, Vector3 position, Quaternion rotation) where T : Component =>
            Object.Instantiate(prefab, position, rotation, null, ((Container)resolver).InjectGameObject);
    }

    /// <summary>
    /// Builds its container in Awake, under the scope kept across scene loads when there is one, and
    /// disposes it in OnDestroy.
    /// </summary>
    [DefaultExecutionOrder(-5000)]
    public class LifetimeScope : MonoBehaviour
    {
        private static readonly List<LifetimeScope> Built = new();

        public List<GameObject> autoInjectGameObjects = new();

        [field: NonSerialized] public IObjectResolver Container { get; private set; }

        protected virtual void Configure(IContainerBuilder builder) { }

        protected virtual void Awake()
        {
            var parent = Built.FirstOrDefault(s => s && s != this && s.gameObject.scene == Engine.DontDestroyScene);
            var builder = new ContainerBuilder();
            Configure(builder);
            var container = new Container(builder.registrations, (Container)parent?.Container);
            Container = container;
            Built.Add(this);
            container.InjectComponents();
            foreach (var go in autoInjectGameObjects.Where(go => go)) container.InjectGameObject(go);
            foreach (var e in container.All<IInitializable>().ToList()) e.Initialize();
            foreach (var e in container.All<IPostInitializable>().ToList()) e.PostInitialize();
            var tickables = container.All<ITickable>().ToList();
            Engine.Tickers.Add(Tick);

            void Tick()
            {
                foreach (var t in tickables) t.Tick();
            }
            _tick = Tick;
        }

        [NonSerialized] private Action _tick;

        protected virtual void OnDestroy()
        {
            Engine.Tickers.Remove(_tick);
            Built.Remove(this);
            Container?.Dispose();
        }
    }
}
