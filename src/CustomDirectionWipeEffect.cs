/*
 * Reveals an image rendered by a second camera over the current frame with a directional wipe.
 * StartEffectAnim gives the target camera a fresh screen-sized RenderTexture, derives the main
 * camera's viewport aspect, and raises _progress from 0 past 1 over the set effect time. Each
 * frame, OnRenderImage hands the rect size, the progress and that texture to the shader.
 * OnEffectMiddle fires once a quarter of the way through and OnEffectComplete at the end, after
 * which the texture and camera are released and this object is hidden.
 */
using System.Collections;
using UnityEngine;

namespace PriviZo.TransitionEffect
{
    public class CustomDirectionWipeEffect : EffectBase
    {
        private RenderTexture _renderTexture;

        /// <summary>
        /// These are the seconds for progress to go from 0 to 1; at 0.5 s, a 1/60 s frame adds
        /// about 0.033.
        /// </summary>
        private float _effectTime = 0.5f;

        private float _rectWidth = 1f;
        private float _rectHeight = 1f;
        [SerializeField]
        private Camera _targetCam;
        public Camera TargetCam { get => _targetCam; set => _targetCam = value; }

        private void Awake()
        {
            if (_effectShader == null)
            {
                string bundlePath = EffectManager.DefaultAssetBundleFolder + "/TransitionEffect/3dppt_transition.assetbundle";
                var bundle = AssetBundleLoader.Instance.LoadAssetBundle(bundlePath);
                _effectShader = bundle.LoadAsset<Shader>("Assets/Resources/Shaders/TransitionEffect/DirectionWipe.shader");
            }

            if (!SystemInfo.supportsImageEffects)
            {
                enabled = false;
            }
        }
    
  
        //使用渲染纹理
        void OnRenderImage( RenderTexture sourceTexture,  RenderTexture destTexture)
        {
            // Without a target camera there is no texture to wipe to, so the frame is copied
            // unchanged.
            if (_effectShader != null && _targetCam != null) {
                material.SetFloat("_TRectWidth", _rectWidth);
                material.SetFloat("_TRectHeight", _rectHeight);
                material.SetFloat("_Progress", _progress);
                material.SetTexture("_TargetTex", _renderTexture);
                Graphics.Blit(sourceTexture, destTexture, material);
            }
            else
            {
                Graphics.Blit(sourceTexture, destTexture);
            }
        }
        private void OnDisable()
        {
            if (_effectMt) {
                DestroyImmediate(_effectMt);
            }
        }

        protected override IEnumerator StartEffectAnim() {
            _progress = 0f;
            if (_bPlay){
                yield return null;
            }
            // TargetCam must be set before Play, and Stop clears it.
            _targetCam.gameObject.SetActive(true);
            // A new texture is created on every play at the current screen size, and the last
            // play's texture is destroyed.
            if (_renderTexture != null)
                DestroyImmediate(_renderTexture);
            _renderTexture = new RenderTexture(Screen.width, Screen.height, 24);
            _targetCam.targetTexture = _renderTexture;
            float rectWidth = 1.0f;
            float rectHeight = 1.0f;
            // The shorter side of the main camera's viewport is expressed relative to the longer
            // one, so a rect 1 wide and 0.5 high gives width 1 and height 0.5.
            if (Camera.main.rect.width > Camera.main.rect.height) {
                rectHeight = Camera.main.rect.height / Camera.main.rect.width;
            }
            else {
                rectWidth = Camera.main.rect.width / Camera.main.rect.height;
            }
            SetRectSize(rectWidth, rectHeight);
            bool hEffMid = false;
            while (_progress <= 1) {
                // The flag makes the middle event fire only on the first frame at or past 0.25.
                _bPlay = true; if (_progress >= 0.25f && !hEffMid){
                    if (OnEffectMiddle != null) {
                        OnEffectMiddle.Invoke();
                    }
                    hEffMid = true;
                }
                _progress += Time.deltaTime / _effectTime;
                
                yield return null;
            }
            if (OnEffectComplete != null)
            {
                OnEffectComplete.Invoke();
            }
            // This frees the texture's GPU memory; the texture object itself is destroyed on the
            // next play.
            _renderTexture.Release();
            _bPlay = false;
            Release();
        }
        public override void Stop()
        {
            
            base.Stop();
            // Clearing the camera makes a later Release return at once and makes OnRenderImage
            // pass frames through untouched.
            _targetCam = null;

        }

        public void SetMatDirection(float radians) {
            //x right , y down
            float dirX = -Mathf.Cos(radians);
            float dirY = Mathf.Sin(radians);
            material.SetVector("_Direction", new Vector4(dirX, dirY, 0f, 0f));

        }
        public void SetSmoothness(float smoothness)
        {
            material.SetFloat("_Smoothness", smoothness);
        }
        public void SetEffectTime(float effectTime) {
            _effectTime = effectTime;
        }
        public void SetRectSize(float width, float height)
        {
            _rectWidth = width;
            _rectHeight = height;
        }

        public override void Release() {
            if (_targetCam == null)
            {
                return;
            }
            if (_targetCam.targetTexture != null){
                _targetCam.targetTexture.Release();
            }
            _targetCam.targetTexture = null;
            RenderTexture.active = null;
            gameObject.SetActive(false);
        }
    }
}
