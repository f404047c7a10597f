// A plain stand-in for Unity's player loop (not the engine): scenes built by the host, Awake and
// Start, one frame of FixedUpdate, physics, Update, coroutines and LateUpdate, destroys and scene
// switches. The host drives it through Runtime.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Runtime
    {
        /// <summary>
        /// Every frame lasts exactly this time scaled by Time.timeScale, and while timeScale is
        /// above zero FixedUpdate and the physics step run exactly once per frame with that same
        /// step; Unity's frames vary in length and can run FixedUpdate zero or several times in one
        /// frame.
        /// </summary>
        public const float FrameTime = 0.02f;
        static readonly Dictionary<string, Action> sBuilders = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> sMethods = new Dictionary<(Type, string), MethodInfo>();
        internal static List<GameObject> sObjects = new List<GameObject>();
        internal static List<Component> sComponents = new List<Component>();
        static List<Coroutine> sCoroutines = new List<Coroutine>();
        static List<(Object obj, float time)> sDestroys = new List<(Object, float)>();
        static bool sBuilding;
        static int sFrame;

        /// <summary>The live objects of the scene, in creation order.</summary>
        public static IReadOnlyList<GameObject> Objects => sObjects;
        public static IEnumerable<T> All<T>() => sComponents.OfType<T>().ToList();

        public static void Register(string scene, Action build) => sBuilders[scene] = build;

        /// <summary>Destroys the old scene, builds the named one, then runs Awake in creation order.</summary>
        public static void LoadScene(string scene)
        {
            foreach (var o in sObjects) o.mDestroyed = true;
            foreach (var c in sComponents) c.mDestroyed = true;
            sObjects = new List<GameObject>();
            sComponents = new List<Component>();
            sCoroutines = new List<Coroutine>();
            sDestroys = new List<(Object, float)>();
            SceneManagement.SceneManager.sActive = new SceneManagement.Scene(scene);
            SceneManagement.SceneManager.sPending = null;
            Time.timeSinceLevelLoad = 0f;
            sBuilding = true;
            try { sBuilders[scene](); }
            finally { sBuilding = false; }
            foreach (var b in sComponents.OfType<MonoBehaviour>().ToList())
                AwakeOne(b);
        }

        /// <summary>Runs one frame.</summary>
        public static void Frame()
        {
            float dt = FrameTime * Time.timeScale;
            Time.deltaTime = dt;
            foreach (var b in Live())
                if (!b.mStarted && b.isActiveAndEnabled) { b.mStarted = true; Call(b, "Start"); }
            if (Time.timeScale > 0f)
            {
                foreach (var b in Live()) Call(b, "FixedUpdate");
                Physics.Step(dt);
            }
            foreach (var b in Live()) Call(b, "Update");
            Time.sTime += dt;
            Time.timeSinceLevelLoad += dt;
            foreach (var co in sCoroutines.ToList())
            {
                if (co.mOwner.mDestroyed || !co.mOwner.gameObject.activeInHierarchy) { sCoroutines.Remove(co); continue; }
                // Only WaitForSeconds delays by time here; any other yielded value, a nested
                // coroutine or an AsyncOperation included, resumes on the next frame, whereas
                // Unity waits for a yielded coroutine or operation to finish.
                if (Time.sTime + 1e-4 < co.mWaitUntil || sFrame < co.mResumeFrame) continue;
                Step(co);
            }
            foreach (var b in Live()) Call(b, "LateUpdate");
            Input.EndFrame();
            foreach (var d in sDestroys.Where(d => d.time <= Time.time).ToList())
            {
                sDestroys.Remove(d);
                DestroyNow(d.obj);
            }
            sFrame++;
            var op = SceneManagement.SceneManager.sPending;
            if (op != null && op.allowSceneActivation) LoadScene(op.mScene);
        }

        public static void Frames(int n) { for (int i = 0; i < n && !Application.sQuit; i++) Frame(); }

        /// <summary>Sends a message to every live behaviour, as the player does for focus and pause.</summary>
        public static void Broadcast(string method, object arg)
        {
            foreach (var b in Live()) Call(b, method, arg);
        }

        static List<MonoBehaviour> Live() =>
            sComponents.OfType<MonoBehaviour>().Where(b => !b.mDestroyed && b.isActiveAndEnabled).ToList();

        internal static void Add(GameObject o) => sObjects.Add(o);

        internal static void Added(Component c)
        {
            sComponents.Add(c);
            if (!sBuilding && c is MonoBehaviour b) AwakeOne(b);
        }

        internal static void AwakeTree(GameObject o)
        {
            if (sBuilding) return;
            foreach (var b in sComponents.OfType<MonoBehaviour>().Where(b => IsIn(b.transform, o.transform)).ToList())
                AwakeOne(b);
        }

        static bool IsIn(Transform t, Transform root)
        {
            for (; t != null; t = t.parent) if (t == root) return true;
            return false;
        }

        static void AwakeOne(MonoBehaviour b)
        {
            if (b.mAwoken || b.mDestroyed || !b.gameObject.activeInHierarchy) return;
            b.mAwoken = true;
            Call(b, "Awake");
        }

        /// <summary>Calls a behaviour's message method, public or not, with or without its argument.</summary>
        public static void Call(MonoBehaviour b, string name, object arg = null)
        {
            var type = b.GetType();
            if (!sMethods.TryGetValue((type, name), out var m))
            {
                for (var t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                sMethods[(type, name)] = m;
            }
            if (m == null || b.mDestroyed) return;
            try
            {
                var r = m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (r is IEnumerator e) StartCoroutine(b, e);
            }
            catch (TargetInvocationException ex)
            {
                // An exception from a message method is rethrown with its own stack and ends the
                // frame at that point; Unity logs such an exception and goes on calling the other
                // behaviours.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { mOwner = owner, mRoutine = routine };
            if (Step(co)) sCoroutines.Add(co);
            return co;
        }

        static bool Step(Coroutine co)
        {
            if (!co.mRoutine.MoveNext()) { sCoroutines.Remove(co); return false; }
            co.mResumeFrame = sFrame + 1;
            co.mWaitUntil = co.mRoutine.Current is WaitForSeconds w ? Time.sTime + w.mSeconds : 0.0;
            return true;
        }

        internal static void DestroyLater(Object obj, float t)
        {
            if (!ReferenceEquals(obj, null)) sDestroys.Add((obj, Time.time + t));
        }

        static void DestroyNow(Object obj)
        {
            if (obj is GameObject g)
            {
                foreach (Transform c in g.transform) DestroyNow(c.gameObject);
                g.transform.SetParent(null);
                g.mDestroyed = true;
                foreach (var c in g.mComponents) { c.mDestroyed = true; sComponents.Remove(c); }
                sObjects.Remove(g);
            }
            else if (obj is Component c)
            {
                c.mDestroyed = true;
                c.gameObject.mComponents.Remove(c);
                sComponents.Remove(c);
            }
        }

        /// <summary>Clones an object with its children and components; references inside the copy are mapped to the copy.</summary>
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            var go = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            bool building = sBuilding;
            sBuilding = true;
            GameObject copy;
            try { copy = CloneTree(go, null, map); }
            finally { sBuilding = building; }
            foreach (var c in map.Values.OfType<Component>().Where(c => !(c is Transform)))
                for (var t = c.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetValue(c) is Object v && map.TryGetValue(v, out var mapped)) f.SetValue(c, mapped);
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            if (!sBuilding) AwakeTree(copy);
            return original is GameObject ? copy : map[original];
        }

        static GameObject CloneTree(GameObject g, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(g.name, g.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes)
            {
                tag = g.tag, mActiveSelf = g.mActiveSelf
            };
            map[g] = copy;
            map[g.transform] = copy.transform;
            copy.transform.localPosition = g.transform.localPosition;
            copy.transform.localRotation = g.transform.localRotation;
            if (parent != null) copy.transform.SetParent(parent, false);
            foreach (var c in g.mComponents.Skip(1))
            {
                // MemberwiseClone copies every field, private and unserialized ones too, and
                // leaves lists and arrays shared with the original; Unity's Instantiate copies
                // only serialized fields and gives the copy its own lists and arrays.
                var cc = (Component)CloneMember.Invoke(c, null);
                cc.gameObject = copy;
                cc.mDestroyed = false;
                if (cc is MonoBehaviour mb) { mb.mAwoken = false; mb.mStarted = false; }
                copy.mComponents.Add(cc);
                sComponents.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in g.transform) CloneTree(child.gameObject, copy.transform, map);
            return copy;
        }

        static readonly MethodInfo CloneMember = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
    }

    public static class Time
    {
        internal static double sTime;
        public static float time => (float)sTime;
        public static float deltaTime = Runtime.FrameTime;
        public static float fixedDeltaTime = Runtime.FrameTime;
        public static float timeScale = 1f;
        public static float timeSinceLevelLoad;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; }
        public Scene(string name) { this.name = name; }
    }

    public static class SceneManager
    {
        internal static Scene sActive = new Scene("");
        internal static AsyncOperation sPending;

        public static Scene GetActiveScene() => sActive;

        /// <summary>Loads in the background; the switch happens at the end of a frame once activation is allowed.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName) => sPending = new AsyncOperation { mScene = sceneName };
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal string mScene;
        public bool allowSceneActivation = true;
    }
}
