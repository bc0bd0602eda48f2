// Stands in for DOTween: the settings (SetEase, SetLoops, SetDelay, SetUpdate, OnPlay, OnComplete,
// OnKill) and controls (Kill, Complete, Play) of tweens and sequences.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            return t.SetEase(ease, Tween.DefaultOvershoot);
        }

        // The overshoot only shapes the Back eases.
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
        {
            t.ease = ease;
            t.overshoot = overshoot;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            return t.SetLoops(loops, t.loopType);
        }

        // -1 loops forever; 0 counts as 1.
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops < -1 ? -1 : loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        // True: the tween runs on unscaled time, so Time.timeScale does not touch it.
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.unscaled = isIndependentUpdate;
            return t;
        }

        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onPlay = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onKill = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        // complete: jump to the end first, firing OnComplete (not for infinite loops). A null
        // tween is ignored, as DOTween does.
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null)
            {
                return;
            }
            t.DoKill(complete);
        }

        public static void Complete(this Tween t)
        {
            t.DoComplete(false);
        }

        // Tweens play as soon as they are made, so this only hands the tween back.
        public static T Play<T>(this T t) where T : Tween
        {
            return t;
        }
    }
}
