// Stand-in for UnityEngine's object model (not Unity itself): objects, game objects, components and
// transforms, with the lifecycle rules this project relies on. StubHost.Engine drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using StubHost;

namespace UnityEngine
{
    public enum FindObjectsSortMode { None }

    public class Object
    {
        private static int _nextId;
        private readonly int _id = ++_nextId;
        private List<Action> _onDestroyed;
        internal bool destroyed;

        public virtual string name { get; set; } = "";

        internal void WhenDestroyed(Action callback)
        {
            if (destroyed) callback();
            else (_onDestroyed ??= new List<Action>()).Add(callback);
        }

        internal void MarkDestroyed()
        {
            if (destroyed) return;
            destroyed = true;
            var callbacks = _onDestroyed;
            _onDestroyed = null;
            callbacks?.ForEach(c => c());
        }

        private static bool IsNull(Object o) => o is null || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other) => other is Object o ? this == o : other is null && IsNull(this);

        public override int GetHashCode() => _id;

        public static void Destroy(Object obj) => Engine.QueueDestroy(obj);

        /// <summary>
        /// Unity ignores non-root objects here with a warning, whereas this stub moves the root of
        /// the target's hierarchy into the kept scene.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            go?.transform.root.gameObject.MoveToScene(Engine.DontDestroyScene);
        }

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Instantiate(original, position, rotation, null);

        /// <summary>
        /// Copies the original's whole hierarchy; beforeAwake runs on the copy before its components
        /// wake (the container injects there).
        /// </summary>
        internal static T Instantiate<T>(T original, Vector3? position, Quaternion? rotation, Transform parent,
            Action<GameObject> beforeAwake = null) where T : Object
        {
            var sourceGo = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject result;
            using (Engine.DeferAwake())
            {
                result = Cloner.CloneHierarchy(sourceGo, map);
                result.name = sourceGo.name + "(Clone)";
                if (parent != null) result.transform.SetParent(parent, false);
                if (position.HasValue) result.transform.position = position.Value;
                if (rotation.HasValue) result.transform.rotation = rotation.Value;
                beforeAwake?.Invoke(result);
                Engine.WakeHierarchy(result);
            }
            return (T)map[original];
        }

        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object =>
            Engine.LiveGameObjects()
                .SelectMany(go => typeof(T) == typeof(GameObject) ? new Object[] { go } : go.components.Cast<Object>())
                .OfType<T>().ToArray();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            // Unity leaves a new instance's name empty; this stub names it after the type.
            so.name = type.Name;
            return so;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new();
        internal SceneData ownScene;
        private bool _activeSelf = true;

        public GameObject(string name)
        {
            this.name = name;
            ownScene = Engine.ActiveSceneData;
            components.Add(new Transform { gameObject = this });
            Engine.Track(this);
        }

        /// <summary>Host-side: a game object that is in no scene, as a prefab asset is.</summary>
        internal GameObject(string name, SceneData scene) : this(name)
        {
            ownScene = scene;
        }

        public Transform transform => (Transform)components[0];
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal SceneData scene => transform.root.gameObject.ownScene;
        internal bool InLoadedScene => scene != null && !destroyed;

        internal void MoveToScene(SceneData target) => ownScene = target;

        public bool CompareTag(string value) => tag == value;

        public void SetActive(bool value)
        {
            _activeSelf = value;
            if (value) Engine.WakeHierarchy(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            Engine.Wake(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            (includeInactive || activeInHierarchy ? components.OfType<T>() : Enumerable.Empty<T>())
            .Concat(transform.GetChildList().SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();

        /// <summary>
        /// Compares only the object's own name; Unity's GameObject.Find also accepts a
        /// slash-separated path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) =>
            Engine.LiveGameObjects().FirstOrDefault(go => go.name == name && go.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public bool CompareTag(string value) => gameObject.CompareTag(value);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => transform.GetComponentInChildren<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain flag here, so setting it runs nothing; in Unity, switching it calls OnEnable or
        /// OnDisable on the behaviour.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> _children = new();
        private Transform _parent;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Transform parent => _parent;

        public Transform root => _parent == null ? this : _parent.root;
        internal List<Transform> GetChildList() => _children;
        public IEnumerator GetEnumerator() => _children.ToList().GetEnumerator();

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.position + _parent.rotation * localPosition;
            set => localPosition = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position);
        }

        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            var worldPosition = position;
            var worldRotation = rotation;
            var wasInScene = gameObject.scene;
            _parent?._children.Remove(this);
            _parent = newParent;
            newParent?._children.Add(this);
            if (newParent == null) gameObject.MoveToScene(wasInScene);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
            if (wasInScene == null && gameObject.scene != null) Engine.WakeHierarchy(gameObject);
        }

        public new T GetComponentInChildren<T>()
        {
            if (!gameObject.activeInHierarchy) return default;
            var own = gameObject.GetComponent<T>();
            if (own != null) return own;
            foreach (var child in _children)
            {
                var found = child.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default;
        }
    }

    /// <summary>
    /// Instantiate's copy: each component built anew, serialized fields copied, references inside the
    /// copied hierarchy pointed at the copies.
    /// </summary>
    internal static class Cloner
    {
        internal static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var pending = new List<(Object from, Object to)>();
            var root = Copy(source, null, map, pending);
            foreach (var (from, to) in pending) CopyFields(from, to, map);
            return root;
        }

        private static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map,
            List<(Object, Object)> pending)
        {
            var copy = new GameObject(source.name) { tag = source.tag };
            copy.SetActive(source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            if (parent != null) copy.transform.SetParent(parent, false);
            foreach (var component in source.components.Skip(1))
            {
                var c = (Component)Activator.CreateInstance(component.GetType(), true);
                c.gameObject = copy;
                copy.components.Add(c);
                map[component] = c;
                pending.Add((component, c));
            }
            foreach (Transform child in source.transform) Copy(child.gameObject, copy.transform, map, pending);
            return copy;
        }

        private static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            // Behaviour, Component and Object fields are never copied by the field loop, since it
            // stops at those types, so enabled is carried over by hand.
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
            for (var type = from.GetType(); type != typeof(Behaviour) && type != typeof(Component) &&
                 type != typeof(Object); type = type.BaseType)
            {
                var engineType = type.Assembly == typeof(Object).Assembly;
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public |
                                                     BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Fields of engine-assembly types such as Light or Mesh holders are copied
                    // whether or not they are marked serialized; script fields follow the public
                    // or SerializeField rule.
                    if (NotSerialized(field) || (!engineType && !IsSerialized(field))) continue;
                    field.SetValue(to, Remap(field.GetValue(from), map));
                }
            }
        }

        private static bool NotSerialized(FieldInfo field) => (field.Attributes & FieldAttributes.NotSerialized) != 0;

        private static bool IsSerialized(FieldInfo field) =>
            !field.IsInitOnly && !NotSerialized(field) &&
            (field.IsPublic || field.IsDefined(typeof(SerializeField))) &&
            !field.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute));

        /// <summary>
        /// Only Unity objects and List&lt;&gt; values are remapped or rebuilt. Arrays and plain
        /// serializable class instances are returned as they are, so the copy shares them with the
        /// original and their references still point into the original hierarchy, while Unity
        /// copies them and remaps their references.
        /// </summary>
        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out var copy) ? copy : o;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(Remap(item, map));
                    return newList;
                default:
                    return value;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        /// <summary>
        /// Both bounds are discarded; Unity's RangeAttribute keeps them as min and max.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is discarded and AddComponent never adds it, whereas Unity adds the required
        /// component along with the one that asks for it.
        /// </summary>
        public RequireComponent(Type type) { }
    }

    /// <summary>Lower values wake first when a scene loads.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DefaultExecutionOrder : Attribute
    {
        public DefaultExecutionOrder(int order) => this.order = order;
        public int order { get; }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field)]
    public class FormerlySerializedAsAttribute : Attribute { }
}
