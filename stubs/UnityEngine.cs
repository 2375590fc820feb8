// Stand-in for UnityEngine, the game engine: objects, components, assets and the log that the plug-in uses.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();
        private readonly List<GameObject> children = new List<GameObject>();

        public GameObject(string name, GameObject parent = null)
        {
            this.name = name;
            parent?.children.Add(this);
        }

        /// <summary>
        /// Adds the component and runs its Awake at once, as the engine does for an active object.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            typeof(T).GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
            return component;
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            return GetComponentsInChildren<T>(false).FirstOrDefault();
        }

        /// <summary>
        /// This object's components, then its children's depth-first in the order they were added.
        /// Every object here is active, so includeInactive changes nothing.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            return components.OfType<T>().Concat(children.SelectMany(child => child.GetComponentsInChildren<T>(includeInactive))).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
    }

    public class MonoBehaviour : Component
    {
    }

    public class Renderer : Component
    {
    }

    public class ScriptableObject : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class Mesh : Object
    {
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        public Shader shader { get; set; }
    }

    /// <summary>
    /// Reads the stand-in's bundle format: a zip archive whose entries are named by asset path.
    /// </summary>
    public class AssetBundle : Object
    {
        private readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        public static AssetBundle LoadFromStream(Stream stream)
        {
            var bundle = new AssetBundle();
            using (var archive = new ZipArchive(stream))
            {
                foreach (var entry in archive.Entries)
                {
                    bundle.assets[entry.FullName] = null;
                }
            }
            return bundle;
        }

        /// <summary>
        /// The asset at the path, named by its file name, made on first load and the same object
        /// after; null where the bundle holds no such path.
        /// </summary>
        public T LoadAsset<T>(string name) where T : Object, new()
        {
            var path = name.Replace('\\', '/');
            if (!assets.TryGetValue(path, out var asset))
            {
                return null;
            }
            return (assets[path] = asset ?? new T { name = Path.GetFileNameWithoutExtension(path) }) as T;
        }
    }

    public static class Debug
    {
        public static void LogWarning(object message)
        {
            Console.WriteLine("[Warning] " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("[Error] " + message);
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On
    }
}
