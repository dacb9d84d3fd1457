/*
 * Snapshots a Unity Camera's transform, projection matrices, viewport and clipping settings into
 * plain fields. It converts between world and screen space using only those stored values, so the
 * conversions keep giving the captured camera's results after the live camera moves or its
 * viewport changes. Callers either build it from a camera or call SaveCameraData on an empty
 * instance; a null camera leaves every field at its default.
 */
using UnityEngine;

namespace PriviZo.TransitionEffect
{
    public class CameraData
    {
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 scale;

        public Vector3 right;
        public Vector3 up;
        public Vector3 forward;

        public float fov;
        public float aspect;

        public Matrix4x4 worldToCameraMatrix;
        public Matrix4x4 projectionMatrix;
        public Matrix4x4 cameraToWorldMatrix;


        public Rect rect;
        public float pixelHeight;
        public float pixelWidth;
        public Rect pixelRect;
        /// <summary>
        /// Filled by GeometryUtility.CalculateFrustumPlanes, which returns six planes in the order
        /// left, right, bottom, top, near, far.
        /// </summary>
        public Plane[] planes;

        public float depth;
        public bool orthographic;
        public CameraClearFlags clearFlags;
        public float orthographicSize;
        public float nearClipPlane;
        public float farClipPlane;

        public int cullingMask;

        public CameraData()
        {
        }
        public CameraData(Camera cam) {
            SaveCameraData(cam);
        }
        public void SaveCameraData(Camera cam)
        {

            if (cam != null)
            {
                position = cam.transform.position;
                rotation = cam.transform.rotation;
                scale = cam.transform.localScale;

                right = cam.transform.right;
                forward = cam.transform.forward;
                up = cam.transform.up;

                fov = cam.fieldOfView;
                aspect = cam.aspect;
                worldToCameraMatrix = cam.worldToCameraMatrix;
                projectionMatrix = cam.projectionMatrix;

                cameraToWorldMatrix = cam.cameraToWorldMatrix;

                rect = cam.rect;
                pixelHeight = cam.pixelHeight;
                pixelWidth = cam.pixelWidth;
                pixelRect = cam.pixelRect;
                planes = GeometryUtility.CalculateFrustumPlanes(cam);

                depth = cam.depth;
                orthographic = cam.orthographic;
                clearFlags = cam.clearFlags;
                orthographicSize = cam.orthographicSize;
                nearClipPlane = cam.nearClipPlane;
                farClipPlane = cam.farClipPlane;

                cullingMask = cam.cullingMask;
            }
        }

        /// <summary>
        /// Transforms the point into view space and keeps the negated view z as depth; Unity's view
        /// space looks down negative z, so points in front get positive depth. The point is then
        /// projected to normalized device coordinates in -1..1 and mapped onto pixelRect. Example:
        /// NDC x 0 on a 1920-wide rect at x 0 gives (0+1)*1920/2 = 960.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
             Vector3 ret = default(Vector3);
             position = this.worldToCameraMatrix.MultiplyPoint(position);
             ret.z = -position.z;

             position = this.projectionMatrix.MultiplyPoint(position);
             Vector2 pixelSize = new Vector2(this.pixelRect.width, this.pixelRect.height);
             ret.x = ((position.x + 1f) * pixelSize.x / 2.0f);
             ret.y = ((position.y + 1f) * pixelSize.y / 2.0f);

             ret.x += this.pixelRect.x;
             ret.y += this.pixelRect.y;
             return ret;
        }

        /// <summary>
        /// Inverse of WorldToScreenPoint, and screenPoint.z is the same positive depth that method
        /// returns. Pixel coordinates become NDC, so x 960 on width 1920 gives 2*960/1920-1 = 0.
        /// The depth becomes an NDC z by projecting the view-space point (0,0,-z), and the inverse
        /// view-projection matrix maps the result back to world space, with MultiplyPoint
        /// performing the divide by w.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 screenPoint)
        {

            Matrix4x4 viewProj = this.projectionMatrix * this.worldToCameraMatrix;
            Matrix4x4 inverseViewProj = viewProj.inverse;
            Vector3 tmpVec = screenPoint;
            tmpVec.x -= this.pixelRect.x;
            tmpVec.y -= this.pixelRect.y;


            tmpVec.x = 2.0f * tmpVec.x / this.pixelRect.width - 1.0f;
            tmpVec.y = 2.0f * tmpVec.y / this.pixelRect.height - 1.0f;

            tmpVec.z = this.projectionMatrix.MultiplyPoint(new Vector3(0, 0, -screenPoint.z)).z;
            tmpVec = inverseViewProj.MultiplyPoint(tmpVec);
            return tmpVec;
        }





    }






}
