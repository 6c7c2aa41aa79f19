// Plain stand-in for the Unity engine: renderers, materials, textures, cameras and lights that only
// hold their values. Nothing is drawn: a render texture's pixels are set by the host. JPEG encoding
// hands on to SkiaSharp.
using System;
using System.IO;
using SkiaSharp;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;
        public Material() { }
        public Material(Material source) { name = source.name; color = source.color; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        Material own;

        // The first read gives this renderer its own copy of the shared material, as Unity does.
        public Material material
        {
            get { if (own != sharedMaterial) own = sharedMaterial = new Material(sharedMaterial); return own; }
            set { own = sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    // Pixels run row by row from the bottom row up, as in Unity.
    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                Array.Copy(colors, j * blockWidth, pixels, (y + j) * width + x, blockWidth);
        }

        public Color[] GetPixels() { return (Color[])pixels.Clone(); }

        public void Apply() { }

        // Copies the rectangle of RenderTexture.active to (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                    pixels[(destY + j) * width + destX + i] = rt.pixels[((int)source.y + j) * rt.width + (int)source.x + i];
        }

        public byte[] EncodeToJPG(int quality)
        {
            SKColor[] rows = new SKColor[pixels.Length];
            for (int i = 0; i < pixels.Length; i++)
            {
                Color c = pixels[i];
                rows[(height - 1 - i / width) * width + i % width] = new SKColor(Byte(c.r), Byte(c.g), Byte(c.b), Byte(c.a));
            }
            using SKBitmap bmp = new SKBitmap(width, height) { Pixels = rows };
            using SKData data = bmp.Encode(SKEncodedImageFormat.Jpeg, quality);
            return data.ToArray();
        }

        static byte Byte(float f) { return (byte)Math.Clamp(f * 255 + 0.5f, 0, 255); }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        // What the renderer would have drawn, set by the host.
        public Color[] pixels;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }
    }

    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;
        public Rect rect = new Rect(0, 0, 1, 1);

        // Draws nothing: calls OnPreRender and OnPostRender on the object's scripts.
        public void Render()
        {
            gameObject.Call("OnPreRender");
            gameObject.Call("OnPostRender");
        }

        // A plain pinhole with a 60 degree vertical view onto the screen.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float f = Screen.height / 2f / MathF.Tan(30 * Mathf.Deg2Rad);
            return new Vector3(Screen.width / 2f + p.x / p.z * f, Screen.height / 2f + p.y / p.z * f, p.z);
        }
    }

    public enum LightShadows
    {
        None,
        Hard,
        Soft
    }

    public class Light : Behaviour
    {
        public LightShadows shadows = LightShadows.Soft;
    }

    public static class QualitySettings
    {
        public static float shadowDistance = 150;

        // The stand-in has a single quality level.
        public static int GetQualityLevel() { return 0; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
    }

    public class Sprite : Object
    {
    }

    public class Canvas : Behaviour
    {
    }

    // The stand-in's bundle file is a text file, one asset name a line.
    public class AssetBundle : Object
    {
        string[] assets;

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) return null;
            return new AssetBundle { assets = File.ReadAllLines(path) };
        }

        public Object LoadAsset(string name, Type type)
        {
            if (type != typeof(Material) || Array.IndexOf(assets, name) < 0) return null;
            return new Material { name = name };
        }

        public void Unload(bool unloadAllLoadedObjects) { assets = new string[0]; }
    }

    public static class Application
    {
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
    }
}
