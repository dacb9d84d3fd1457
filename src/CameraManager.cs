/*
 * Scene singleton that hands out a CustomCamera wrapper around Camera.main. It also offers setters
 * for a camera's field of view, position, rotation and viewport rect, and each setter does nothing
 * when given a null camera.
 */
using UnityEngine;

namespace PriviZo.TransitionEffect
{
    public class CameraManager : MonoSingletonBase<CameraManager>
    {
        #region param
        private CustomCamera _mainCamera;

        public CustomCamera MainCamera
        {
            get {
                // Created once and reused, keeping the Camera.main found at that moment. The
                // CustomCamera constructor reads camera.rect, so a main camera must exist on first
                // access.
                if (_mainCamera == null)
                {
                    _mainCamera = new CustomCamera(Camera.main);
                }
                return _mainCamera;
            }
        }
        #endregion

        #region public method
        private void Awake()
        {

        }




        private void OnPageAnimationEnd(float time)
        {
            // The wrapper skips this snapshot while the viewport is 0.1 or smaller in either
            // dimension.
            MainCamera.StorageCameraData();
        }

        public void SetCameraFOV(Camera cam, float fov)
        {
            if (cam == null)
            {
                return;
            }
            cam.fieldOfView = fov;
        }

        public void SetCameraPos(Camera cam, Vector3 pos)
        {
            if (cam == null)
            {
                return;
            }
            cam.transform.position = pos;
        }

        public void SetCameraRot(Camera cam, Vector3 eulerAngle)
        {
            if (cam == null)
            {
                return;
            }
            cam.transform.eulerAngles = eulerAngle;
        }

        public void SetCamRect(Camera cam, Rect rect)
        {
            if (cam == null)
            {
                return;
            }
            // Assigns only on a change, so an unchanged rect leaves the camera untouched.
            if (cam.rect != rect)
            {
                cam.rect = rect;
            }
        }

        #endregion
    }
}
