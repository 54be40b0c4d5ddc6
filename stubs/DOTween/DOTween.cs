// Stand-in for DOTween (DG.Tweening): the shortcuts the game calls, run by a hidden DontDestroyOnLoad runner on unscaled time.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    /// <summary>
    /// This stub has only these eases, far fewer than DOTween.
    /// </summary>
    public enum Ease { OutQuad, Linear, InSine, InCubic, InOutCubic, InCirc, InExpo, InOutExpo }
    public enum ScrambleMode { None, Numerals }
    public delegate void TweenCallback();

    public class Tween
    {
        internal Object target;
        internal float duration, delay, elapsed;
        internal Ease ease;
        internal Action startup;
        internal Action<float> apply;
        internal TweenCallback onComplete;
        internal bool started, paused, killed;

        public void Pause() { paused = true; }
        public void Play() { paused = false; }

        public void Kill(bool complete = false)
        {
            if (killed) return;
            killed = true;
            if (complete) Finish();
        }

        internal void Step(float dt)
        {
            if (killed || paused) return;
            if ((object)target != null && target == null) { killed = true; return; }
            if (delay > 0) { delay -= dt; if (delay > 0) return; dt = -delay; delay = 0; }
            if (!started) { started = true; startup?.Invoke(); }
            elapsed += dt;
            if (elapsed < duration) { apply?.Invoke(Evaluate(ease, elapsed / duration)); return; }
            killed = true;
            Finish();
        }

        void Finish()
        {
            if (!started) { started = true; startup?.Invoke(); }
            apply?.Invoke(1f);
            onComplete?.Invoke();
        }

        static float Evaluate(Ease e, float t)
        {
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
                case Ease.InCubic: return t * t * t;
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 3f) / 2f;
                case Ease.InCirc: return 1f - Mathf.Sqrt(1f - t * t);
                case Ease.InExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * t - 10f);
                case Ease.InOutExpo: return t <= 0f ? 0f : t < 0.5f ? Mathf.Pow(2f, 20f * t - 10f) / 2f : (2f - Mathf.Pow(2f, -20f * t + 10f)) / 2f;
                default: return t * (2f - t);
            }
        }
    }

    public class Tweener : Tween { }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    // The hidden object whose Update advances every tween; made again when it was destroyed (e.g. by Engine.Reset).
    class DOTweenComponent : MonoBehaviour
    {
        internal static DOTweenComponent instance;
        internal readonly List<Tween> tweens = new List<Tween>();

        internal static DOTweenComponent Get()
        {
            if (instance == null)
            {
                var go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                instance = go.AddComponent<DOTweenComponent>();
            }
            return instance;
        }

        void Update()
        {
            // Every tween here runs on unscaled time, unlike DOTween, whose tweens follow
            // Time.timeScale unless set to be independent of it.
            float dt = Time.unscaledDeltaTime;
            for (int i = 0, n = tweens.Count; i < n; i++) tweens[i].Step(dt);
            tweens.RemoveAll(t => t.killed);
        }
    }

    public static class DOTween
    {
        public static void Init() { DOTweenComponent.Get(); }

        public static int Kill(object target, bool complete = false) { return ForTarget(target, t => t.Kill(complete)); }

        internal static int ForTarget(object target, Action<Tween> action)
        {
            var runner = DOTweenComponent.instance;
            if (runner == null || target == null) return 0;
            var go = target as GameObject;
            var hits = runner.tweens.FindAll(t => !t.killed && (ReferenceEquals(t.target, target) || go != null && t.target is Component c && ReferenceEquals(c.gameObject, go)));
            hits.ForEach(action);
            return hits.Count;
        }

        internal static Tweener Add(Object target, float duration, Action startup, Action<float> apply)
        {
            var t = new Tweener { target = target, duration = duration, startup = startup, apply = apply };
            DOTweenComponent.Get().tweens.Add(t);
            return t;
        }

        internal static Tweener To<T>(Object target, float duration, Func<T> get, Action<T> set, T end, Func<T, T, float, T> lerp)
        {
            T start = default(T);
            return Add(target, duration, () => start = get(), p => set(p >= 1f ? end : lerp(start, end, p)));
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback)
        {
            return DOTween.Add(null, delay, null, null).OnComplete(callback);
        }
    }

    public static class ShortcutExtensions
    {
        static readonly System.Random scrambler = new System.Random();

        static float F(float a, float b, float p) { return a + (b - a) * p; }
        static Vector3 V(Vector3 a, Vector3 b, float p) { return a + (b - a) * p; }
        static Vector2 V2(Vector2 a, Vector2 b, float p) { return a + (b - a) * p; }
        static Color C(Color a, Color b, float p) { return new Color(F(a.r, b.r, p), F(a.g, b.g, p), F(a.b, b.b, p), F(a.a, b.a, p)); }
        static Color Alpha(Color c, float a) { c.a = a; return c; }

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) { return DOTween.To(t, duration, () => t.position, v => t.position = v, endValue, V); }
        public static Tweener DOMoveX(this Transform t, float endValue, float duration) { return DOTween.To(t, duration, () => t.position.x, x => t.position = new Vector3(x, t.position.y, t.position.z), endValue, F); }
        public static Tweener DOMoveY(this Transform t, float endValue, float duration) { return DOTween.To(t, duration, () => t.position.y, y => t.position = new Vector3(t.position.x, y, t.position.z), endValue, F); }
        /// <summary>
        /// snapping is ignored in this stub, here and in DOLocalMoveY, whereas DOTween rounds the
        /// values to whole numbers when it is true.
        /// </summary>
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) { return DOTween.To(t, duration, () => t.localPosition, v => t.localPosition = v, endValue, V); }
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false) { return DOTween.To(t, duration, () => t.localPosition.y, y => t.localPosition = new Vector3(t.localPosition.x, y, t.localPosition.z), endValue, F); }
        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) { return DOTween.To(t, duration, () => t.localScale, v => t.localScale = v, endValue, V); }
        public static Tweener DOScale(this Transform t, float endValue, float duration) { return t.DOScale(new Vector3(endValue, endValue, endValue), duration); }
        public static Tweener DOScaleX(this Transform t, float endValue, float duration) { return DOTween.To(t, duration, () => t.localScale.x, x => t.localScale = new Vector3(x, t.localScale.y, t.localScale.z), endValue, F); }

        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 start = Vector3.zero;
            // elasticity is ignored in this stub, while DOTween uses it to set how far the punch
            // swings back past the start value.
            return DOTween.Add(t, duration, () => start = t.localScale, p => t.localScale = start + punch * ((1f - p) * Mathf.Sin(p * Mathf.PI * vibrato))).SetEase(Ease.Linear);
        }

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration) { return DOTween.To(t, duration, () => t.anchoredPosition, v => t.anchoredPosition = v, endValue, V2); }
        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration) { return DOTween.To(t, duration, () => t.anchoredPosition.x, x => t.anchoredPosition = new Vector2(x, t.anchoredPosition.y), endValue, F); }
        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration) { return DOTween.To(t, duration, () => t.anchoredPosition.y, y => t.anchoredPosition = new Vector2(t.anchoredPosition.x, y), endValue, F); }
        public static Tweener DOSizeDelta(this RectTransform t, Vector2 endValue, float duration) { return DOTween.To(t, duration, () => t.sizeDelta, v => t.sizeDelta = v, endValue, V2); }

        public static Tweener DOFade(this Graphic g, float endValue, float duration) { return DOTween.To(g, duration, () => g.color.a, a => g.color = Alpha(g.color, a), endValue, F); }
        public static Tweener DOFade(this SpriteRenderer r, float endValue, float duration) { return DOTween.To(r, duration, () => r.color.a, a => r.color = Alpha(r.color, a), endValue, F); }
        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration) { return DOTween.To(g, duration, () => g.alpha, a => g.alpha = a, endValue, F); }
        public static Tweener DOFillAmount(this Image i, float endValue, float duration) { return DOTween.To(i, duration, () => i.fillAmount, v => i.fillAmount = v, endValue, F); }
        public static Tweener DOColor(this Material m, Color endValue, float duration) { return DOTween.To(m, duration, () => m.color, c => m.color = c, endValue, C); }

        // Types the text in; the part not yet shown is scrambled with characters of the mode.
        public static Tweener DOText(this Text text, string endValue, float duration, bool richTextEnabled, ScrambleMode scrambleMode)
        {
            // richTextEnabled is ignored here, so rich-text tags are typed out character by
            // character, whereas DOTween can skip them when it is true.
            return DOTween.Add(text, duration, null, p =>
            {
                int shown = (int)(endValue.Length * p);
                var s = endValue.Substring(0, shown);
                if (scrambleMode == ScrambleMode.Numerals) for (int i = shown; i < endValue.Length; i++) s += (char)('0' + scrambler.Next(10));
                text.text = s;
            });
        }

        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
        public static int DOKill(this GameObject target, bool complete = false) { return DOTween.Kill(target, complete); }
        public static int DOPause(this Component target) { return DOTween.ForTarget(target, t => t.Pause()); }
        public static int DOPlay(this Component target) { return DOTween.ForTarget(target, t => t.Play()); }
    }
}
