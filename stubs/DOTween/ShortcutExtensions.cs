// Stand-in for DOTween's shortcut extensions on Transform, RectTransform, Graphic, CanvasGroup, AudioSource and Light: each tweens one value of its target.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>
        /// This stub ignores snapping and always moves smoothly, unlike DOTween, which rounds the
        /// values to whole numbers when snapping is true.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.Play(target, () =>
            {
                Vector3 start = target.position;
                return t => target.position = Lerp(start, endValue, t);
            }, duration);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return Play(target, () => target.position.y, value => { Vector3 position = target.position; position.y = value; target.position = position; }, endValue, duration);
        }

        /// <summary>
        /// Snapping is ignored here too, as in DOLocalMoveZ, DOAnchorPosX and DOAnchorPosY, where
        /// DOTween would round to whole numbers.
        /// </summary>
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Play(target, () => target.localPosition.x, value => { Vector3 position = target.localPosition; position.x = value; target.localPosition = position; }, endValue, duration);
        }

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Play(target, () => target.localPosition.z, value => { Vector3 position = target.localPosition; position.z = value; target.localPosition = position; }, endValue, duration);
        }

        // Each angle turns the short way round, as DOTween's default RotateMode.Fast does.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Play(target, () =>
            {
                Vector3 start = target.eulerAngles;
                Vector3 turn = new Vector3(DeltaAngle(start.x, endValue.x), DeltaAngle(start.y, endValue.y), DeltaAngle(start.z, endValue.z));
                return t => target.rotation = Quaternion.Euler(start.x + turn.x * t, start.y + turn.y * t, start.z + turn.z * t);
            }, duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Play(target, () =>
            {
                Vector3 start = target.localScale;
                return t => target.localScale = Lerp(start, endValue, t);
            }, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return Play(target, () => target.localScale.y, value => { Vector3 scale = target.localScale; scale.y = value; target.localScale = scale; }, endValue, duration);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return DOTween.Play(target, () =>
            {
                Vector2 start = target.anchoredPosition;
                return t => target.anchoredPosition = new Vector2(Lerp(start.x, endValue.x, t), Lerp(start.y, endValue.y, t));
            }, duration);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return Play(target, () => target.anchoredPosition.x, value => target.anchoredPosition = new Vector2(value, target.anchoredPosition.y), endValue, duration);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return Play(target, () => target.anchoredPosition.y, value => target.anchoredPosition = new Vector2(target.anchoredPosition.x, value), endValue, duration);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return DOTween.Play(target, () =>
            {
                Vector2 start = target.sizeDelta;
                return t => target.sizeDelta = new Vector2(Lerp(start.x, endValue.x, t), Lerp(start.y, endValue.y, t));
            }, duration);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Play(target, () => target.color.a, value => { Color color = target.color; color.a = value; target.color = color; }, endValue, duration);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return DOTween.Play(target, () =>
            {
                Color start = target.color;
                return t => target.color = new Color(Lerp(start.r, endValue.r, t), Lerp(start.g, endValue.g, t), Lerp(start.b, endValue.b, t), Lerp(start.a, endValue.a, t));
            }, duration);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Play(target, () => target.alpha, value => target.alpha = value, endValue, duration);
        }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return Play(target, () => target.volume, value => target.volume = value, endValue, duration);
        }

        public static Tweener DOIntensity(this Light target, float endValue, float duration)
        {
            return Play(target, () => target.intensity, value => target.intensity = value, endValue, duration);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        // Tweens one value of the target from what it holds when the tween starts to endValue.
        private static Tweener Play(object target, Func<float> get, Action<float> set, float endValue, float duration)
        {
            return DOTween.Play(target, () =>
            {
                float start = get();
                return t => set(Lerp(start, endValue, t));
            }, duration);
        }

        private static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        private static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t), Lerp(a.z, b.z, t));
        }

        private static float DeltaAngle(float current, float target)
        {
            float delta = (target - current) % 360f;
            if (delta > 180f)
            {
                delta -= 360f;
            }
            else if (delta < -180f)
            {
                delta += 360f;
            }
            return delta;
        }
    }
}
