// Stand-in for DOTween (DG.Tweening): tweens are made and chained, and nothing is animated.
using UnityEngine;

namespace DG.Tweening
{
    public class Tween { }

    public class Sequence : Tween
    {
        public Sequence Append(Tween tween)
        {
            return this;
        }

        public Sequence SetLoops(int loops)
        {
            return this;
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return new Sequence();
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// Unlike DOTween, which animates the scale over the duration, this changes nothing and
        /// returns an empty tween.
        /// </summary>
        public static Tween DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tween();
        }
    }
}
