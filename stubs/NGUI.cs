// Stand-in for NGUI's widgets and tweens: a widget keeps its colour, alpha and text or sprite name;
// a tween moves its value over virtual time and calls its finished callbacks. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;

    public float alpha
    {
        get => color.a;
        set => color.a = value;
    }

    public void MakePixelPerfect()
    {
    }
}

public class UILabel : UIWidget
{
    public string text = string.Empty;
}

public class UISprite : UIWidget
{
    public string spriteName;
}

/// <summary>Plays between 0 and 1; one added by code plays forward by itself, as it starts enabled.</summary>
public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public float delay;
    public List<Action> onFinished = new List<Action>();
    float factor, waited;
    int direction = 1;

    public float tweenFactor => factor;

    public void PlayForward() => Play(1);

    public void PlayReverse() => Play(-1);

    void Play(int to)
    {
        direction = to;
        waited = 0;
        enabled = true;
    }

    public void ResetToBeginning()
    {
        factor = direction > 0 ? 0 : 1;
        Sample(factor);
    }

    void Update()
    {
        if ((waited += Player.FrameTime) < delay) return;
        factor = duration > 0 ? Math.Clamp(factor + direction * Player.FrameTime / duration, 0, 1) : (direction + 1) / 2;
        Sample(factor);
        if (factor != (direction + 1) / 2) return;
        enabled = false;
        onFinished.ForEach(a => a());
    }

    protected abstract void Sample(float f);
}

public class TweenAlpha : UITweener
{
    public float from = 1, to = 1;

    protected override void Sample(float f)
    {
        var widget = GetComponent<UIWidget>();
        if (widget != null) widget.alpha = from + (to - from) * f;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;

    protected override void Sample(float f) => transform.localPosition = Vector3.Lerp(from, to, f);
}
