using UnityEngine;

namespace PriviZo.TransitionEffect
{
    /// <summary>
    /// Contract for a transition player. Its StartEffect has no bMoveBack, and its Initialize takes
    /// no asset folder.
    /// </summary>
    public interface ITransition
    {
        void Initialize(); //初始化需要的组件，比如摄像机，声音文件等
        void Destroy();
        /// <summary>
        /// 播放转场特效
        /// </summary>
        /// <param name="effectType">特效类型</param>
        /// <param name="startPos">开始位置</param>
        /// <param name="destPos">结束位置</param>
        /// <param name="startRot">开始旋转</param>
        /// <param name="destRot">结束旋转</param>
        void StartEffect(EffectType effectType, Vector3 startPos, Vector3 destPos, Vector3 startRot, Vector3 destRot);
        void StopEffect(); //停止特效播放
        bool IsPlaying(); //特效是否在播放中
    }
}
