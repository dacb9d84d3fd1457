/*
 * Wraps one Unity Camera and keeps a stored CameraData snapshot of it, which StorageCameraData
 * refreshes only while the viewport is larger than 0.1 in both width and height.
 * GetValidCameraData returns either the refreshed stored snapshot or a new live snapshot. Which
 * one depends on PercentageOfVisiblePort and on whether anything was stored. The live snapshot
 * takes its projection, viewport and frustum fields from the stored one.
 */
using UnityEngine;

namespace PriviZo.TransitionEffect
{
    public class CustomCamera
    {
        private Camera _camera;
        private CameraData _storageData;
        /// <summary>
        /// Starts at 1; any value below 1 makes GetValidCameraData keep the stored projection data.
        /// </summary>
        float _percentageOfVisiblePort;//缩放是为了吧摄像机视口放大，看不到画面的边界
        private Rect _fullCamRect;
        private bool _hasStoraged;
        private Vector2 _displayScale;
        public Vector2 DisplayScale
        {
            get {
                return _displayScale;
            }
            set
            {
                _displayScale = value;
            }
        }
        public Rect FullRectNow
        {
            get {
                return _fullCamRect;
            }
            set {
                _fullCamRect = value;
            }
        }
        public float PercentageOfVisiblePort
        {
            get { return _percentageOfVisiblePort; }
            set { _percentageOfVisiblePort = value; }
        }

        public Camera CameraCmp
        {
            get
            {
                return _camera;
            }

        }

        public CustomCamera(Camera camera)
        {
            _camera = camera;
            _percentageOfVisiblePort = 1;
            // Reads camera.rect, so a null camera fails here.
            _fullCamRect = _camera.rect;

            _hasStoraged = false;
            _storageData = new CameraData();
        }

        public void StorageCameraData()
        {
            // rect is in viewport fractions, so while the view is shrunk to 10% or less the last
            // larger snapshot is kept.
            if (_camera.rect.width > 0.1f && _camera.rect.height > 0.1f)
            {
                _hasStoraged = true;
                _storageData.SaveCameraData(_camera);
                _fullCamRect = _camera.rect;
                _displayScale = Vector2.one;
            }
        }

        public CameraData GetValidCameraData()
        {
            // Returns the same shared _storageData instance every time, so earlier callers see
            // later refreshes. If nothing was ever stored and the viewport is too small, it holds
            // default values.
            if (_percentageOfVisiblePort>=1 || !_hasStoraged)
            {
                StorageCameraData();
                return _storageData;
            }
            else
            {
                CameraData validCamData = new CameraData();

                // Transform, clipping and clear settings come from the camera now; the fields
                // below are then overwritten with the stored ones.
                validCamData.SaveCameraData(_camera);

                validCamData.rect = _storageData.rect;
                validCamData.fov = _storageData.fov;
                validCamData.aspect = _storageData.aspect;
                validCamData.worldToCameraMatrix = _storageData.worldToCameraMatrix;
                validCamData.projectionMatrix = _storageData.projectionMatrix;
                validCamData.cameraToWorldMatrix = _storageData.cameraToWorldMatrix;
                validCamData.pixelHeight = _storageData.pixelHeight;
                validCamData.pixelWidth = _storageData.pixelWidth;
                validCamData.pixelRect = _storageData.pixelRect;
                validCamData.planes = _storageData.planes;
                return validCamData;
            }
        }
    }
}
