// Stand-in for DOTween (DG.Tweening, not here): the static entry, the settings and the shortcut
// extensions the game calls, and the Pro components DOTweenAnimation and DOTweenPath.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTween
    {
        static readonly List<Tween> s_Tweens = new List<Tween>();

        static DOTween()
        {
            PlayerLoop.s_OnUpdate += Update;
            PlayerLoop.s_OnReset += () => s_Tweens.Clear();
        }

        internal static void Add(Tween t) => s_Tweens.Add(t);
        internal static void Remove(Tween t) => s_Tweens.Remove(t);

        static void Update()
        {
            foreach (var t in s_Tweens.ToArray())
            {
                if (t.m_Killed) { s_Tweens.Remove(t); continue; }
                if (t.target is UnityEngine.Object o && o == null) { t.m_Killed = true; s_Tweens.Remove(t); continue; }
                try { t.Update(t.m_Unscaled ? Time.unscaledDeltaTime : Time.deltaTime); }
                catch (Exception e) { Debug.LogException(e); t.m_Killed = true; }
            }
        }

        public static Sequence Sequence() => new Sequence();

        static float LerpF(float a, float b, float t) => a + (b - a) * t;
        internal static Vector3 LerpV3(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
        static Vector2 LerpV2(Vector2 a, Vector2 b, float t) => a + (b - a) * t;
        internal static Color LerpC(Color a, Color b, float t) => a + (b - a) * t;

        public static TweenerCore<float> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            new TweenerCore<float>(getter, setter, endValue, duration, LerpF, (a, b) => a + b);
        public static TweenerCore<Vector3> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            new TweenerCore<Vector3>(getter, setter, endValue, duration, LerpV3, (a, b) => a + b);
        public static TweenerCore<Vector2> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration) =>
            new TweenerCore<Vector2>(getter, setter, endValue, duration, LerpV2, (a, b) => a + b);
        public static TweenerCore<Rect> To(DOGetter<Rect> getter, DOSetter<Rect> setter, Rect endValue, float duration) =>
            new TweenerCore<Rect>(getter, setter, endValue, duration,
                (a, b, t) => new Rect(LerpF(a.x, b.x, t), LerpF(a.y, b.y, t), LerpF(a.width, b.width, t), LerpF(a.height, b.height, t)),
                (a, b) => new Rect(a.x + b.x, a.y + b.y, a.width + b.width, a.height + b.height));
        public static TweenerCore<Color> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
            new TweenerCore<Color>(getter, setter, endValue, duration, LerpC, (a, b) => a + b);

        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (var t in s_Tweens.ToArray())
                if (!t.m_Killed && (Equals(t.target, targetOrId) || Equals(t.id, targetOrId))) { t.Kill(complete); n++; }
            return n;
        }
        public static int KillAll(bool complete = false)
        {
            int n = 0;
            foreach (var t in s_Tweens.ToArray()) if (!t.m_Killed) { t.Kill(complete); n++; }
            return n;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.m_Ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.m_Delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.m_Loops = loops == 0 ? 1 : loops; return t; }
        /// <summary>
        /// LoopType.Incremental is stored but plays as Restart in this stub, unlike DOTween, which
        /// adds the start-to-end difference again on each loop.
        /// </summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.m_Loops = loops == 0 ? 1 : loops; t.m_LoopType = loopType; return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.m_Relative = isRelative; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKill = true) where T : Tween { t.m_AutoKill = autoKill; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.m_Unscaled = isIndependentUpdate; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.m_OnComplete = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.m_OnUpdate = action; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.m_OnStart = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.m_OnKill = action; return t; }
        /// <summary>
        /// OnStepComplete is stored but never called in this stub, unlike DOTween, which calls it
        /// each time one loop cycle ends.
        /// </summary>
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { t.m_OnStepComplete = action; return t; }
        public static T Play<T>(this T t) where T : Tween { t.m_Playing = true; return t; }
        public static T Pause<T>(this T t) where T : Tween { t.m_Playing = false; return t; }

        public static Sequence Append(this Sequence s, Tween t) => s.Insert(s.End, t);
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) => s.Insert(atPosition, t);
        public static Sequence AppendInterval(this Sequence s, float interval) { s.InsertCallback(s.End + interval, () => { }); return s; }
        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback) => s.InsertCallback(atPosition, callback);
    }

    public static class ShortcutExtensions
    {
        static T Target<T>(T t, object target) where T : Tween { t.target = target; return t; }

        // Transform
        public static TweenerCore<Vector3> DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
            Target(DOTween.To(() => t.position, v => t.position = v, endValue, duration), t);
        /// <summary>
        /// The snapping argument is ignored in this stub on every shortcut that takes it, unlike
        /// DOTween, where true rounds the tweened values to whole numbers.
        /// </summary>
        public static TweenerCore<float> DOMoveX(this Transform t, float endValue, float duration, bool snapping = false) =>
            Target(DOTween.To(() => t.position.x, v => { var p = t.position; p.x = v; t.position = p; }, endValue, duration), t);
        public static TweenerCore<float> DOMoveY(this Transform t, float endValue, float duration, bool snapping = false) =>
            Target(DOTween.To(() => t.position.y, v => { var p = t.position; p.y = v; t.position = p; }, endValue, duration), t);
        public static TweenerCore<Vector3> DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
            Target(DOTween.To(() => t.localPosition, v => t.localPosition = v, endValue, duration), t);
        public static TweenerCore<float> DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false) =>
            Target(DOTween.To(() => t.localPosition.x, v => { var p = t.localPosition; p.x = v; t.localPosition = p; }, endValue, duration), t);
        public static TweenerCore<float> DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false) =>
            Target(DOTween.To(() => t.localPosition.y, v => { var p = t.localPosition; p.y = v; t.localPosition = p; }, endValue, duration), t);
        public static TweenerCore<Vector3> DOScale(this Transform t, Vector3 endValue, float duration) =>
            Target(DOTween.To(() => t.localScale, v => t.localScale = v, endValue, duration), t);
        public static TweenerCore<Vector3> DOScale(this Transform t, float endValue, float duration) =>
            DOScale(t, new Vector3(endValue, endValue, endValue), duration);
        public static TweenerCore<float> DOScaleX(this Transform t, float endValue, float duration) =>
            Target(DOTween.To(() => t.localScale.x, v => { var s = t.localScale; s.x = v; t.localScale = s; }, endValue, duration), t);
        public static TweenerCore<float> DOScaleY(this Transform t, float endValue, float duration) =>
            Target(DOTween.To(() => t.localScale.y, v => { var s = t.localScale; s.y = v; t.localScale = s; }, endValue, duration), t);

        /// <summary>Turns through Euler angles: the short way round for Fast, the whole way otherwise.</summary>
        static TweenerCore<Vector3> Rotate(Transform t, Func<Vector3> get, Action<Vector3> set, Vector3 endValue, float duration, RotateMode mode)
        {
            var tw = DOTween.To(() => get(), v => set(v), endValue, duration);
            tw.m_Adjust = start =>
            {
                Vector3 end = tw.m_Relative ? start + endValue : endValue;
                if (mode == RotateMode.Fast && !tw.m_Relative)
                    for (int i = 0; i < 3; i++)
                    {
                        float d = Mathf.Repeat(end[i] - start[i] + 180, 360) - 180;
                        end[i] = start[i] + d;
                    }
                return end;
            };
            return Target(tw, t);
        }
        /// <summary>
        /// Only RotateMode.Fast is handled apart here: FastBeyond360, WorldAxisAdd and LocalAxisAdd
        /// all turn the Euler angles straight to the end value, unlike DOTween, where the two
        /// AxisAdd modes add the rotation about world or local axes.
        /// </summary>
        public static TweenerCore<Vector3> DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Rotate(t, () => t.eulerAngles, v => t.eulerAngles = v, endValue, duration, mode);
        public static TweenerCore<Vector3> DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Rotate(t, () => t.localEulerAngles, v => t.localEulerAngles = v, endValue, duration, mode);

        /// <summary>Goes to the end value while hopping up the jump power the given number of times.</summary>
        static Sequence Jump(object target, Func<Vector3> get, Action<Vector3> set, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            Vector3 start = default;
            var jump = new FunctionTweener(duration, () => start = get(), (e, l) =>
            {
                var p = DOTween.LerpV3(start, endValue, e);
                p.y += jumpPower * Mathf.Abs(Mathf.Sin(l * Mathf.PI * Math.Max(numJumps, 1)));
                set(p);
            }) { m_Ease = Ease.Linear };
            var s = DOTween.Sequence();
            s.target = target;
            return s.Append(jump);
        }
        public static Sequence DOJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false) =>
            Jump(t, () => t.position, v => t.position = v, endValue, jumpPower, numJumps, duration);

        /// <summary>Random offsets that die away, ending where the shake began.</summary>
        static Tweener Shake(object target, Func<Vector3> get, Action<Vector3> set, float duration, Vector3 strength, int vibrato, bool fadeOut)
        {
            Vector3 start = default;
            Vector3 offset = default;
            int step = -1;
            var tw = new FunctionTweener(duration, () => start = get(), (e, l) =>
            {
                int s = (int)(l * Math.Max(vibrato, 1) * duration);
                if (l >= 1) { set(start); return; }
                if (s != step)
                {
                    step = s;
                    float k = fadeOut ? 1 - l : 1;
                    offset = new Vector3(UnityEngine.Random.Range(-1f, 1f) * strength.x * k, UnityEngine.Random.Range(-1f, 1f) * strength.y * k, UnityEngine.Random.Range(-1f, 1f) * strength.z * k);
                }
                set(start + offset);
            }) { m_Ease = Ease.Linear };
            return Target(tw, target);
        }
        /// <summary>
        /// The randomness argument is ignored in this stub, unlike DOTween, where it sets how far
        /// each shake's direction may vary; here each axis gets its own uniform random offset
        /// scaled by its strength.
        /// </summary>
        public static Tweener DOShakePosition(this Transform t, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true) =>
            Shake(t, () => t.position, v => t.position = v, duration, strength, vibrato, fadeOut);
        public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true) =>
            DOShakePosition(t, duration, new Vector3(strength, strength, strength), vibrato, randomness, snapping, fadeOut);

        // RectTransform
        public static TweenerCore<Vector2> DOAnchorPos(this RectTransform t, Vector2 endValue, float duration, bool snapping = false) =>
            Target(DOTween.To(() => t.anchoredPosition, v => t.anchoredPosition = v, endValue, duration), t);
        public static TweenerCore<float> DOAnchorPosX(this RectTransform t, float endValue, float duration, bool snapping = false) =>
            Target(DOTween.To(() => t.anchoredPosition.x, v => t.anchoredPosition = new Vector2(v, t.anchoredPosition.y), endValue, duration), t);
        public static TweenerCore<float> DOAnchorPosY(this RectTransform t, float endValue, float duration, bool snapping = false) =>
            Target(DOTween.To(() => t.anchoredPosition.y, v => t.anchoredPosition = new Vector2(t.anchoredPosition.x, v), endValue, duration), t);
        public static TweenerCore<Vector2> DOSizeDelta(this RectTransform t, Vector2 endValue, float duration, bool snapping = false) =>
            Target(DOTween.To(() => t.sizeDelta, v => t.sizeDelta = v, endValue, duration), t);
        /// <summary>
        /// As with DOShakePosition, randomness and snapping are ignored here.
        /// </summary>
        public static Tweener DOShakeAnchorPos(this RectTransform t, float duration, float strength = 100, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true) =>
            Shake(t, () => t.anchoredPosition, v => t.anchoredPosition = v, duration, new Vector3(strength, strength, 0), vibrato, fadeOut);
        public static Tweener DOShakeAnchorPos(this RectTransform t, float duration, Vector2 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true) =>
            Shake(t, () => t.anchoredPosition, v => t.anchoredPosition = v, duration, strength, vibrato, fadeOut);
        public static Sequence DOJumpAnchorPos(this RectTransform t, Vector2 endValue, float jumpPower, int numJumps, float duration, bool snapping = false) =>
            Jump(t, () => t.anchoredPosition, v => t.anchoredPosition = v, endValue, jumpPower, numJumps, duration);

        // Colours and fades
        static TweenerCore<Color> Colour(object target, Func<Color> get, Action<Color> set, Color endValue, float duration) =>
            Target(DOTween.To(() => get(), v => set(v), endValue, duration), target);
        static TweenerCore<float> Fade(object target, Func<Color> get, Action<Color> set, float endValue, float duration) =>
            Target(DOTween.To(() => get().a, a => { var c = get(); c.a = a; set(c); }, endValue, duration), target);
        public static TweenerCore<float> DOFade(this Graphic g, float endValue, float duration) => Fade(g, () => g.color, c => g.color = c, endValue, duration);
        public static TweenerCore<float> DOFade(this Image g, float endValue, float duration) => Fade(g, () => g.color, c => g.color = c, endValue, duration);
        public static TweenerCore<float> DOFade(this Text g, float endValue, float duration) => Fade(g, () => g.color, c => g.color = c, endValue, duration);
        public static TweenerCore<float> DOFade(this SpriteRenderer r, float endValue, float duration) => Fade(r, () => r.color, c => r.color = c, endValue, duration);
        public static TweenerCore<Color> DOColor(this Graphic g, Color endValue, float duration) => Colour(g, () => g.color, c => g.color = c, endValue, duration);
        public static TweenerCore<Color> DOColor(this Image g, Color endValue, float duration) => Colour(g, () => g.color, c => g.color = c, endValue, duration);
        public static TweenerCore<Color> DOColor(this SpriteRenderer r, Color endValue, float duration) => Colour(r, () => r.color, c => r.color = c, endValue, duration);

        /// <summary>Types the text out, one more character as the tween goes.</summary>
        public static Tweener DOText(this Text t, string endValue, float duration, bool richTextEnabled = true, ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null) =>
            Target(new FunctionTweener(duration, null, (e, l) => t.text = endValue.Substring(0, Mathf.Clamp(Mathf.RoundToInt(endValue.Length * e), 0, endValue.Length))) { m_Ease = Ease.Linear }, t);

        public static TweenerCore<float> DOHorizontalNormalizedPos(this ScrollRect s, float endValue, float duration, bool snapping = false) =>
            Target(DOTween.To(() => s.horizontalNormalizedPosition, v => s.horizontalNormalizedPosition = v, endValue, duration), s);
        public static TweenerCore<float> DOVerticalNormalizedPos(this ScrollRect s, float endValue, float duration, bool snapping = false) =>
            Target(DOTween.To(() => s.verticalNormalizedPosition, v => s.verticalNormalizedPosition = v, endValue, duration), s);

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }

    public enum ScrambleMode { None, All, Uppercase, Lowercase, Numerals, Custom }

    public enum DOTweenAnimationType { None, Move, LocalMove, Rotate, LocalRotate, Scale, Fade }

    /// <summary>DOTween Pro's inspector-set tween component: it plays its tween on its transform from Start.</summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        public DOTweenAnimationType animationType = DOTweenAnimationType.Move;
        public float duration = 1, delay;
        public Ease easeType = Ease.OutQuad;
        public int loops = 1;
        public LoopType loopType;
        public bool isRelative, autoPlay = true;
        public Vector3 endValueV3;
        public float endValueFloat;
        public Tween tween;

        void Start()
        {
            switch (animationType)
            {
                case DOTweenAnimationType.Move: tween = transform.DOMove(endValueV3, duration); break;
                case DOTweenAnimationType.LocalMove: tween = transform.DOLocalMove(endValueV3, duration); break;
                case DOTweenAnimationType.Rotate: tween = transform.DORotate(endValueV3, duration); break;
                case DOTweenAnimationType.LocalRotate: tween = transform.DOLocalRotate(endValueV3, duration); break;
                case DOTweenAnimationType.Scale: tween = transform.DOScale(endValueV3, duration); break;
                // Fade here looks only for a SpriteRenderer and makes no tween without one, unlike
                // DOTween Pro's component, which also fades UI Images, Texts and CanvasGroups.
                case DOTweenAnimationType.Fade:
                    var sr = GetComponent<SpriteRenderer>();
                    if (sr != null) tween = sr.DOFade(endValueFloat, duration);
                    break;
            }
            if (tween == null) return;
            tween.SetDelay(delay).SetEase(easeType).SetLoops(loops, loopType).SetRelative(isRelative);
            if (!autoPlay) tween.Pause();
        }
        public void DOPlay() => tween?.Play();
        public void DOPause() => tween?.Pause();
        public void DOKill() { tween?.Kill(); tween = null; }
    }

    /// <summary>DOTween Pro's path component: it moves its transform through its way points from Start.</summary>
    public class DOTweenPath : MonoBehaviour
    {
        public List<Vector3> wps = new List<Vector3>();
        public float duration = 1, delay;
        public Ease easeType = Ease.Linear;
        public int loops = 1;
        public LoopType loopType;
        public bool isLocal, autoPlay = true;
        public Tween tween;

        void Start()
        {
            if (wps.Count == 0) return;
            Vector3 start = default;
            var points = new List<Vector3>();
            // The path here runs in straight lines from the current position through the way
            // points, with each segment given an equal share of the time whatever its length,
            // unlike DOTween, which moves along a path at a speed set by its length.
            tween = new FunctionTweener(duration, () => { start = isLocal ? transform.localPosition : transform.position; points = new List<Vector3> { start }; points.AddRange(wps); }, (e, l) =>
            {
                float f = e * (points.Count - 1);
                int i = Mathf.Clamp((int)f, 0, points.Count - 2);
                var p = DOTween.LerpV3(points[i], points[i + 1], f - i);
                if (isLocal) transform.localPosition = p; else transform.position = p;
            }) { target = transform };
            tween.SetDelay(delay).SetEase(easeType).SetLoops(loops, loopType);
            if (!autoPlay) tween.Pause();
        }
        public void DOPlay() => tween?.Play();
        public void DOPause() => tween?.Pause();
        public void DOKill() { tween?.Kill(); tween = null; }
    }
}
