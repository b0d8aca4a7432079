// Stands in for NGUI's tweens (UITweener, TweenPosition, TweenAlpha, TweenScale): a plain stand-in
// that plays once, forward or reverse, over duration seconds after delay (unscaled time,
// as NGUI does by default), then disables itself and runs its onFinished delegates.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public float delay;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    float mFactor;
    float mDirection = 1f;
    float mWaited; // time spent in the delay since the start

    public void PlayForward() { Play(1f); }

    public void PlayReverse() { Play(-1f); }

    void Play(float direction)
    {
        mDirection = direction;
        if (!enabled) mWaited = 0f;
        enabled = true;
    }

    /// <summary>Back to the start of the current direction (from when forward), applied at once.</summary>
    public void ResetToBeginning()
    {
        mWaited = 0f;
        mFactor = mDirection < 0f ? 1f : 0f;
        Sample(mFactor);
    }

    void Update()
    {
        float dt = Time.unscaledDeltaTime;
        if (mWaited < delay)
        {
            mWaited += dt;
            return;
        }
        mFactor += duration > 0f ? mDirection * dt / duration : mDirection;
        bool finished = mFactor >= 1f || mFactor <= 0f;
        mFactor = System.Math.Clamp(mFactor, 0f, 1f);
        Sample(mFactor);
        if (finished)
        {
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
    }

    /// <summary>Applies the tween at factor f (0 = from, 1 = to).</summary>
    internal abstract void Sample(float f);
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    internal override void Sample(float f) { transform.localPosition = Vector3.Lerp(from, to, f); }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    internal override void Sample(float f) { transform.localScale = Vector3.Lerp(from, to, f); }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    internal override void Sample(float f)
    {
        UIWidget widget = GetComponentInChildren<UIWidget>();
        if (widget != null) widget.alpha = Mathf.Lerp(from, to, f);
    }
}
