// Stand-in for the DOTween plugin, written for this project: only the tweens, options and eases the game scripts use.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        InSine,
        OutQuad,
        OutCubic,
        OutQuart,
        OutQuint,
        OutCirc
    }

    public enum PathType
    {
        Linear,
        CatmullRom
    }

    /// <summary>
    /// Owns the static list of running tweens and advances them once per frame through a
    /// DOTweenComponent on its own "[DOTween]" GameObject, created with the first tween (and again
    /// after a scene load destroyed it).
    /// </summary>
    public static class DOTween
    {
        private static readonly List<Tween> running = new List<Tween>();
        private static DOTweenComponent runner;

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        internal static void Add(Tween tween)
        {
            if (runner == null)
            {
                runner = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
            }
            running.Add(tween);
        }

        internal static void Remove(Tween tween)
        {
            running.Remove(tween);
        }

        internal static void Update(float deltaTime)
        {
            foreach (var tween in running.ToArray())
            {
                // A tween starts on the first update after the frame it was created in, so where it
                // starts does not depend on the order in which objects are updated.
                if (!tween.killed && tween.createdFrame == Time.frameCount)
                {
                    continue;
                }
                float leftover;
                if (!tween.Step(deltaTime, out leftover))
                {
                    running.Remove(tween);
                }
            }
        }

        internal static void RunnerDestroyed(DOTweenComponent component)
        {
            // Only a scene load or a reset destroys the runner, and that destroys every target too.
            if (component == runner)
            {
                runner = null;
                running.Clear();
            }
        }

        internal static float Evaluate(Ease ease, float t)
        {
            var u = 1f - t;
            switch (ease)
            {
                case Ease.InSine: return 1f - MathF.Cos(t * MathF.PI / 2f);
                case Ease.OutQuad: return 1f - u * u;
                case Ease.OutCubic: return 1f - u * u * u;
                case Ease.OutQuart: return 1f - u * u * u * u;
                case Ease.OutQuint: return 1f - u * u * u * u * u;
                case Ease.OutCirc: return MathF.Sqrt(1f - u * u);
                default: return t;
            }
        }
    }

    /// <summary>Runs the tweens; created by DOTween itself.</summary>
    public sealed class DOTweenComponent : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Update(Time.deltaTime);
        }

        private void OnDestroy()
        {
            DOTween.RunnerDestroyed(this);
        }
    }

    public abstract class Tween
    {
        internal bool killed;
        internal bool completed;
        internal int createdFrame;

        internal Tween()
        {
            createdFrame = Time.frameCount;
            DOTween.Add(this);
        }

        public void Kill()
        {
            killed = true;
        }

        /// <summary>
        /// Advances by deltaTime. Returns true while still playing; false once completed (leftover is
        /// the time not used) or killed.
        /// </summary>
        internal abstract bool Step(float deltaTime, out float leftover);
    }

    /// <summary>A tween of one target's transform from the value it has when the tween starts.</summary>
    public abstract class Tweener : Tween
    {
        internal readonly Transform target;
        internal readonly float duration;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        private bool started;
        private float elapsed;
        private int loopsDone;

        internal Tweener(Transform target, float duration)
        {
            this.target = target;
            this.duration = duration;
        }

        protected abstract void Begin();

        protected abstract void Apply(float t);

        internal override bool Step(float deltaTime, out float leftover)
        {
            leftover = 0f;
            if (killed || completed)
            {
                return false;
            }
            if (target == null)
            {
                killed = true;
                return false;
            }
            if (!started)
            {
                started = true;
                Begin();
            }
            elapsed += deltaTime;
            while (elapsed >= duration)
            {
                // Loops restart from the start value; a loop count below 0 repeats for ever.
                if (duration <= 0f || (loops >= 0 && loopsDone + 1 >= loops))
                {
                    leftover = Math.Max(0f, elapsed - duration);
                    completed = true;
                    Apply(1f);
                    return false;
                }
                elapsed -= duration;
                loopsDone++;
            }
            Apply(DOTween.Evaluate(ease, elapsed / duration));
            return true;
        }
    }

    internal sealed class MoveTweener : Tweener
    {
        private readonly Vector3 endValue;
        private Vector3 startValue;

        internal MoveTweener(Transform target, Vector3 endValue, float duration) : base(target, duration)
        {
            this.endValue = endValue;
        }

        protected override void Begin()
        {
            startValue = target.position;
        }

        protected override void Apply(float t)
        {
            target.position = startValue + (endValue - startValue) * t;
        }
    }

    /// <summary>
    /// Moves the target from where it is when the tween starts through the given points, at constant
    /// speed along the curve.
    /// </summary>
    public sealed class PathTweener : Tweener
    {
        private const int CatmullRomSamples = 24;
        private readonly Vector3[] waypoints;
        private readonly PathType pathType;
        internal bool closePath;
        internal bool lookAt;
        internal float lookAhead;
        private Vector3[] nodes;
        private float[] sampleU;
        private float[] sampleLength;

        internal PathTweener(Transform target, Vector3[] path, float duration, PathType pathType) : base(target, duration)
        {
            waypoints = (Vector3[])path.Clone();
            this.pathType = pathType;
        }

        protected override void Begin()
        {
            var list = new List<Vector3> { target.position };
            foreach (var point in waypoints)
            {
                list.Add(point);
            }
            if (closePath)
            {
                list.Add(target.position);
            }
            // Repeated points (e.g. a first waypoint where the target already is) are dropped.
            var distinct = new List<Vector3> { list[0] };
            for (var i = 1; i < list.Count; i++)
            {
                if ((list[i] - distinct[distinct.Count - 1]).magnitude > 1e-5f)
                {
                    distinct.Add(list[i]);
                }
            }
            nodes = distinct.ToArray();

            // Table of curve parameter u (segment index + fraction) against length travelled.
            var perSegment = pathType == PathType.CatmullRom ? CatmullRomSamples : 1;
            var count = (nodes.Length - 1) * perSegment + 1;
            sampleU = new float[count];
            sampleLength = new float[count];
            var previous = nodes[0];
            for (var i = 1; i < count; i++)
            {
                sampleU[i] = (float)i / perSegment;
                var point = PointAt(sampleU[i]);
                sampleLength[i] = sampleLength[i - 1] + (point - previous).magnitude;
                previous = point;
            }
        }

        protected override void Apply(float t)
        {
            var position = Evaluate(t);
            target.position = position;
            if (!lookAt)
            {
                return;
            }
            var direction = t + lookAhead <= 1f || closePath
                ? Evaluate((t + lookAhead) % 1f) - position
                : position - Evaluate(t - lookAhead);
            if (direction.magnitude < 1e-6f)
            {
                return;
            }
            var up = Math.Abs(Vector3.Dot(direction.normalized, Vector3.up)) > 0.999f ? Vector3.back : Vector3.up;
            target.LookAt(position + direction, up);
        }

        private Vector3 Evaluate(float t)
        {
            var total = sampleLength[sampleLength.Length - 1];
            if (sampleLength.Length < 2 || total <= 0f)
            {
                return nodes[0];
            }
            var distance = Math.Clamp(t, 0f, 1f) * total;
            var i = Array.BinarySearch(sampleLength, distance);
            if (i >= 0)
            {
                return PointAt(sampleU[i]);
            }
            i = ~i;
            var span = sampleLength[i] - sampleLength[i - 1];
            var fraction = span > 0f ? (distance - sampleLength[i - 1]) / span : 0f;
            return PointAt(sampleU[i - 1] + (sampleU[i] - sampleU[i - 1]) * fraction);
        }

        private Vector3 PointAt(float u)
        {
            var segment = Math.Min((int)u, nodes.Length - 2);
            var s = u - segment;
            var p1 = nodes[segment];
            var p2 = nodes[segment + 1];
            if (pathType == PathType.Linear)
            {
                return p1 + (p2 - p1) * s;
            }
            var p0 = Node(segment - 1);
            var p3 = Node(segment + 2);
            var s2 = s * s;
            var s3 = s2 * s;
            return (p1 * 2f + (p2 - p0) * s + (p0 * 2f - p1 * 5f + p2 * 4f - p3) * s2 + (p1 * 3f - p0 - p2 * 3f + p3) * s3) * 0.5f;
        }

        private Vector3 Node(int i)
        {
            var last = nodes.Length - 1;
            var closed = closePath && last >= 2 && (nodes[0] - nodes[last]).magnitude <= 1e-5f;
            if (i < 0)
            {
                return closed ? nodes[last - 1] : nodes[0] * 2f - nodes[1];
            }
            if (i > last)
            {
                return closed ? nodes[1] : nodes[last] * 2f - nodes[last - 1];
            }
            return nodes[i];
        }
    }

    /// <summary>Plays its appended tweens one after another.</summary>
    public sealed class Sequence : Tween
    {
        private readonly List<Tween> tweens = new List<Tween>();
        private int current;

        internal Sequence()
        {
        }

        public Sequence Append(Tween tween)
        {
            DOTween.Remove(tween);
            tweens.Add(tween);
            return this;
        }

        internal override bool Step(float deltaTime, out float leftover)
        {
            leftover = 0f;
            while (!killed && !completed && current < tweens.Count)
            {
                var tween = tweens[current];
                if (tween.Step(deltaTime, out leftover))
                {
                    return true;
                }
                if (!tween.completed)
                {
                    // Killed, or its target was destroyed: the whole sequence stops.
                    killed = true;
                    break;
                }
                deltaTime = leftover;
                current++;
            }
            if (killed)
            {
                foreach (var tween in tweens)
                {
                    tween.Kill();
                }
                return false;
            }
            completed = true;
            leftover = deltaTime;
            return false;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return new MoveTweener(target, endValue, duration);
        }

        public static PathTweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear)
        {
            return new PathTweener(target, path, duration, pathType);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tweener
        {
            t.ease = ease;
            return t;
        }

        /// <summary>Restart loops; -1 loops for ever.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tweener
        {
            t.loops = loops;
            return t;
        }

        /// <summary>closePath: the path goes back to where it started.</summary>
        public static PathTweener SetOptions(this PathTweener t, bool closePath)
        {
            t.closePath = closePath;
            return t;
        }

        /// <summary>Turns the target to face the point lookAhead (a fraction of the path) further on.</summary>
        public static PathTweener SetLookAt(this PathTweener t, float lookAhead)
        {
            t.lookAt = true;
            t.lookAhead = lookAhead;
            return t;
        }
    }
}
