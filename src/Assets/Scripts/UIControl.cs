using UnityEngine;
using UnityEngine.UI;

public class UIControl : MonoBehaviour
{
    #region UIControl attributes

    /// <summary>
    /// Set in Awake. Every size and position helper below reads it, so none of them works on a
    /// control that has not woken.
    /// </summary>
    public RectTransform m_rectTransform { get; protected set; }
    public Animator m_animator;     // Animator can be kept here, so Unity animations can be applied to this UIControl

    public bool m_visible = true;

    [Tooltip("When this is on, clicking this control will set it as the UISystem's current input control.")]
    public bool m_acceptsClicks = true;

    public bool m_tooltipEnabled = true;
    public bool m_blockWorldRaycasts = true;

    public string m_defaultTooltipText = string.Empty;
    public string m_tooltipText { get; private set; }
    public Vector3 m_tooltipOffset = new Vector3(0.0f, 0.0f, 0.0f);

    [Tooltip("The normalized position on this control's rect where the tooltip should be anchored to.")]
    public Vector2 m_tooltipAnchor = new Vector2(0.0f, 1.0f);
    [Tooltip("The anchor for the tooltip's rect.")]
    public Vector2 m_tooltipRectAnchorPoint = new Vector2(0.0f, 0.0f);

    #endregion

    #region Unity Functions

    protected virtual void Awake()
    {
        m_tooltipText = string.Empty;
        m_rectTransform = transform.GetComponent<RectTransform>();
    }

    protected virtual void Start()
    {
        // The default text is a GameStrings path, not display text; empty means no tooltip.
        if (m_defaultTooltipText != string.Empty)
            SetTooltipTextFromGamestringPath(m_defaultTooltipText);

        // Applies the serialized visibility, which also fires OnControlShow or OnControlHide once.
        // Starting hidden needs a UISystem that has already woken, since SetVisible reads its
        // input control.
        SetVisible(m_visible);
    }

    void OnDisable()
    {
        // OnDisable also runs during teardown, when UISystem may be gone or not yet woken, and
        // SetTooltipVisible dereferences it.
        if (UISystem.Get())
            SetTooltipVisible(false);
    }

    #endregion

    #region Callbacks

    /** Callback for when the left mouse button is pressed over this control */
    public virtual void MouseDown()
    {
        if (!m_acceptsClicks)
            return;

        // A click on a control that is inactive in the hierarchy does not take input.
        if (GetVisibleInHierarchy())
            UISystem.Get().SetInputControl(this);
    }

    /** Callback for when the left mouse button is released over this control */
    public virtual void MouseUp()
    {
        if (!m_acceptsClicks)
            return;

        // Clears whichever control holds input, not only this one.
        UISystem.Get().ClearInputControl();
    }

    /** Callback for when the cursor enters this control */
    public virtual void MouseEnter()
    {
        SetTooltipVisible(true);
    }

    /** Callback for when the cursor exits this control */
    public virtual void MouseExit()
    {
        SetTooltipVisible(false);
    }

    #endregion

    #region Modifying UIControl settings

    /** Toggles the visiblility of this control */
    public virtual void ToggleVisible()
    {
        SetVisible(!m_visible);
    }

    /** Sets this control's visibility */
    public virtual void SetVisible(bool visible)
    {
        // Input is released before the object is deactivated, so a hidden control never stays the
        // input control.
        if (!visible && UISystem.Get().m_currentInputControl == this)
            UISystem.Get().ClearInputControl();

        m_visible = visible;

        // Deactivating an active object also runs OnDisable, which hides this control's tooltip.
        gameObject.SetActive(visible);

        if (m_visible)
        {
            OnControlShow();
        }
        else
        {
            OnControlHide();
        }
    }

    /** Sets whether or not this control's tooltip should show when the cursor hovers over its bounds */
    public void SetTooltipEnabled(bool enabled)
    {
        m_tooltipEnabled = enabled;

        if (!enabled)
            SetTooltipVisible(false);
    }

    /** Toggles the visibility of this control's tooltip */
    public void SetTooltipVisible(bool visible)
    {
        // With tooltips disabled, a show request takes the hide path. HideTooltip acts only if
        // this control owns the shown tooltip.
        if (visible && m_tooltipEnabled)
        {
            OnTooltipShow();
            UISystem.Get().ShowTooltip(this);
        }
        else
        {
            OnTooltipHide();
            UISystem.Get().HideTooltip(this);
        }
    }

    /** Sets the raw anchored position of this control. */
    public void SetAnchoredPositionRaw(Vector2 position)
    {
        m_rectTransform.anchoredPosition = position;
    }

    /** Sets the anchored position of this control, scaled up as if using canvas scaler. */
    public void SetAnchoredPosition(Vector2 position)
    {
        UISystem uiSystem = UISystem.Get();
        // Example: a 1920x1080 reference (1.778) on a 1280x1024 screen (1.25) gives 1.422.
        // matchWidthOrHeight 0 scales only y, 1 only x, and anything between scales both.
        float referenceResolution = uiSystem.m_canvasScaler.referenceResolution.x / uiSystem.m_canvasScaler.referenceResolution.y;
        float actualResolution = (float)Screen.width / Screen.height;
        float canvasScaleAmount = referenceResolution / actualResolution;

        float xScalar = uiSystem.m_canvasScaler.matchWidthOrHeight;
        float yScalar = 1.0f - xScalar;

        if (xScalar > 0.0f)  //  Only apply the change if we will need to use the x axis for scaling.
            position.x *= canvasScaleAmount;

        if (yScalar > 0.0f)  //  Only apply the change if we will need to use the y axis for scaling.
            position.y *= canvasScaleAmount;

        m_rectTransform.anchoredPosition = position;
    }

    /** Returns this control's size. */
    public Vector2 GetSize()
    {
        return m_rectTransform.sizeDelta;
    }

    /** Sets the raw size of this control. */
    public virtual void SetSizeRaw(Vector2 size)
    {
        m_rectTransform.sizeDelta = size;
    }

    /** Sets the size of this control, scaled up as if using canvas scaler. */
    public virtual void SetSize(Vector2 size)
    {
        UISystem uiSystem = UISystem.Get();
        float referenceResolution = uiSystem.m_canvasScaler.referenceResolution.x / uiSystem.m_canvasScaler.referenceResolution.y;
        float actualResolution = (float)Screen.width / Screen.height;
        float canvasScaleAmount = referenceResolution / actualResolution;

        // Unlike SetAnchoredPosition, both axes are scaled whatever matchWidthOrHeight is.
        size *= canvasScaleAmount;

        m_rectTransform.sizeDelta = size;
    }

    /** Sets the tooltip text with a gamestring */
    public void SetTooltipTextFromGamestringPath(string path)
    {
        m_tooltipText = GameStrings.String(path);
    }

    /** Sets the tooltip text with a string */
    public void SetTooltipText(string text)
    {
        m_tooltipText = text;
    }

    #endregion

    #region Child-overridable control event functions

    /** Override this function to get a callback that be called when this control is shown */
    public virtual void OnControlShow() { }

    /** Override this function to get a callback that be called when this control is hidden */
    public virtual void OnControlHide() { }

    /** Override this function to get a callback that be called when this control's tooltip is shown */
    public virtual void OnTooltipShow() { }

    /** Override this function to get a callback that be called when this control's tooltip is hidden */
    public virtual void OnTooltipHide() { }

    #endregion

    //  Gets whether or not this UIControl and all of its parents are visible in the hierarchy.
    public bool GetVisibleInHierarchy()
    {
        return gameObject.activeInHierarchy;
    }
}
