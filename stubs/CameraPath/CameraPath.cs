// Stand-in for Camera Path Animator's CameraPath and CameraPathAnimator: the path is a polyline
// through points the host sets (in the path object's local space); a percentage is a share of its
// world-space length, and the animator moves its object to that point of the path.
using System.Collections.Generic;
using UnityEngine;

public class CameraPath : MonoBehaviour
{
    public List<Vector3> points = new List<Vector3>();

    /// <summary>World-space length of the polyline.</summary>
    public float pathLength
    {
        get
        {
            float length = 0f;
            for (int i = 1; i < points.Count; i++)
            {
                length += (transform.TransformPoint(points[i]) - transform.TransformPoint(points[i - 1])).magnitude;
            }
            return length;
        }
    }

    /// <summary>The world position at percentage (0..1) of the path's length.</summary>
    public Vector3 GetPathPosition(float percentage)
    {
        if (points.Count == 0) return transform.position;
        float left = Mathf.Clamp01(percentage) * pathLength;
        for (int i = 1; i < points.Count; i++)
        {
            Vector3 a = transform.TransformPoint(points[i - 1]);
            Vector3 b = transform.TransformPoint(points[i]);
            float segment = (b - a).magnitude;
            if (left <= segment && segment > 0f) return Vector3.Lerp(a, b, left / segment);
            left -= segment;
        }
        return transform.TransformPoint(points[points.Count - 1]);
    }
}

public class CameraPathAnimator : MonoBehaviour
{
    public CameraPath cameraPath;
    /// <summary>The object moved along the path; null means this object.</summary>
    public Transform animationObject;

    /// <summary>Puts the animated object at percentage of the path.</summary>
    public void Seek(float value)
    {
        if (cameraPath == null) return;
        Transform t = animationObject != null ? animationObject : transform;
        t.position = cameraPath.GetPathPosition(value);
    }
}
