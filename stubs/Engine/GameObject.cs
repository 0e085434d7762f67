// Unity engine stand-in: GameObject, Component, Behaviour and MonoBehaviour with Unity's messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _registered;
        internal bool _keep;
        private Transform _transform;

        public string tag = "Untagged";
        public int layer;

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (var t in components)
                if (typeof(Transform).IsAssignableFrom(t)) ReplaceTransform(t); else Attach(t);
            Register();
        }

        internal GameObject(string name, bool unregistered)
        {
            this.name = name;
            _transform = new Transform();
            Bind(_transform);
        }

        public Transform transform => _transform;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && !_destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        internal void KeepOnLoad() => _keep = true;

        /// <summary>A registered object lives in the scene; an unregistered one is a prefab asset.</summary>
        internal void Register()
        {
            foreach (var go in Tree())
            {
                if (go._registered)
                    continue;
                go._registered = true;
                Engine.Add(go);
            }
            if (activeInHierarchy)
                Activate();
        }

        internal IEnumerable<GameObject> Tree()
        {
            yield return this;
            foreach (Transform t in transform)
                foreach (var g in t.gameObject.Tree())
                    yield return g;
        }

        internal void Activate()
        {
            foreach (var go in Tree().Where(g => g.activeInHierarchy).ToList())
                foreach (var b in go.Components.OfType<Behaviour>().ToList())
                    b.Wake();
        }

        private void Deactivate()
        {
            foreach (var go in Tree().ToList())
                foreach (var b in go.Components.OfType<Behaviour>().ToList())
                    b.Sleep();
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
                return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (!_registered || _destroyed)
                return;
            if (!was && activeInHierarchy)
                Activate();
            else if (was && !activeInHierarchy)
                Deactivate();
        }

        internal Component Attach(Type t)
        {
            var c = (Component)Activator.CreateInstance(t, true);
            Bind(c);
            return c;
        }

        internal Transform ReplaceTransform(Type t)
        {
            if (_transform.GetType() == t)
                return _transform;
            var old = _transform;
            var tr = (Transform)Activator.CreateInstance(t, true);
            tr.CopyFrom(old);
            Components[Components.IndexOf(old)] = tr;
            tr._gameObject = this;
            _transform = tr;
            return tr;
        }

        private void Bind(Component c)
        {
            c._gameObject = this;
            Components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type t)
        {
            if (typeof(Transform).IsAssignableFrom(t))
                return ReplaceTransform(t);
            var c = Attach(t);
            if (_registered && activeInHierarchy && c is Behaviour b)
                b.Wake();
            return c;
        }

        public T GetComponent<T>() => Components.Where(c => !c._destroyed).OfType<T>().FirstOrDefault();
        public Component GetComponent(Type t) => Components.FirstOrDefault(c => !c._destroyed && t.IsInstanceOfType(c));
        public T[] GetComponents<T>() => Components.Where(c => !c._destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Tree().Where(g => includeInactive || g.activeInHierarchy || !g._registered).SelectMany(g => g.GetComponents<T>()).ToArray();

        public T GetComponentInParent<T>()
        {
            // Inactive parents are searched too, while Unity's GetComponentInParent without
            // includeInactive skips components on inactive objects.
            for (Transform t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null)
                    return c;
            }
            return default;
        }

        public void SendMessage(string methodName)
        {
            bool received = false;
            foreach (var b in Components.OfType<MonoBehaviour>().ToList())
                received |= Engine.Call(b, methodName);
            if (!received)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name) =>
            Engine.Live().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
    }

    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        internal override bool IsDestroyed => _destroyed || _gameObject is null || _gameObject._destroyed;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        /// <summary>
        /// A plain string comparison, so an undefined tag just gives false, while Unity also logs
        /// an error for a tag that is not defined.
        /// </summary>
        public bool CompareTag(string t) => gameObject.tag == t;
        public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;
        internal bool _awake;
        internal bool _onEnabled;
        internal bool _started;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                    return;
                _enabled = value;
                if (_awake && gameObject.activeInHierarchy)
                {
                    if (value) Enable(); else Sleep();
                }
            }
        }

        public bool isActiveAndEnabled => _enabled && !IsDestroyed && gameObject._registered && gameObject.activeInHierarchy;

        /// <summary>Awake once when first active, then OnEnable each time it becomes active and enabled.</summary>
        internal void Wake()
        {
            if (IsDestroyed)
                return;
            if (!_awake)
            {
                _awake = true;
                Engine.Call(this, "Awake");
            }
            if (_enabled && !IsDestroyed && gameObject.activeInHierarchy)
                Enable();
        }

        private void Enable()
        {
            if (_onEnabled)
                return;
            _onEnabled = true;
            Engine.Call(this, "OnEnable");
        }

        internal void Sleep()
        {
            if (!_onEnabled)
                return;
            _onEnabled = false;
            // Coroutines stop here when only enabled is set to false, while in Unity disabling a
            // behaviour leaves its coroutines running; only deactivating or destroying the object
            // stops them there.
            Engine.StopCoroutines(this);
            Engine.Call(this, "OnDisable");
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // A disabled behaviour on an active object gets this error here, and one that has not
            // woken yet starts anyway; Unity's check is about the GameObject being inactive.
            if (!isActiveAndEnabled && _awake)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine) => routine.Done = true;
        public void StopAllCoroutines() => Engine.StopCoroutines(this);
    }
}
