// DOTween（DG.Tweening）的小型可用替代品：没有注册表提供可在 Unity 之外使用的 DOTween；只有项目调用的成员。
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// 补间：在给定秒数的帧里把值从当前处移到终值，落在终值上后调用一次完成回调
    /// </summary>
    public class Tweener
    {
        private readonly Vector3 from;
        private readonly Vector3 to;
        private readonly float duration;
        private readonly Action<Vector3> setter;
        private float elapsed;
        private Action onComplete;

        internal Tweener(Vector3 from, Vector3 to, float duration, Action<Vector3> setter)
        {
            this.from = from;
            this.to = to;
            this.duration = duration;
            this.setter = setter;
            DOTweenComponent.Add(this);
        }

        public Tweener OnComplete(Action action)
        {
            onComplete = action;
            return this;
        }

        /// <summary>
        /// 就地停止，不调用完成回调
        /// </summary>
        public void Kill()
        {
            DOTweenComponent.Remove(this);
        }

        internal void Update(float deltaTime)
        {
            elapsed += deltaTime;
            if (elapsed < duration)
            {
                // Progress here is linear, while DOTween's default ease is OutQuad, so
                // intermediate values differ; the end value is the same.
                setter(Vector3.Lerp(from, to, elapsed / duration));
                return;
            }

            setter(to);
            Kill();
            onComplete?.Invoke();
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target.localScale, endValue, duration, value => target.localScale = value);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target.localPosition, endValue, duration, value => target.localPosition = value);
        }
    }

    /// <summary>
    /// 每帧推进所有补间，挂在切换场景时保留的对象上
    /// </summary>
    public class DOTweenComponent : MonoBehaviour
    {
        private static readonly List<Tweener> tweens = new List<Tweener>();
        private static DOTweenComponent instance;

        internal static void Add(Tweener tween)
        {
            if (instance == null)
            {
                var obj = new GameObject("[DOTween]");
                DontDestroyOnLoad(obj);
                instance = obj.AddComponent<DOTweenComponent>();
            }

            tweens.Add(tween);
        }

        internal static void Remove(Tweener tween)
        {
            tweens.Remove(tween);
        }

        private void Update()
        {
            foreach (var tween in tweens.ToArray())
            {
                if (tweens.Contains(tween))
                    tween.Update(Time.deltaTime);
            }
        }
    }
}
