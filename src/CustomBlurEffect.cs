/*
 * Applies a downsampled, repeated two-pass blur to the camera image that swells and then fades as
 * a transition. Play starts a coroutine that drives _progress up from 1 to EffectStrength and back
 * below 1, copying it into _blurIterations each frame. OnRenderImage reads that field to decide
 * how many horizontal and vertical blur passes to run. OnEffectMiddle is raised at the peak and
 * OnEffectComplete at the end, and Release then detaches the target camera's texture and hides
 * this object.
 */
using System.Collections;
using UnityEngine;

namespace PriviZo.TransitionEffect
{
    public class CustomBlurEffect : EffectBase
    {
        /// <summary>
        /// Each step halves both sides of the blur buffer, so 2 means a 1920x1080 source is blurred
        /// at 480x270.
        /// </summary>
        int DownSampleNum = 2;
        float BlurSpreadSize = 3.0f;
        public float _blurIterations = 0.0f;
        public float _delayTime = 0.0f;

        Coroutine _efctTask = null;
        private float _effectSpeed = 40.0f;
        private float _effetStrength = 8.0f;
        [SerializeField]
        private Camera _targetCam;
        public Camera TargetCam { get => _targetCam; set => _targetCam = value; }
        public float EffectSpeed { get => _effectSpeed; set => _effectSpeed = value; }
        public float EffectStrength { get => _effetStrength; set => _effetStrength = value; }

        private void Awake()
        {
            if(_effectShader == null) {
                // The shader is loaded from the shared transition bundle only when none was
                // assigned in the Inspector.
                string bundlePath = EffectManager.DefaultAssetBundleFolder + "/TransitionEffect/3dppt_transition.assetbundle";
                var bundle = AssetBundleLoader.Instance.LoadAssetBundle(bundlePath);
                _effectShader = bundle.LoadAsset<Shader>("Assets/Resources/Shaders/TransitionEffect/BlurEffect.shader");
            }
            if (!SystemInfo.supportsImageEffects)
            {
                enabled = false;
            }
        }
        //使用渲染纹理
        void OnRenderImage(RenderTexture sourceTexture, RenderTexture destTexture){
            // A zero iteration count, which is the state before and after an animation, skips the
            // shader and copies the frame unchanged.
            if (_effectShader != null && _blurIterations != 0)
            {
                //按照下采样的数值计算缩放比例
                float rtW = 1.0f / (1.0f * (1 << DownSampleNum));
                //将下采样数值传递给GPU
                material.SetFloat("_DownSampleValue", BlurSpreadSize * rtW);

                //重新设置原始图像的滤镜模式
                sourceTexture.filterMode = FilterMode.Bilinear;
                //根据原始的图像、下采样的数值，设置模糊图像长宽
                int rtWSize = sourceTexture.width >> DownSampleNum;
                int rtHSize = sourceTexture.height >> DownSampleNum;

                //申请RenderTexture图像，将原图像转换后传递给它
                RenderTexture rt = RenderTexture.GetTemporary(rtWSize, rtHSize, 0, sourceTexture.format);
                rt.filterMode = FilterMode.Bilinear;
                Graphics.Blit(sourceTexture, rt, material, 0);

                //高斯模糊
                for (int i = 0; i < _blurIterations; i++)
                {
                    // The float count runs whole passes while i is below it, so progress 3.4 gives
                    // four passes (i = 0 to 3). Each later pass samples wider: with spread 3 and
                    // downsample 2 the offset goes 0.75, 1.75, 2.75, 3.75.
                    float currentBlurSpreadSize = i * 1.0f;
                    //调用BlurSpreadSize，设置水平模糊的范围 
                    material.SetFloat("_DownSampleValue",
                            BlurSpreadSize * rtW + currentBlurSpreadSize);


                    //申请新的RenderTexture图像，若不释放，无法赋值
                    RenderTexture rt1 = RenderTexture.GetTemporary(rtWSize, rtHSize, 0, sourceTexture.format);
                    //使用第三个属性，pass为1的情况下，进行横向范围的模糊
                    Graphics.Blit(rt, rt1, material, 1);
                    // Each temporary buffer is released as soon as its contents are copied on, so
                    // at most two are held at once, and the last one is freed after the final Blit
                    // to the screen.
                    RenderTexture.ReleaseTemporary(rt);
                    rt = rt1;
                    rt1 = RenderTexture.GetTemporary(rtWSize, rtHSize, 0, sourceTexture.format);

                    //使用第三个属性，pass为2的情况下，进行纵向范围的模糊
                    Graphics.Blit(rt, rt1, _effectMt, 2);
                    RenderTexture.ReleaseTemporary(rt);
                    rt = rt1;
                }

                //将图像渲染完后传递给屏幕
                Graphics.Blit(rt, destTexture);
                RenderTexture.ReleaseTemporary(rt);

            }
            else
            {
                //没有模糊效果，直接传递画面
                Graphics.Blit(sourceTexture, destTexture);
            }

        }

        private void OnDisable(){
            if (_effectMt){
                DestroyImmediate(_effectMt);
            }
        }
        public override void Play(EffectType mode)
        {
            // A second Play while the animation runs is ignored, and so is a Play on an inactive
            // object, since such an object cannot start coroutines.
            if (_bPlay || !gameObject.activeInHierarchy)
                return;
            enabled = true;
            // The delay is reset to zero on every play, so any delay set beforehand is not used.
            _delayTime = 0.0f;
            if (_efctTask != null)
            {
                // Only this component's own tracked coroutine is stopped, unlike the base Play,
                // which stops all of them.
                StopCoroutine(_efctTask);
            }
            _efctTask = StartCoroutine(StartEffectAnim());

        }
        public override void Stop(){
            // Disabling the component also stops OnRenderImage calls, so frames pass through
            // unblurred.
            enabled = false;
            _bPlay = false;
            _progress = 0f;
            if (_efctTask != null)
            {
                StopCoroutine(_efctTask);
            }
        }
        protected override IEnumerator StartEffectAnim()
        {
            yield return new WaitForSeconds(_delayTime);
            _progress = 1;
            _blurIterations = 0f;
            float dir = 1f;
            // Progress starts at 1 and climbs at EffectSpeed per second. Once it reaches
            // EffectStrength (8 by default) the direction flips, and the loop ends when progress
            // falls back below 1, so at speed 40 the whole swell takes about 0.35 s.
            while (_progress >= 1) {
                _bPlay = true;
                if(_progress >= _effetStrength) {
                    if (OnEffectMiddle != null) {
                        OnEffectMiddle.Invoke();
                    }
                    dir = -1f;
                }
                // Advances by the frame's time; with speed 40, a 0.02 s frame adds 0.8.
                _progress += Time.deltaTime * _effectSpeed * dir;
                _blurIterations = _progress;
                yield return null;
            }
            if (OnEffectComplete != null) {
                OnEffectComplete.Invoke();
            }
            _bPlay = false;
            Release();
        }
        public override void Release()
        {
            // Without a target camera nothing is released and the object stays active.
            if(_targetCam == null) {
                return;
            }

            if (_targetCam.targetTexture != null)
            {
                _targetCam.targetTexture.Release();
            }
            _targetCam.targetTexture = null;
            RenderTexture.active = null;
            // Deactivating the object ends the effect until something reactivates it, and Play
            // returns early while the object is inactive.
            gameObject.SetActive(false);

        }
    }
}
