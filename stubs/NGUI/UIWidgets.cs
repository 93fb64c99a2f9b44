// Stand-in for NGUI's widgets and panels (UIRect, UIWidget, UIBasicSprite, UISprite, UITexture,
// UILabel, UIPanel, UIDrawCall, UIRoot, UI2DSpriteAnimation): they keep their values (text, colour,
// alpha, size, depth, sprite, texture, clip region) and draw nothing. A widget change marks its panel, and the panel
// raises onGeometryUpdated in its next LateUpdate, as NGUI does after rebuilding its geometry.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public GameObject cachedGameObject { get { return gameObject; } }
    public Transform cachedTransform { get { return transform; } }
    public UIRoot root { get { return NGUITools.FindInParents<UIRoot>(gameObject); } }
    public abstract float alpha { get; set; }

    public virtual void ParentHasChanged()
    {
    }
}

public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    /// <summary>Chooses the panel a widget joins in CreatePanel; null means the nearest parent panel.</summary>
    public Func<UIWidget, UIPanel> CreatePanelFunction;
    public Pivot pivot = Pivot.Center;

    [SerializeField] Color mColor = Color.white;
    [SerializeField] int mWidth = 100;
    [SerializeField] int mHeight = 100;
    [SerializeField] int mDepth;
    UIPanel mPanel;
    UIDrawCall mDrawCall;

    public Color color { get { return mColor; } set { mColor = value; MarkAsChanged(); } }
    public override float alpha { get { return mColor.a; } set { mColor.a = value; MarkAsChanged(); } }
    public int width { get { return mWidth; } set { mWidth = value; MarkAsChanged(); } }
    public int height { get { return mHeight; } set { mHeight = value; MarkAsChanged(); } }
    public int depth { get { return mDepth; } set { mDepth = value; MarkAsChanged(); } }

    /// <summary>The panel the widget belongs to: the nearest parent panel, or CreatePanelFunction's choice.</summary>
    public UIPanel panel
    {
        get
        {
            if (mPanel == null || CreatePanelFunction == null) mPanel = FindPanel();
            return mPanel;
        }
    }

    public UIDrawCall drawCall
    {
        get
        {
            if (mDrawCall == null) mDrawCall = new UIDrawCall(GetMaterial());
            return mDrawCall;
        }
    }

    protected virtual Material GetMaterial()
    {
        return new Material(Shader.Find("Unlit/Transparent Colored"));
    }

    /// <summary>Corners in world space: bottom-left, top-left, top-right, bottom-right.</summary>
    public Vector3[] worldCorners
    {
        get
        {
            int p = (int)pivot;
            float px = (p % 3) * 0.5f, py = 1f - (p / 3) * 0.5f;
            float x0 = -px * mWidth, y0 = -py * mHeight, x1 = x0 + mWidth, y1 = y0 + mHeight;
            Transform t = transform;
            return new Vector3[]
            {
                t.TransformPoint(new Vector3(x0, y0, 0f)), t.TransformPoint(new Vector3(x0, y1, 0f)),
                t.TransformPoint(new Vector3(x1, y1, 0f)), t.TransformPoint(new Vector3(x1, y0, 0f))
            };
        }
    }

    UIPanel FindPanel()
    {
        return CreatePanelFunction != null ? CreatePanelFunction(this) : NGUITools.FindInParents<UIPanel>(gameObject);
    }

    public UIPanel CreatePanel()
    {
        mPanel = FindPanel();
        if (mPanel != null) mPanel.SetDirty();
        return mPanel;
    }

    public void RemoveFromPanel()
    {
        if (mPanel != null) mPanel.SetDirty();
        mPanel = null;
    }

    public override void ParentHasChanged()
    {
        RemoveFromPanel();
        CreatePanel();
    }

    public void MarkAsChanged()
    {
        UIPanel p = panel;
        if (p != null) p.SetDirty();
    }

    /// <summary>The next drawCall gets a fresh material (after a shader or material change).</summary>
    protected void ResetDrawCall()
    {
        mDrawCall = null;
    }

    protected virtual void OnEnable()
    {
        MarkAsChanged();
    }

    protected virtual void OnDisable()
    {
        if (mPanel != null) mPanel.SetDirty();
    }
}

public class UIBasicSprite : UIWidget
{
    public enum Flip { Nothing, Horizontally, Vertically, Both }

    [SerializeField] float mFillAmount = 1f;
    public Flip flip = Flip.Nothing;

    public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); MarkAsChanged(); } }
}

public class UISprite : UIBasicSprite
{
    [SerializeField] string mSpriteName;

    public string spriteName { get { return mSpriteName; } set { mSpriteName = value; MarkAsChanged(); } }
}

public class UITexture : UIBasicSprite
{
    [SerializeField] Texture mTexture;
    [SerializeField] Material mMaterial;
    [SerializeField] Shader mShader;

    public Texture mainTexture { get { return mTexture; } set { mTexture = value; MarkAsChanged(); } }
    public Material material { get { return mMaterial; } set { mMaterial = value; ResetDrawCall(); MarkAsChanged(); } }
    public Shader shader { get { return mMaterial != null ? mMaterial.shader : mShader; } set { mShader = value; ResetDrawCall(); } }

    protected override Material GetMaterial()
    {
        if (mMaterial != null) return new Material(mMaterial);
        return mShader != null ? new Material(mShader) : base.GetMaterial();
    }
}

public class UILabel : UIWidget
{
    [SerializeField] string mText = "";

    public string text { get { return mText; } set { mText = value; MarkAsChanged(); } }
}

/// <summary>The per-widget material holder; callers set shader values on dynamicMaterial.</summary>
public class UIDrawCall
{
    public enum Clipping { None, TextureMask, SoftClip, ConstrainButDontClip }

    public Material dynamicMaterial;

    public UIDrawCall(Material material)
    {
        dynamicMaterial = material;
    }
}

public class UIPanel : UIRect
{
    public delegate void OnGeometryUpdated();

    public OnGeometryUpdated onGeometryUpdated;
    public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
    public Vector4 baseClipRegion = new Vector4(0f, 0f, 300f, 200f);
    public Vector2 clipSoftness = Vector2.zero;

    [SerializeField] float mAlpha = 1f;
    [SerializeField] int mDepth;
    [SerializeField] Vector2 mClipOffset = Vector2.zero;
    bool mChanged = true;

    public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }

    /// <summary>Clip region centre and size in panel space; without clipping, the root's screen area.</summary>
    public Vector4 finalClipRegion
    {
        get
        {
            if (clipping != UIDrawCall.Clipping.None)
            {
                return new Vector4(baseClipRegion.x + mClipOffset.x, baseClipRegion.y + mClipOffset.y, baseClipRegion.z, baseClipRegion.w);
            }
            UIRoot r = root;
            float h = r != null ? r.activeHeight : Screen.height;
            return new Vector4(0f, 0f, h * Screen.width / Screen.height, h);
        }
    }

    /// <summary>Corners of the visible area in world space: bottom-left, top-left, top-right, bottom-right.</summary>
    public Vector3[] worldCorners
    {
        get
        {
            Vector4 cr = finalClipRegion;
            float x0 = cr.x - 0.5f * cr.z, y0 = cr.y - 0.5f * cr.w, x1 = x0 + cr.z, y1 = y0 + cr.w;
            Transform t = transform;
            return new Vector3[]
            {
                t.TransformPoint(new Vector3(x0, y0, 0f)), t.TransformPoint(new Vector3(x0, y1, 0f)),
                t.TransformPoint(new Vector3(x1, y1, 0f)), t.TransformPoint(new Vector3(x1, y0, 0f))
            };
        }
    }

    /// <summary>Offset that brings content spanning min..max (panel space) inside the visible area.</summary>
    public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
    {
        Vector4 cr = finalClipRegion;
        Vector2 areaMin = new Vector2(cr.x - 0.5f * cr.z, cr.y - 0.5f * cr.w);
        Vector2 areaMax = new Vector2(cr.x + 0.5f * cr.z, cr.y + 0.5f * cr.w);
        if (clipping == UIDrawCall.Clipping.SoftClip)
        {
            areaMin += clipSoftness;
            areaMax -= clipSoftness;
        }
        return new Vector3(ConstrainAxis(min.x, max.x, areaMin.x, areaMax.x), ConstrainAxis(min.y, max.y, areaMin.y, areaMax.y), 0f);
    }

    static float ConstrainAxis(float min, float max, float areaMin, float areaMax)
    {
        // Content larger than the area may move until its edges meet the area's edges.
        float excess = (max - min) - (areaMax - areaMin);
        if (excess > 0f)
        {
            areaMin -= excess;
            areaMax += excess;
        }
        float offset = 0f;
        if (min < areaMin) offset += areaMin - min;
        if (max > areaMax) offset -= max - areaMax;
        return offset;
    }

    public void SetDirty()
    {
        mChanged = true;
    }

    void OnEnable()
    {
        mChanged = true;
    }

    void LateUpdate()
    {
        if (!mChanged) return;
        mChanged = false;
        if (onGeometryUpdated != null) onGeometryUpdated();
    }
}

public class UIRoot : MonoBehaviour
{
    public static List<UIRoot> list = new List<UIRoot>();

    public int manualHeight = 720;

    public int activeHeight { get { return manualHeight; } }
    public float pixelSizeAdjustment { get { return (float)activeHeight / Screen.height; } }

    void OnEnable()
    {
        list.Add(this);
    }

    void OnDisable()
    {
        list.Remove(this);
    }

    void Awake()
    {
        // As NGUI: the root shrinks the UI so that activeHeight virtual pixels span two world units.
        transform.localScale = Vector3.one * (2f / activeHeight);
    }
}

/// <summary>Plays a sprite's frames; the frames are blank art, so playing only switches it on.</summary>
public class UI2DSpriteAnimation : MonoBehaviour
{
    public void Play()
    {
        enabled = true;
    }
}
