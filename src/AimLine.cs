/*
 * Records a drawn path as spaced 3D points shown on a LineRenderer, reduces it to a start point
 * and a corner point, and can project it into world space toward a target. Draw is fed one sample
 * at a time, and Clean empties all three point lists and the renderer. GetValidLine prunes and
 * pads the points list in place, so Spawn, which reads the same list, walks the reshaped path once
 * that has run. Spawn appends to worldPoints without clearing it and leaves that to Clean.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;

namespace _SmashCube
{
    [RequireComponent(typeof(LineRenderer))]
    public class AimLine : MonoBehaviour
    {
        /// <summary>
        /// Minimum spacing between recorded points; GetValidLine also splits gaps longer than twice
        /// this value.
        /// </summary>
        [Header("Config")] [SerializeField] private float distance = 0;
        private LineRenderer lineRenderer;
        private List<Vector3> points, screenPoints;
        [HideInInspector]
        public List<Vector3> worldPoints;
        [HideInInspector] public float invalidDegree1 = 15;
        /// <summary>
        /// Depth offset in front of the camera's z where Spawn starts the projected path.
        /// </summary>
        [HideInInspector]
        public float aaa = 4;
        [SerializeField] private AnimationCurve curve;
        AnimationCurve yCurve;

        void Awake()
        {
            lineRenderer = GetComponent<LineRenderer>();
        }

        void Start()
        {
            points = new List<Vector3>();
            screenPoints = new List<Vector3>();
            worldPoints = new List<Vector3>();
        }

        public void Clean()
        {
            points.Clear();
            screenPoints.Clear();
            worldPoints.Clear();
            lineRenderer.positionCount = 0;
        }
        public void Draw(Vector3 position, Vector3 screenPoint)
        {
            // The first sample is always kept; later ones only once they are more than distance
            // from the last kept point, and screenPoints stays index-aligned with points here.
            if (points.Count == 0)
            {
                screenPoints.Add(screenPoint);
                _SetPoint(position);
                return;
            }

            if (Vector3.Distance(position, points[points.Count - 1]) > distance)
            {
                screenPoints.Add(screenPoint);
                _SetPoint(position);
            }
        }

        private void _SetPoint(Vector3 point)
        {
            points.Add(point);
            lineRenderer.positionCount = points.Count;
            lineRenderer.SetPosition(points.Count - 1, point);
        }

        public bool GetValidLine(ref Vector3 first, ref Vector3 center)
        {
            if (points.Count < 3) return false;

            // Walking backwards and dropping any point higher than its successor leaves y
            // non-decreasing from start to end; heights 0, 2, 1, 3 become 0, 1, 3.
            for (int i = points.Count - 2; i >= 0; i--)
            {
                if (points[i].y > points[i + 1].y)
                {
                    points.RemoveAt(i);
                    screenPoints.RemoveAt(i);
                }
            }

            if (points.Count < 3) return false;

            // The loop bound is re-read on each pass, so the inserted point is tested next and a
            // long gap keeps splitting until no step exceeds twice distance; only points is padded
            // here, not screenPoints.
            for (int i = 0; i < points.Count - 1; i++)
            {
                if (Vector3.Distance(points[i], points[i + 1]) > distance * 2)
                {
                    Vector3 delta = (points[i + 1] - points[i]).normalized;
                    delta *= distance;
                    points.Insert(i + 1, points[i] + delta);
                }
            }

            // j ends on the point whose x is farthest from the midway x of the first and last
            // points, and ties keep the earliest; with x 0 and 4 the midway is 2, so x -1 (3 away)
            // beats x 3.5.
            int j = 0;
            float middleDis = (points[0].x + points[points.Count - 1].x) / 2;
            for (int i = 0; i < points.Count; i++)
            {
                if (Mathf.Abs(points[j].x - middleDis) < Mathf.Abs(points[i].x - middleDis))
                {
                    j = i;
                }
            }

            // x is the end point moved to the corner's height, so the angle is the end's elevation
            // as seen from the corner; corners are dropped while that stays within invalidDegree1,
            // and the walk stops at index 1.
            Vector3 point1 = points[points.Count - 1];
            for (; j > 1; j--)
            {
                var x = new Vector3(point1.x, points[j].y, point1.z);
                if (AngleAt(points[j], x, point1) > invalidDegree1)
                {
                    break;
                }

                points.RemoveAt(j);
            }

            // j is 0 only when the first point was itself the farthest, and then the last point
            // serves as the corner.
            if (j == 0) j = points.Count - 1;
            first = points[0];
            bool isUp = points[j].x <= points[0].x;
            // isUp is true when the corner lies at or left of the end in x, which decides which
            // side of a chord counts as outside.
            isUp = points[j].x <= points[points.Count - 1].x;
            // Drops any point between i and the corner that lies past the line from point i to the
            // corner on the isUp side; j is decremented with each removal so it keeps indexing the
            // corner.
            for (int i = 0; i < j; i++)
            {
                int k = i + 1;
                while (k < j)
                {
                    float x = newPosWithY(points[j], points[i], points[k].y).x;
                    if ((isUp && points[k].x > x) || (!isUp && points[k].x < x))
                    {
                        points.RemoveAt(k);
                        j--;
                    }
                    else
                    {
                        k++;
                    }
                }
            }

            // Points after the corner get the same test, against lines from the corner to each
            // later point.
            for (int i = points.Count - 1; i > j; i--)
            {
                for (int k = i - 1; k > j; k--)
                {
                    float x = newPosWithY(points[j], points[i], points[k].y).x;
                    if ((isUp && points[k].x > x) || (!isUp && points[k].x < x))
                    {
                        points.RemoveAt(k);
                        i--;
                        continue;
                    }
                }
            }

            center = points[j];  

            return true;
        }


        public float AngleAt(Vector3 root, Vector3 end1, Vector3 end2)
        {
            return Vector3.Angle(end1 - root, end2 - root);
        }

        

        /// <summary>
        /// With exactly one point the distance list is empty and indexing its last entry throws;
        /// with no points nothing is added.
        /// </summary>
        public void Spawn(Camera cam, Vector3 target)
        {
            List<float> dis = new List<float>();

            for (int i = 1; i < points.Count; i++)
            {
                dis.Add(Vector3.Distance(points[i], points[i - 1]));
            }

            // Running totals make dis[i-1] the path length up to point i; segments of 1 and 3 give
            // totals 1 and 4, so the fractions are 0, 0.25 and 1.
            for (int i = 1; i < dis.Count; i++)
            {
                dis[i] += dis[i - 1];
            }

            Vector3 lastPos = Vector3.zero;
            for (int i = 0; i < points.Count; i++)
            {
                float d = i == 0 ? 0 : dis[i - 1];
                var pos = points[i];
                // The point's depth is blended by the curve at that fraction, then the point is
                // slid along the ray from the camera until it reaches that depth.
                pos.z = Mathf.Lerp(cam.transform.position.z + aaa, target.z, curve.Evaluate(d / dis[dis.Count - 1]));

                pos = newPosWithZ(cam.transform.position, points[i], pos.z);
                if (i == 0 || (Vector3.Distance(lastPos, pos) > 2))
                {
                    worldPoints.Add(pos);
                    lastPos = pos;
                }
            }
        }

        /// <summary>
        /// Point on the line through a and b at the given z; equal z in a and b makes t infinite or
        /// NaN, and the y and x variants below share the same rule.
        /// </summary>
        public Vector3 newPosWithZ(Vector3 a, Vector3 b, float z)
        {
            var delta = b - a;
            var t = (z - a.z) / delta.z;

            return new Vector3(a.x + delta.x * t, a.y + delta.y * t, z);
        }

        public Vector3 newPosWithY(Vector3 a, Vector3 b, float y)
        {
            var delta = b - a;
            var t = (y - a.y) / delta.y;

            return new Vector3(a.x + delta.x * t, y, a.z + delta.z * t);
        }

        public Vector3 newPosWithX(Vector3 a, Vector3 b, float x)
        {
            var delta = b - a;
            var t = (x - a.x) / delta.x;

            return new Vector3(x, a.y + delta.y * t, a.z + delta.z * t);
        }
    }
}
