/*
 * Plays camera-path transitions with two hidden effect cameras, relaying the key moments to
 * listener delegates. Init must run first: it creates both cameras and the CameraPathManager, and
 * every later step returns early without them. StartEffect sets the main camera's pose, stops any
 * running effect, loads or reuses the two paths for the chosen type, then animates path 1 on
 * camera 00. Public callbacks OnCamPath01AnimEnd and OnCamPath01End then drive the rest: a post
 * effect is attached to camera 00, its middle starts path 2 and its end fires the out listener.
 * Loaded paths are cached per effect type, so each type loads from disk once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System.IO;

/// <summary>
/// ST_NONE is pinned to -1, so the remaining values count up from 0 in declaration order. Only
/// three values get their own path folders in LoadCamPathByMode, and only those three get a
/// dedicated post effect in OnCamPath01Anim; every other value uses the Effect4 paths and
/// CustomBlurEffect.
/// </summary>
public enum EffectType
{
    ST_NONE = -1,   //不使用特效
    ST_FlareEffect, //光晕特效0
    ST_BlueLightEffect, //蓝色光效
    ST_Leaf, //树叶 淡出型0
    ST_Leaf2, //树叶，闪现型0
    ST_Leaf3, //树叶，闪光型01,已去掉 右键可以去掉遮罩层
    ST_CamAnimEffect,   //利用相机路径插值过滤
    ST_CamBlurEffect,   //Blur特效 高斯模糊
    ST_CamDirectionWipeEffect,  //方向擦除特效
    ST_CamRadialBlurEffect, //径向模糊特效 原点模糊 已去掉 右键可以去掉模糊层
    ST_Motion // Motion（残影）
};

namespace PriviZo.TransitionEffect
{
    public class EffectManager : MonoBehaviour
    {
        /// <summary>
        /// Loaded paths cached per effect type, the first and second leg of the transition; filled
        /// by LoadCamPathByMode through DicAdd.
        /// </summary>
        public Dictionary<EffectType, CameraPath> _camPath1 = new Dictionary<EffectType, CameraPath>();
        public Dictionary<EffectType, CameraPath> _camPath2 = new Dictionary<EffectType, CameraPath>();

        private CameraPathOri _curCamEffectPathOri01 = null;
        private CameraPathOri _curCamEffectPathOri02 = null;

        /// <summary>
        /// Snapshots built once per type from the loaded paths, on the first load of that type;
        /// Play passes the current pair to RecalculatePath.
        /// </summary>
        private Dictionary<EffectType, CameraPathOri> _camEffectPath1Ori = new Dictionary<EffectType, CameraPathOri>();
        private Dictionary<EffectType, CameraPathOri> _camEffectPath2Ori = new Dictionary<EffectType, CameraPathOri>();

        /// <summary>
        /// Full file path each path was loaded from; a non-empty entry makes LoadCameraPath skip
        /// loading, so it marks a type as already loaded.
        /// </summary>
        private Dictionary<EffectType, string> _effectCamPath1Url = new Dictionary<EffectType, string>();
        private Dictionary<EffectType, string> _effectCamPath2Url = new Dictionary<EffectType, string>();

        /// <summary>
        /// Static, so it is shared by every EffectManager; it has to be set before the first load,
        /// because LoadCameraPath and CreateCameraPath build their paths from it.
        /// </summary>
        static string defaultAssetBundleFolder = null; //路径采用外部赋值

        /// <summary>
        /// 如果直接从某个路径加载cameraPath的话（很少用）
        /// </summary>
        public static string DefaultAssetBundleFolder
        {
            get { return defaultAssetBundleFolder; }
            set { defaultAssetBundleFolder = value; }
        }

        /// <summary>
        /// Created in Init; path 1 and, except for direction wipe, path 2 animate this camera, and
        /// the post effect component is attached to it.
        /// </summary>
        private Camera _effectCamCompl00 = null;
        public Camera EffectCamCompl00
        {
            get
            {
                return _effectCamCompl00;
            }
            set
            {
                _effectCamCompl00 = value;
            }
        }

        /// <summary>
        /// Created in Init; in direction wipe it follows path 2 and becomes the wipe target, and it
        /// is passed to OnTransEffectPathStart.
        /// </summary>
        private Camera _effectCamCompl01 = null;
        public Camera EffectCamCompl01
        {
            get
            {
                return _effectCamCompl01;
            }
            set
            {
                _effectCamCompl01 = value;
            }
        }

        /// <summary>
        /// Post effect currently attached to camera 00, picked by type in OnCamPath01Anim and
        /// stopped by StopEffect.
        /// </summary>
        private EffectBase _effectCompl = null;
        private EffectType _curEffectType = EffectType.ST_CamAnimEffect;
        public EffectType CurEffectType
        {
            get { return _curEffectType; }
            set { _curEffectType = value; }
        }

        private int _fromPointIdex = 0;
        public int FromPointIndex
        {
            get { return _fromPointIdex; }
            set { _fromPointIdex = value; }
        }
        private int _toPointIdex = 4;
        public int ToPointIndex
        {
            get { return _toPointIdex; }
            set { _toPointIdex = value; }
        }
        /// <summary>
        /// Set true once Play starts path 1; while true, StartEffect returns at once. Cleared by
        /// StopEffect and OnCamPath02AnimEnd.
        /// </summary>
        private bool _bPlaying = false;
        public bool bPlaying
        {
            get
            {
                return _bPlaying;
            }
            set
            {
                _bPlaying = value;
            }
        }

        private CameraPath _curCamPath01 = null;
        private CameraPath _curCamPath02 = null;

        private CameraPathManager _camPathMgr = null;
        /// <summary>
        /// Creates both effect cameras inactive as children of this object, so they render nothing
        /// until a path animation uses them.
        /// </summary>
        public void Init(GameObject go)
        {
            _camPathMgr = new CameraPathManager();
            GameObject blurCam = new GameObject("Effect Camera 00");
            blurCam.SetActive(false);
            _effectCamCompl00 = blurCam.AddComponent<Camera>();
            // Depth 5 makes these cameras render after any camera of lower depth, so their image
            // sits over the main view.
            _effectCamCompl00.depth = 5;
            _effectCamCompl00.farClipPlane = 5000;
            blurCam.transform.SetParent(transform);

            GameObject dirWipeCam = new GameObject("Effect Camera 01");
            dirWipeCam.SetActive(false);
            _effectCamCompl01 = dirWipeCam.AddComponent<Camera>();
            _effectCamCompl01.depth = 5;
            _effectCamCompl01.farClipPlane = 5000;
            dirWipeCam.transform.SetParent(transform);
        }

        /// <summary>
        /// Points the first event of the path at the given object; the paths are bound to this
        /// manager's GameObject.
        /// </summary>
        private void SetCamPathEvtTarget(CameraPath camPath, GameObject tGObj)
        {
            if (camPath != null && camPath.eventList != null)
            {
                CameraPathEvent evt = camPath.eventList[0];
                if (evt != null)
                    evt.target = tGObj;
            }
        }

        /// <summary>
        /// 摧毁Effect with Assetbundle
        /// </summary>
        public void Destroy()
        {
            // Drops all listeners and clears the current pair of paths without stopping a running
            // effect; Exit is the variant that stops first.
            OnTransEffectInListener = null;
            OnTransEffectMidListener = null;
            OnTransEffectOutListener = null;
            OnTransEffectPathStart = null;
            OnTransitEfctCompletedListener = null;
            if (_curCamPath01 != null)
                _curCamPath01.Clear();
            if (_curCamPath02 != null)
                _curCamPath02.Clear();
        }

        private GameObject _prefab = null;
        /// <summary>
        /// 由于需要资源路径所以不再Awake中加载
        /// </summary>
        public void LoadCamPathByMode(EffectType type)
        {
            // Re-arms OnEffectMiddle and OnCamPath01End for this run; both return early once this
            // flag is set.
            isPlayed = false;

            // DicGet yields null for a type never loaded, which LoadCameraPath reads as loading
            // still needed.
            string camPath1Url = DicGet<string>(_effectCamPath1Url, type);
            string camPath2Url = DicGet<string>(_effectCamPath2Url, type);
            CameraPath camPath01 = DicGet<CameraPath>(_camPath1, type);
            CameraPath camPath02 = DicGet<CameraPath>(_camPath2, type);

            // Effect4 is the default folder, so blur and every type not listed below share the
            // same two files.
            string xmlPath01 = "EffectCamPath/Effect4/Path01.xml";
            string xmlPath02 = "EffectCamPath/Effect4/Path02.xml";

            switch (type)
            {
                case EffectType.ST_CamBlurEffect:
                    xmlPath01 = "EffectCamPath/Effect4/Path01.xml";
                    xmlPath02 = "EffectCamPath/Effect4/Path02.xml";
                    break;
                case EffectType.ST_CamDirectionWipeEffect:
                    xmlPath01 = "EffectCamPath/Effect6/Path01.xml";
                    xmlPath02 = "EffectCamPath/Effect6/Path02.xml";
                    break;
                case EffectType.ST_CamRadialBlurEffect:
                    xmlPath01 = "EffectCamPath/Effect7/Path01.xml";
                    xmlPath02 = "EffectCamPath/Effect7/Path02.xml";
                    break;
                default:
                    break;
            }

            // Loads only when no path is recorded for this type yet; otherwise the cached path and
            // path string come back unchanged.
            this.LoadCameraPath(ref camPath1Url, xmlPath01, ref camPath01);
            this.LoadCameraPath(ref camPath2Url, xmlPath02, ref camPath02);

            // DicAdd overwrites existing keys, so repeated loads of a type keep a single entry
            // each.
            DicAdd<CameraPath>(_camPath1, type, camPath01);
            DicAdd<CameraPath>(_camPath2, type, camPath02);
            DicAdd<string>(_effectCamPath1Url, type, camPath1Url);
            DicAdd<string>(_effectCamPath2Url, type, camPath2Url);

            _curCamPath01 = camPath01;
            _curCamPath02 = camPath02;
            CameraPathOri camPath01Ori = DicGet<CameraPathOri>(_camEffectPath1Ori, type);
            CameraPathOri camPath02Ori = DicGet<CameraPathOri>(_camEffectPath2Ori, type);
            // The snapshot is taken only on the first load of a type, so later runs reuse the
            // path's first-loaded state rather than any state left by a previous recalculation.
            if (camPath01Ori == null)
            {
                camPath01Ori = new CameraPathOri(_camPath1[type]);
                _camEffectPath1Ori[type] = camPath01Ori;
            }
            if (camPath02Ori == null)
            {
                camPath02Ori = new CameraPathOri(_camPath2[type]);
                _camEffectPath2Ori[type] = camPath02Ori;
            }

            _curCamPath01 = camPath01;
            _curCamPath02 = camPath02;
            _curCamEffectPathOri01 = camPath01Ori;
            _curCamEffectPathOri02 = camPath02Ori;

            // The manager also keeps the current pair, so its own operations act on the paths just
            // chosen.
            if (_camPathMgr != null)
            {
                _camPathMgr.CurCameraPath01 = _curCamPath01;
                _camPathMgr.CurCameraPath02 = _curCamPath02;
            }

            SetCamPathEvtTarget(_curCamPath01, gameObject);
            SetCamPathEvtTarget(_curCamPath02, gameObject);
        }

        /// <summary>
        /// 退出场景结束转场特效
        /// </summary>
        public void Exit()
        {
            // Stops first, then drops listeners so no callback of a cut-off run reaches the
            // caller.
            StopEffect();

            OnTransEffectInListener = null;
            OnTransEffectMidListener = null;
            OnTransEffectOutListener = null;
            OnTransEffectPathStart = null;
            OnTransitEfctCompletedListener = null;
        }

        /// <summary>
        /// Fired in this order during a run: PathStart from Play, In after path 1 ends, Mid at the
        /// effect's middle, Out at the effect's end; Completed, with 0, only from
        /// OnCamPath02AnimEnd.
        /// </summary>
        public UnityAction OnTransEffectOutListener = null;
        public UnityAction OnTransEffectMidListener = null;
        public UnityAction OnTransEffectInListener = null;
        public UnityAction<Camera> OnTransEffectPathStart = null;
        public UnityAction<float> OnTransitEfctCompletedListener = null;

        /// <summary>
        /// The main camera jumps straight to its final pose, destPos and destRot, or to the start
        /// pose when bMoveBack is set, while the effect cameras animate the path on top of it.
        /// </summary>
        public void StartEffect(EffectType effectType, Vector3 startPos, Vector3 destPos, Vector3 startRot, Vector3 destRot, bool bMoveBack = false)
        {
            Camera cam = CameraManager.Instance.MainCamera.CameraCmp;
            // Only the main camera is read before this check, so a call during a run changes
            // nothing.
            if (_bPlaying)//已经在播放中
                return;
            CurEffectType = effectType;
            if (bMoveBack)
            {
                cam.transform.position = startPos;
                cam.transform.eulerAngles = startRot;
            }
            else
            {
                cam.transform.position = destPos;
                cam.transform.eulerAngles = destRot;
            }
            // Resets cameras, animations and the post effect of any earlier run before new paths
            // are loaded.
            StopEffect();
            LoadCamPathByMode(effectType);
            Play(startPos, startRot, destPos, destRot);
        }

        /// <summary>
        /// Every step checks for null, so calling this before Init or twice in a row does nothing
        /// harmful.
        /// </summary>
        public void StopEffect()
        {
            _bPlaying = false;
            if (_effectCamCompl00 != null)
                _effectCamCompl00.gameObject.SetActive(false);
            if (_effectCamCompl01 != null)
                _effectCamCompl01.gameObject.SetActive(false);
            if (_curCamPath01 != null && _camPathMgr != null)
                _camPathMgr.StopCamAnim(_curCamPath01);
            if (_curCamPath02 != null && _camPathMgr != null)
                _camPathMgr.StopCamAnim(_curCamPath02);
            if (_effectCompl != null)
                _effectCompl.Stop();
        }

        /// <summary>
        /// Puts camera 00 at the start pose with the main camera's FOV and viewport, recalculates
        /// both paths between the two poses, then starts path 1 on camera 00.
        /// </summary>
        private void Play(Vector3 startPos, Vector3 startRot, Vector3 toPos, Vector3 toRot)
        {
            if (_effectCamCompl00 == null || _effectCamCompl01 == null)
                return;
            CameraManager.Instance.SetCameraPos(_effectCamCompl00, startPos);
            CameraManager.Instance.SetCameraRot(_effectCamCompl00, startRot);
            float fovV = CameraManager.Instance.MainCamera.CameraCmp.fieldOfView;
            CameraManager.Instance.SetCameraFOV(_effectCamCompl00, fovV);
            // Direction wipe renders camera 01 across the whole screen, (0,0) to (1,1), instead of
            // copying the FOV.
            if (CurEffectType == EffectType.ST_CamDirectionWipeEffect)
            {
                Rect rect = new Rect(0, 0, 1, 1);
                CameraManager.Instance.SetCamRect(_effectCamCompl01, rect);
            }
            else
            {
                CameraManager.Instance.SetCameraFOV(_effectCamCompl01, fovV);
            }

            // Camera 00 takes the main camera's viewport so the overlay covers the same screen
            // area.
            Rect camRect = CameraManager.Instance.MainCamera.CameraCmp.rect;
            CameraManager.Instance.SetCamRect(_effectCamCompl00, camRect);

            // Fired before the paths are recalculated, with camera 01 the listener can prepare.
            if (OnTransEffectPathStart != null)
            {
                OnTransEffectPathStart(_effectCamCompl01);
            }

            //Calculate position and rotation for moving away camera
            if (_camPathMgr != null)
            {
                // _bPlaying is set only here, so without a path manager the run is never marked as
                // playing.
                _camPathMgr.RecalculatePath(startPos, startRot, toPos, toRot, _curCamEffectPathOri01, _curCamEffectPathOri02);
                _camPathMgr.PlayCamAnim(_curCamPath01, _effectCamCompl00.gameObject, null);
                _bPlaying = true;
            }
        }

        /// <summary>
        /// End of path 1: keeps path 1 running for radial blur and direction wipe and stops it for
        /// the other types, then attaches and starts the post effect, then fires the in listener.
        /// </summary>
        public void OnCamPath01AnimEnd()
        {
            if (_camPathMgr != null)
            {
                switch (_curEffectType)
                {
                    case EffectType.ST_CamRadialBlurEffect:
                    case EffectType.ST_CamDirectionWipeEffect:  //方向擦除效果按时间
                        break;
                    default:
                        _camPathMgr.StopCamAnim(_curCamPath01);
                        break;
                }
            }

            OnCamPath01Anim();
            if (OnTransEffectInListener != null)
            {
                OnTransEffectInListener();
            }
        }

        /// <summary>
        /// Guards the path-2 start so OnEffectMiddle acts once per load; reset in
        /// LoadCamPathByMode.
        /// </summary>
        private bool isPlayed = false;
        /// <summary>
        /// After the middle has run this does nothing; before it, a radial blur effect is told that
        /// path 1 has finished.
        /// </summary>
        public void OnCamPath01End()
        {
            if (isPlayed)
                return;
            // The null-and-type test relies on UnityEngine.Object's bool conversion, so it is
            // false when the effect is not a CustomRadialBlurEffect.
            if (_effectCompl as CustomRadialBlurEffect)
            {
                (_effectCompl as CustomRadialBlurEffect).SetPath1End(true);
            }
        }

        /// <summary>
        /// Reuses the effect component already on camera 00 or adds one, so repeated runs of a type
        /// share one component.
        /// </summary>
        private void OnCamPath01Anim()
        {
            switch (_curEffectType)
            {
                case EffectType.ST_CamBlurEffect:
                    {
                        _effectCompl = _effectCamCompl00.GetComponent<CustomBlurEffect>();
                        if (_effectCompl == null)
                            _effectCompl = _effectCamCompl00.gameObject.AddComponent<CustomBlurEffect>();
                    }
                    break;
                case EffectType.ST_CamDirectionWipeEffect:
                    {
                        _effectCompl = _effectCamCompl00.GetComponent<CustomDirectionWipeEffect>();
                        if (_effectCompl == null)
                            _effectCompl = _effectCamCompl00.gameObject.AddComponent<CustomDirectionWipeEffect>();
                        if (_effectCompl != null)
                        {
                            // Only direction wipe starts path 2 here, on camera 01 and with
                            // OnCamPath02AnimEnd as its end callback; the other types start path 2
                            // from OnEffectMiddle.
                            _camPathMgr.PlayCamAnim(_curCamPath02, _effectCamCompl01.gameObject, OnCamPath02AnimEnd);
                            (_effectCompl as CustomDirectionWipeEffect).TargetCam = _effectCamCompl01;
                            // 计算头部方向作为参数传入shader
                            // 从四元数(x,y,z,w)转到欧拉角，绕Z轴旋转的角度:
                            // Atan2(2*x*w-2*y*z,1-2*x*x-2*z*z)  转到弧度
                            Quaternion tempQuater = _curCamPath01.GetPathRotation(0.9f, true);
                            // Direction taken at 0.9 along path 1, in radians within -π..π; an
                            // identity rotation (0,0,0,1) gives Atan2(0, 1) = 0.
                            float angle = Mathf.Atan2(2 * tempQuater.x * tempQuater.w - 2 * tempQuater.y * tempQuater.z, 1 - 2 * tempQuater.x * tempQuater.x - 2 * tempQuater.z * tempQuater.z);

                            (_effectCompl as CustomDirectionWipeEffect).SetMatDirection(angle);
                        }
                    }
                    break;
                case EffectType.ST_CamRadialBlurEffect:
                    {
                        _effectCompl = _effectCamCompl00.GetComponent<CustomRadialBlurEffect>();
                        if (_effectCompl == null)
                            _effectCompl = _effectCamCompl00.gameObject.AddComponent<CustomRadialBlurEffect>();
                    }
                    break;
                default:
                    {
                        _effectCompl = _effectCamCompl00.GetComponent<CustomBlurEffect>();
                        if (_effectCompl == null)
                            _effectCompl = _effectCamCompl00.gameObject.AddComponent<CustomBlurEffect>();

                    }
                    break;
            }

            // Callbacks are attached on every run, replacing those of the previous run.
            if (_effectCompl != null)
            {
                _effectCompl.Play(_curEffectType);
                _effectCompl.OnEffectMiddle = OnEffectMiddle;
                _effectCompl.OnEffectComplete = OnEffectEnd;
            }
        }

        /// <summary>
        /// Within this class it is registered only in the direction-wipe branch; it stops path 2,
        /// hides both cameras and ends the run.
        /// </summary>
        private void OnCamPath02AnimEnd()
        {
            if (_camPathMgr != null)
            {
                _camPathMgr.StopCamAnim(_curCamPath02);
            }

            if (_effectCamCompl00 != null)
                _effectCamCompl00.gameObject.SetActive(false);
            if (_effectCamCompl01 != null)
                _effectCamCompl01.gameObject.SetActive(false);

            // This and StopEffect are the places that clear the playing flag.
            _bPlaying = false; //简易方案

            if (OnTransitEfctCompletedListener != null)
            {
                // The completion listener always gets 0 from here.
                OnTransitEfctCompletedListener(0);
            }
        }

        /// <summary>
        /// Disables the post effect and gives camera 01 back the main camera's viewport and FOV,
        /// undoing the full-screen rect set for direction wipe.
        /// </summary>
        private void OnEffectEnd()
        {
            if (_effectCompl != null)
                _effectCompl.enabled = false;

            // Reads the main camera at effect end, so it picks up any change made since Play.
            CameraManager.Instance.SetCamRect(_effectCamCompl01, CameraManager.Instance.MainCamera.CameraCmp.rect);
            CameraManager.Instance.SetCameraFOV(_effectCamCompl01, CameraManager.Instance.MainCamera.CameraCmp.fieldOfView);

            if (OnTransEffectOutListener != null)
            {
                OnTransEffectOutListener();
            }
        }

        /// <summary>
        /// Starts the second leg once per run, then fires the mid listener.
        /// </summary>
        private void OnEffectMiddle()
        {
            // The flag also blocks the mid listener, so a second middle call in a run fires
            // nothing.
            if (isPlayed)
                return;
            isPlayed = true;
            if (_camPathMgr != null)
            {
                // Direction wipe already started path 2 from OnCamPath01Anim, on camera 01; the
                // other types run it on camera 00 here with no end callback.
                switch (CurEffectType)
                {
                    case EffectType.ST_CamDirectionWipeEffect:
                        break;
                    default:
                        {
                            _camPathMgr.PlayCamAnim(_curCamPath02, _effectCamCompl00.gameObject, null);
                        }
                        break;
                }
            }
            if (OnTransEffectMidListener != null)
            {
                OnTransEffectMidListener();
            }
        }

        /// <summary>
        /// Creates the path object if it is still null, builds the full file path, loads it into
        /// the path, then turns on speed control and turns off FOV control.
        /// </summary>
        void LoadCameraPath(ref string camPathXml, string xmlPath, ref CameraPath camPath)
        {
            // A non-empty string means the path was already loaded for this type, so nothing runs.
            if (string.IsNullOrEmpty(camPathXml))
            {
                if (camPath == null)
                {
                    camPath = CreateCameraPath();
                }

                // Writes the combined path back through ref, and the caller stores it as the
                // loaded marker for this type.
                camPathXml = Path.Combine(DefaultAssetBundleFolder, xmlPath);
                Debug.Log(camPathXml);
                if (_camPathMgr != null)
                {
                    _camPathMgr.LoadCamPathByPath(camPathXml, camPath);
                }
                if (camPath != null)
                {
                    // Speed keys drive the animation, while FOV keys are ignored so the FOV copied
                    // from the main camera stays in effect.
                    camPath.speedList.listEnabled = true;
                    camPath.fovList.listEnabled = false;
                }
            }
        }

        /// <summary>
        /// Builds a new path object from the CameraPath prefab, loading the asset bundle only the
        /// first time; returns null when the prefab or its CameraPath component is missing.
        /// </summary>
        CameraPath CreateCameraPath()
        {
            // The prefab is cached, so the bundle is read once per manager.
            if (_prefab == null)
            {
                string abPath = DefaultAssetBundleFolder + "/TransitionEffect/3dppt_transition.assetbundle";
                Debug.Log(abPath);
                AssetBundle tempab = AssetBundleLoader.Instance.LoadAssetBundle(abPath);
                _prefab = AssetBundleLoader.Instance.LoadGObjFromAB(tempab, "CameraPath", false);
            }

            if (_prefab != null)
            {
                // Placed at the origin under this transform, so it goes away together with the
                // manager.
                GameObject go = Instantiate(_prefab, Vector3.zero, Quaternion.identity, transform);
                if (go.GetComponent<CameraPath>() != null)
                {
                    return go.GetComponent<CameraPath>();
                }
            }
            return null;
        }

        /// <summary>
        /// Inserts or overwrites, so duplicate keys never throw.
        /// </summary>
        void DicAdd<T>(Dictionary<EffectType, T> dic, EffectType type, T arg)
        {
            if (dic.ContainsKey(type))
                dic[type] = arg;
            else
                dic.Add(type, arg);
        }

        /// <summary>
        /// Missing keys yield default(T), null for the reference types used here, instead of
        /// throwing.
        /// </summary>
        T DicGet<T>(Dictionary<EffectType, T> dic, EffectType type)
        {
            if (dic.ContainsKey(type))
                return dic[type];
            else
                return default(T);
        }
    }
}
