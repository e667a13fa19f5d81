// Stand-in for MSCLoader, the game's mod loader: the Mod base class, the console, the mods'
// folders, asset loading, settings and JSON save files. It is not the loader itself.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace MSCLoader
{
    public abstract class Mod
    {
        public abstract string ID { get; }
        public abstract string Name { get; }
        public abstract string Author { get; }
        public abstract string Version { get; }
        public virtual bool UseAssetsFolder => false;

        public virtual void ModSettings()
        {
        }

        public virtual void OnLoad()
        {
        }

        public virtual void Update()
        {
        }

        public virtual void OnSave()
        {
        }

        public virtual void OnNewGame()
        {
        }
    }

    public static class ModConsole
    {
        public static void Print(string text) => Console.WriteLine(text);
    }

    public static class ModLoader
    {
        /// <summary>The Mods folder, which the host sets.</summary>
        public static string ModsFolder = "Mods";

        /// <summary>The mods that the host loaded.</summary>
        public static readonly List<Mod> LoadedMods = new List<Mod>();

        public static string GetModAssetsFolder(Mod mod) => Path.Combine(Path.GetFullPath(ModsFolder), "Assets", mod.ID);
        public static string GetModConfigFolder(Mod mod) => Directory.CreateDirectory(Path.Combine(Path.GetFullPath(ModsFolder), "Config", "Mod Settings", mod.ID)).FullName;
        public static bool IsModPresent(string ID) => LoadedMods.Exists(mod => mod.ID == ID);
    }

    public static class LoadAssets
    {
        public static Texture2D LoadTexture(Mod mod, string fileName, bool normalMap = false) => Texture2D.FromFile(Path.Combine(ModLoader.GetModAssetsFolder(mod), fileName));
        public static AssetBundle LoadBundle(Mod mod, string bundleName) => AssetBundle.FromFile(Path.Combine(ModLoader.GetModAssetsFolder(mod), bundleName));

        /// <summary>A unit cube named after the file, with a MeshCollider when asked.</summary>
        public static GameObject LoadOBJ(Mod mod, string fileName, bool collider = true, bool rigidbody = false)
        {
            if (!File.Exists(Path.Combine(ModLoader.GetModAssetsFolder(mod), fileName)))
            {
                throw new FileNotFoundException("No model file", fileName);
            }
            GameObject mesh = GameObject.Mesh(Path.GetFileNameWithoutExtension(fileName));
            if (collider)
            {
                mesh.AddComponent<MeshCollider>();
            }
            return mesh;
        }

        public static void MakeGameObjectPickable(GameObject go) => go.tag = "PART";
    }

    public class Settings
    {
        /// <summary>Each mod's settings, headers and texts, in the order they were added, for the host's menu.</summary>
        internal static readonly Dictionary<Mod, List<Settings>> listed = new Dictionary<Mod, List<Settings>>();
        public string ID;
        public string Name;
        public object Value;
        public Action DoAction;

        public Settings(string id, string name, object value) : this(id, name, value, null)
        {
        }

        public Settings(string id, string name, object value, Action doAction)
        {
            ID = id;
            Name = name;
            Value = value;
            DoAction = doAction;
        }

        public object GetValue() => Value;

        /// <summary>What the settings menu does when the player changes the value.</summary>
        public void ChangeValue(object value)
        {
            Value = value;
            DoAction?.Invoke();
        }

        public static List<Settings> Get(Mod mod) => listed.TryGetValue(mod, out List<Settings> settings) ? settings : new List<Settings>();

        static void List(Mod mod, Settings setting)
        {
            if (!listed.ContainsKey(mod))
            {
                listed[mod] = new List<Settings>();
            }
            listed[mod].Add(setting);
        }

        public static void AddSlider(Mod mod, Settings setting, int minValue, int maxValue, params string[] textValues) => List(mod, setting);
        public static void AddCheckBox(Mod mod, Settings setting) => List(mod, setting);
        public static void AddHeader(Mod mod, string headerTitle, Color32 backgroundColor) => List(mod, new Settings(null, headerTitle, null));
        public static void AddText(Mod mod, string text) => List(mod, new Settings(null, text, null));
    }

    public static class SaveLoad
    {
        public static void SerializeSaveFile<T>(Mod mod, T saveDataClass, string fileName)
        {
            File.WriteAllText(Path.Combine(ModLoader.GetModConfigFolder(mod), fileName), JsonConvert.SerializeObject(saveDataClass));
        }

        /// <summary>The saved object, or null when there is no such file.</summary>
        public static T DeserializeSaveFile<T>(Mod mod, string fileName) where T : class
        {
            string path = Path.Combine(ModLoader.GetModConfigFolder(mod), fileName);
            return File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) : null;
        }
    }
}
