// Unity engine stand-in: the frame loop that the host and tests drive, with simulated time, coroutines and destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Stand-in only: Unity's player loop. Each frame lasts FrameTime seconds of unscaled game time.</summary>
    public static class Engine
    {
        /// <summary>
        /// Every frame advances time by exactly this amount, while in Unity deltaTime follows the
        /// real frame rate.
        /// </summary>
        public const float FrameTime = 0.02f;

        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<(Object obj, float at)> _doomed = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        private static float _fixedAccumulator;

        /// <summary>Clears the scene, time, input and loaded assets, for a fresh start.</summary>
        public static void Reset()
        {
            foreach (var go in _objects.ToList())
                DestroyNow(go);
            _objects.Clear();
            _coroutines.Clear();
            _doomed.Clear();
            _fixedAccumulator = 0;
            Time.Reset();
            Input.Reset();
            SceneManagement.SceneManager.Reset();
            Resources.ClearCache();
            DG.Tweening.DOTween.KillAll();
            Application.isFocused = true;
        }

        public static void Run(float seconds)
        {
            int frames = Mathf.Max(1, Mathf.CeilToInt(seconds / FrameTime - 0.001f));
            for (int i = 0; i < frames; i++)
                Step();
        }

        public static void Step()
        {
            Networking.UnityWebRequest.CompletePending();
            Time.Advance(FrameTime);
            SceneManagement.SceneManager.Step();
            foreach (var b in Behaviours())
            {
                if (!b._started && b.isActiveAndEnabled)
                {
                    b._started = true;
                    Call(b, "Start");
                }
            }
            _fixedAccumulator += Time.deltaTime;
            while (_fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0)
            {
                _fixedAccumulator -= Time.fixedDeltaTime;
                foreach (var b in Behaviours())
                    if (b._started && b.isActiveAndEnabled)
                        Call(b, "FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
            }
            foreach (var b in Behaviours())
                if (b._started && b.isActiveAndEnabled)
                    Call(b, "Update");
            RunCoroutines(false);
            foreach (var b in Behaviours())
                if (b._started && b.isActiveAndEnabled)
                    Call(b, "LateUpdate");
            // Tweens advance after LateUpdate here, while DOTween's default update runs during
            // Update, so a LateUpdate here reads values from before this frame's tween step.
            DG.Tweening.DOTween.Update(Time.deltaTime, Time.unscaledDeltaTime);
            RunCoroutines(true);
            Input.EndFrame();
            foreach (var d in _doomed.Where(d => d.at <= Time.time).ToList())
            {
                _doomed.Remove(d);
                DestroyNow(d.obj);
            }
        }

        /// <summary>Sends OnApplicationFocus to every active behaviour, as the device does when the app regains or loses focus.</summary>
        public static void SetFocus(bool focus)
        {
            Application.isFocused = focus;
            foreach (var b in Behaviours())
                if (b.isActiveAndEnabled)
                    Call(b, "OnApplicationFocus", focus);
        }

        /// <summary>The player closes the game: OnApplicationQuit reaches every active behaviour.</summary>
        public static void Quit()
        {
            foreach (var b in Behaviours())
                if (b.isActiveAndEnabled)
                    Call(b, "OnApplicationQuit");
        }

        /// <summary>The texts a player sees: active Texts in hierarchy order.</summary>
        public static List<string> VisibleTexts() => Live().Where(g => g.transform.parent is null).SelectMany(g => g.Tree())
            .Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<UI.Text>())
            .Where(t => t.enabled && !string.IsNullOrEmpty(t.text)).Select(t => t.text).ToList();

        internal static IEnumerable<GameObject> Live() => _objects.Where(g => !g._destroyed).ToList();

        private static List<Behaviour> Behaviours() =>
            _objects.Where(g => !g._destroyed).SelectMany(g => g.Components).OfType<Behaviour>().ToList();

        internal static void Add(GameObject go) => _objects.Add(go);

        internal static GameObject RootOf(Object o)
        {
            var go = o as GameObject ?? (o as Component)?.gameObject;
            return go?.transform.root.gameObject;
        }

        /// <summary>Scene change: every object not kept by DontDestroyOnLoad goes.</summary>
        internal static void UnloadScene()
        {
            foreach (var go in Live().Where(g => g.transform.parent is null && !g._keep))
                DestroyNow(go);
        }

        internal static void Destroy(Object obj, float t) => _doomed.Add((obj, Time.time + t));

        internal static void DestroyNow(Object obj)
        {
            if (obj._destroyed)
                return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform)
                    DestroyNow(child.gameObject);
                foreach (var b in go.Components.OfType<Behaviour>().ToList())
                    b.Sleep();
                foreach (var b in go.Components.OfType<Behaviour>().ToList())
                    if (b._awake)
                        Call(b, "OnDestroy");
                foreach (var c in go.Components)
                    c._destroyed = true;
                go._destroyed = true;
                if (go.transform.parent != null)
                    go.transform.SetParent(null, false);
                _objects.Remove(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is Behaviour b)
                {
                    b.Sleep();
                    if (b._awake)
                        Call(b, "OnDestroy");
                }
                c._destroyed = true;
                c.gameObject?.Components.Remove(c);
            }
            else
            {
                obj._destroyed = true;
            }
        }

        /// <summary>Calls a Unity message by name, as the engine finds it: any visibility, base classes included.</summary>
        internal static bool Call(Behaviour target, string name, object arg = null)
        {
            var m = Find(target.GetType(), name);
            if (m == null)
                return false;
            try
            {
                var ps = m.GetParameters();
                object result = m.Invoke(target, ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
                // Any message that returns IEnumerator runs as a coroutine here, Awake and Update
                // included; Unity does this for Start but not for Awake, Update or LateUpdate.
                if (result is IEnumerator e && target is MonoBehaviour mb)
                    StartCoroutine(mb, e);
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException);
            }
            return true;
        }

        private static MethodInfo Find(Type type, string name)
        {
            lock (_methods)
            {
                if (_methods.TryGetValue((type, name), out var m))
                    return m;
                for (Type t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethod);
                return _methods[(type, name)] = m;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            _coroutines.Add(c);
            c.Advance();
            return c;
        }

        internal static void StopCoroutines(Behaviour owner)
        {
            foreach (var c in _coroutines.Where(c => ReferenceEquals(c.Owner, owner)))
                c.Done = true;
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in _coroutines.ToList())
            {
                if (!c.Done && c.Owner.IsDestroyed)
                    c.Done = true;
                if (!c.Done && (c.Wait is WaitForEndOfFrame) == endOfFrame && c.Ready())
                    c.Advance();
            }
            _coroutines.RemoveAll(c => c.Done);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private float _until;
        internal readonly MonoBehaviour Owner;
        internal object Wait;
        internal bool Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            _stack.Push(routine);
        }

        internal bool Ready()
        {
            switch (Wait)
            {
                case WaitForSeconds w: return Time.time >= _until;
                case WaitForSecondsRealtime w: return Time.unscaledTime >= _until;
                case Coroutine c: return c.Done;
                case AsyncOperation a: return a.isDone;
                default: return true;
            }
        }

        internal void Advance()
        {
            while (!Done)
            {
                IEnumerator top = _stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Done = true;
                    return;
                }
                if (!more)
                {
                    _stack.Pop();
                    if (_stack.Count == 0)
                        Done = true;
                    continue;
                }
                Wait = top.Current;
                if (Wait is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                if (Wait is WaitForSeconds w)
                    _until = Time.time + w.Seconds;
                else if (Wait is WaitForSecondsRealtime r)
                    _until = Time.unscaledTime + r.Seconds;
                return;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSecondsRealtime(float seconds) { Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        internal void Complete() { progress = 1; isDone = true; }
    }
}
