// The start: does the engine's part (a scene with a main camera, the frame loop) and the caller's
// part (Initialize, listeners, StartEffect) for one transition.
// Usage: EFFECT_TYPE [startPos startRot destPos destRot as x,y,z] [back]
using System;
using System.IO;
using System.Linq;
using PriviZo.TransitionEffect;
using UnityEngine;

string[] poses = args.Skip(1).Where(a => a != "back").ToArray();
Vector3 Pose(int i, Vector3 fallback)
{
    if (i >= poses.Length)
        return fallback;
    float[] v = poses[i].Split(',').Select(s => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
    return new Vector3(v[0], v[1], v[2]);
}
EffectType type = Enum.Parse<EffectType>(args.Length > 0 ? args[0] : "ST_CamBlurEffect");
Vector3 startPos = Pose(0, new Vector3(0, 1, -10)), startRot = Pose(1, Vector3.zero);
Vector3 destPos = Pose(2, new Vector3(8, 2, 5)), destRot = Pose(3, new Vector3(0, 90, 0));

GameObject mainCam = new GameObject("Main Camera");
mainCam.tag = "MainCamera";
mainCam.AddComponent<Camera>();

TransitionEffectComponent effect = TransitionEffectComponent.Instance;
effect.Initialize(Path.Combine(AppContext.BaseDirectory, "StreamingAssets"));
Camera cam00 = effect._rootGObj.GetComponent<EffectManager>().EffectCamCompl00;
int frame = 0;
bool completed = false;
string PoseOf(Transform t) => $"position {t.position} rotation {t.eulerAngles}";
effect.OnTransEffectPathStartListener = cam => Console.WriteLine($"frame {frame}: path start ({cam.gameObject.name}); effect camera 00 at {PoseOf(cam00.transform)}");
effect.OnTransitEffectStartListener = () => Console.WriteLine($"frame {frame}: start");
effect.OnTransEffectMidListener = () => Console.WriteLine($"frame {frame}: mid");
effect.OnTransitEffectEndListener = () => Console.WriteLine($"frame {frame}: end");
effect.OnTransitEfctCompletedListener = time => { completed = true; Console.WriteLine($"frame {frame}: completed ({time})"); };

effect.StartEffect(type, startPos, destPos, startRot, destRot, args.Contains("back"));
while (effect.IsPlaying() && frame < 600)
{
    frame++;
    Engine.Step(1 / 60f);
}
Console.WriteLine($"effect camera 00 at the end: {PoseOf(cam00.transform)}");
Console.WriteLine($"main camera: {PoseOf(mainCam.transform)}");
Console.WriteLine(completed ? $"{type} completed in {frame} frames" : $"{type} did not complete in {frame} frames");
return completed ? 0 : 1;
