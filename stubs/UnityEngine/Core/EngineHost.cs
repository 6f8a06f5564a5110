// Part of the engine stand-in: EngineHost, the host's side of the engine (frame loop, scenes, prefabs, input); no engine twin.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        private class SceneEntry
        {
            public string name;
            public int buildIndex;
            public Action build;
        }

        private static string s_ResourcesFolder;
        private static readonly List<SceneEntry> s_Scenes = new List<SceneEntry>();
        private static SceneEntry s_ActiveScene;
        private static SceneEntry s_PendingScene;
        private static bool s_PendingAdditive;
        private static int s_DeferDepth;
        private static readonly List<GameObject> s_Created = new List<GameObject>();
        private static int s_PrefabDepth;
        private static int s_MainThread;

        public static float DeltaTime { get; set; } = 1f / 30f;
        public static string PersistentDataPath { get; set; }
        public static string ServerUrl { get; set; }
        public static bool QuitRequested { get; set; }
        public static List<string> OpenedUrls { get; } = new List<string>();
        public static Vector3 MousePosition { get; set; }
        public static Vector2 MouseScrollDelta { get; set; }

        public static event Action<string, LogType> LogMessage;

        public static string ResourcesFolder
        {
            get { return s_ResourcesFolder ?? (s_ResourcesFolder = FindResourcesFolder()); }
            set { s_ResourcesFolder = value; }
        }

        private static string FindResourcesFolder()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    string candidate = Path.Combine(dir.FullName, "src", "Resources");
                    if (Directory.Exists(candidate))
                        return candidate;
                }
            return null;
        }

        public static void SetKey(KeyCode key, bool down) { Input.Set(key, down); }
        public static void SetMouseButton(int button, bool down) { Input.Set(KeyCode.Mouse0 + button, down); }

        internal static bool BuildingPrefab { get { return s_PrefabDepth > 0; } }

        internal static void Log(string message, string stackTrace, LogType type)
        {
            if (type == LogType.Log)
                Console.WriteLine(message);
            else
                Console.Error.WriteLine(type + ": " + message + (stackTrace == "" ? "" : "\n" + stackTrace));
            LogMessage?.Invoke(stackTrace == "" ? message : message + "\n" + stackTrace, type);
            if (s_MainThread == 0 || s_MainThread == Environment.CurrentManagedThreadId)
                Application.RaiseLog(message, stackTrace, type);
        }

        /// <summary>
        /// FixedUpdate is sent exactly once per Step whatever DeltaTime is, while Unity runs zero
        /// or more fixed steps per frame according to Time.fixedDeltaTime.
        /// </summary>
        public static void Step()
        {
            s_MainThread = Environment.CurrentManagedThreadId;
            WaitForOperations();
            Time.Advance(DeltaTime);
            Input.NextFrame();
            RunStarts();
            SendToScripts("FixedUpdate");
            RunCoroutines(0);
            SendToScripts("Update");
            RunCoroutines(1);
            RunInvokes();
            SendToScripts("LateUpdate");
            RunCoroutines(2);
            RaiseCompletedOperations();
            ProcessDestroys();
            LoadPendingScene();
        }

        public static void Step(int frames)
        {
            for (int i = 0; i < frames; i++)
                Step();
        }

        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                    return true;
                Step();
            }
            return condition();
        }

        public static void Reset()
        {
            foreach (GameObject go in s_GameObjects)
                MarkDestroyed(go);
            foreach (GameObject go in s_Created)
                MarkDestroyed(go);
            Resources.Clear();
            s_GameObjects.Clear();
            s_Scripts.Clear();
            s_PendingStarts.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_DestroyQueue.Clear();
            s_TimedDestroys.Clear();
            lock (s_Operations)
                s_Operations.Clear();
            s_Scenes.Clear();
            s_ActiveScene = null;
            s_PendingScene = null;
            s_Created.Clear();
            s_DeferDepth = 0;
            s_PrefabDepth = 0;
            Time.ResetTime();
            Input.ResetState();
            Screen.ResetScreen();
            PlayerPrefs.Forget();
            Application.ForgetLogListeners();
            MousePosition = Vector3.zero;
            MouseScrollDelta = Vector2.zero;
            QuitRequested = false;
            OpenedUrls.Clear();
        }

        internal static void MarkDestroyed(GameObject go)
        {
            go.m_Destroyed = true;
            foreach (Component c in go.m_Components)
                c.m_Destroyed = true;
            foreach (Transform child in go.m_Transform.m_Children)
                MarkDestroyed(child.m_GameObject);
        }

        public static void BuildScene(Action build)
        {
            s_MainThread = Environment.CurrentManagedThreadId;
            if (s_DeferDepth++ == 0)
                s_Created.Clear();
            try
            {
                build();
            }
            finally
            {
                s_DeferDepth--;
            }
            if (s_DeferDepth > 0)
                return;
            GameObject[] created = s_Created.ToArray();
            s_Created.Clear();
            foreach (GameObject go in created)
                if (go && go.activeInHierarchy)
                    foreach (Component c in go.m_Components.ToArray())
                        Wake(c);
        }

        public static void RegisterAsset(string resourcesPath, Object asset)
        {
            string path = resourcesPath.Replace('\\', '/').Trim('/');
            if (string.IsNullOrEmpty(asset.name))
                asset.name = path.Substring(path.LastIndexOf('/') + 1);
            Resources.Register(path, asset);
        }

        public static GameObject BuildPrefab(string resourcesPath, Action<GameObject> build)
        {
            string path = resourcesPath.Replace('\\', '/').Trim('/');
            GameObject root;
            s_PrefabDepth++;
            try
            {
                root = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
                build(root);
            }
            finally
            {
                s_PrefabDepth--;
            }
            RegisterAsset(path, root);
            return root;
        }

        public static void RegisterScene(string name, int buildIndex, Action build)
        {
            s_Scenes.RemoveAll(s => s.name == name);
            s_Scenes.Add(new SceneEntry { name = name, buildIndex = buildIndex, build = build });
        }

        internal static SceneManagement.Scene ActiveScene
        {
            get
            {
                SceneEntry active = s_ActiveScene ?? s_Scenes.Find(s => s.buildIndex == 0);
                return active == null ? new SceneManagement.Scene("", -1) : new SceneManagement.Scene(active.name, active.buildIndex);
            }
        }

        internal static void RequestScene(string name, int buildIndex, bool additive)
        {
            SceneEntry scene = s_Scenes.Find(s => name != null ? s.name == name : s.buildIndex == buildIndex);
            if (scene == null)
            {
                Debug.LogError("Scene '" + (name ?? buildIndex.ToString()) + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            s_PendingScene = scene;
            s_PendingAdditive = additive;
        }

        private static void LoadPendingScene()
        {
            SceneEntry scene = s_PendingScene;
            if (scene == null)
                return;
            s_PendingScene = null;
            if (!s_PendingAdditive)
            {
                foreach (GameObject go in s_GameObjects.ToArray())
                    if (go && go.m_Transform.m_Parent == null && !go.m_DontDestroyOnLoad)
                        DestroyNow(go);
                s_ActiveScene = scene;
            }
            BuildScene(scene.build);
        }
    }
}
