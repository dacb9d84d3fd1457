/*
 * Exercises CameraPathManager on paths read from the XML files under
 * StreamingAssets/EffectCamPath. RecalculatePath is checked to move and turn both current paths,
 * with their handles and orientations, so that path 01 starts at the first pose and path 02 ends
 * at the second. Both are measured against CameraPathOri snapshots taken before the first refit.
 * PlayCamAnim and StopCamAnim are driven by stepping frames at 60 per second. The end handlers are
 * expected to raise OnCamAnimEnd and deactivate the path objects.
 */
using System.IO;
using PriviZo.TransitionEffect;
using UnityEngine;
using Xunit;

namespace TransitionEffect.Tests
{
    /// <summary>
    /// Refitting the recorded paths to the poses, and playing and stopping them.
    /// </summary>
    public class CameraPathManagerTests : SceneTest
    {
        /// <summary>
        /// xUnit creates a new test class instance per test, so each test gets its own manager.
        /// </summary>
        readonly CameraPathManager manager = new CameraPathManager();

        CameraPath LoadPath(string file)
        {
            GameObject go = new GameObject(file);
            CameraPath path = go.AddComponent<CameraPath>();
            go.AddComponent<CameraPathAnimator>();
            manager.LoadCamPathByPath(Path.Combine(Assets, "EffectCamPath", file), path);
            return path;
        }

        /// <summary>
        /// Counts OnCamPath01AnimEnd messages. The playback test points the path's first event at
        /// this object and expects exactly one message by the end.
        /// </summary>
        class Receiver : MonoBehaviour
        {
            public int messages;
            void OnCamPath01AnimEnd() => messages++;
        }

        [Fact]
        public void RecalculatePathAnchorsBothPathsAndKeepsTheirTurnedShape()
        {
            CameraPath path01 = LoadPath("Effect4/Path01.xml");
            CameraPath path02 = LoadPath("Effect7/Path02.xml");
            // The snapshots hold the recorded shape before any refit, and every later
            // RecalculatePath call is given these same snapshots.
            CameraPathOri ori01 = new CameraPathOri(path01), ori02 = new CameraPathOri(path02);
            manager.CurCameraPath01 = path01;
            manager.CurCameraPath02 = path02;

            manager.RecalculatePath(new Vector3(1, 2, 3), new Vector3(0, 90, 0), new Vector3(5, 0, 5), new Vector3(0, -90, 0), ori01, ori02);

            // Path01 is turned 90 degrees about y around its first point: (0,3,-4) becomes (-4,3,0).
            Near(new Vector3(1, 2, 3), path01[0].worldPosition);
            // Adding the anchor (1,2,3) to the turned offset (-4,3,0) gives (-3,5,3).
            Near(new Vector3(-3, 5, 3), path01[2].worldPosition);
            Near(new Vector3(0, 90, 0), path01.orientationList[0].rotation.eulerAngles, 0.01f);
            // The recorded pitch of 20 degrees about x is kept and gains the 90 degree yaw of the
            // target rotation.
            Near(new Vector3(20, 90, 0), path01.orientationList[1].rotation.eulerAngles, 0.01f);
            // Path02 (Bezier) is turned 270 degrees about y around its last point, handles too.
            Near(new Vector3(5, 0, 5), path02[2].worldPosition);
            // After the 270 degree turn the points at index 0 and 1 sit (6,0,0) and (3,0,1) from
            // the anchor at index 2.
            Near(new Vector3(11, 0, 5), path02[0].worldPosition);
            Near(new Vector3(8, 0, 6), path02[1].worldPosition);
            // The handles are checked too, because a Bezier path's curve depends on them as well
            // as on its points.
            Near(new Vector3(-1, 0, 1), path02[0].forwardControlPointLocal);
            Near(new Vector3(1, 0, 1), path02[1].backwardControlPoint);
            Near(new Vector3(0, 270, 0), path02.orientationList[1].rotation.eulerAngles, 0.01f);

            // A path whose anchor already sits at the pose is left alone.
            path01[1].worldPosition = Vector3.zero;
            manager.RecalculatePath(new Vector3(1, 2, 3), new Vector3(0, 90, 0), new Vector3(5, 0, 5), new Vector3(0, -90, 0), ori01, ori02);
            // The point moved to zero by hand stays there, because path 01's first point was
            // already at (1,2,3) when the second call ran.
            Assert.Equal(Vector3.zero, path01[1].worldPosition);

            // A later refit to the recorded rotation turns the orientations back.
            manager.RecalculatePath(new Vector3(1, 2, 4), Vector3.zero, new Vector3(5, 0, 5), new Vector3(0, -90, 0), ori01, ori02);
            // A zero target rotation gives back the recorded 20 degree pitch without the earlier
            // yaw, so turns do not pile up across calls.
            Near(new Vector3(20, 0, 0), path01.orientationList[1].rotation.eulerAngles, 0.01f);
        }

        [Fact]
        public void PlayCamAnimFliesTheObjectAndStopCamAnimHaltsIt()
        {
            CameraPath path = LoadPath("Effect4/Path01.xml");
            path.speedList.listEnabled = true;
            Receiver receiver = new GameObject("receiver").AddComponent<Receiver>();
            path.eventList[0].target = receiver.gameObject;
            Transform flyer = new GameObject("flyer").transform;
            int finished = 0;
            CameraPathAnimator.AnimationFinishedEventHandler callback = () => finished++;

            manager.PlayCamAnim(path, flyer.gameObject, callback);
            Step(30);
            // Half a second in, the flyer is partway up the path and the event on the first point
            // has not fired.
            Assert.InRange(flyer.position.y, 1f, 2f);
            Assert.Equal(0, receiver.messages);
            Step(40);
            Near(new Vector3(0, 3, -4), flyer.position);
            // By 70 frames the path has finished. The flyer rests on the last point, the event
            // sent one message and the finished callback ran once.
            Assert.Equal(1, receiver.messages);
            Assert.Equal(1, finished);

            manager.PlayCamAnim(path, flyer.gameObject, callback);
            Step(10);
            // Stopping ten frames into a second play freezes the flyer, and the finished callback
            // does not run again.
            manager.StopCamAnim(path);
            Vector3 stoppedAt = flyer.position;
            Step(100);
            Assert.Equal(stoppedAt, flyer.position);
            Assert.Equal(1, finished);
        }

        [Fact]
        public void ThePathEndHandlersStopTheCurrentPaths()
        {
            CameraPath path01 = LoadPath("Effect4/Path01.xml"), path02 = LoadPath("Effect4/Path02.xml");
            manager.CurCameraPath01 = path01;
            manager.CurCameraPath02 = path02;
            int ended = 0;
            manager.OnCamAnimEnd = () => ended++;
            GameObject flyer = new GameObject("flyer");

            // The manager's own end handlers are passed as the callbacks. After both plays,
            // OnCamAnimEnd has run twice and both paths are inactive.
            manager.PlayCamAnim(path01, flyer, manager.OnCamPath01AnimEnd);
            Step(100);
            manager.PlayCamAnim(path02, flyer, manager.OnCamPath02AnimEnd);
            Step(100);

            Assert.Equal(2, ended);
            Assert.False(path01.gameObject.activeSelf);
            Assert.False(path02.gameObject.activeSelf);
        }
    }
}
