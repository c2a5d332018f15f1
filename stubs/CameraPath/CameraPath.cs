// Stands in for Camera Path Animator's CameraPath: a path of control points with orientations, speeds and events,
// read from an XML file, and the positions and rotations along it (percent 0 = first point, 1 = last point).
// The XML: <camerapath interpolation="Bezier"> with <controlpoint position="x,y,z" forward="x,y,z"
// [backward="x,y,z"]/>, <orientation percent="p" rotation="ex,ey,ez"/>, <speed percent="p" value="v"/> and
// <event percent="p" name="MethodName"/> children.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

public class CameraPath : MonoBehaviour
{
    public enum Interpolation
    {
        Linear,
        SmoothStep,
        CatmullRom,
        Hermite,
        Bezier
    }

    private readonly List<CameraPathControlPoint> controlPoints = new List<CameraPathControlPoint>();

    public Interpolation interpolation = Interpolation.Bezier;
    public CameraPathOrientationList orientationList = new CameraPathOrientationList();
    public CameraPathSpeedList speedList = new CameraPathSpeedList();
    public CameraPathFOVList fovList = new CameraPathFOVList();
    public CameraPathEventList eventList = new CameraPathEventList();

    public int numberOfPoints
    {
        get { return controlPoints.Count; }
    }

    public CameraPathControlPoint this[int index]
    {
        get { return controlPoints[index]; }
    }

    public void Clear()
    {
        controlPoints.Clear();
        orientationList.points.Clear();
        speedList.points.Clear();
        eventList.points.Clear();
    }

    public void FromXML(string xmlPath)
    {
        Clear();
        var root = XDocument.Load(xmlPath).Root;
        interpolation = (Interpolation)Enum.Parse(typeof(Interpolation), (string)root.Attribute("interpolation") ?? "Bezier");
        foreach (var node in root.Elements("controlpoint"))
        {
            var point = new CameraPathControlPoint { pathTransform = transform };
            point.localPosition = Vector((string)node.Attribute("position"));
            point.forwardControlPointLocal = Vector((string)node.Attribute("forward"));
            if (node.Attribute("backward") != null)
            {
                point.splitControlPoints = true;
                point.backwardControlPointLocal = Vector((string)node.Attribute("backward"));
            }
            controlPoints.Add(point);
        }
        foreach (var node in root.Elements("orientation"))
        {
            orientationList.points.Add(new CameraPathOrientation
            {
                percent = (float)node.Attribute("percent"),
                rotation = Quaternion.Euler(Vector((string)node.Attribute("rotation")))
            });
        }
        foreach (var node in root.Elements("speed"))
        {
            speedList.points.Add(new CameraPathSpeed { percent = (float)node.Attribute("percent"), speed = (float)node.Attribute("value") });
        }
        foreach (var node in root.Elements("event"))
        {
            eventList.points.Add(new CameraPathEvent { percent = (float)node.Attribute("percent"), methodName = (string)node.Attribute("name") });
        }
    }

    public Vector3 GetPathPosition(float percent)
    {
        int count = controlPoints.Count;
        if (count == 0)
        {
            return transform.position;
        }
        if (count == 1)
        {
            return controlPoints[0].worldPosition;
        }
        float scaled = Mathf.Clamp01(percent) * (count - 1);
        int index = Mathf.Min((int)scaled, count - 2);
        float t = scaled - index;
        Vector3 p0 = controlPoints[index].worldPosition;
        Vector3 p1 = controlPoints[index + 1].worldPosition;
        switch (interpolation)
        {
            case Interpolation.Linear:
                return Vector3.Lerp(p0, p1, t);
            case Interpolation.SmoothStep:
                return Vector3.Lerp(p0, p1, t * t * (3f - 2f * t));
            case Interpolation.Bezier:
                Vector3 c0 = p0 + controlPoints[index].forwardControlPointLocal;
                Vector3 c1 = p1 + controlPoints[index + 1].backwardControlPointLocal;
                float u = 1f - t;
                return u * u * u * p0 + 3f * u * u * t * c0 + 3f * u * t * t * c1 + t * t * t * p1;
            // Hermite falls through to this Catmull-Rom formula in this stub, so it draws the same
            // curve as CatmullRom, unlike Camera Path Animator, which gives Hermite a curve of its
            // own.
            default:
                Vector3 before = index > 0 ? controlPoints[index - 1].worldPosition : p0;
                Vector3 after = index + 2 < count ? controlPoints[index + 2].worldPosition : p1;
                return 0.5f * (2f * p0 + (p1 - before) * t + (2f * before - 5f * p0 + 4f * p1 - after) * t * t
                    + (3f * p0 - before - 3f * p1 + after) * t * t * t);
        }
    }

    // The rotation between the orientations around the percent (the path's own rotation when it has none).
    public Quaternion GetPathRotation(float percent, bool ignoreNormalisation)
    {
        // The ignoreNormalisation flag is not read in this stub, and the percent is always used as
        // given, whereas Camera Path Animator uses the flag to choose whether the percent is
        // normalised first.
        var orientations = orientationList.points;
        if (orientations.Count == 0)
        {
            return transform.rotation;
        }
        percent = Mathf.Clamp01(percent);
        var before = orientations.LastOrDefault(o => o.percent <= percent) ?? orientations[0];
        var after = orientations.FirstOrDefault(o => o.percent >= percent) ?? orientations[orientations.Count - 1];
        float span = after.percent - before.percent;
        float t = span > 0f ? (percent - before.percent) / span : 0f;
        return Quaternion.Slerp(before.rotation, after.rotation, t);
    }

    // The speed between the speed points around the percent; 10 when the speed list is off or empty.
    internal float GetPathSpeed(float percent)
    {
        var speeds = speedList.points;
        if (!speedList.listEnabled || speeds.Count == 0)
        {
            return 10f;
        }
        var before = speeds.LastOrDefault(s => s.percent <= percent) ?? speeds[0];
        var after = speeds.FirstOrDefault(s => s.percent >= percent) ?? speeds[speeds.Count - 1];
        float span = after.percent - before.percent;
        return span > 0f ? Mathf.Lerp(before.speed, after.speed, (percent - before.percent) / span) : before.speed;
    }

    // The length of the path, summed over short straight steps.
    internal float GetPathLength()
    {
        const int Steps = 100;
        float length = 0f;
        Vector3 previous = GetPathPosition(0f);
        for (int i = 1; i <= Steps; i++)
        {
            Vector3 next = GetPathPosition(i / (float)Steps);
            length += Vector3.Distance(previous, next);
            previous = next;
        }
        return length;
    }

    private static Vector3 Vector(string text)
    {
        var parts = (text ?? "0,0,0").Split(',').Select(p => float.Parse(p.Trim(), CultureInfo.InvariantCulture)).ToArray();
        return new Vector3(parts[0], parts[1], parts[2]);
    }
}
