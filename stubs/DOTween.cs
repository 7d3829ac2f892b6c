// Stand-in for DOTween (DG.Tweening): DOMove, DOJump and OnComplete on a transform, run by the
// engine stand-in's frame loop in scaled time. Not the real library.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        private static readonly List<Tween> running = new List<Tween>();

        private readonly Transform target;
        private readonly Vector3 from;
        private readonly Vector3 to;
        private readonly float duration;
        private readonly float jumpPower;
        private readonly int jumps;
        private float elapsed;
        private TweenCallback onComplete;

        internal Tween(Transform target, Vector3 to, float duration, float jumpPower = 0.0f, int jumps = 0)
        {
            this.target = target;
            from = target.position;
            this.to = to;
            this.duration = duration;
            this.jumpPower = jumpPower;
            this.jumps = jumps;
            running.Add(this);
        }

        public Tween OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        internal static void StepAll(float deltaTime)
        {
            foreach (var tween in running.ToList())
            {
                tween.Step(deltaTime);
            }
        }

        private void Step(float deltaTime)
        {
            // A tween whose target was destroyed is dropped without completing.
            if (target == null)
            {
                running.Remove(this);
                return;
            }
            elapsed += deltaTime;
            var done = duration <= 0 ? 1.0f : Mathf.Clamp01(elapsed / duration);
            var arc = System.Math.Abs(Mathf.Sin(Mathf.PI * jumps * done)) * jumpPower;
            target.position = Vector3.Lerp(from, to, done) + Vector3.up * arc;
            if (done >= 1.0f)
            {
                running.Remove(this);
                onComplete?.Invoke();
            }
        }
    }

    public static class TransformTweens
    {
        public static Tween DOMove(this Transform target, Vector3 endValue, float duration) => new Tween(target, endValue, duration);

        /// <summary>
        /// Moves to endValue over duration, arcing up by jumpPower on each of the jumps.
        /// </summary>
        public static Tween DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration) =>
            new Tween(target, endValue, duration, jumpPower, numJumps);
    }
}
