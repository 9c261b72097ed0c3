// Stand-in for Unity's UnityEngine.Resources: TextAssets from files under <AppContext.BaseDirectory>/Resources, prefabs and assets from registered builders, blank placeholders for art.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public sealed class Resources
    {
        static readonly Dictionary<string, Func<GameObject>> s_Builders = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        static string Norm(string path) { return (path ?? "").Replace('\\', '/').Trim('/'); }

        /// Stand-in extra: registers the builder of the prefab at PATH; it runs once, on first load, and its objects become an inactive template kept out of the scene.
        public static void RegisterPrefab(string path, Func<GameObject> build)
        {
            path = Norm(path);
            s_Builders[path] = build;
            s_Prefabs.Remove(path);
        }

        static readonly Dictionary<string, Func<Object>> s_AssetBuilders = new Dictionary<string, Func<Object>>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Object> s_RegisteredAssets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        /// Stand-in extra: registers the builder of a non-prefab asset at PATH (a ScriptableObject, a Material with its values, ...); it runs once, on first load.
        public static void RegisterAsset(string path, Func<Object> build)
        {
            path = Norm(path);
            s_AssetBuilders[path] = build;
            s_RegisteredAssets.Remove(path);
        }

        static Object LoadRegisteredAsset(string path)
        {
            Object o;
            if (s_RegisteredAssets.TryGetValue(path, out o) && o) return o;
            Func<Object> build;
            if (!s_AssetBuilders.TryGetValue(path, out build)) return null;
            try
            {
                o = build();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                o = null;
            }
            if (o != null) s_RegisteredAssets[path] = o;
            return o;
        }

        internal static void ResetCache()
        {
            s_RegisteredAssets.Clear();
            s_Prefabs.Clear();
            s_Assets.Clear();
        }

        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        // The files of each folder of the Resources tree by name without extension (the first of a name),
        // listed once: they don't change while the game runs.
        static readonly Dictionary<string, Dictionary<string, string>> s_DirFiles = new Dictionary<string, Dictionary<string, string>>();

        static string FindFile(string path)
        {
            string full = Path.Combine(Root, path);
            string dir = Path.GetDirectoryName(full);
            Dictionary<string, string> files;
            if (!s_DirFiles.TryGetValue(dir, out files))
            {
                s_DirFiles[dir] = files = Directory.Exists(dir) ? new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) : null;
                if (files != null)
                    foreach (string f in Directory.GetFiles(dir))
                        if (!f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase) && !files.ContainsKey(Path.GetFileNameWithoutExtension(f)))
                            files[Path.GetFileNameWithoutExtension(f)] = f;
            }
            string file;
            return files != null && files.TryGetValue(Path.GetFileName(full), out file) ? file : null;
        }

        static GameObject LoadPrefab(string path)
        {
            GameObject go;
            if (s_Prefabs.TryGetValue(path, out go) && go != null) return go;
            Func<GameObject> build;
            if (!s_Builders.TryGetValue(path, out build)) return null;
            EngineCore.s_AssetBuildDepth++;
            try
            {
                go = build();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                go = null;
            }
            finally
            {
                EngineCore.s_AssetBuildDepth--;
            }
            if (go != null) s_Prefabs[path] = go;
            return go;
        }

        static bool IsArtType(Type t)
        {
            if (t == null || t.IsAbstract || !typeof(Object).IsAssignableFrom(t)) return false;
            if (typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject) || t == typeof(TextAsset) || t == typeof(Object) || typeof(ScriptableObject).IsAssignableFrom(t)) return false;
            return t.GetConstructor(Type.EmptyTypes) != null;
        }

        static readonly string[] s_TextExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };

        // The type Unity would import a file as, by its extension (null when it is not known).
        static Type TypeByExtension(string file)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (Array.IndexOf(s_TextExtensions, ext) >= 0) return typeof(TextAsset);
            string name = null;
            switch (ext)
            {
                case ".wav": case ".ogg": case ".mp3": case ".aif": case ".aiff": name = "UnityEngine.AudioClip"; break;
                case ".png": case ".jpg": case ".jpeg": case ".tga": case ".psd": case ".tif": case ".tiff": case ".bmp": case ".exr": case ".gif": name = "UnityEngine.Texture2D"; break;
                case ".mat": name = "UnityEngine.Material"; break;
                case ".mov": case ".mp4": case ".ogv": name = "UnityEngine.MovieTexture"; break;
                case ".mixer": name = "UnityEngine.Audio.AudioMixer"; break;
                case ".physicmaterial": name = "UnityEngine.PhysicMaterial"; break;
            }
            return name == null ? null : typeof(Object).Assembly.GetType(name, false);
        }

        static Object Placeholder(Type t, string path)
        {
            // The placeholder is a blank object of the type, named after the path's last part.
            // Unity would give the imported asset with the file's pixels, sound or material
            // values, and none of those are read here.
            Object o = (Object)Activator.CreateInstance(t);
            o.name = Path.GetFileName(path);
            return o;
        }

        static Object LoadAsset(string path, Type t)
        {
            Object result = null;
            string file = FindFile(path);
            if (file != null)
            {
                Type byExt = TypeByExtension(file);
                // A file whose extension is not known, such as a .prefab or .asset file, comes
                // back as a TextAsset of its bytes whenever the asked type admits one, for example
                // Object. Unity would import it as its own asset type instead.
                if (byExt == typeof(TextAsset) || (byExt == null && t.IsAssignableFrom(typeof(TextAsset))))
                {
                    if (t.IsAssignableFrom(typeof(TextAsset))) result = new TextAsset(File.ReadAllBytes(file), Path.GetFileName(path));
                }
                else if (byExt != null && t.IsAssignableFrom(byExt) && IsArtType(byExt)) result = Placeholder(byExt, path);
            }
            // Unlike Unity, which gives null when nothing of the asked type is at the path, an art
            // type gets a blank placeholder here even with no file or a file of another kind. An
            // art type is an Object type with a parameterless constructor that is not a component,
            // GameObject, TextAsset or ScriptableObject. For example, Load("x", typeof(Texture2D))
            // for a missing x gives a Texture2D named x.
            if (result == null && IsArtType(t)) result = Placeholder(t, path);
            return result;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            path = Norm(path);
            Type t = systemTypeInstance ?? typeof(Object);
            if (t.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(t))
            {
                GameObject prefab = LoadPrefab(path);
                if (prefab != null)
                {
                    if (t.IsInstanceOfType(prefab)) return prefab;
                    Component c = prefab.GetComponent(t);
                    if (c != null) return c;
                }
            }
            Object registered = LoadRegisteredAsset(path);
            if (registered != null && t.IsInstanceOfType(registered)) return registered;
            string key = t.FullName + ":" + path;
            Object cached;
            if (s_Assets.TryGetValue(key, out cached) && cached) return cached;
            Object result = LoadAsset(path, t);
            if (result != null) s_Assets[key] = result;
            return result;
        }

        // Everything loadable at PATH (a file or a folder of the Resources tree, prefabs and registered assets under it).
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            path = Norm(path);
            Type t = systemTypeInstance ?? typeof(Object);
            List<Object> list = new List<Object>();
            string prefix = path.Length == 0 ? "" : path + "/";
            List<string> paths = new List<string>();
            foreach (string p in s_Builders.Keys) paths.Add(p);
            foreach (string p in s_AssetBuilders.Keys) paths.Add(p);
            string dir = Path.Combine(Root, path);
            if (Directory.Exists(dir))
            {
                foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                {
                    if (f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
                    string rel = Path.GetRelativePath(Root, f).Replace('\\', '/');
                    paths.Add(rel.Substring(0, rel.Length - Path.GetExtension(rel).Length));
                }
            }
            else if (FindFile(path) != null) paths.Add(path);
            paths.Sort(StringComparer.OrdinalIgnoreCase);
            HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (string p in paths)
            {
                if (!seen.Add(p)) continue;
                if (!(p.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) || string.Equals(p, path, StringComparison.OrdinalIgnoreCase))) continue;
                Object o = null;
                if (s_Builders.ContainsKey(p) || s_AssetBuilders.ContainsKey(p)) o = Load(p, t);
                else
                {
                    string file = FindFile(p);
                    Type byExt = file == null ? null : TypeByExtension(file);
                    if (byExt != null && t.IsAssignableFrom(byExt)) o = Load(p, byExt);
                }
                if (o != null && t.IsInstanceOfType(o)) list.Add(o);
            }
            return EngineCore.TypedArray<Object>(t, list);
        }

        public static Object[] FindObjectsOfTypeAll(Type type) { return EngineCore.TypedArray<Object>(type, EngineCore.FindObjectsAll(type)); }
    }
}
