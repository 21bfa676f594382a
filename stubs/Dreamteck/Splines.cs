// Stands in for Dreamteck Splines (Dreamteck.Splines): a SplineComputer is a polyline through its points (local
// space of its transform, evaluated in world space); followers/positioners place their transform along it.
using System;
using UnityEngine;

// src only `using`s this namespace; a namespace needs a type to exist in the library.
namespace Dreamteck.Splines.Primitives { internal static class NamespaceAnchor { } }

namespace Dreamteck.Splines
{
    public delegate void SplineReachHandler();

    [Serializable]
    public struct SplinePoint
    {
        public Vector3 position;
        public SplinePoint(Vector3 position) { this.position = position; }
    }

    public class SplineResult
    {
        public Vector3 position;
        public Vector3 direction;
        public double percent;
        public Quaternion rotation;
    }

    public class SplineComputer : MonoBehaviour
    {
        public enum Space { World, Local }

        public SplinePoint[] points = new SplinePoint[0];

        public int pointCount => points == null ? 0 : points.Length;

        // For scene builders: the points, in this transform's local space.
        public void SetPoints(SplinePoint[] pts) => points = pts == null ? new SplinePoint[0] : (SplinePoint[])pts.Clone();

        public SplinePoint GetPoint(int index, Space getSpace = Space.World)
        {
            var p = points[index];
            if (getSpace == Space.World) p.position = transform.TransformPoint(p.position);
            return p;
        }

        // The polyline is evaluated from the transform on every call, so rebuilding and resampling have nothing to do.
        public void RebuildImmediate() { }
        public void ResampleTransform() { }

        Vector3[] WorldPoints()
        {
            var w = new Vector3[pointCount];
            for (int i = 0; i < w.Length; i++) w[i] = transform.TransformPoint(points[i].position);
            return w;
        }

        static double Length(Vector3[] w)
        {
            double l = 0;
            for (int i = 1; i < w.Length; i++) l += Vector3.Distance(w[i - 1], w[i]);
            return l;
        }

        static double Clamp01(double v) => v < 0 ? 0 : v > 1 ? 1 : v;

        // World length between two percents (either order), percents clamped to 0..1.
        public float CalculateLength(double from = 0, double to = 1) =>
            (float)(Length(WorldPoints()) * Math.Abs(Clamp01(to) - Clamp01(from)));

        // Percent is the fraction of the polyline's world length.
        public SplineResult Evaluate(double percent)
        {
            percent = Clamp01(percent);
            var w = WorldPoints();
            var r = new SplineResult { percent = percent, direction = transform.forward };
            if (w.Length == 0) r.position = transform.position;
            else if (w.Length == 1) r.position = w[0];
            else
            {
                double left = Length(w) * percent;
                int i = 1;
                for (; i < w.Length - 1; i++)
                {
                    double seg = Vector3.Distance(w[i - 1], w[i]);
                    if (left <= seg) break;
                    left -= seg;
                }
                float segLen = Vector3.Distance(w[i - 1], w[i]);
                r.position = segLen > 0 ? Vector3.LerpUnclamped(w[i - 1], w[i], (float)Math.Min(1.0, left / segLen)) : w[i];
                if (segLen > 0) r.direction = (w[i] - w[i - 1]) / segLen;
            }
            r.rotation = Quaternion.LookRotation(r.direction);
            return r;
        }

        internal double WorldLength => Length(WorldPoints());
    }

    public class SplineUser : MonoBehaviour
    {
        [SerializeField] SplineComputer _computer;
        public SplineComputer computer { get => _computer; set => _computer = value; }
        public void AddComputer(SplineComputer computer) => this.computer = computer;
    }

    public class SplineTracer : SplineUser
    {
        [SerializeField] double _percent;

        public SplineResult result =>
            computer != null ? computer.Evaluate(_percent) : new SplineResult { percent = _percent, position = transform.position, direction = transform.forward, rotation = transform.rotation };

        public double clampedPercent => _percent < 0 ? 0 : _percent > 1 ? 1 : _percent;

        // Places the transform at that percent of the computer, in world space.
        public virtual void SetPercent(double percent, bool checkTriggers = false)
        {
            _percent = percent < 0 ? 0 : percent > 1 ? 1 : percent;
            Place();
        }

        internal double percent => _percent;

        internal void Place()
        {
            if (computer == null) return;
            var r = computer.Evaluate(_percent);
            transform.position = r.position;
            transform.rotation = r.rotation;
        }
    }

    public class SplinePositioner : SplineTracer { }

    public class SplineFollower : SplineTracer
    {
        public float followSpeed;
        public bool autoFollow = true;
        public event SplineReachHandler onEndReached;
        bool endRaised;

        public void Restart(double startPosition = 0) => SetPercent(startPosition);

        public override void SetPercent(double percent, bool checkTriggers = false)
        {
            base.SetPercent(percent, checkTriggers);
            if (this.percent < 1) endRaised = false;
        }

        // Moves followSpeed world units a second along the computer; raises onEndReached once per arrival at the end.
        void Update()
        {
            if (!autoFollow || followSpeed <= 0 || computer == null) return;
            double len = computer.WorldLength;
            double p = len > 0 ? percent + followSpeed * Time.deltaTime / len : 1;
            base.SetPercent(p);
            if (p < 1) { endRaised = false; return; }
            if (endRaised) return;
            endRaised = true;
            onEndReached?.Invoke();
        }
    }

    public class MeshGenerator : SplineUser
    {
        public float size = 1;
    }

    public class PathGenerator : MeshGenerator { }
}
