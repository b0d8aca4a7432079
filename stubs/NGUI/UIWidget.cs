// Stands in for NGUI's widgets (UIWidget, UISprite, UILabel, UITexture, UISlider): a plain stand-in
// that only holds the values the runner game sets and reads; nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    [SerializeField] float mAlpha = 1f;
    [SerializeField] int mWidth = 100;
    [SerializeField] int mHeight = 100;
    [SerializeField] Texture mTexture;

    public float alpha { get { return mAlpha; } set { mAlpha = value; } }
    public int width { get { return mWidth; } }
    public int height { get { return mHeight; } }
    public virtual Texture mainTexture { get { return mTexture; } set { mTexture = value; } }

    public void SetDimensions(int w, int h)
    {
        mWidth = w;
        mHeight = h;
    }

    /// <summary>Anchors the widget to a target; no layout is done here, so nothing is kept.</summary>
    public void SetAnchor(Transform t) { }
}

public class UISprite : UIWidget
{
    public enum Type { Filled = 1 }

    /// <summary>Filled sprites show fillAmount (the example's screen prints those).</summary>
    public Type type;
    [SerializeField] float mFillAmount = 1f;

    public float fillAmount { get { return mFillAmount; } set { mFillAmount = System.Math.Clamp(value, 0f, 1f); } }
}

public class UILabel : UIWidget
{
    [SerializeField] string mText = "";

    public string text { get { return mText; } set { mText = value; } }
}

public class UITexture : UIWidget
{
}

public class UISlider : MonoBehaviour
{
    [SerializeField] float mValue = 1f;

    public float value { get { return mValue; } set { mValue = System.Math.Clamp(value, 0f, 1f); } }
}

public static class NGUITools
{
    /// <summary>Volume of NGUI's own UI sounds (0 mutes them).</summary>
    public static float soundVolume = 1f;
}
