/*
 * Shared base for full-screen transition effects. It owns the lazily created material, the
 * progress value and the playing flag, and it starts or stops the StartEffectAnim coroutine that
 * subclasses override. Callers subscribe to OnEffectMiddle and OnEffectComplete, which subclasses
 * raise during their animations.
 */
using System.Collections;
using UnityEngine;

namespace PriviZo.TransitionEffect
{
    public class EffectBase : MonoBehaviour
    {
        public delegate void EffectCompleteDelegate();
        public delegate void EffectMiddleDelegate();



        public Shader _effectShader;
        [SerializeField]
        protected Material _effectMt;

        protected float _progress;
        protected bool _bPlay = false;
        public EffectMiddleDelegate OnEffectMiddle;
        public EffectCompleteDelegate OnEffectComplete;

        public float Progress { get => _progress; set => _progress = value; }


        public virtual Material material
        {
            get
            {
                // The material is built from _effectShader on first use, and again after OnDisable
                // destroys it. HideAndDontSave keeps it out of the scene and unsaved.
                if (_effectMt == null)
                {
                    _effectMt = new Material(_effectShader);
                    _effectMt.hideFlags = HideFlags.HideAndDontSave;
                }
                return _effectMt;
            }
        }


        private void Awake()
        {
            if (!SystemInfo.supportsImageEffects)
            {
                enabled = false;
            }
        }

        //使用渲染纹理
        void OnRenderImage(RenderTexture sourceTexture, RenderTexture destTexture)
        {

        }
        private void OnDisable()
        {
            if (_effectMt)
            {
                DestroyImmediate(_effectMt);
            }
        }

        public virtual void Play(EffectType mode) {
            if (_bPlay || !gameObject.activeInHierarchy)
                return;
            enabled = true;
            // Stopping every coroutine first keeps a previous animation from running alongside the
            // new one.
            StopAllCoroutines();
            StartCoroutine(StartEffectAnim());
        }

        public virtual void Stop() {
            _progress = 0f;
            StopAllCoroutines();
            _bPlay = false;
            enabled = false;
        }

        protected virtual IEnumerator StartEffectAnim() {
            _progress = 0f;
            // If the effect is still flagged as playing, the start waits one frame.
            if (_bPlay) {
                yield return null;
            }
        }

        public virtual void Release() {
        }
    }
}
