// Engine stand-in, not Unity: cameras, materials, textures and asset bundles with only the
// members that src/ and stubs/ call. The renderer is a stand-in too: Graphics.Blit does no pixel
// work, and a shader is a named placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideAndDontSave = 61 }
    public enum FilterMode { Point, Bilinear }
    public enum CameraClearFlags { Skybox = 1 }
    public enum RenderTextureFormat { Default = 7 }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeFieldAttribute : Attribute
    {
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// The first enabled camera on an active object tagged "MainCamera".
        /// </summary>
        public static Camera main => Engine.Components<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.activeSelf && c.gameObject.tag == "MainCamera");

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }

        public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
        public int pixelWidth => (int)pixelRect.width;
        public int pixelHeight => (int)pixelRect.height;
        public float aspect => (float)pixelWidth / pixelHeight;

        // The view looks down -z, so z is flipped after moving the world into camera space.
        public Matrix4x4 worldToCameraMatrix => Matrix4x4.Scale(new Vector3(1, 1, -1)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
        public Matrix4x4 cameraToWorldMatrix => worldToCameraMatrix.inverse;
        public Matrix4x4 projectionMatrix => Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
    }

    public static class GeometryUtility
    {
        /// <summary>
        /// Left, right, bottom, top, near and far planes of the view-projection matrix, normals
        /// pointing inward.
        /// </summary>
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Matrix4x4 m = camera.projectionMatrix * camera.worldToCameraMatrix;
            Plane[] planes = new Plane[6];
            for (int i = 0; i < 6; i++)
            {
                int row = i / 2;
                float sign = i % 2 == 0 ? 1f : -1f;
                Vector3 normal = new Vector3(m[3, 0] + sign * m[row, 0], m[3, 1] + sign * m[row, 1], m[3, 2] + sign * m[row, 2]);
                float length = normal.magnitude;
                planes[i] = new Plane(normal / length, (m[3, 3] + sign * m[row, 3]) / length);
            }
            return planes;
        }
    }

    public class Shader : Object
    {
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            if (shader == null)
                throw new ArgumentNullException(nameof(shader));
        }

        public void SetFloat(string name, float value) => properties[name] = value;
        public void SetVector(string name, Vector4 value) => properties[name] = value;
        public void SetTexture(string name, Texture value) => properties[name] = value;
        public Vector4 GetVector(string name) => properties.TryGetValue(name, out object v) ? (Vector4)v : default(Vector4);
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTextureFormat format { get; }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            this.width = width;
            this.height = height;
            this.format = format;
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) =>
            new RenderTexture(width, height, depthBuffer, format);

        // Texture memory is the renderer's, so there is nothing to free here.
        public static void ReleaseTemporary(RenderTexture temp)
        {
        }
        public void Release()
        {
        }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
        }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1)
        {
        }
    }

    /// <summary>
    /// Reads the placeholder bundle format: a text file, one asset a line, # starts a comment.
    /// "Shader NAME" is a shader; "GameObject NAME Type1 Type2 ..." a prefab holding components of
    /// those types, found by name among the loaded assemblies.
    /// </summary>
    public class AssetBundle : Object
    {
        readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
                return null;
            AssetBundle bundle = new AssetBundle { name = path };
            foreach (string line in File.ReadAllLines(path))
            {
                string[] words = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length < 2)
                    continue;
                if (words[0] == "Shader")
                    bundle.assets[words[1]] = new Shader { name = words[1] };
                else if (words[0] == "GameObject")
                {
                    GameObject prefab = new GameObject(words[1], false);
                    foreach (string typeName in words.Skip(2))
                        prefab.AddComponent(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).First(t => t != null));
                    bundle.assets[words[1]] = prefab;
                }
            }
            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object => assets.TryGetValue(name, out Object asset) ? asset as T : null;

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in assets.Values)
                    DestroyImmediate(asset);
            }
            assets.Clear();
        }
    }

    public static class Resources
    {
        // Nothing is held outside the bundles, so there is nothing to unload.
        public static void UnloadUnusedAssets()
        {
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    }

    public static class Application
    {
        public static bool isEditor => true;
    }

    public static class SystemInfo
    {
        public static bool supportsImageEffects => true;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
}
