// Stand-in for DOTween (with its UI module): tweens and sequences that advance with the player loop.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Only five eases exist in this stub, while DOTween defines many more.
    /// </summary>
    public enum Ease { Linear, InOutSine, OutQuad, InBack, OutBack }
    public enum LoopType { Restart, Yoyo }

    public abstract class Tween
    {
        internal object m_Target;
        internal float m_Duration, m_Time;
        internal int m_Loops = 1, m_Loop;
        internal LoopType m_LoopType;
        internal Ease m_Ease = Ease.OutQuad;
        internal Action m_OnComplete;
        internal GameObject m_Link;
        internal bool m_Killed, m_Started, m_Nested;
        public void Kill(bool complete = false)
        {
            // Kill with complete here jumps to the end without calling OnComplete, unlike DOTween,
            // where a completing kill fires it.
            if (complete && !m_Killed) Goto(m_Duration, true);
            m_Killed = true;
        }

        internal virtual void Begin() { }
        internal abstract void Goto(float time, bool forward);

        internal static float Evaluate(Ease ease, float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InOutSine: return -((float)Math.Cos(Math.PI * t) - 1) / 2;
                case Ease.InBack: return (s + 1) * t * t * t - s * t * t;
                case Ease.OutBack: return 1 + (s + 1) * (float)Math.Pow(t - 1, 3) + s * (float)Math.Pow(t - 1, 2);
                default: return 1 - (1 - t) * (1 - t);
            }
        }

        /// <summary>Advances by dt; returns false once the tween has finished or was killed.</summary>
        internal bool Advance(float dt)
        {
            if (m_Killed) return false;
            if (m_Target is UnityEngine.Object o && o == null || m_Link is not null && m_Link == null) { m_Killed = true; return false; }
            if (!m_Started) { m_Started = true; Begin(); }
            m_Time += dt;
            while (m_Time >= m_Duration)
            {
                bool forward = m_LoopType != LoopType.Yoyo || m_Loop % 2 == 0;
                Goto(forward ? m_Duration : 0, forward);
                m_Loop++;
                if (m_Loops >= 0 && m_Loop >= m_Loops)
                {
                    m_Killed = true;
                    try { m_OnComplete?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
                    return false;
                }
                m_Time -= m_Duration;
                if (m_Duration <= 0) return true;
                if (m_LoopType == LoopType.Restart) Goto(0, true);
            }
            bool fwd = m_LoopType != LoopType.Yoyo || m_Loop % 2 == 0;
            Goto(fwd ? m_Time : m_Duration - m_Time, fwd);
            return true;
        }
    }

    public class Tweener : Tween
    {
        readonly Func<object> m_Get;
        readonly Action<object> m_Set;
        object m_Start;
        readonly Func<object, float, object> m_Blend;

        internal Tweener(object target, Func<object> get, Action<object> set, Func<object, float, object> blend, float duration)
        {
            m_Target = target;
            m_Get = get;
            m_Set = set;
            m_Blend = blend;
            m_Duration = duration;
            DOTween.Add(this);
        }

        internal override void Begin() => m_Start = m_Get();
        internal override void Goto(float time, bool forward)
        {
            if (m_Start == null) Begin();
            float t = m_Duration <= 0 ? 1 : Evaluate(m_Ease, Math.Clamp(time / m_Duration, 0, 1));
            m_Set(m_Blend(m_Start, t));
        }
    }

    public class Sequence : Tween
    {
        readonly List<(float at, Tween tween, Action callback)> m_Items = new List<(float, Tween, Action)>();
        float m_Position = -1;

        internal Sequence() { m_Ease = Ease.Linear; DOTween.Add(this); }

        public Sequence Append(Tween t) { return Insert(m_Duration, t); }
        public Sequence Insert(float atPosition, Tween t)
        {
            t.m_Nested = true;
            m_Items.Add((atPosition, t, null));
            m_Duration = Math.Max(m_Duration, atPosition + t.m_Duration * Math.Max(t.m_Loops, 1));
            return this;
        }
        public Sequence AppendInterval(float interval) { m_Duration += interval; return this; }
        public Sequence AppendCallback(TweenCallback callback)
        {
            m_Items.Add((m_Duration, null, () => callback()));
            return this;
        }

        internal override void Goto(float time, bool forward)
        {
            if (time < m_Position) m_Position = -1;
            foreach (var item in m_Items)
            {
                if (item.callback != null)
                {
                    if (item.at > m_Position && item.at <= time || (item.at == 0 && m_Position < 0))
                        try { item.callback(); } catch (Exception e) { Debug.LogException(e); }
                }
                else if (time >= item.at)
                {
                    if (!item.tween.m_Started) { item.tween.m_Started = true; item.tween.Begin(); }
                    // A nested tween here plays only its first loop and never calls its own
                    // OnComplete, though Insert reserves time for all its loops; DOTween plays
                    // every loop of a nested tween and fires its callbacks.
                    item.tween.Goto(Math.Min(time - item.at, item.tween.m_Duration), true);
                }
            }
            m_Position = time;
        }
    }

    public delegate void TweenCallback();

    public static class DOTween
    {
        static readonly List<Tween> s_Tweens = new List<Tween>();
        static DOTween() => Engine.s_OnFrame += Update;

        public static Sequence Sequence() => new Sequence();
        internal static void Add(Tween t) => s_Tweens.Add(t);
        public static int Kill(object target, bool complete = false)
        {
            int n = 0;
            foreach (Tween t in s_Tweens.Where(t => t.m_Target == target && !t.m_Killed).ToList()) { t.Kill(complete); n++; }
            return n;
        }

        static void Update(float dt)
        {
            foreach (Tween t in s_Tweens.ToList())
                if (t.m_Nested || !t.Advance(dt))
                    if (t.m_Killed || t.m_Nested) s_Tweens.Remove(t);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.m_Ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.m_Loops = loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.m_Loops = loops; t.m_LoopType = loopType; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.m_OnComplete = () => action(); return t; }
        public static T SetLink<T>(this T t, GameObject gameObject) where T : Tween { t.m_Link = gameObject; return t; }
    }

    public static class ShortcutExtensions
    {
        static Tweener Make(object target, Func<object> get, Action<object> set, Func<object, float, object> blend, float duration)
        {
            Tweener t = new Tweener(target, get, set, blend, duration);
            if (duration <= 0) { t.m_Started = true; t.Begin(); t.Goto(0, true); }
            return t;
        }
        static Func<object, float, object> V3(Vector3 end) => (s, k) => Vector3.LerpUnclamped((Vector3)s, end, k);
        static Func<object, float, object> Col(Color end) => (s, k) => Color.LerpUnclamped((Color)s, end, k);

        public static Tweener DOScale(this Transform t, Vector3 end, float duration) => Make(t, () => t.localScale, v => t.localScale = (Vector3)v, V3(end), duration);
        public static Tweener DOScale(this Transform t, float end, float duration) => t.DOScale(new Vector3(end, end, end), duration);
        /// <summary>
        /// The snapping argument is ignored in this stub, unlike DOTween, which rounds the tweened
        /// values to whole numbers when it is true.
        /// </summary>
        public static Tweener DOLocalMove(this Transform t, Vector3 end, float duration, bool snapping = false) => Make(t, () => t.localPosition, v => t.localPosition = (Vector3)v, V3(end), duration);
        /// <summary>
        /// Snapping is ignored here as well.
        /// </summary>
        public static Tweener DOAnchorPosY(this RectTransform t, float end, float duration, bool snapping = false) =>
            Make(t, () => t.anchoredPosition.y, v => t.anchoredPosition = new Vector2(t.anchoredPosition.x, (float)v), (s, k) => (float)s + (end - (float)s) * k, duration);
        public static Tweener DOColor(this Graphic g, Color end, float duration) => Make(g, () => g.color, v => g.color = (Color)v, Col(end), duration);
        public static Tweener DOFade(this Graphic g, float end, float duration) =>
            Make(g, () => g.color.a, v => g.color = new Color(g.color.r, g.color.g, g.color.b, (float)v), (s, k) => (float)s + (end - (float)s) * k, duration);
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback) => DOTween.Sequence().AppendInterval(delay).OnComplete(callback);
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(Image target, float endValue, float duration) => target.DOFade(endValue, duration);
    }
}
