/*
 * Holds shared name strings for camera objects: a prefab folder prefix, the "(Clone)" suffix Unity
 * appends to instantiated object names, several camera object names and a work area name.
 */
using UnityEngine;

namespace PriviZo.TransitionEffect
{
    public class CameraUtil
    {
        public static string CamPrefabPrefix = "Prefab/Camera/";
        public static string CamClonePostfix = "(Clone)";
        public static string Cam2dGizmoUrl = "Cam2DGizmo";
        public static string CamFadeEffectUrl = "CamFadeEffect";
        public static string CamEffectUrl = "CamEffect";
        public static string Cam3DModelUrl = "Cam3DModel";
        public static string CamUIUrl = "CamUI";
        public static string CamMediaUrl = "CamMedia";

        public static string CAM_WORK_AREA = "CamWorkArea";
        public CameraUtil()
        {
        }
    }
}
