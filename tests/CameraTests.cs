/*
 * Tests camera snapshots and the CameraManager singleton, using a new camera for each test.
 * CameraData should keep projecting through the pose it captured after the camera moves.
 * CustomCamera should report its stored full-screen viewport while the camera is zoomed to part of
 * the screen. CameraManager.Instance should create a named object, reuse one placed in the scene,
 * or return null when two exist.
 */
using PriviZo.TransitionEffect;
using UnityEngine;
using Xunit;

namespace TransitionEffect.Tests
{
    /// <summary>
    /// Camera snapshots and projection, and the camera manager.
    /// </summary>
    public class CameraTests : SceneTest
    {
        readonly Camera cam;

        /// <summary>
        /// The base constructor resets the engine first, so this camera is the only one in the
        /// scene.
        /// </summary>
        public CameraTests()
        {
            cam = new GameObject("cam").AddComponent<Camera>();
        }

        [Fact]
        public void CameraDataProjectsThroughTheSnapshotAndBack()
        {
            cam.transform.position = new Vector3(1, 2, 3);
            cam.transform.eulerAngles = new Vector3(0, 90, 0);
            CameraData data = new CameraData(cam);
            // Moving the camera after the snapshot shows that projection uses the stored pose, not
            // the live transform.
            cam.transform.position = Vector3.zero;

            Vector3 centre = data.WorldToScreenPoint(new Vector3(11, 2, 3));
            // A point 10 units straight ahead lands on the centre of the 1920 by 1080 screen at
            // depth 10.
            Assert.Equal(960f, centre.x, 2);
            Assert.Equal(540f, centre.y, 2);
            Assert.Equal(10f, centre.z, 3);

            // The camera looks along +x, so its right is -z.
            Vector3 right = new Vector3(11, 3, 1);
            Vector3 screen = data.WorldToScreenPoint(right);
            // (11,3,1) is 2 units right of and 1 unit above the view axis, so it projects right of
            // and above the centre. Projecting back must return the same point.
            Assert.True(screen.x > 960 && screen.y > 540);
            Near(right, data.ScreenToWorldPoint(screen));
        }

        [Fact]
        public void GetValidCameraDataKeepsTheStoredViewportWhileZoomed()
        {
            CustomCamera custom = new CustomCamera(cam);
            custom.StorageCameraData();
            cam.rect = new Rect(0.45f, 0.45f, 0.1f, 0.1f);
            // The first snapshot has the default full viewport. While zoomed, the valid data
            // reports that viewport in normalised and pixel units, yet takes its position from the
            // live transform.
            custom.StorageCameraData();
            custom.PercentageOfVisiblePort = 0.5f;
            cam.rect = new Rect(0.25f, 0.25f, 0.5f, 0.5f);
            cam.transform.position = new Vector3(0, 0, 5);

            CameraData zoomed = custom.GetValidCameraData();
            Assert.Equal(new Rect(0, 0, 1, 1), zoomed.rect);
            Assert.Equal(new Rect(0, 0, 1920, 1080), zoomed.pixelRect);
            Assert.Equal(new Vector3(0, 0, 5), zoomed.position);

            custom.PercentageOfVisiblePort = 1;
            Assert.Equal(cam.rect, custom.GetValidCameraData().rect);
        }

        [Fact]
        public void InstanceIsCreatedFoundOrRefused()
        {
            CameraManager created = CameraManager.Instance;
            Assert.Equal("(singleton) PriviZo.TransitionEffect.CameraManager", created.gameObject.name);
            Assert.Same(created, CameraManager.Instance);

            Engine.Reset();
            CameraManager placed = new GameObject("placed").AddComponent<CameraManager>();
            Assert.Same(placed, CameraManager.Instance);

            Engine.Reset();
            new GameObject("a").AddComponent<CameraManager>();
            new GameObject("b").AddComponent<CameraManager>();
            // With two managers in the scene, neither is chosen.
            Assert.Null(CameraManager.Instance);
        }

        [Fact]
        public void SettersChangeTheCameraAndIgnoreNull()
        {
            cam.gameObject.tag = "MainCamera";
            CameraManager manager = CameraManager.Instance;
            Assert.Same(cam, manager.MainCamera.CameraCmp);

            manager.SetCameraFOV(cam, 40);
            manager.SetCameraPos(cam, new Vector3(1, 2, 3));
            manager.SetCameraRot(cam, new Vector3(0, 45, 0));
            manager.SetCamRect(cam, new Rect(0, 0, 0.5f, 1));
            // Null cameras are passed after the real ones. The final asserts show they changed
            // nothing and threw nothing.
            manager.SetCameraFOV(null, 10);
            manager.SetCameraPos(null, Vector3.one);
            manager.SetCameraRot(null, Vector3.one);
            manager.SetCamRect(null, new Rect(0, 0, 1, 1));

            Assert.Equal(40, cam.fieldOfView);
            Assert.Equal(new Vector3(1, 2, 3), cam.transform.position);
            Near(new Vector3(0, 45, 0), cam.transform.eulerAngles);
            Assert.Equal(new Rect(0, 0, 0.5f, 1), cam.rect);
        }
    }
}
