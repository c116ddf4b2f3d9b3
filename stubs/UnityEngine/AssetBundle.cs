// Stand-in for UnityEngine.AssetBundle / U2D.SpriteAtlas (Unity engine): bundles are folders of plain files (JSON .asset/.prefab, text), art is blank.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine.U2D;

namespace UnityEngine
{
    // A folder of assets: X.asset (ScriptableObject JSON), X.prefab (GameObject JSON), other files TextAssets.
    internal sealed class AssetFolder
    {
        readonly string m_dir;
        readonly Dictionary<string, Object> m_cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        internal AssetFolder(string dir) { m_dir = dir; }

        internal IEnumerable<string> Files() => Directory.Exists(m_dir) ? Directory.EnumerateFiles(m_dir, "*", SearchOption.AllDirectories) : Enumerable.Empty<string>();
        static bool IsArt(Type t) => t == typeof(Sprite) || t == typeof(Texture) || t == typeof(Texture2D) || t == typeof(AudioClip) || t == typeof(Font) || t == typeof(SpriteAtlas) || t == typeof(Material);

        internal string FindFile(string name)
        {
            string n = Path.GetFileNameWithoutExtension(name);
            string sub = Path.GetDirectoryName(name.Replace('\\', '/')) ?? "";
            var direct = Directory.Exists(Path.Combine(m_dir, sub)) ? Directory.EnumerateFiles(Path.Combine(m_dir, sub)) : Enumerable.Empty<string>();
            return direct.Concat(Files()).FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), n, StringComparison.OrdinalIgnoreCase) && !f.EndsWith(".meta"));
        }

        internal Object Load(string name, Type type)
        {
            if (string.IsNullOrEmpty(name)) return null;
            type ??= typeof(Object);
            string key = name + "|" + type.FullName;
            if (m_cache.TryGetValue(key, out var cached) && cached) return cached;
            Object result = null;
            var file = FindFile(name);
            if (file != null) result = LoadFile(file, type);
            if (result == null && IsArt(type)) result = SerializedFields.Placeholder(type, Path.GetFileNameWithoutExtension(name));
            if (result != null) m_cache[key] = result;
            return result;
        }

        Object LoadFile(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            string name = Path.GetFileNameWithoutExtension(file);
            Object o;
            if (ext == ".asset") o = LoadScriptable(file, name);
            else if (ext == ".prefab")
            {
                var go = LoadPrefab(JObject.Parse(File.ReadAllText(file)), name, null);
                if (typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
                o = go;
            }
            else if (IsArt(type))
            {
                var placeholder = SerializedFields.Placeholder(type, name);
                if (placeholder is Sprite || placeholder is Texture2D)
                {
                    var tex = new Texture2D(1, 1) { name = name };
                    if (tex.LoadImage(File.ReadAllBytes(file)))
                        placeholder = placeholder is Sprite ? Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : (Object)tex;
                    placeholder.name = name;
                }
                return placeholder;
            }
            else o = new TextAsset(File.ReadAllBytes(file), name);
            return type.IsInstanceOfType(o) ? o : null;
        }

        Object LoadScriptable(string file, string name)
        {
            var json = JObject.Parse(File.ReadAllText(file));
            string typeName = (string)json["type"];
            var t = typeName == null ? null : Cloner.FindType(typeName);
            if (t == null || !typeof(ScriptableObject).IsAssignableFrom(t)) { Debug.LogError("Asset " + file + ": unknown ScriptableObject type '" + typeName + "'"); return null; }
            var so = (ScriptableObject)Activator.CreateInstance(t, true);
            so.name = name;
            json.Remove("type");
            Populate(json, so);
            SerializedFields.FillDefaults(so);
            Messages.Call(so, "Awake");
            Messages.Call(so, "OnEnable");
            return so;
        }

        GameObject LoadPrefab(JObject json, string name, Transform parent)
        {
            var go = new GameObject((string)json["name"] ?? name, true);
            if (json["active"] != null) go.m_activeSelf = (bool)json["active"];
            if (json["tag"] != null) go.tag = (string)json["tag"];
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (var c in json["components"] ?? new JArray())
            {
                var t = Cloner.FindType((string)c);
                if (t == null || !typeof(Component).IsAssignableFrom(t)) { Debug.LogError("Prefab " + name + ": unknown component type '" + c + "'"); continue; }
                if (!typeof(Transform).IsAssignableFrom(t) && go.GetComponent(t) == null) go.AddComponent(t);
            }
            foreach (JObject ch in json["children"] ?? new JArray()) LoadPrefab(ch, "GameObject", go.transform);
            if (json["fields"] is JObject fields)
                foreach (var p in fields.Properties())
                {
                    var comp = go.m_components.FirstOrDefault(x => x.GetType().Name == p.Name || x.GetType().FullName == p.Name);
                    if (comp != null && p.Value is JObject fv) Populate(fv, comp, go);
                }
            // Unity leaves a prefab's unassigned reference fields null; here every null Component,
            // GameObject or art field gets a blank child or placeholder.
            if (parent == null)
                foreach (var g in go.SelfAndDescendants(true).ToList())
                    foreach (var c in g.m_components.ToList()) if (!(c is Transform)) SerializedFields.FillReferences(c, 0);
            return go;
        }

        // A prefab's Component/GameObject field named by a string: the object of that name under the holder, else anywhere in the prefab.
        void Populate(JObject json, object target, GameObject holder = null)
        {
            var settings = new JsonSerializerSettings { ContractResolver = new FieldResolver(), Converters = { new AssetRefConverter(this), new SceneRefConverter(holder) }, ObjectCreationHandling = ObjectCreationHandling.Replace };
            try { JsonConvert.PopulateObject(json.ToString(), target, settings); }
            catch (Exception e) { Debug.LogError("Asset data for " + target.GetType().Name + ": " + e.Message); }
        }

        // Serialized fields only (public and [SerializeField]), as Unity's serializer sees them.
        internal sealed class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var list = new List<MemberInfo>();
                for (var t = objectType; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !list.Any(m => m.Name == f.Name))
                            list.Add(f);
                return list;
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        sealed class SceneRefConverter : JsonConverter
        {
            readonly GameObject m_holder;
            public SceneRefConverter(GameObject holder) { m_holder = holder; }
            public override bool CanConvert(Type t) => m_holder != null && (typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject));
            public override bool CanWrite => false;
            public override void WriteJson(JsonWriter w, object v, JsonSerializer s) => throw new NotSupportedException();
            public override object ReadJson(JsonReader r, Type t, object existing, JsonSerializer s)
            {
                var tok = JToken.Load(r);
                if (tok.Type != JTokenType.String) return null;
                var root = m_holder.transform;
                while (root.parent != null) root = root.parent;
                var go = m_holder.SelfAndDescendants(true).Concat(root.gameObject.SelfAndDescendants(true)).FirstOrDefault(g => g.name == (string)tok);
                if (go == null) return null;
                return t == typeof(GameObject) ? go : (object)go.GetComponent(t);
            }
        }

        // An engine object named by a string in the data: another asset of this folder (art: a blank placeholder).
        sealed class AssetRefConverter : JsonConverter
        {
            readonly AssetFolder m_folder;
            public AssetRefConverter(AssetFolder f) { m_folder = f; }
            public override bool CanConvert(Type t) => typeof(Object).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject);
            public override bool CanWrite => false;
            public override void WriteJson(JsonWriter w, object v, JsonSerializer s) => throw new NotSupportedException();
            public override object ReadJson(JsonReader r, Type t, object existing, JsonSerializer s)
            {
                var tok = JToken.Load(r);
                if (tok.Type != JTokenType.String) return null;
                return m_folder.Load((string)tok, t);
            }
        }
    }

    public class AssetBundle : Object
    {
        static readonly Dictionary<string, AssetBundle> s_loaded = new Dictionary<string, AssetBundle>();
        string m_path;
        AssetFolder m_folder;


        public static AssetBundle LoadFromFile(string path) => LoadFromFile(path, 0, 0);
        /// <summary>
        /// The crc and offset are ignored and the path must be an existing folder, whereas Unity
        /// opens an archive file, reads the bundle from the given byte offset and checks a nonzero
        /// CRC against it.
        /// </summary>
        public static AssetBundle LoadFromFile(string path, uint crc, ulong offset)
        {
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            var full = Path.GetFullPath(path);
            if (s_loaded.TryGetValue(full, out var b) && b)
            {
                Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            b = new AssetBundle { m_path = full, m_folder = new AssetFolder(full), name = Path.GetFileName(full) };
            s_loaded[full] = b;
            return b;
        }

        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));
        /// <summary>
        /// Unlike Unity, which returns null for a name not in the bundle, a missing Sprite,
        /// Texture, AudioClip, Font, SpriteAtlas or Material asked for here comes back as a blank
        /// placeholder of that name.
        /// </summary>
        public Object LoadAsset(string name, Type type) => m_folder.Load(name, type);
        public void Unload(bool unloadAllLoadedObjects)
        {
            // The argument is ignored: objects already loaded stay alive and stay cached in the
            // folder, whereas Unity with true destroys every object loaded from the bundle.
            s_loaded.Remove(m_path);
            m_destroyed = true;
        }
        internal static void ResetAll() => s_loaded.Clear();
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings { ContractResolver = new AssetFolder.FieldResolver() };
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, s_settings);
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        // Art is not shipped: every sprite asked for is a blank placeholder of that name.
        public Sprite GetSprite(string name) => Sprite.Blank(name);
    }
    public static class SpriteAtlasManager
    {
        /// <summary>
        /// This stub never raises the event, whereas Unity raises it when a sprite needs an atlas
        /// that is not yet loaded.
        /// </summary>
        public static event Action<string, Action<SpriteAtlas>> atlasRequested;
    }
}
