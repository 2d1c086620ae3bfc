// Replacement of the Tween asset (DigitalRuby.Tween), written from its callers: a float tween that
// runs for a duration of frame time under a key, calling progress each frame and completion at
// the end. It advances through a MonoBehaviour of its own in the player loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRuby.Tween
{
    public enum TweenStopBehavior { DoNotModify }

    public static class TweenScaleFunctions
    {
        public static readonly Func<float, float> QuadraticEaseOut = t => -t * (t - 2);
        public static readonly Func<float, float> SineEaseOut = t => Mathf.Sin(t * Mathf.PI / 2);
    }

    public sealed class FloatTween
    {
        internal object key;
        internal float duration, elapsed;
        internal Func<float, float> scale;
        internal Action<FloatTween> progress, completion;
        public float CurrentProgress { get; private set; }

        // Returns true once the tween has ended.
        internal bool Step(float deltaTime)
        {
            elapsed += deltaTime;
            bool end = elapsed >= duration;
            CurrentProgress = end ? 1f : scale(elapsed / duration);
            progress?.Invoke(this);
            if (end) completion?.Invoke(this);
            return end;
        }
    }

    public static class TweenFactory
    {
        private sealed class Runner : MonoBehaviour
        {
            internal readonly List<FloatTween> tweens = new List<FloatTween>();
            private void Update()
            {
                foreach (FloatTween t in tweens.ToArray())
                    if (tweens.Contains(t) && t.Step(Time.deltaTime)) tweens.Remove(t);
            }
        }

        private static Runner runner;

        private static Runner Live
        {
            get { return runner != null ? runner : (runner = new GameObject("TweenFactory").AddComponent<Runner>()); }
        }

        /// <summary>A new tween under the key of a running one replaces it.</summary>
        public static FloatTween Tween(object key, float start, float end, float duration, Func<float, float> scale,
            Action<FloatTween> progress, Action<FloatTween> completion)
        {
            RemoveTweenKey(key, TweenStopBehavior.DoNotModify);
            var tween = new FloatTween { key = key, duration = duration, scale = scale, progress = progress, completion = completion };
            Live.tweens.Add(tween);
            return tween;
        }

        /// <summary>Stops the tween of that key where it is, with no further call.</summary>
        public static void RemoveTweenKey(object key, TweenStopBehavior stopBehavior)
        {
            Live.tweens.RemoveAll(t => Equals(t.key, key));
        }
    }
}
