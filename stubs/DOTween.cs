// Stand-in for DOTween (DG.Tweening): tweens advanced by PlayerLoop frames; nothing drawn.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening.Plugins.Options
{
    public struct VectorOptions { }
    public struct QuaternionOptions { }
    public struct ColorOptions { }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, OutQuad, InQuart, OutCubic, OutQuart, OutQuint }

    public enum RotateMode { Fast }

    internal static class EaseCurve
    {
        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            float u = t - 1f;
            switch (ease)
            {
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutCubic: return u * u * u + 1f;
                case Ease.OutQuart: return -(u * u * u * u - 1f);
                case Ease.OutQuint: return u * u * u * u * u + 1f;
                default: return t;
            }
        }
    }

    // Keeps the tweens that run on their own and advances them once a frame.
    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static TweenManager()
        {
            PlayerLoop.AddResetHook(Clear);
        }

        internal static void Add(Tween t)
        {
            PlayerLoop.OnFrame -= Update;
            PlayerLoop.OnFrame += Update;
            tweens.Add(t);
        }

        internal static void Remove(Tween t)
        {
            tweens.Remove(t);
        }

        static void Update(float dt)
        {
            Tween[] snapshot = tweens.ToArray();
            for (int i = 0; i < snapshot.Length; i++)
            {
                if (snapshot[i].bActive && !snapshot[i].bSequenced)
                    snapshot[i].Update(dt);
            }
            tweens.RemoveAll(t => !t.bActive || t.bSequenced);
        }

        internal static void Clear()
        {
            tweens.Clear();
        }
    }

    public abstract class Tween
    {
        internal bool bActive = true;
        internal bool bPlaying = true;
        internal bool bComplete;
        internal bool bStarted;
        internal bool bAutoKill = true;
        internal bool bSequenced;
        internal float fDuration;
        internal float fPosition;
        internal Ease ease;
        internal TweenCallback onComplete;
        internal int iRewinds;

        internal void Update(float dt)
        {
            if (!bActive || !bPlaying || bComplete)
                return;
            Goto(fPosition + dt);
        }

        internal void Goto(float pos)
        {
            int rewinds = iRewinds;
            if (pos >= fDuration - 1e-5f) pos = fDuration;
            if (pos < 0f) pos = 0f;
            if (!bStarted)
            {
                bStarted = true;
                Startup();
            }
            fPosition = pos;
            ApplyAt(pos);
            if (!bActive || rewinds != iRewinds)
                return;
            if (fPosition >= fDuration && !bComplete)
            {
                bComplete = true;
                bPlaying = false;
                if (onComplete != null)
                    onComplete();
                if (bAutoKill && bComplete && bActive && !bSequenced && rewinds == iRewinds)
                    KillInternal();
            }
        }

        internal void RewindToStart()
        {
            iRewinds++;
            bComplete = false;
            fPosition = 0f;
            RewindApply();
        }

        internal virtual void KillInternal()
        {
            bActive = false;
            bPlaying = false;
        }

        internal abstract void Startup();
        internal abstract void ApplyAt(float pos);
        internal abstract void RewindApply();
    }

    public abstract class Tweener : Tween
    {
        internal UnityEngine.Object target;

        internal Tweener()
        {
            ease = Ease.OutQuad;
        }

        internal override void ApplyAt(float pos)
        {
            if (target == null)
            {
                KillInternal();
                return;
            }
            Apply(EaseCurve.Evaluate(ease, fDuration > 0f ? pos / fDuration : 1f));
        }

        internal override void RewindApply()
        {
            if (bStarted && target != null)
                Apply(EaseCurve.Evaluate(ease, 0f));
        }

        internal abstract void Apply(float f);
    }

    public sealed class Sequence : Tween
    {
        class Item
        {
            internal float fStart;
            internal Tween tween;
            internal TweenCallback callback;
            internal bool bFired;
        }

        readonly List<Item> items = new List<Item>();
        float fLastInsert;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        void AddItem(Item item)
        {
            int index = items.Count;
            while (index > 0 && items[index - 1].fStart > item.fStart)
                index--;
            items.Insert(index, item);
        }

        void AddTween(float fat, Tween t)
        {
            t.bSequenced = true;
            t.bPlaying = true;
            TweenManager.Remove(t);
            AddItem(new Item { fStart = fat, tween = t });
            fLastInsert = fat;
            fDuration = Math.Max(fDuration, fat + t.fDuration);
        }

        public Sequence Append(Tween t)
        {
            AddTween(fDuration, t);
            return this;
        }

        public Sequence Join(Tween t)
        {
            AddTween(fLastInsert, t);
            return this;
        }

        public Sequence Insert(float atPosition, Tween t)
        {
            AddTween(atPosition, t);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            fLastInsert = fDuration;
            fDuration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            AddItem(new Item { fStart = fDuration, callback = callback });
            fLastInsert = fDuration;
            return this;
        }

        internal override void Startup()
        {
        }

        internal override void ApplyAt(float pos)
        {
            int rewinds = iRewinds;
            float ftime = pos >= fDuration ? fDuration : fDuration * EaseCurve.Evaluate(ease, pos / fDuration);
            Item[] snapshot = items.ToArray();
            for (int i = 0; i < snapshot.Length; i++)
            {
                Item item = snapshot[i];
                if (ftime < item.fStart)
                    continue;
                if (item.callback != null)
                {
                    if (item.bFired)
                        continue;
                    item.bFired = true;
                    item.callback();
                }
                else if (!item.tween.bComplete && item.tween.bActive)
                {
                    item.tween.Goto(ftime - item.fStart);
                }
                if (!bActive || rewinds != iRewinds)
                    return;
            }
        }

        internal override void RewindApply()
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                if (items[i].callback != null)
                    items[i].bFired = false;
                else
                    items[i].tween.RewindToStart();
            }
        }

        internal override void KillInternal()
        {
            base.KillInternal();
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].tween != null)
                    items[i].tween.KillInternal();
            }
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence()
        {
            Sequence s = new Sequence();
            TweenManager.Add(s);
            return s;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            t.bAutoKill = autoKillOnCompletion;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static T Pause<T>(this T t) where T : Tween
        {
            if (t.bActive)
                t.bPlaying = false;
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t.bActive && !t.bComplete)
                t.bPlaying = true;
            return t;
        }

        public static void Restart(this Tween t)
        {
            if (!t.bActive)
                return;
            t.RewindToStart();
            t.bPlaying = true;
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (!t.bActive)
                return;
            if (complete && !t.bComplete)
            {
                t.Goto(t.fDuration);
                if (!t.bActive)
                    return;
            }
            t.KillInternal();
        }

        public static bool IsPlaying(this Tween t)
        {
            return t.bActive && t.bPlaying;
        }
    }

    public static class ShortcutExtensions
    {
        static TweenerCore<Vector3, Vector3, VectorOptions> Vector3Tween(Transform target, Func<Vector3> capture, Action<TweenerCore<Vector3, Vector3, VectorOptions>, float> apply, Vector3 endValue, float duration)
        {
            TweenerCore<Vector3, Vector3, VectorOptions> t = new TweenerCore<Vector3, Vector3, VectorOptions>(target, capture, apply, endValue, duration);
            TweenManager.Add(t);
            return t;
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Vector3Tween(target, () => target.position,
                (t, f) => target.position = Vector3.Lerp(t.startValue, t.endValue, f), endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveX(this Transform target, float endValue, float duration)
        {
            return Vector3Tween(target, () => target.position, (t, f) =>
            {
                Vector3 v3 = target.position;
                v3.x = t.startValue.x + (t.endValue.x - t.startValue.x) * f;
                target.position = v3;
            }, new Vector3(endValue, 0f, 0f), duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration)
        {
            return Vector3Tween(target, () => target.position, (t, f) =>
            {
                Vector3 v3 = target.position;
                v3.y = t.startValue.y + (t.endValue.y - t.startValue.y) * f;
                target.position = v3;
            }, new Vector3(0f, endValue, 0f), duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector3Tween(target, () => target.localScale,
                (t, f) => target.localScale = Vector3.Lerp(t.startValue, t.endValue, f), endValue, duration);
        }

        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            if (numJumps < 1) numJumps = 1;
            TweenerCore<Vector3, Vector3, VectorOptions> jump = new TweenerCore<Vector3, Vector3, VectorOptions>(target, () => target.position, (t, f) =>
            {
                Vector3 v3 = Vector3.Lerp(t.startValue, t.endValue, f);
                float fjump = f * numJumps;
                fjump -= (float)Math.Floor(fjump);
                v3.y += jumpPower * 4f * fjump * (1f - fjump);
                target.position = v3;
            }, endValue, duration);
            jump.ease = Ease.Linear;
            return DOTween.Sequence().Append(jump);
        }

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            TweenerCore<Quaternion, Vector3, QuaternionOptions> tw = new TweenerCore<Quaternion, Vector3, QuaternionOptions>(target, () => target.eulerAngles, (t, f) =>
            {
                Vector3 v3 = new Vector3(
                    t.startValue.x + ShortAngle(t.startValue.x, t.endValue.x) * f,
                    t.startValue.y + ShortAngle(t.startValue.y, t.endValue.y) * f,
                    t.startValue.z + ShortAngle(t.startValue.z, t.endValue.z) * f);
                target.rotation = Quaternion.Euler(v3.x, v3.y, v3.z);
            }, endValue, duration);
            TweenManager.Add(tw);
            return tw;
        }

        static float ShortAngle(float from, float to)
        {
            float delta = (to - from) % 360f;
            if (delta > 180f) delta -= 360f;
            if (delta < -180f) delta += 360f;
            return delta;
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Image target, float endValue, float duration)
        {
            TweenerCore<Color, Color, ColorOptions> tw = new TweenerCore<Color, Color, ColorOptions>(target, () => target.color, (t, f) =>
            {
                Color clr = target.color;
                clr.a = t.startValue.a + (t.endValue.a - t.startValue.a) * f;
                target.color = clr;
            }, new Color(0f, 0f, 0f, endValue), duration);
            TweenManager.Add(tw);
            return tw;
        }
    }

    // Scene component: a scale tween from zero to the object's scale, played by the calls below.
    public class DOTweenAnimation : MonoBehaviour
    {
        public float duration = 1f;
        public Ease easeType = Ease.OutQuad;

        TweenerCore<Vector3, Vector3, VectorOptions> tween;

        void CreateTween()
        {
            if (tween != null && tween.bActive)
                return;
            Vector3 v3Scale = transform.localScale;
            tween = transform.DOScale(v3Scale, duration).SetEase(easeType).SetAutoKill(false).Pause();
            tween.ChangeValues(Vector3.zero, v3Scale);
        }

        public void DOPlay()
        {
            CreateTween();
            tween.Play();
        }

        /// <summary>
        /// This stub never reads fromHere and always rewinds the scale to zero and replays. In
        /// DOTween's DOTweenAnimation, passing true re-evaluates the start and end values from the
        /// current position.
        /// </summary>
        public void DORestart(bool fromHere = false)
        {
            CreateTween();
            tween.Restart();
        }

        public void DORewind()
        {
            CreateTween();
            tween.RewindToStart();
            tween.bPlaying = false;
        }
    }
}

namespace DG.Tweening.Core
{
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        internal T2 startValue;
        internal T2 endValue;
        readonly Func<T2> capture;
        readonly Action<TweenerCore<T1, T2, TPlugOptions>, float> apply;

        internal TweenerCore(UnityEngine.Object target, Func<T2> capture, Action<TweenerCore<T1, T2, TPlugOptions>, float> apply, T2 endValue, float duration)
        {
            this.target = target;
            this.capture = capture;
            this.apply = apply;
            this.endValue = endValue;
            fDuration = duration;
        }

        internal override void Startup()
        {
            startValue = capture();
        }

        internal override void Apply(float f)
        {
            apply(this, f);
        }

        public Tweener ChangeValues(T2 newStartValue, T2 newEndValue, float newDuration = -1)
        {
            startValue = newStartValue;
            endValue = newEndValue;
            if (newDuration > 0f)
                fDuration = newDuration;
            bStarted = true;
            iRewinds++;
            bComplete = false;
            fPosition = 0f;
            return this;
        }
    }
}
