// Stand-in for DOTween (DG.Tweening, not here): tweens and sequences that advance each frame on the
// stand-in clock and end on their end values, with the real curve for each Ease.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Runs each tween by its own elapsed time. Update adds frame time and waits out the delay,
    /// then Goto works out the loop and the share of it, eases that share and hands both values to
    /// the subclass's Apply. Goto fires the start, update and complete callbacks on the way and
    /// auto-kills a finished tween that has no parent. A Sequence's Apply turns its share back into
    /// seconds and drives each inserted tween through Goto, firing each inserted callback once per
    /// pass.
    /// </summary>
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce
    }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public abstract class Tween
    {
        public object target;
        public object id;
        internal float m_Duration, m_Delay, m_Elapsed;
        internal int m_Loops = 1;
        internal LoopType m_LoopType;
        internal Ease m_Ease = Ease.OutQuad;
        internal bool m_Relative, m_Playing = true, m_Started, m_Complete, m_Killed, m_AutoKill = true, m_Unscaled;
        internal Sequence m_Parent;
        internal TweenCallback m_OnComplete, m_OnUpdate, m_OnStart, m_OnKill, m_OnStepComplete;

        internal Tween() { DOTween.Add(this); }

        /// <summary>Takes the start values, when the tween first runs.</summary>
        internal virtual void Startup() { }
        /// <summary>Sets the target to the point of the tween at this eased share of the way.</summary>
        internal abstract void Apply(float eased, float linear);

        internal float Total => m_Loops < 0 ? float.PositiveInfinity : m_Duration * m_Loops;

        internal void KillTween(bool complete)
        {
            if (m_Killed) return;
            if (complete && !m_Complete && m_Loops >= 0) Goto(Total, true);
            m_Killed = true;
            m_OnKill?.Invoke();
        }
        internal void Restart() { m_Elapsed = 0; m_Complete = false; m_Playing = true; if (m_Started) Apply(0, 0); }
        internal void Rewind() { m_Elapsed = 0; m_Complete = false; m_Playing = false; if (m_Started) Apply(0, 0); }

        /// <summary>Advances the tween's own clock (its delay included).</summary>
        internal void Update(float dt)
        {
            if (m_Killed || !m_Playing || m_Complete) return;
            m_Elapsed += dt;
            if (m_Elapsed < m_Delay) return;
            Goto(m_Elapsed - m_Delay, true);
        }

        /// <summary>Moves the tween to a point on its time line (after the delay), with callbacks when asked.</summary>
        internal void Goto(float t, bool callbacks)
        {
            if (!m_Started)
            {
                m_Started = true;
                Startup();
                if (callbacks) Safe(m_OnStart);
            }
            bool done = t >= Total;
            float d = Math.Max(m_Duration, 1e-6f);
            int loop = done ? Math.Max(m_Loops - 1, 0) : (int)(t / d);
            float local = done ? 1 : (t - loop * d) / d;
            if (m_Duration <= 0) local = 1;
            if (m_LoopType == LoopType.Yoyo && loop % 2 == 1) local = 1 - local;
            Apply(EaseCurve.Evaluate(m_Ease, local), local);
            if (callbacks) Safe(m_OnUpdate);
            if (done && !m_Complete)
            {
                m_Complete = true;
                if (callbacks) Safe(m_OnComplete);
                if (m_AutoKill && m_Parent == null) KillTween(false);
            }
        }

        internal void ResetForLoop() { m_Complete = false; }

        /// <summary>As DOTween's safe mode does, a failing callback is logged and the tween goes on.</summary>
        internal static void Safe(TweenCallback callback)
        {
            try { callback?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>Waits until the tween completes or is killed.</summary>
        public YieldInstruction WaitForCompletion() => new WaitForTween(this);
        sealed class WaitForTween : YieldInstruction, System.Collections.IEnumerator
        {
            readonly Tween m_Tween;
            public WaitForTween(Tween t) { m_Tween = t; }
            public object Current => null;
            public bool MoveNext() => !m_Tween.m_Killed && !m_Tween.m_Complete;
            public void Reset() { }
        }
    }

    public abstract class Tweener : Tween { }

    /// <summary>The control calls, which, as in DOTween, do nothing on a null tween.</summary>
    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false) => t?.KillTween(complete);
        public static void Complete(this Tween t) { if (t != null && !t.m_Killed && t.m_Loops >= 0) t.Goto(t.Total, true); }
        public static void Restart(this Tween t) => t?.Restart();
        public static void Rewind(this Tween t) => t?.Rewind();
    }

    /// <summary>A tween of one value between its start and end, through a getter and a setter.</summary>
    public class TweenerCore<T> : Tweener
    {
        readonly DOGetter<T> m_Getter;
        readonly DOSetter<T> m_Setter;
        readonly Func<T, T, float, T> m_Lerp;
        readonly Func<T, T, T> m_Add;
        internal T m_Start, m_End;
        readonly T m_EndValue;
        internal Func<T, T> m_Adjust;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            m_Getter = getter; m_Setter = setter; m_EndValue = endValue; m_Duration = duration; m_Lerp = lerp; m_Add = add;
        }
        internal override void Startup()
        {
            m_Start = m_Getter();
            m_End = m_Relative && m_Add != null ? m_Add(m_Start, m_EndValue) : m_EndValue;
            if (m_Adjust != null) m_End = m_Adjust(m_Start);
        }
        internal override void Apply(float eased, float linear)
        {
            try { m_Setter(m_Lerp(m_Start, m_End, eased)); }
            catch (NullReferenceException) { KillTween(false); }
        }
    }

    /// <summary>A tween that calls a function of its share of the way (jumps, shakes, typing text).</summary>
    internal sealed class FunctionTweener : Tweener
    {
        readonly Action m_Startup;
        readonly Action<float, float> m_Apply;
        internal FunctionTweener(float duration, Action startup, Action<float, float> apply) { m_Duration = duration; m_Startup = startup; m_Apply = apply; }
        internal override void Startup() => m_Startup?.Invoke();
        internal override void Apply(float eased, float linear) => m_Apply(eased, linear);
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween, TweenCallback callback)> m_Items = new List<(float, Tween, TweenCallback)>();
        readonly HashSet<int> m_Fired = new HashSet<int>();
        float m_End;
        float m_PrevLinear;

        internal Sequence() { m_Ease = Ease.Linear; }

        internal Sequence Insert(float at, Tween t)
        {
            if (t == null) return this;
            t.m_Parent = this;
            DOTween.Remove(t);
            float total = t.m_Delay + (t.m_Loops < 0 ? t.m_Duration : t.Total);
            m_Items.Add((at, t, null));
            m_End = Math.Max(m_End, at + total);
            m_Duration = m_End;
            return this;
        }
        internal Sequence InsertCallback(float at, TweenCallback cb)
        {
            m_Items.Add((at, null, cb));
            m_End = Math.Max(m_End, at);
            m_Duration = m_End;
            return this;
        }
        internal float End => m_End;
        internal float LastStart => m_Items.Count == 0 ? 0 : m_Items.Last().at;

        internal override void Apply(float eased, float linear)
        {
            float t = linear * m_Duration;
            if (linear < m_PrevLinear - 1e-6f) { m_Fired.Clear(); foreach (var i in m_Items) i.tween?.ResetForLoop(); }
            m_PrevLinear = linear;
            for (int i = 0; i < m_Items.Count; i++)
            {
                var (at, tween, cb) = m_Items[i];
                float lt = t - at;
                if (lt < 0) continue;
                if (cb != null) { if (m_Fired.Add(i)) Safe(cb); continue; }
                if (tween.m_Killed) continue;
                lt -= tween.m_Delay;
                if (lt < 0) continue;
                tween.Goto(Math.Min(lt, tween.Total), true);
            }
        }
    }

    internal static class EaseCurve
    {
        const float Overshoot = 1.70158f;
        internal static float Evaluate(Ease ease, float t)
        {
            t = Mathf.Clamp01(t);
            const float PI = Mathf.PI;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - Mathf.Cos(t * PI / 2);
                case Ease.OutSine: return Mathf.Sin(t * PI / 2);
                case Ease.InOutSine: return -(Mathf.Cos(PI * t) - 1) / 2;
                case Ease.InQuad: return t * t;
                case Ease.Unset:
                case Ease.OutQuad: return 1 - (1 - t) * (1 - t);
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - Mathf.Pow(-2 * t + 2, 2) / 2;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1 - Mathf.Pow(1 - t, 3);
                case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - Mathf.Pow(-2 * t + 2, 3) / 2;
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: return 1 - Mathf.Pow(1 - t, 4);
                case Ease.InOutQuart: return t < 0.5f ? 8 * t * t * t * t : 1 - Mathf.Pow(-2 * t + 2, 4) / 2;
                case Ease.InQuint: return t * t * t * t * t;
                case Ease.OutQuint: return 1 - Mathf.Pow(1 - t, 5);
                case Ease.InOutQuint: return t < 0.5f ? 16 * t * t * t * t * t : 1 - Mathf.Pow(-2 * t + 2, 5) / 2;
                case Ease.InExpo: return t == 0 ? 0 : Mathf.Pow(2, 10 * t - 10);
                case Ease.OutExpo: return t == 1 ? 1 : 1 - Mathf.Pow(2, -10 * t);
                case Ease.InOutExpo: return t == 0 ? 0 : t == 1 ? 1 : t < 0.5f ? Mathf.Pow(2, 20 * t - 10) / 2 : (2 - Mathf.Pow(2, -20 * t + 10)) / 2;
                case Ease.InCirc: return 1 - Mathf.Sqrt(1 - t * t);
                case Ease.OutCirc: return Mathf.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.InOutCirc: return t < 0.5f ? (1 - Mathf.Sqrt(1 - 4 * t * t)) / 2 : (Mathf.Sqrt(1 - Mathf.Pow(-2 * t + 2, 2)) + 1) / 2;
                case Ease.InElastic: return t == 0 || t == 1 ? t : -Mathf.Pow(2, 10 * t - 10) * Mathf.Sin((t * 10 - 10.75f) * (2 * PI / 3));
                case Ease.OutElastic: return t == 0 || t == 1 ? t : Mathf.Pow(2, -10 * t) * Mathf.Sin((t * 10 - 0.75f) * (2 * PI / 3)) + 1;
                case Ease.InOutElastic:
                    return t == 0 || t == 1 ? t : t < 0.5f
                        ? -(Mathf.Pow(2, 20 * t - 10) * Mathf.Sin((20 * t - 11.125f) * (2 * PI / 4.5f))) / 2
                        : Mathf.Pow(2, -20 * t + 10) * Mathf.Sin((20 * t - 11.125f) * (2 * PI / 4.5f)) / 2 + 1;
                case Ease.InBack: return (Overshoot + 1) * t * t * t - Overshoot * t * t;
                case Ease.OutBack: return 1 + (Overshoot + 1) * Mathf.Pow(t - 1, 3) + Overshoot * Mathf.Pow(t - 1, 2);
                case Ease.InOutBack:
                    {
                        const float c2 = Overshoot * 1.525f;
                        return t < 0.5f ? Mathf.Pow(2 * t, 2) * ((c2 + 1) * 2 * t - c2) / 2 : (Mathf.Pow(2 * t - 2, 2) * ((c2 + 1) * (t * 2 - 2) + c2) + 2) / 2;
                    }
                case Ease.InBounce: return 1 - OutBounce(1 - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5f ? (1 - OutBounce(1 - 2 * t)) / 2 : (1 + OutBounce(2 * t - 1)) / 2;
                default: return t;
            }
        }
        static float OutBounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1 / d) return n * t * t;
            if (t < 2 / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5 / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d; return n * t * t + 0.984375f;
        }
    }
}
