// Camera-path library replacement, not the real library: plays a CameraPath on the same object,
// moving animationObject along it frame by frame and sending the path's events.
using UnityEngine;

public class CameraPathAnimator : MonoBehaviour
{
    const float DefaultSpeed = 10f;

    float _percent;
    float _length;
    float _sentUpTo;
    bool _playing;

    public delegate void AnimationFinishedEventHandler();
    public event AnimationFinishedEventHandler AnimationFinishedEvent;

    public Transform animationObject;

    // The length is measured once a play: the path is refitted before it plays, not during.
    public void Play()
    {
        _length = GetComponent<CameraPath>().length;
        _percent = 0f;
        _sentUpTo = -1f;
        _playing = true;
    }

    // Halts without raising AnimationFinishedEvent.
    public void Stop()
    {
        _playing = false;
    }

    /// <summary>
    /// Advances by deltaTime x speed / length (the file's speed while the speed list is enabled),
    /// puts animationObject there, sends each event passed since the last frame (the first frame
    /// includes 0) to its target, and at the end stops and raises AnimationFinishedEvent. An event
    /// handler may stop it.
    /// </summary>
    void Update()
    {
        if (!_playing)
            return;
        CameraPath path = GetComponent<CameraPath>();
        float speed = path.speedList.listEnabled ? path.speedList.speed : DefaultSpeed;
        _percent = Mathf.Min(1f, _percent + Time.deltaTime * speed / _length);
        if (animationObject != null)
        {
            animationObject.position = path.GetPathPosition(_percent);
            animationObject.rotation = path.GetPathRotation(_percent, false);
        }
        for (int i = 0; path.eventList[i] != null; i++)
        {
            CameraPathEvent evt = path.eventList[i];
            if (evt.percent > _sentUpTo && evt.percent <= _percent && evt.target != null)
            {
                evt.target.SendMessage(evt.methodName);
                if (!_playing)
                    return;
            }
        }
        _sentUpTo = _percent;
        if (_percent >= 1f)
        {
            Stop();
            if (AnimationFinishedEvent != null)
                AnimationFinishedEvent();
        }
    }
}
