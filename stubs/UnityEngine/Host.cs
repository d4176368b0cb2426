// Stand-in for the Unity engine, not the real engine: input, application paths, resources,
// prefab files, scene loads and JSON, plus the host side that the example and the tests drive the
// game with (frames, keys, clicks on named controls, the scene builder, Quit).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text.Json;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>The host's side: not part of Unity's API; used by the example and the tests.</summary>
    public static class Host
    {
        public static TextWriter Output = Console.Out;
        public static readonly List<string> errors = new List<string>();
        /// <summary>Builds a scene's objects after it has loaded; receives the scene name.</summary>
        public static Action<string> SceneBuilder;
        public static bool QuitCalled => Application.quitCalled;

        internal static void Write(string line) => Output?.WriteLine(line);

        public static void LoadScene(string name) => SceneManagement.SceneManager.Switch(name);

        /// <summary>Runs frames at 60 a second for the given real time.</summary>
        public static void Run(float seconds)
        {
            for (int i = 0, n = (int)Math.Round(seconds * 60); i < n && !Application.quitCalled; i++) Engine.Frame(1f / 60);
        }

        public static void Hold(KeyCode key) => Input.held.Add(key);
        public static void Release(KeyCode key) => Input.held.Remove(key);
        public static void Press(KeyCode key) { Hold(key); Engine.Frame(1f / 60); Release(key); }

        public static IEnumerable<GameObject> Objects() => Engine.AllObjects().Where(g => g.activeInHierarchy);

        /// <summary>The active control of that name drawn last (on top), or null.</summary>
        public static T Find<T>(string name) where T : Component
            => Objects().Where(g => g.name == name).Select(g => g.GetComponent<T>()).LastOrDefault(c => c != null);

        public static bool Click(string name)
        {
            Button b = Find<Button>(name);
            b?.onClick.Invoke();
            return b != null;
        }

        public static bool SetToggle(string name, bool isOn)
        {
            Toggle t = Find<Toggle>(name);
            if (t != null) t.isOn = isOn;
            return t != null;
        }

        public static bool SetSlider(string name, float value)
        {
            Slider s = Find<Slider>(name);
            if (s != null) s.value = value;
            return s != null;
        }
    }

    public enum KeyCode
    {
        None, Space, Escape, Return, Tab, LeftShift, RightShift, LeftControl,
        UpArrow, DownArrow, LeftArrow, RightArrow,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Mouse0, Mouse1, Mouse2
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static HashSet<KeyCode> now = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();

        internal static void NextFrame()
        {
            before = now;
            now = new HashSet<KeyCode>(held);
        }

        public static bool GetKey(KeyCode key) => now.Contains(key);
        public static bool GetKeyDown(KeyCode key) => now.Contains(key) && !before.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !now.Contains(key) && before.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        public static float GetAxisRaw(string axisName)
        {
            bool plus, minus;
            if (axisName == "Horizontal") { plus = GetKey(KeyCode.D) || GetKey(KeyCode.RightArrow); minus = GetKey(KeyCode.A) || GetKey(KeyCode.LeftArrow); }
            else if (axisName == "Vertical") { plus = GetKey(KeyCode.W) || GetKey(KeyCode.UpArrow); minus = GetKey(KeyCode.S) || GetKey(KeyCode.DownArrow); }
            else throw new ArgumentException("Input Axis " + axisName + " is not setup.");
            return (plus ? 1 : 0) - (minus ? 1 : 0);
        }
    }

    public static class Application
    {
        public static string companyName = "DefaultCompany", productName = "Game";
        internal static bool quitCalled;

        public static string persistentDataPath
        {
            get
            {
                string config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
                if (string.IsNullOrEmpty(config)) config = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config");
                string path = Path.Combine(config, "unity3d", companyName, productName);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "Assets", "StreamingAssets");
        /// <summary>
        /// Unity's Quit ends the player and is ignored in the editor; here it only sets a flag that
        /// Host.Run checks, so the process keeps running.
        /// </summary>
        public static void Quit() => quitCalled = true;
    }

    public class ResourceRequest : AsyncOperation { public Object asset { get; internal set; } }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", path);
            string key = typeof(T).Name + ":" + path;
            if (loaded.TryGetValue(key, out Object asset)) return (T)asset;
            // Unity loads any asset type from a Resources folder; here only GameObject prefabs
            // from a .json file and AudioClips from a .wav file are read, and any other type gives
            // null, as a missing file does in both.
            if (typeof(T) == typeof(GameObject) && File.Exists(file + ".json"))
                asset = Prefab.LoadAsset(Path.GetFileName(path), File.ReadAllText(file + ".json"));
            else if (typeof(T) == typeof(AudioClip) && File.Exists(file + ".wav"))
                asset = AudioClip.FromWav(Path.GetFileName(path), File.ReadAllBytes(file + ".wav"));
            if (asset != null) loaded[key] = asset;
            return asset as T;
        }

        /// <summary>
        /// Unity loads asynchronously over later frames; here the asset is loaded at once, and the
        /// request comes back already done with progress 1.
        /// </summary>
        public static ResourceRequest LoadAsync<T>(string path) where T : Object
            => new ResourceRequest { asset = Load<T>(path), isDone = true, progress = 1 };
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Unity's JsonUtility writes public fields and private fields marked SerializeField, but
        /// not properties; System.Text.Json with these options writes public fields and public
        /// properties and skips private fields whatever their attributes.
        /// </summary>
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    /// <summary>Builds GameObjects from the prefab files in Assets/Resources.</summary>
    internal static class Prefab
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        static Dictionary<string, Type> types;

        internal static GameObject LoadAsset(string name, string json)
        {
            GameObject asset = new GameObject(name, false, true) { prefabSource = JsonDocument.Parse(json).RootElement };
            return asset;
        }

        internal static GameObject Instantiate(GameObject original)
        {
            // Unity can clone any GameObject, including one already in the scene; here only prefab
            // assets from Resources.Load can be cloned, and anything else throws.
            if (!original.isAsset) throw new NotSupportedException("Only prefabs loaded from Resources can be instantiated: " + original.name);
            List<(Component, JsonElement)> members = new List<(Component, JsonElement)>();
            GameObject root;
            Engine.building++;
            try
            {
                root = Build(original.prefabSource, null, original.name + "(Clone)", members);
                foreach ((Component c, JsonElement node) in members) SetMembers(c, node, root);
            }
            finally { Engine.building--; }
            Engine.Refresh(root);
            return root;
        }

        static GameObject Build(JsonElement node, Transform parent, string name, List<(Component, JsonElement)> members)
        {
            JsonElement[] components = node.TryGetProperty("components", out JsonElement list) ? list.EnumerateArray().ToArray() : new JsonElement[0];
            bool rect = components.Any(c => c.GetProperty("type").GetString() == "RectTransform");
            GameObject go = new GameObject(name ?? (node.TryGetProperty("name", out JsonElement n) ? n.GetString() : "GameObject"), rect, false);
            if (node.TryGetProperty("tag", out JsonElement tag)) go.tag = tag.GetString();
            if (node.TryGetProperty("layer", out JsonElement layer)) go.layer = layer.GetInt32();
            if (node.TryGetProperty("active", out JsonElement active)) go.activeSelfState = active.GetBoolean();
            if (parent != null) go.transform.SetParent(parent, false);
            if (node.TryGetProperty("position", out JsonElement pos)) go.transform.localPosition = (Vector3)Convert(pos, typeof(Vector3), null);
            foreach (JsonElement c in components)
            {
                string typeName = c.GetProperty("type").GetString();
                Component component = typeName == "RectTransform" ? go.transform : go.AddComponent(FindType(typeName));
                members.Add((component, c));
            }
            if (node.TryGetProperty("children", out JsonElement children))
                foreach (JsonElement child in children.EnumerateArray()) Build(child, go.transform, null, members);
            return go;
        }

        static Type FindType(string name)
        {
            if (types == null)
            {
                types = new Dictionary<string, Type>();
                AssemblyLoadContext context = AssemblyLoadContext.GetLoadContext(typeof(Component).Assembly);
                List<Assembly> assemblies = context.Assemblies.ToList();
                foreach (AssemblyName reference in assemblies.SelectMany(a => a.GetReferencedAssemblies()).ToList())
                    if (!assemblies.Any(a => a.GetName().Name == reference.Name))
                        try { assemblies.Add(context.LoadFromAssemblyName(reference)); } catch (Exception) { }
                foreach (Assembly a in assemblies.Distinct())
                {
                    Type[] found;
                    try { found = a.GetTypes(); } catch (ReflectionTypeLoadException e) { found = e.Types.Where(t => t != null).ToArray(); }
                    foreach (Type t in found)
                        if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract) types[t.Name] = t;
                }
            }
            return types.TryGetValue(name, out Type type) ? type : throw new ArgumentException("No component type " + name);
        }

        static void SetMembers(Component c, JsonElement node, GameObject root)
        {
            foreach (JsonProperty p in node.EnumerateObject())
            {
                if (p.Name == "type") continue;
                MemberInfo member = null;
                for (Type t = c.GetType(); member == null && t != null; t = t.BaseType)
                    member = (MemberInfo)t.GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        ?? t.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (member is FieldInfo f) f.SetValue(c, Convert(p.Value, f.FieldType, root));
                else if (member is PropertyInfo prop) prop.SetValue(c, Convert(p.Value, prop.PropertyType, root));
                else throw new ArgumentException(c.GetType().Name + " has no field " + p.Name);
            }
        }

        static object Convert(JsonElement v, Type type, GameObject root)
        {
            if (type == typeof(Vector2) || type == typeof(Vector3))
            {
                float[] a = v.EnumerateArray().Select(e => e.GetSingle()).ToArray();
                Vector3 vec = new Vector3(a[0], a[1], a.Length > 2 ? a[2] : 0);
                return type == typeof(Vector2) ? (object)(Vector2)vec : vec;
            }
            if (type == typeof(LayerMask)) return (LayerMask)v.GetInt32();
            if (type.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString()) : Enum.ToObject(type, v.GetInt32());
            if (typeof(Object).IsAssignableFrom(type) && v.ValueKind == JsonValueKind.String)
            {
                string path = v.GetString();
                Transform target = path == "" ? root.transform : root.transform.Find(path) ?? throw new ArgumentException("No child " + path + " in " + root.name);
                if (type == typeof(GameObject)) return target.gameObject;
                if (type.IsInstanceOfType(target)) return target;
                return target.gameObject.GetComponent(type) ?? throw new ArgumentException("No " + type.Name + " on " + path + " in " + root.name);
            }
            return JsonSerializer.Deserialize(v.GetRawText(), type, options);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static AsyncOperation loading;
        static string loadingName;
        /// <summary>
        /// Unity gives the active scene through SceneManager.GetActiveScene() as a Scene; here it
        /// is a property holding only the scene's name.
        /// </summary>
        public static string activeScene { get; private set; }
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>As in Unity, the scene is switched at the end of this frame, not at once.</summary>
        public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName).progress = 0.9f; }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            loading = new AsyncOperation();
            loadingName = sceneName;
            return loading;
        }

        /// <summary>Advances an asynchronous load a third each frame, then switches scenes.</summary>
        internal static void Tick()
        {
            if (loading == null) return;
            if (loading.progress < 0.85f) { loading.progress += 0.3f; return; }
            AsyncOperation done = loading;
            loading = null;
            Switch(loadingName);
            done.progress = 1;
            done.isDone = true;
        }

        internal static void Switch(string sceneName)
        {
            foreach (GameObject root in Engine.roots.ToArray())
                if (!root.keptOnLoad) Engine.DestroyNow(root);
            activeScene = sceneName;
            Host.SceneBuilder?.Invoke(sceneName);
            sceneLoaded?.Invoke(new Scene { name = sceneName }, LoadSceneMode.Single);
        }
    }

    /// <summary>
    /// Unity's Scene has more members than the name; here the name is all it carries.
    /// </summary>
    public struct Scene { public string name; }
    public enum LoadSceneMode { Single, Additive }
}
