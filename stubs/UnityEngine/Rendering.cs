// Stand-in for UnityEngine's renderers, materials, textures, text meshes, sprites and asset
// bundles. Nothing is drawn; a texture or a bundle is a blank placeholder named after its file.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        Material[] shared = new Material[0];

        /// <summary>The first of its materials.</summary>
        public Material material
        {
            get { return shared.Length > 0 ? shared[0] : null; }
            set
            {
                if (shared.Length == 0)
                {
                    shared = new Material[1];
                }
                shared[0] = value;
            }
        }

        /// <summary>A new array of the same Material objects.</summary>
        public Material[] materials
        {
            get { return (Material[])shared.Clone(); }
            set { shared = (Material[])value.Clone(); }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Color color = Color.white;
        public Texture mainTexture;

        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out Color value) ? value : Color.black;
    }

    public enum TextureWrapMode
    {
        Repeat
    }

    public class Texture : Object
    {
        public TextureWrapMode wrapMode;
    }

    public class Texture2D : Texture
    {
        /// <summary>A blank texture named after its file, which must exist.</summary>
        internal static Texture2D FromFile(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("No texture file", path);
            }
            return new Texture2D { name = Path.GetFileNameWithoutExtension(path) };
        }
    }

    public class Sprite : Object
    {
    }

    public class TextMesh : Component
    {
        public string text;
        public Color color;
    }

    public class AssetBundle : Object
    {
        internal static readonly Dictionary<string, Object> given = new Dictionary<string, Object>();

        /// <summary>
        /// Hands the stand-in the object to give for an asset name, as Unity would give the built
        /// prefab. It leaves the scene: a prefab asset is not in it.
        /// </summary>
        public static void Give(string assetName, GameObject prefab)
        {
            prefab.LeaveScene();
            given[assetName] = prefab;
        }

        public static AssetBundle CreateFromMemoryImmediate(byte[] binary) => new AssetBundle { name = "bundle of " + binary.Length + " bytes" };

        internal static AssetBundle FromFile(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("No bundle file", path);
            }
            return new AssetBundle { name = Path.GetFileName(path) };
        }

        public Object LoadAsset(string name) => LoadAsset(name, typeof(GameObject));
        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));

        /// <summary>The object handed in for that name, else a blank asset of the asked type named after it.</summary>
        Object LoadAsset(string assetName, Type type)
        {
            if (given.TryGetValue(assetName, out Object asset) && type.IsInstanceOfType(asset))
            {
                return asset;
            }
            string stem = Path.GetFileNameWithoutExtension(assetName);
            if (type == typeof(GameObject))
            {
                var prefab = new GameObject(stem);
                prefab.LeaveScene();
                return prefab;
            }
            asset = (Object)Activator.CreateInstance(type);
            asset.name = stem;
            return asset;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }
}
