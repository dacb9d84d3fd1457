/*
 * Exposes one transition effect through a lazily created singleton that owns a root GameObject
 * kept across scene loads. Initialize must be called before anything else: it creates the
 * EffectManager, sets the asset folder and subscribes five relay methods to the manager's events.
 * Every public method checks for the manager, so before Initialize they do nothing and IsPlaying
 * returns false. Each relay forwards one manager event to the matching public delegate, if one is
 * set.
 */
using UnityEngine;
using UnityEngine.Events;

namespace PriviZo.TransitionEffect
{
    /// <summary>
    /// A plain class rather than a component, so it reaches Unity only through the root GameObject
    /// made in Initialize.
    /// </summary>
    public class TransitionEffectComponent
    {
        public static TransitionEffectComponent _instance;

        public static TransitionEffectComponent Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TransitionEffectComponent();
                }
                return _instance;
            }
        }

        /// <summary>
        /// 特殊需求，否则用Components上的Initialize
        /// </summary>
        /// <param name="assetbundlePath"></param>
        public void Initialize(string assetbundlePath)
        {
            // DontDestroyOnLoad keeps the manager and its effect cameras alive when scenes change.
            _rootGObj = new GameObject("TransitionEffect");
            Object.DontDestroyOnLoad(_rootGObj);
            if (_rootGObj != null)
            {
                _effectMgr = _rootGObj.AddComponent<EffectManager>();
                // The folder is set before any effect starts, since path loading builds its file
                // paths from it.
                EffectManager.DefaultAssetBundleFolder = assetbundlePath;
                // Relays are subscribed before Init, so the manager reports to this class from its
                // first run.
                _effectMgr.OnTransEffectInListener += OnTransitEffectStart;
                _effectMgr.OnTransEffectOutListener += OnTransitEffectEnd;
                _effectMgr.OnTransEffectMidListener += OnTransitEffectMid;
                _effectMgr.OnTransitEfctCompletedListener += OnTransitEffectComplete;
                _effectMgr.OnTransEffectPathStart += OnTransitionPathStart;
                _effectMgr.Init(_rootGObj);
            }
        }

        /// <summary>
        /// Public delegates callers set; each is invoked by the relay of the same event below.
        /// </summary>
        public UnityAction OnTransitEffectEndListener = null;
        public UnityAction OnTransEffectMidListener = null;
        public UnityAction OnTransitEffectStartListener = null;
        public UnityAction<Camera> OnTransEffectPathStartListener = null;
        public UnityAction<float> OnTransitEfctCompletedListener = null;

        public GameObject _rootGObj = null;
        EffectManager _effectMgr = null;

        /// <summary>
        /// Effect只能在Close中销毁，两者对应
        /// </summary>
        public void Destroy()
        {
            // Clears the manager's listeners and paths; the root GameObject stays.
            if (_effectMgr != null)
            {
                _effectMgr.Destroy();
            }
        }

        /// <summary>
        /// 退出场景结束转场特效
        /// </summary>
        public void Exit()
        {
            // Only stops the running effect; the manager's listeners stay subscribed, so a later
            // StartEffect still reports here.
            if (_effectMgr != null)
            {
                _effectMgr.StopEffect();
            }
        }

        /// <summary>
        /// 开始转场动画
        /// </summary>
        /// <param name="effectType">转场动画类型</param>
        /// <param name="startPos">动画起始位置 for MovingAwayCam</param>
        /// <param name="destPos">动画结束位置</param>
        /// <param name="startRot">动画起始Rot for MovingAwayCam</param>
        /// <param name="destRot">动画结束Rot</param>
        /// <param name="bMoveBack">用于标准的切换2回合场景，比如：0-1-0，因为1是游戏模式此时是动的，而动画不准是静止的，设置成相反</param>
        public void StartEffect(EffectType effectType, Vector3 startPos, Vector3 destPos, Vector3 startRot, Vector3 destRot, bool bMoveBack = false)
        {
            // Forwarded unchanged; a call made while an effect is playing is ignored by the
            // manager.
            if (_effectMgr != null)
            {
                _effectMgr.StartEffect(effectType, startPos, destPos, startRot, destRot, bMoveBack);
            }
        }

        public bool IsPlaying()
        {
            // Stays false when Initialize has not run.
            bool bRet = false;
            if (_effectMgr != null)
            {
                bRet = _effectMgr.bPlaying;
            }
            return bRet;
        }

        /// <summary>
        /// Relays the manager's in event, fired when path 1 ends.
        /// </summary>
        void OnTransitEffectStart()
        {
            if (OnTransitEffectStartListener != null)
            {
                OnTransitEffectStartListener();
            }
        }
        void OnTransitEffectEnd()
        {
            if (OnTransitEffectEndListener != null)
            {
                OnTransitEffectEndListener();
            }
        }

        /// <summary>
        /// Passes the value through; EffectManager always sends 0.
        /// </summary>
        void OnTransitEffectComplete(float time)
        {
            if (OnTransitEfctCompletedListener != null)
            {
                OnTransitEfctCompletedListener(time);
            }
        }
        void OnTransitEffectMid()
        {
            if (OnTransEffectMidListener != null)
            {
                OnTransEffectMidListener();
            }
        }

        void OnTransitionPathStart(Camera cam)
        {
            if (OnTransEffectPathStartListener != null)
            {
                OnTransEffectPathStartListener(cam);
            }
        }
    }
}
