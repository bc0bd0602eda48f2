// Stands in for DOTween's UI module (DOTweenModuleUI): fades, colour and fill of graphics, a canvas
// group's alpha, a rect's anchored position and size, a scroll rect's position and a text's text.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum ScrambleMode
    {
        /// <summary>
        /// Only None exists here; DOTween also offers All, Uppercase, Lowercase, Numerals and
        /// Custom.
        /// </summary>
        None
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float from = 0f;
            return Tweener.Create(target, duration, () => from = target.alpha,
                t => target.alpha = Tweener.Lerp(from, endValue, t));
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            float from = 0f;
            return Tweener.Create(target, duration, () => from = target.color.a, t =>
            {
                Color c = target.color;
                c.a = Tweener.Lerp(from, endValue, t);
                target.color = c;
            });
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            Color from = Color.clear;
            return Tweener.Create(target, duration, () => from = target.color,
                t => target.color = Tweener.Lerp(from, endValue, t));
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            float from = 0f;
            return Tweener.Create(target, duration, () => from = target.fillAmount,
                t => target.fillAmount = Tweener.Lerp(from, endValue, t));
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            Vector2 from = Vector2.zero;
            return Tweener.Create(target, duration, () => from = target.anchoredPosition,
                t => target.anchoredPosition = Tweener.Snap(Tweener.Lerp(from, endValue, t), snapping));
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            float from = 0f;
            return Tweener.Create(target, duration, () => from = target.anchoredPosition.x,
                t => target.anchoredPosition = new Vector2(Tweener.Snap(Tweener.Lerp(from, endValue, t), snapping), target.anchoredPosition.y));
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            float from = 0f;
            return Tweener.Create(target, duration, () => from = target.anchoredPosition.y,
                t => target.anchoredPosition = new Vector2(target.anchoredPosition.x, Tweener.Snap(Tweener.Lerp(from, endValue, t), snapping)));
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            Vector2 from = Vector2.zero;
            return Tweener.Create(target, duration, () => from = target.sizeDelta,
                t => target.sizeDelta = Tweener.Snap(Tweener.Lerp(from, endValue, t), snapping));
        }

        public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, float strength = 100, int vibrato = 10,
            float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            Vector2 from = Vector2.zero;
            Vector3[] offsets = null;
            return Tweener.Create(target, duration, () =>
            {
                from = target.anchoredPosition;
                offsets = ShortcutExtensions.ShakeOffsets(duration, new Vector3(strength, strength, 0f), vibrato, randomness, fadeOut);
            }, t => target.anchoredPosition = Tweener.Snap(from + (Vector2)ShortcutExtensions.ShakeAt(offsets, t), snapping));
        }

        public static Tweener DOHorizontalNormalizedPos(this ScrollRect target, float endValue, float duration, bool snapping = false)
        {
            float from = 0f;
            return Tweener.Create(target, duration, () => from = target.horizontalNormalizedPosition,
                t => target.horizontalNormalizedPosition = Tweener.Snap(Tweener.Lerp(from, endValue, t), snapping));
        }

        // Writes the end text over the start text, more of it as the tween goes on, while the length
        // goes from the start text's to the end text's.
        public static Tweener DOText(this Text target, string endValue, float duration, bool richTextEnabled = true,
            ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        {
            // richTextEnabled, scrambleMode and scrambleChars are ignored here. Rich-text tags are
            // therefore revealed one character at a time, unlike DOTween, which keeps tags whole
            // when richTextEnabled is set.
            string from = "";
            return Tweener.Create(target, duration, () => from = target.text ?? "", t =>
            {
                int shown = Mathf.Clamp((int)System.Math.Round(endValue.Length * t), 0, endValue.Length);
                int length = Mathf.Clamp((int)System.Math.Round(Tweener.Lerp(from.Length, endValue.Length, t)), 0, from.Length);
                target.text = endValue.Substring(0, shown) + (length > shown ? from.Substring(shown, length - shown) : "");
            });
        }
    }
}
