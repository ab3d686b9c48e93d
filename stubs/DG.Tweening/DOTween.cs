// Stand-in for DOTween: linear float tweens, advanced each frame by Time.deltaTime from the Update
// of a hidden "[DOTween]" object, as DOTween's own component does.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void DOSetter<T>(T pNewValue);

    public delegate void TweenCallback();

    public class Tween
    {
        internal TweenCallback onComplete;
    }

    public class Tweener : Tween
    {
        internal DOSetter<float> mSetter;
        internal float mFrom;
        internal float mTo;
        internal float mDuration;
        internal float mElapsed;
    }

    public static class DOTween
    {
        static DOTweenComponent sComponent;

        /// <summary>
        /// The setter gets a value each frame, the last one endValue once duration has passed.
        /// </summary>
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            if (sComponent == null)
            {
                sComponent = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
            }
            Tweener tweener = new Tweener { mSetter = setter, mFrom = startValue, mTo = endValue, mDuration = duration };
            sComponent.mTweens.Add(tweener);
            return tweener;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public class DOTweenComponent : MonoBehaviour
    {
        internal List<Tweener> mTweens = new List<Tweener>();

        void Update()
        {
            foreach (Tweener t in mTweens.ToArray())
            {
                t.mElapsed += Time.deltaTime;
                bool done = t.mElapsed >= t.mDuration;
                t.mSetter(done ? t.mTo : t.mFrom + (t.mTo - t.mFrom) * t.mElapsed / t.mDuration);
                if (done)
                {
                    mTweens.Remove(t);
                    if (t.onComplete != null)
                    {
                        t.onComplete();
                    }
                }
            }
        }
    }
}
