/*
 * Drives TransitionEffectComponent end to end. Each test builds a tagged main camera, initialises
 * the effect from StreamingAssets and records every listener call as a string. It then steps
 * frames at 60 per second until IsPlaying turns false. The tests check listener order per effect
 * type, where the effect and main cameras end up, and the direction wipe's shader vector and
 * render texture. They also check the move-back option, and that Exit, Destroy or a StartEffect
 * during play leave no stray callbacks, paths or visible effect cameras.
 */
using System.Collections.Generic;
using System.Linq;
using PriviZo.TransitionEffect;
using UnityEngine;
using Xunit;

namespace TransitionEffect.Tests
{
    /// <summary>
    /// TransitionEffectComponent as a caller uses it, with the engine stepping frames.
    /// </summary>
    public class TransitionTests : SceneTest
    {
        static readonly Vector3 StartPos = new Vector3(0, 1, -10), StartRot = new Vector3(0, 0, 0);
        static readonly Vector3 DestPos = new Vector3(8, 2, 5), DestRot = new Vector3(0, 90, 0);
        /// <summary>
        /// Expected order for one transition: the path-start callback with the camera named Effect
        /// Camera 01, then start, mid, end and completion with 0.
        /// </summary>
        static readonly string[] Sequence = { "path-start Effect Camera 01", "start", "mid", "end", "completed 0" };

        readonly List<string> calls = new List<string>();
        readonly TransitionEffectComponent effect;
        readonly EffectManager mgr;
        readonly Camera mainCam;

        public TransitionTests()
        {
            GameObject cam = new GameObject("Main Camera");
            cam.tag = "MainCamera";
            mainCam = cam.AddComponent<Camera>();
            effect = TransitionEffectComponent.Instance;
            effect.Initialize(Assets);
            mgr = effect._rootGObj.GetComponent<EffectManager>();
            effect.OnTransEffectPathStartListener = c => calls.Add("path-start " + c.gameObject.name);
            effect.OnTransitEffectStartListener = () => calls.Add("start");
            effect.OnTransEffectMidListener = () => calls.Add("mid");
            effect.OnTransitEffectEndListener = () => calls.Add("end");
            effect.OnTransitEfctCompletedListener = t => calls.Add("completed " + t);
        }

        /// <summary>
        /// Every test flies between the same two poses, so path points and end positions can be
        /// compared with StartPos and DestPos.
        /// </summary>
        void Start(EffectType type, bool moveBack = false) => effect.StartEffect(type, StartPos, DestPos, StartRot, DestRot, moveBack);

        void PlayToEnd()
        {
            // The 600 frame cap, ten seconds at 60 per second, ends the loop if an effect never
            // stops playing.
            for (int i = 0; i < 600 && effect.IsPlaying(); i++)
                Engine.Step(1 / 60f);
        }

        void AssertEffectCamerasHidden()
        {
            Assert.False(mgr.EffectCamCompl00.gameObject.activeSelf);
            Assert.False(mgr.EffectCamCompl01.gameObject.activeSelf);
        }

        [Theory]
        [InlineData(EffectType.ST_CamBlurEffect)]
        [InlineData(EffectType.ST_Motion)]
        public void BlurTransitionFliesFromStartToDestination(EffectType type)
        {
            Start(type);
            Assert.True(effect.IsPlaying());
            // Path 01 is refitted inside StartEffect, so its first point already sits at the start
            // pose before any frame runs.
            Assert.Equal(StartPos, mgr._camPath1[type][0].worldPosition);

            PlayToEnd();

            Assert.Equal(Sequence, calls);
            Assert.False(effect.IsPlaying());
            Near(DestPos, mgr.EffectCamCompl00.transform.position);
            Near(DestRot, mgr.EffectCamCompl00.transform.eulerAngles, 0.01f);
            // The main camera also ends at the destination.
            Near(DestPos, mainCam.transform.position);
            AssertEffectCamerasHidden();
        }

        [Fact]
        public void DirectionWipeBlendsToCameraOneAndCompletesOncePerTransition()
        {
            Vector4 direction = default;
            bool rendersToTexture = false;
            RenderTexture texture = null;
            effect.OnTransitEffectStartListener += () => direction = mgr.EffectCamCompl00.GetComponent<CustomDirectionWipeEffect>().material.GetVector("_Direction");
            // The ??= keeps the first play's texture, so the second play below can check that it
            // was destroyed.
            effect.OnTransEffectMidListener += () => rendersToTexture = mgr.EffectCamCompl01.gameObject.activeSelf && (texture ??= mgr.EffectCamCompl01.targetTexture) != null;

            Start(EffectType.ST_CamDirectionWipeEffect);
            PlayToEnd();

            // Path01 turns from 0 to 60 degrees about x, so its rotation at 0.9 is 54 degrees.
            float angle = 54 * Mathf.Deg2Rad;
            // For angle a the wipe vector is (-cos a, sin a). At 54 degrees that is about (-0.588,
            // 0.809).
            Assert.Equal(-Mathf.Cos(angle), direction.x, 3);
            Assert.Equal(Mathf.Sin(angle), direction.y, 3);
            Assert.True(rendersToTexture);
            Assert.Equal(Sequence, calls);

            calls.Clear();
            Start(EffectType.ST_CamDirectionWipeEffect);
            PlayToEnd();
            Assert.Equal(Sequence, calls);
            AssertEffectCamerasHidden();
            // The second play destroys the first play's texture.
            Assert.True(texture == null);
        }

        [Fact]
        public void RadialBlurHoldsUntilPathOneEnds()
        {
            Vector3 camAtMid = default;
            effect.OnTransEffectMidListener += () => camAtMid = mgr.EffectCamCompl00.transform.position;

            Start(EffectType.ST_CamRadialBlurEffect);
            PlayToEnd();

            CameraPath path01 = mgr._camPath1[EffectType.ST_CamRadialBlurEffect];
            // Mid fires with the effect camera on the last point of path 01, so the radial blur
            // waits for path 01 to finish.
            Near(path01[path01.numberOfPoints - 1].worldPosition, camAtMid);
            Assert.Equal(Sequence, calls);
        }

        [Fact]
        public void MoveBackPutsTheMainCameraAtTheStartPose()
        {
            Start(EffectType.ST_CamBlurEffect, true);
            // With moveBack, the main camera is at the start pose as soon as StartEffect returns,
            // before any frame.
            Near(StartPos, mainCam.transform.position);
            PlayToEnd();
            Assert.Equal("completed 0", calls.Last());
        }

        [Fact]
        public void ExitMidTransitionStopsEverythingAndStartWhilePlayingIsIgnored()
        {
            Start(EffectType.ST_CamBlurEffect);
            Step(75);
            Assert.Equal("mid", calls.Last());
            effect.StartEffect(EffectType.ST_CamRadialBlurEffect, DestPos, StartPos, DestRot, StartRot);
            // 75 frames is past mid. The second StartEffect is ignored: the type stays the blur
            // and the main camera stays at the destination.
            Assert.Equal(EffectType.ST_CamBlurEffect, mgr.CurEffectType);
            Near(DestPos, mainCam.transform.position);

            effect.Exit();
            Assert.False(effect.IsPlaying());
            AssertEffectCamerasHidden();
            int heard = calls.Count;
            Step(200);
            // No listener is heard in the 200 frames after Exit, so Exit stops the pending
            // callbacks as well as hiding the cameras.
            Assert.Equal(heard, calls.Count);
        }

        [Fact]
        public void DestroyClearsTheListenersAndTheLoadedPaths()
        {
            Start(EffectType.ST_CamBlurEffect);
            PlayToEnd();
            effect.Destroy();
            Assert.Null(mgr.OnTransEffectInListener);
            Assert.Null(mgr.OnTransEffectMidListener);
            Assert.Null(mgr.OnTransEffectOutListener);
            Assert.Null(mgr.OnTransEffectPathStart);
            Assert.Null(mgr.OnTransitEfctCompletedListener);
            // Destroy empties the loaded paths of the effect type that was played down to zero
            // points.
            Assert.Equal(0, mgr._camPath1[EffectType.ST_CamBlurEffect].numberOfPoints);
            Assert.Equal(0, mgr._camPath2[EffectType.ST_CamBlurEffect].numberOfPoints);
        }
    }
}
