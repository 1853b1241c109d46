// Stand-in for the Unity engine's player loop: the scene registry that the host fills, the frame loop, coroutines,
// Invoke and the messages sent by name. The host (the example, the tests) drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class EngineHost
    {
        internal class Routine
        {
            public IEnumerator body;
            public string name;
            public bool stopped;
            public object wait;
            public long since;
            public double until;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string activeScene = "";
        internal static double now;
        internal static long frame;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            // The old scene's root objects are destroyed and the new scene built within this call,
            // where Unity finishes a scene load in the next frame.
            foreach (var go in objects.Where(o => o.transform.parent == null && !o.persistent).ToArray())
            {
                go.DestroyNow();
            }
            activeScene = name;
            build();
        }

        internal static void Reset()
        {
            foreach (var go in objects.ToArray())
            {
                go.DestroyNow();
            }
            now = 0;
            frame = 0;
            activeScene = "";
        }

        internal static void Frame()
        {
            frame++;
            now = frame * (double)Time.deltaTime;
            Input.NextFrame();
            foreach (var mb in Scripts().Where(mb => mb.isActiveAndEnabled && !mb.started))
            {
                mb.started = true;
                if (Call(mb, "Start") is IEnumerator routine)
                {
                    Start(mb, routine, null);
                }
            }
            // FixedUpdate and the Rigidbody2D step run exactly once a frame here; Unity runs them
            // zero or more times a frame as fixed time catches up with frame time.
            Each("FixedUpdate");
            foreach (var body in objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<Rigidbody2D>()).ToArray())
            {
                body.Step(Time.fixedDeltaTime);
            }
            Each("Update");
            foreach (var mb in Scripts().Where(mb => mb.gameObject.activeInHierarchy))
            {
                foreach (var r in mb.routines.ToArray().Where(r => !r.stopped && Ready(r)))
                {
                    Advance(mb, r);
                }
                foreach (var due in mb.invokes.Where(i => i.Value <= now + 1e-6).ToArray())
                {
                    mb.invokes.Remove(due);
                    Call(mb, due.Key);
                }
            }
            Each("LateUpdate");
        }

        static void Each(string message)
        {
            foreach (var mb in Scripts().Where(mb => mb.started))
            {
                if (mb.isActiveAndEnabled)
                {
                    Call(mb, message);
                }
            }
        }

        static MonoBehaviour[] Scripts()
        {
            return objects.ToArray().SelectMany(o => o.components.OfType<MonoBehaviour>()).ToArray();
        }

        static bool Ready(Routine r)
        {
            if (r.since >= frame)
            {
                return false;
            }
            if (r.wait is WaitForSeconds)
            {
                return now >= r.until - 1e-6;
            }
            return !(r.wait is CustomYieldInstruction c && c.keepWaiting);
        }

        internal static void Start(MonoBehaviour owner, IEnumerator body, string name)
        {
            var r = new Routine { body = body, name = name };
            owner.routines.Add(r);
            Advance(owner, r);
        }

        static void Advance(MonoBehaviour owner, Routine r)
        {
            bool more;
            try
            {
                more = r.body.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            if (!more || r.stopped)
            {
                owner.routines.Remove(r);
                return;
            }
            r.wait = r.body.Current;
            r.since = frame;
            if (r.wait is WaitForSeconds w)
            {
                r.until = now + w.seconds;
            }
        }

        internal static void Awake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
        }

        // Awake and OnEnable, or OnDisable, for the object and its children whose active state followed it.
        internal static void Propagate(GameObject go, bool on)
        {
            foreach (var b in go.components.OfType<Behaviour>().ToArray())
            {
                if (go.activeInHierarchy != on)
                {
                    return;
                }
                var mb = b as MonoBehaviour;
                if (on)
                {
                    if (mb != null)
                    {
                        Awake(mb);
                    }
                    if (b.enabled && !b.destroyed && go.activeInHierarchy)
                    {
                        Call(b, "OnEnable");
                    }
                }
                else
                {
                    if (b.enabled && (mb == null || mb.awoken))
                    {
                        Call(b, "OnDisable");
                    }
                    mb?.StopAllCoroutines();
                }
            }
            foreach (Transform child in go.transform)
            {
                if (child.gameObject.activeSelf && go.activeInHierarchy == on)
                {
                    Propagate(child.gameObject, on);
                }
            }
        }

        // Calls the method of that name, with or without the arguments, as Unity's messages do.
        internal static object Call(object target, string method, params object[] args)
        {
            var key = (target.GetType(), method);
            if (!methods.TryGetValue(key, out var m))
            {
                for (var t = target.GetType(); t != null && m == null; t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == method);
                }
                methods[key] = m;
            }
            if (m == null)
            {
                return null;
            }
            var ps = m.GetParameters();
            object[] a = ps.Length == 1 && ps[0].ParameterType == typeof(object[]) ? new object[] { args } : ps.Length == 0 ? new object[0] : args;
            if (a.Length != ps.Length)
            {
                return null;
            }
            try
            {
                return m.Invoke(target, a);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
                return null;
            }
        }

        internal static void Send(GameObject go, string method, params object[] args)
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
            {
                Call(mb, method, args);
            }
        }

        internal static void Broadcast(string method, params object[] args)
        {
            foreach (var go in objects.ToArray().Where(o => o.activeInHierarchy))
            {
                Send(go, method, args);
            }
        }

        // There is no collision detection: the host reports a contact, and both objects' scripts hear of it.
        internal static void Collide(GameObject a, GameObject b, Vector2 point)
        {
            Send(a, "OnCollisionEnter2D", new Collision2D(b, point));
            Send(b, "OnCollisionEnter2D", new Collision2D(a, point));
        }

        // Unity's serializer leaves no public list or array field null.
        internal static void InitSerializedFields(Component c)
        {
            foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField));
                bool list = f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>);
                if (serialized && f.GetValue(c) == null && (list || f.FieldType.IsArray))
                {
                    f.SetValue(c, list ? Activator.CreateInstance(f.FieldType) : Array.CreateInstance(f.FieldType.GetElementType(), 0));
                }
            }
        }
    }
}
