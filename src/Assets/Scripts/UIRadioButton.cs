using UnityEngine;
using UnityEngine.UI;

public class UIRadioButton : UIButton
{
    public UIImage m_checkedImage;
    public bool m_initiallyOn = true;

    /// <summary>
    /// Overwritten by m_initiallyOn in Start, so before that GetChecked always returns true.
    /// </summary>
    bool m_isOn = true;

    #region Unity Functions

    protected override void Start()
    {
        base.Start();
        SetChecked(m_initiallyOn);
    }

    #endregion

    //  Sets if check mark image is visible or not.
    public void SetChecked(bool check)
    {
        m_isOn = check;
        m_checkedImage.SetVisible(m_isOn);
    }

    //  Returns if the referenced radio button is checked.
    public bool GetChecked()
    {
        return m_isOn;
    }

    //  Toggles radio button.
    public void ToggleChecked()
    {
        // The flag and the image visibility must change together, as in SetChecked.
        m_isOn = !m_isOn;
        m_checkedImage.SetVisible(m_isOn);
    }
}
