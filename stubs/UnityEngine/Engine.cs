// Stand-in for the Unity engine's player loop: the live objects of the scene, the frame (Awake on
// creation or first activation, Start before the first Update, Update, coroutines, OnGUI, Destroy at
// the end of the frame), DontDestroyOnLoad, scene loading, and Instantiate's deep clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>The fixed length of a frame, in seconds.</summary>
        public const float FrameTime = 1f / 30f;

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Object> toDestroy = new List<Object>();
        private static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
        private static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        private static bool loadingScene;
        private static string sceneToLoad;

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        /// <summary>The scene's objects (not prefabs), in creation order.</summary>
        public static List<GameObject> SceneObjects()
        {
            return objects.FindAll(go => !go.isAsset && !go.destroyed);
        }

        /// <summary>Turns an object tree into a prefab: an asset that lives outside the scene and gets no messages.</summary>
        public static GameObject MarkAsPrefab(GameObject root)
        {
            foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.isAsset = true;
            }
            return root;
        }

        /// <summary>A prefab, or else a scene object, of that name (the way serialized data names them).</summary>
        public static GameObject FindByName(string name)
        {
            GameObject sceneMatch = null;
            for (int i = objects.Count - 1; i >= 0; i--)
            {
                GameObject go = objects[i];
                if (!go.destroyed && go.name == name)
                {
                    if (go.isAsset)
                    {
                        return go;
                    }
                    sceneMatch = sceneMatch ?? go;
                }
            }
            return sceneMatch;
        }

        /// <summary>Runs one frame.</summary>
        public static void Frame()
        {
            // Time advances a fixed FrameTime each frame, while Unity's frames vary in length.
            Time.Advance(FrameTime);
            GameSparks.Core.GS.DeliverPending();
            PhotonNetwork.DeliverPending();
            RunStarts();
            ForEachBehaviour(mb => Send(mb, "Update"));
            ForEachBehaviour(StepCoroutines);
            ForEachBehaviour(mb => Send(mb, "OnGUI"));
            RunDestroys();
            if (sceneToLoad != null)
            {
                string scene = sceneToLoad;
                sceneToLoad = null;
                LoadSceneNow(scene);
            }
            Input.EndFrame();
        }

        /// <summary>Sends a message with arguments to every active behaviour that has that method (Unity's SendMessage).</summary>
        public static void Broadcast(string message, params object[] args)
        {
            // Broadcast reaches every active behaviour in the scene, while Unity's SendMessage
            // reaches the components of one object only.
            ForEachBehaviour(mb => Send(mb, message, args));
        }

        private static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                ForEachBehaviour(mb =>
                {
                    if (!mb.started)
                    {
                        mb.started = true;
                        any = true;
                        Send(mb, "Start");
                    }
                });
            }
        }

        private static void ForEachBehaviour(Action<MonoBehaviour> action)
        {
            foreach (GameObject go in SceneObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.enabled && mb.awoken && !mb.destroyed && go.activeInHierarchy)
                    {
                        action(mb);
                    }
                }
            }
        }

        private static void StepCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine coroutine in mb.coroutines.ToArray())
            {
                coroutine.Step();
            }
            mb.coroutines.RemoveAll(c => c.finished);
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + "." + name;
            if (!methodCache.TryGetValue(key, out MethodInfo found))
            {
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name)
                        {
                            found = m;
                            break;
                        }
                    }
                }
                methodCache[key] = found;
            }
            return found;
        }

        private static void Send(MonoBehaviour mb, string message, params object[] args)
        {
            MethodInfo method = FindMethod(mb.GetType(), message);
            // A method whose parameter count differs from the arguments is skipped, while Unity's
            // SendMessage still calls a receiver that takes no parameters and leaves the argument
            // out.
            if (method == null || method.GetParameters().Length != args.Length)
            {
                return;
            }
            try
            {
                method.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                LogException(mb.GetType().Name + "." + message, e.InnerException);
            }
        }

        /// <summary>Like Unity, logs an exception thrown by a script (UNITY_LOG=1), and the game goes on.</summary>
        internal static void LogException(string where, Exception e)
        {
            Debug.Log(where + ": " + e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n')[0].Trim());
        }

        /// <summary>Awakes (once) and enables the behaviours of an object tree that has become active.</summary>
        internal static void Activate(GameObject root, bool enableAll = true)
        {
            if (loadingScene || root.isAsset)
            {
                return;
            }
            foreach (Component c in root.GetComponentsInChildren<Component>())
            {
                bool fresh = false;
                if (c is MonoBehaviour mb && !mb.awoken)
                {
                    mb.awoken = true;
                    fresh = true;
                    Send(mb, "Awake");
                }
                if ((fresh || enableAll) && !c.destroyed && c.gameObject.activeInHierarchy)
                {
                    c.EngineEnable();
                }
            }
        }

        internal static void ScheduleDestroy(Object obj)
        {
            toDestroy.Add(obj);
        }

        private static void RunDestroys()
        {
            Object[] pending = toDestroy.ToArray();
            toDestroy.Clear();
            foreach (Object obj in pending)
            {
                if (obj is GameObject go)
                {
                    DestroyNow(go);
                }
                else if (obj is Component c && !c.destroyed)
                {
                    // The component is dropped without OnDisable or OnDestroy, which Unity sends
                    // to a destroyed behaviour.
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                }
            }
        }

        /// <summary>
        /// The tree is marked destroyed and removed without sending OnDisable or OnDestroy, which
        /// Unity calls on each destroyed behaviour.
        /// </summary>
        private static void DestroyNow(GameObject go)
        {
            if (go.destroyed)
            {
                return;
            }
            if (go.transform.parent != null)
            {
                go.transform.parent.children.Remove(go.transform);
            }
            foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.destroyed = true;
                foreach (Component c in t.gameObject.components)
                {
                    c.destroyed = true;
                }
                objects.Remove(t.gameObject);
            }
        }

        internal static void RequestSceneLoad(string scene)
        {
            sceneToLoad = scene;
        }

        /// <summary>Clears the scene (keeping DontDestroyOnLoad objects and prefabs), then builds the named one.</summary>
        public static void LoadSceneNow(string scene)
        {
            foreach (GameObject go in SceneObjects())
            {
                if (go.transform.parent == null && !go.keepOnLoad)
                {
                    DestroyNow(go);
                }
            }
            // Activate does nothing while sceneLoaded is raised, and objects made then wake
            // afterwards, so their Awake and OnEnable follow sceneLoaded, where Unity runs them
            // before it.
            loadingScene = true;
            try
            {
                SceneManagement.SceneManager.RaiseSceneLoaded(scene);
            }
            finally
            {
                loadingScene = false;
            }
            foreach (GameObject go in SceneObjects())
            {
                if (go.transform.parent == null && go.activeInHierarchy)
                {
                    Activate(go);
                }
            }
        }

        /// <summary>A fresh world: no objects, time zero, empty PlayerPrefs, and fresh stand-in servers.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
            }
            objects.Clear();
            toDestroy.Clear();
            sceneToLoad = null;
            Time.Reset();
            Input.EndFrame();
            Input.ReleaseAll();
            Random.InitState(1);
            PlayerPrefs.DeleteAll();
            GameSparks.Api.GameSparksServer.Reset();
            PhotonNetwork.Reset();
            TrackingServer.Reset();
            NotificationController.Reset();
            Facebook.Unity.FB.Reset();
            TrueSync.TrueSyncManager.Reset();
            Analytics.Analytics.Events.Clear();
        }

        /// <summary>Instantiate: clones an object tree; references inside the tree point at the clones.</summary>
        internal static Object Clone(Object original)
        {
            GameObject sourceRoot = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<Component> clones = new List<Component>();
            GameObject root = CloneTree(sourceRoot, null, map, clones);
            root.name = sourceRoot.name + "(Clone)";
            foreach (Component c in clones)
            {
                RemapFields(c, map);
            }
            if (root.activeInHierarchy)
            {
                Activate(root);
            }
            return (Object)map[original];
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map, List<Component> clones)
        {
            GameObject go = new GameObject(source.name, source.transform is RectTransform);
            go.activeSelfValue = source.activeSelfValue;
            map[source] = go;
            foreach (Component c in source.components)
            {
                Component copy;
                if (c is Transform)
                {
                    copy = go.transform;
                    CopyFields(c, copy, typeof(Transform));
                }
                else
                {
                    copy = (Component)memberwiseClone.Invoke(c, null);
                    copy.gameObject = go;
                    if (copy is MonoBehaviour mb)
                    {
                        mb.awoken = false;
                        mb.started = false;
                        mb.coroutines = new List<Coroutine>();
                    }
                    go.components.Add(copy);
                }
                map[c] = copy;
                clones.Add(copy);
            }
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            foreach (Transform child in source.transform.children.ToArray())
            {
                CloneTree(child.gameObject, go.transform, map, clones);
            }
            return go;
        }

        private static void CopyFields(object from, object to, Type type)
        {
            for (Type t = type; t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.Name != "children" && f.Name != "parentValue")
                    {
                        f.SetValue(to, f.GetValue(from));
                    }
                }
            }
        }

        private static void RemapFields(Component c, Dictionary<object, object> map)
        {
            for (Type t = c.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(c);
                    object remapped = Remap(value, map);
                    if (!ReferenceEquals(value, remapped))
                    {
                        f.SetValue(c, remapped);
                    }
                }
            }
        }

        private static object Remap(object value, Dictionary<object, object> map)
        {
            if (value == null)
            {
                return null;
            }
            if (map.TryGetValue(value, out object mapped))
            {
                return mapped;
            }
            if (value is UnityEventBase unityEvent)
            {
                return unityEvent.CloneFor(target => Remap(target, map));
            }
            if (value is IList list && !(value is Array array && !typeof(Object).IsAssignableFrom(array.GetType().GetElementType())))
            {
                Type elementType = value.GetType().IsArray ? value.GetType().GetElementType() : (value.GetType().IsGenericType ? value.GetType().GetGenericArguments()[0] : null);
                if (elementType != null && typeof(Object).IsAssignableFrom(elementType))
                {
                    IList copy = value is Array a ? (IList)Array.CreateInstance(elementType, a.Length) : (IList)Activator.CreateInstance(value.GetType());
                    for (int i = 0; i < list.Count; i++)
                    {
                        object element = Remap(list[i], map);
                        if (copy.IsFixedSize)
                        {
                            copy[i] = element;
                        }
                        else
                        {
                            copy.Add(element);
                        }
                    }
                    return copy;
                }
            }
            return value;
        }
    }
}
