using System;
using System.IO;
using PriviZo.TransitionEffect;
using UnityEngine;
using Xunit;

// The engine's state is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TransitionEffect.Tests
{
    /// <summary>
    /// Starts each test on an empty scene, with the scripts' singletons not yet created.
    /// </summary>
    public abstract class SceneTest
    {
        protected static readonly string Assets = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        protected SceneTest()
        {
            Engine.Reset();
            TransitionEffectComponent._instance = null;
            AssetBundleLoader._instance = null;
        }

        protected static void Step(int frames)
        {
            for (int i = 0; i < frames; i++)
                Engine.Step(1 / 60f);
        }

        protected static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
        {
            Assert.True(Vector3.Distance(expected, actual) < tolerance, $"expected {expected}, got {actual}");
        }
    }
}
