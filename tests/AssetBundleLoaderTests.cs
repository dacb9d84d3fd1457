/*
 * Checks the AssetBundleLoader singleton against a bundle written to a temporary text file.
 * Repeated loads by path return the cached bundle. Game objects come back instantiated or as the
 * stored prefab, and typed objects load by bundle or by path. Destroy is expected to empty the
 * static AssetCacheDic and destroy what was loaded, even when a failed load came first.
 */
using System.IO;
using PriviZo.TransitionEffect;
using UnityEngine;
using Xunit;

namespace TransitionEffect.Tests
{
    /// <summary>
    /// Loading bundles through the cache, and the objects in them.
    /// </summary>
    public class AssetBundleLoaderTests : SceneTest
    {
        [Fact]
        public void LoadsBundlesThroughTheCacheAndUnloadsThem()
        {
            string path = Path.GetTempFileName();
            // The assertions rely on this content: a game object Probe that carries a Camera, and
            // a shader Plain.
            File.WriteAllText(path, "GameObject Probe UnityEngine.Camera\nShader Plain\n");
            AssetBundleLoader loader = AssetBundleLoader.Instance;

            AssetBundle bundle = loader.LoadAssetBundle(path);
            Assert.Same(bundle, loader.LoadAssetBundle(path));

            // Passing false returns the stored prefab itself. The default returns a new instance,
            // named with the (Clone) suffix.
            GameObject prefab = loader.LoadGObjFromAB(bundle, "Probe", false);
            GameObject instance = loader.LoadGObjFromAB(bundle, "Probe");
            Assert.Equal("Probe(Clone)", instance.name);
            Assert.NotNull(instance.GetComponent<Camera>());
            Assert.NotSame(prefab, instance);
            Assert.Null(loader.LoadGObjFromAB(bundle, "Missing"));
            Assert.Equal("Probe(Clone)", loader.LoadGObjFromAB(path, "Probe").name);
            Assert.Same(prefab, loader.LoadGObjFromAB(path, "Probe", false));
            Assert.Equal("Plain", loader.LoadObjFromAB<Shader>(bundle, "Plain").name);
            Assert.Equal("Plain", loader.LoadObjFromAB<Shader>(path, "Plain").name);
            Assert.Null(loader.LoadObjFromAB<Shader>(path + ".missing", "Plain"));

            loader.Destroy();
            Assert.Empty(AssetBundleLoader.AssetCacheDic);
            // The == comparison goes through Unity's overloaded equality, which reports a
            // destroyed object as null while the C# reference is still set.
            Assert.True(prefab == null);
            File.Delete(path);
        }

        [Fact]
        public void DestroyUnloadsEveryCachedBundlePastAMissingOne()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "Shader Plain\n");
            AssetBundleLoader loader = AssetBundleLoader.Instance;

            Assert.Null(loader.LoadAssetBundle(path + ".missing"));
            Shader shader = loader.LoadObjFromAB<Shader>(path, "Plain");
            Assert.Same(shader, loader.LoadObjFromAB<Shader>(path, "Plain"));

            loader.Destroy();
            Assert.Empty(AssetBundleLoader.AssetCacheDic);
            Assert.True(shader == null);
            File.Delete(path);
        }
    }
}
