// Camera-path library replacement, not the real library: a small working stand-in written from
// its callers in src/. A path is read from a file (FromXML), gives a position and a rotation at
// any percent along it, and is played by CameraPathAnimator.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

public class CameraPath : MonoBehaviour
{
    public enum Interpolation { Linear, Bezier }

    readonly List<CameraPathControlPoint> _points = new List<CameraPathControlPoint>();

    public Interpolation interpolation = Interpolation.Linear;
    public CameraPathOrientationList orientationList = new CameraPathOrientationList();
    public CameraPathSpeedList speedList = new CameraPathSpeedList();
    public CameraPathFOVList fovList = new CameraPathFOVList();
    public CameraPathEventList eventList = new CameraPathEventList();

    public int numberOfPoints => _points.Count;
    public CameraPathControlPoint this[int index] => _points[index];

    /// <summary>
    /// Replaces what the path held with the file's points, orientations and events:
    /// &lt;CameraPath interpolation="Linear|Bezier" speed="UNITS_PER_SECOND"&gt; holding
    /// &lt;Point position forward backward split/&gt;, &lt;Orientation percent rotation/&gt; (Euler
    /// degrees) and &lt;Event percent method target/&gt;, whose target is looked up by name now.
    /// </summary>
    public void FromXML(string file)
    {
        Clear();
        XElement root = XDocument.Load(file).Root;
        interpolation = Enum.Parse<Interpolation>((string)root.Attribute("interpolation"));
        speedList.speed = (float)root.Attribute("speed");
        foreach (XElement p in root.Elements("Point"))
        {
            CameraPathControlPoint point = new CameraPathControlPoint
            {
                worldPosition = Vector(p, "position"),
                forwardControlPointLocal = Vector(p, "forward"),
                splitControlPoints = (bool?)p.Attribute("split") ?? false,
            };
            point.backwardControlPoint = Vector(p, "backward");
            _points.Add(point);
        }
        foreach (XElement o in root.Elements("Orientation"))
            orientationList.items.Add(new CameraPathOrientation { percent = (float)o.Attribute("percent"), rotation = Quaternion.Euler(Vector(o, "rotation")) });
        foreach (XElement e in root.Elements("Event"))
            eventList.items.Add(new CameraPathEvent { percent = (float)e.Attribute("percent"), methodName = (string)e.Attribute("method"), target = GameObject.Find((string)e.Attribute("target")) });
    }

    static Vector3 Vector(XElement element, string attribute)
    {
        float[] v = ((string)element.Attribute(attribute) ?? "0,0,0").Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
        return new Vector3(v[0], v[1], v[2]);
    }

    public void Clear()
    {
        _points.Clear();
        orientationList.items.Clear();
        eventList.items.Clear();
    }

    /// <summary>
    /// Points are spaced evenly by index; each segment is straight, or a cubic Bezier through the
    /// point's forward handle and the next point's backward handle.
    /// </summary>
    public Vector3 GetPathPosition(float percent)
    {
        float f = Mathf.Clamp01(percent) * (_points.Count - 1);
        int i = Math.Min((int)f, _points.Count - 2);
        float t = f - i;
        CameraPathControlPoint a = _points[i], b = _points[i + 1];
        if (interpolation == Interpolation.Linear)
            return Vector3.Lerp(a.worldPosition, b.worldPosition, t);
        float u = 1 - t;
        return a.worldPosition * (u * u * u) + (a.worldPosition + a.forwardControlPointLocal) * (3 * u * u * t)
            + (b.worldPosition + b.backwardControlPoint) * (3 * u * t * t) + b.worldPosition * (t * t * t);
    }

    /// <summary>
    /// Spherical interpolation between the orientations on either side of the percent.
    /// </summary>
    public Quaternion GetPathRotation(float percent, bool ignoreNormalisation)
    {
        List<CameraPathOrientation> o = orientationList.items;
        int i = 0;
        while (i < o.Count - 2 && o[i + 1].percent < percent)
            i++;
        CameraPathOrientation a = o[i], b = o[Math.Min(i + 1, o.Count - 1)];
        float span = b.percent - a.percent;
        return Quaternion.Slerp(a.rotation, b.rotation, span > 0 ? (percent - a.percent) / span : 0f);
    }

    /// <summary>
    /// Length along the path, summed over short straight steps.
    /// </summary>
    public float length => Enumerable.Range(1, 100).Sum(k => Vector3.Distance(GetPathPosition((k - 1) / 100f), GetPathPosition(k / 100f)));
}

public class CameraPathControlPoint
{
    Vector3 _backward;

    public Vector3 worldPosition;
    public Vector3 forwardControlPointLocal;
    public bool splitControlPoints;

    // Without a split, the backward handle mirrors the forward one.
    public Vector3 backwardControlPoint
    {
        get { return splitControlPoints ? _backward : -forwardControlPointLocal; }
        set { _backward = value; }
    }
}

public class CameraPathOrientation
{
    public float percent;
    public Quaternion rotation;
}

public class CameraPathEvent
{
    public float percent;
    public string methodName;
    public GameObject target;
}

/// <summary>
/// Points of a path's list in file order; the indexer gives null past the end.
/// </summary>
public class CameraPathPointList<T> where T : class
{
    internal readonly List<T> items = new List<T>();
    public int numberOfPoints => items.Count;
    public T this[int index] => index < items.Count ? items[index] : null;
}

public class CameraPathOrientationList : CameraPathPointList<CameraPathOrientation>
{
}

public class CameraPathEventList : CameraPathPointList<CameraPathEvent>
{
}

public class CameraPathSpeedList
{
    public bool listEnabled;
    internal float speed;
}

public class CameraPathFOVList
{
    public bool listEnabled;
}
