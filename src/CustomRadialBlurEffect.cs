/*
 * Drives a radial blur that ramps up, holds until told to continue, then ramps down.
 * StartEffectAnim raises _progress from 0 to 1 over _effectTime1, then waits until
 * SetPath1End(true) is called. It then raises OnEffectMiddle and lowers progress over _effectTime2
 * before calling OnEffectComplete and Release. OnRenderImage turns progress into the shader's
 * _Level.
 */
using System.Collections;
using UnityEngine;

namespace PriviZo.TransitionEffect
{
    public class CustomRadialBlurEffect : EffectBase
    {
        private float _level = 15.0f;
        private float _effectTime1 = 0.3f;
        private float _effectTime2 = 0.4f;
        private float _timer = 0f;
        private bool _isPath1End = false;

        private void Awake()
        {
            if (_effectShader == null) {
                string bundlePath = EffectManager.DefaultAssetBundleFolder + "/TransitionEffect/3dppt_transition.assetbundle";
                var bundle = AssetBundleLoader.Instance.LoadAssetBundle(bundlePath);
                _effectShader = bundle.LoadAsset<Shader>("Assets/Resources/Shaders/TransitionEffect/RadialBlur.shader");
            }

            if (!SystemInfo.supportsImageEffects)
            {
                enabled = false;
            }
        }

        public void SetLevel(float level) {
            _level = level;
        }

        public void SetScale(float scale)
        {

        }
        public void SetRange(float range)
        {
        }

        public void SetTime(float time)
        {
            // This overwrites the timer that the animation loops count against, which shortens or
            // lengthens whichever phase is running.
            _timer = time;
        }

        public void SetPath1End(bool isEnd) {
            _isPath1End = isEnd;
        }

        //使用渲染纹理
        void OnRenderImage(RenderTexture sourceTexture, RenderTexture destTexture)
        {
            if (_effectShader != null && material != null)
            {
                // Level follows progress times _level but never drops below 1. Progress 0.5 gives
                // 7.5, while 0.05, or the slightly negative value left after the ramp-down, gives
                // 1.
                float level = Mathf.Max(1.0f, _progress * _level);
                material.SetFloat("_Level", level);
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
        protected override IEnumerator StartEffectAnim()
        {
            _progress = 0f;
            if (_bPlay) { yield return null; }
            _timer = 0f;
            _isPath1End = false;
            _bPlay = true;
            // Setting the flag early cuts the ramp-up short and also skips the wait below.
            while (_timer < _effectTime1 && !_isPath1End)
            {
                _timer += Time.deltaTime;
                _progress = _timer / _effectTime1;
                if (_progress > 1f) { _progress = 1f; }
                yield return null;
            }
            // The effect holds at full blur here for as long as the flag stays false.
            while (!_isPath1End) {
                yield return null;
            }
            if (OnEffectMiddle != null) { OnEffectMiddle.Invoke(); }
            _timer = 0f;
            while (_timer < _effectTime2) {
                _timer += Time.deltaTime;
                // Progress falls by the same fraction of _effectTime2 that the timer gains, so
                // starting from 1 it ends near 0.
                _progress -= Time.deltaTime / _effectTime2;
                yield return null;
            }
            if (OnEffectComplete != null)
            {
                OnEffectComplete.Invoke();
            }
            _bPlay = false;
            Release();
        }
    }
}
