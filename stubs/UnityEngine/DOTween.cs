// Stand-in for the DOTween plug-in (DG.Tweening): tweens and sequences advance on the player loop's time and finish with their callbacks.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum LoopType { Restart, Yoyo, Incremental }
    /// <summary>
    /// Only part of DOTween's Ease list is defined here; names such as the expo, elastic or bounce
    /// eases do not exist in this stub.
    /// </summary>
    public enum Ease { Unset, Linear, InSine, OutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InQuart, OutQuart, InCirc, OutCirc, InBack, OutBack }

    public abstract class Tween
    {
        internal float m_Duration, m_Delay, m_DelayDone, m_Position;
        internal int m_Loops = 1, m_CompletedLoops;
        internal LoopType m_LoopType;
        internal Ease m_Ease = Ease.OutQuad;
        internal bool m_Started, m_Complete, m_Killed, m_Nested, m_Unscaled;
        public bool isBackwards;
        public bool autoKill = true;
        public bool isPlaying { get; internal set; } = true;
        public float timeScale = 1f;
        public object target, id;
        public TweenCallback onComplete, onStart, onPlay, onUpdate, onKill, onStepComplete, onPause, onRewind;

        internal virtual void Startup() { }
        internal abstract void Apply(float pos);
        public float Duration(bool includeLoops = true) => includeLoops && m_Loops > 1 ? m_Duration * m_Loops : m_Duration;
        /// <summary>
        /// The includeLoops argument is ignored and the position across all loops is returned,
        /// whereas DOTween returns only the current loop's elapsed time when it is false.
        /// </summary>
        public float Elapsed(bool includeLoops = true) => m_Position;
        public bool IsActive() => !m_Killed;
        public bool IsPlaying() => !m_Killed && isPlaying;
        public bool IsComplete() => m_Complete;
        public int CompletedLoops() => m_CompletedLoops;

        internal void Advance(float dt)
        {
            if (m_Killed || !isPlaying || m_Complete) return;
            dt *= timeScale;
            if (m_DelayDone < m_Delay) { m_DelayDone += dt; if (m_DelayDone < m_Delay) return; dt = m_DelayDone - m_Delay; m_DelayDone = m_Delay; }
            if (!m_Started) { m_Started = true; Startup(); onStart?.Invoke(); }
            Goto(m_Position + dt);
        }
        internal void Goto(float position)
        {
            if (!m_Started) { m_Started = true; Startup(); onStart?.Invoke(); }
            m_Position = position;
            bool infinite = m_Loops < 0;
            float total = infinite ? float.MaxValue : m_Duration * m_Loops;
            if (m_Duration <= 0f || (!infinite && m_Position >= total))
            {
                m_Position = Math.Max(total, 0f);
                int lastLoop = Math.Max(m_Loops, 1) - 1;
                Apply(LoopPos(m_Duration, lastLoop));
                m_CompletedLoops = Math.Max(m_Loops, 1);
                m_Complete = true; onUpdate?.Invoke(); onStepComplete?.Invoke(); onComplete?.Invoke();
                if (autoKill && !m_Nested) DoKill(false);
                return;
            }
            int loop = (int)(m_Position / m_Duration);
            while (m_CompletedLoops < loop) { m_CompletedLoops++; onStepComplete?.Invoke(); }
            Apply(LoopPos(m_Position - loop * m_Duration, loop));
            onUpdate?.Invoke();
        }
        float LoopPos(float t, int loop) => m_LoopType == LoopType.Yoyo && loop % 2 == 1 ? m_Duration - t : t;

        internal void DoKill(bool complete)
        {
            if (m_Killed) return;
            if (complete) Complete();
            if (m_Killed) return;
            m_Killed = true; DOTween.s_Tweens.Remove(this); (this as Sequence)?.KillNested(); onKill?.Invoke();
        }
        public void Complete() { if (!m_Killed && !m_Complete && m_Loops >= 0) { isPlaying = true; m_DelayDone = m_Delay; Goto(m_Duration * Math.Max(m_Loops, 1)); } }
        public void Complete(bool withCallbacks) => Complete();
        internal void DoPause() { if (isPlaying) { isPlaying = false; onPause?.Invoke(); } }
        internal void DoPlay() { if (!isPlaying) { isPlaying = true; onPlay?.Invoke(); } }
        public void PlayForward() { isBackwards = false; DoPlay(); }
        public void Restart(bool includeDelay = true) { Rewind(includeDelay); DoPlay(); }
        public void Rewind(bool includeDelay = true)
        {
            if (m_Started) Apply(0f);
            m_Position = 0f; m_CompletedLoops = 0; m_Complete = false; if (includeDelay) m_DelayDone = 0f;
            isPlaying = false; onRewind?.Invoke();
        }
        public void Goto(float to, bool andPlay) { Goto(to); isPlaying = andPlay; }

        internal float Eased(float t) => m_Duration <= 0 ? 1f : DOTween.Evaluate(m_Ease, Mathf.Clamp01(t / m_Duration));
    }

    public class Tweener : Tween
    {
        Action m_Capture; Action<float> m_Set;
        internal Tweener(object target, float duration, Action capture, Action<float> set)
        {
            this.target = target; m_Duration = duration; m_Capture = capture; m_Set = set; DOTween.Register(this);
        }
        internal override void Startup() => m_Capture?.Invoke();
        internal override void Apply(float pos)
        {
            if (target is UnityEngine.Object o && !o) { DoKill(false); return; }
            m_Set(Eased(pos));
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween, TweenCallback cb)> m_Items = new List<(float, Tween, TweenCallback)>();
        float m_LastStart;
        internal Sequence() { m_Ease = Ease.Linear; DOTween.Register(this); }
        Sequence Add(float at, Tween t)
        {
            if (t != null) { t.m_Nested = true; DOTween.s_Tweens.Remove(t); m_Duration = Math.Max(m_Duration, at + t.m_Delay + t.Duration()); }
            return this;
        }
        public Sequence Append(Tween t) { m_LastStart = m_Duration; m_Items.Add((m_Duration, t, null)); return Add(m_LastStart, t); }
        public Sequence Join(Tween t) { m_Items.Add((m_LastStart, t, null)); return Add(m_LastStart, t); }
        public Sequence Insert(float at, Tween t) { m_Items.Add((at, t, null)); return Add(at, t); }
        public Sequence AppendInterval(float interval) { m_Duration += interval; return this; }
        public Sequence AppendCallback(TweenCallback cb) { m_Items.Add((m_Duration, null, cb)); return this; }
        float m_Last = -1f;
        internal override void Apply(float pos)
        {
            foreach (var (at, tw, cb) in m_Items.ToArray())
            {
                if (cb != null) { if (pos >= at && m_Last < at) cb(); continue; }
                if (tw.m_Killed || pos < at) continue;
                float local = pos - at - tw.m_Delay;
                if (local < 0f) continue;
                if (!tw.m_Complete) tw.Goto(Math.Min(local, tw.Duration()));
            }
            m_Last = pos;
        }
        internal override void Startup() => m_Last = -1f;
        internal void KillNested() { foreach (var i in m_Items) i.tween?.Kill(); }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> s_Tweens = new List<Tween>();
        /// <summary>
        /// Nothing here reads this flag. Tweener.Apply kills a tween whose Unity target was
        /// destroyed in every case, a check DOTween makes only in safe mode.
        /// </summary>
        public static bool useSafeMode = true;
        public static float timeScale = 1f;
        internal static void Register(Tween t) => s_Tweens.Add(t);
        public static Sequence Sequence() => new Sequence();
        /// <summary>
        /// Empty and returns void here, while DOTween's Init applies its settings and returns an
        /// IDOTweenInit for chaining.
        /// </summary>
        public static void Init() { }
        // called by the player loop once a frame
        internal static void Tick()
        {
            foreach (var t in s_Tweens.ToArray())
                if (!t.m_Killed) { try { t.Advance((t.m_Unscaled ? Time.unscaledDeltaTime : Time.deltaTime) * timeScale); } catch (Exception e) { Debug.LogException(e); } }
        }
        public static int Kill(object targetOrId, bool complete = false)
        {
            var l = s_Tweens.Where(t => Equals(t.target, targetOrId) || Equals(t.id, targetOrId)).ToArray();
            foreach (var t in l) t.Kill(complete); return l.Length;
        }
        public static int KillAll(bool complete = false) { var l = s_Tweens.ToArray(); foreach (var t in l) t.Kill(complete); s_Tweens.Clear(); return l.Length; }
        public static int Complete(object targetOrId) { var l = s_Tweens.Where(t => Equals(t.target, targetOrId) || Equals(t.id, targetOrId)).ToArray(); foreach (var t in l) t.Complete(); return l.Length; }
        public static int Pause(object targetOrId) { var l = s_Tweens.Where(t => Equals(t.target, targetOrId) || Equals(t.id, targetOrId)).ToArray(); foreach (var t in l) t.DoPause(); return l.Length; }
        public static int Play(object targetOrId) { var l = s_Tweens.Where(t => Equals(t.target, targetOrId) || Equals(t.id, targetOrId)).ToArray(); foreach (var t in l) t.DoPlay(); return l.Length; }
        public static bool IsTweening(object targetOrId) => s_Tweens.Any(t => (Equals(t.target, targetOrId) || Equals(t.id, targetOrId)) && t.IsPlaying());


        public static float Evaluate(Ease e, float t)
        {
            const float s = 1.70158f;
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
                case Ease.OutSine: return Mathf.Sin(t * Mathf.PI / 2f);
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - Mathf.Pow(-2f * t + 2f, 2f) / 2f;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1f - Mathf.Pow(1f - t, 3f);
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: return 1f - Mathf.Pow(1f - t, 4f);
                case Ease.InCirc: return 1f - Mathf.Sqrt(1f - t * t);
                case Ease.OutCirc: return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
                case Ease.InBack: return (s + 1f) * t * t * t - s * t * t;
                case Ease.OutBack: return 1f + (s + 1f) * Mathf.Pow(t - 1f, 3f) + s * Mathf.Pow(t - 1f, 2f);
                default: return 1f - (1f - t) * (1f - t); // OutQuad, DOTween's default
            }
        }
    }

    // as in DOTween, Kill is an extension method: on a null tween it does nothing
    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false) { if (t != null) t.DoKill(complete); }
    }

    public static class TweenSettingsExtensions
    {
        public static T Play<T>(this T t) where T : Tween { t.DoPlay(); return t; }
        public static T Pause<T>(this T t) where T : Tween { t.DoPause(); return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.m_Ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.m_Delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween { t.m_Loops = loops == 0 ? 1 : loops; t.m_LoopType = loopType; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKill = true) where T : Tween { t.autoKill = autoKill; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.m_Unscaled = isIndependentUpdate; return t; }
        /// <summary>
        /// Returns the tween unchanged, while DOTween treats the end value as an offset from the
        /// start value.
        /// </summary>
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween => t;
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { t.onStepComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        static Tweener V3(Component c, float d, Func<Vector3> get, Action<Vector3> set, Vector3 end) { var s = Vector3.zero; return new Tweener(c, d, () => s = get(), k => set(Vector3.LerpUnclamped(s, end, k))); }
        static Tweener F(object target, float d, Func<float> get, Action<float> set, float end) { float s = 0f; return new Tweener(target, d, () => s = get(), k => set(s + (end - s) * k)); }
        static Tweener C(object target, float d, Func<Color> get, Action<Color> set, Color end) { var s = Color.white; return new Tweener(target, d, () => s = get(), k => set(s + (end - s) * k)); }
        static Vector3 With(Vector3 v, int axis, float x) { v[axis] = x; return v; }

        /// <summary>
        /// The snapping argument is ignored by these shortcuts, while DOTween rounds the tweened
        /// values to whole numbers when it is true.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 end, float d, bool snapping = false) => V3(t, d, () => t.position, v => t.position = v, end);
        public static Tweener DOMoveY(this Transform t, float end, float d, bool snapping = false) => F(t, d, () => t.position.y, x => t.position = With(t.position, 1, x), end);
        public static Tweener DOLocalMove(this Transform t, Vector3 end, float d, bool snapping = false) => V3(t, d, () => t.localPosition, v => t.localPosition = v, end);
        public static Tweener DOLocalMoveY(this Transform t, float end, float d, bool snapping = false) => F(t, d, () => t.localPosition.y, x => t.localPosition = With(t.localPosition, 1, x), end);
        public static Tweener DOScale(this Transform t, Vector3 end, float d) => V3(t, d, () => t.localScale, v => t.localScale = v, end);
        public static Tweener DOScale(this Transform t, float end, float d) => DOScale(t, new Vector3(end, end, end), d);
        public static Tweener DORotate(this Transform t, Vector3 end, float d) => V3(t, d, () => t.eulerAngles, v => t.eulerAngles = v, end);
        public static int DOKill(this Component t, bool complete = false) => DOTween.Kill(t, complete);

        internal static Tweener ColorTo(object target, float d, Func<Color> get, Action<Color> set, Color end) => C(target, d, get, set, end);
        internal static Tweener Alpha(object target, float d, Func<Color> get, Action<Color> set, float end) =>
            F(target, d, () => get().a, a => { var c = get(); c.a = a; set(c); }, end);
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOColor(this Graphic g, Color end, float d) => ShortcutExtensions.ColorTo(g, d, () => g.color, c => g.color = c, end);
        public static Tweener DOFade(this Graphic g, float end, float d) => ShortcutExtensions.Alpha(g, d, () => g.color, c => g.color = c, end);
        public static Tweener DOColor(this Image g, Color end, float d) => DOColor((Graphic)g, end, d);
        public static Tweener DOFade(this Image g, float end, float d) => DOFade((Graphic)g, end, d);
        public static Tweener DOColor(this Text g, Color end, float d) => DOColor((Graphic)g, end, d);
        public static Tweener DOFade(this Text g, float end, float d) => DOFade((Graphic)g, end, d);
        public static Tweener DOColor(this RawImage g, Color end, float d) => DOColor((Graphic)g, end, d);
        public static Tweener DOFade(this RawImage g, float end, float d) => DOFade((Graphic)g, end, d);
        public static Tweener DOFade(this CanvasGroup g, float end, float d) { float s = 0f; return new Tweener(g, d, () => s = g.alpha, k => g.alpha = s + (end - s) * k); }
    }

    public static class DOTweenModuleSprite
    {
        public static Tweener DOColor(this SpriteRenderer r, Color end, float d) => ShortcutExtensions.ColorTo(r, d, () => r.color, c => r.color = c, end);
        public static Tweener DOFade(this SpriteRenderer r, float end, float d) => ShortcutExtensions.Alpha(r, d, () => r.color, c => r.color = c, end);
    }
}
