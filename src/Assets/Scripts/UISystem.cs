/*
 * Serves as the scene-wide hub for UI. It keeps a static instance set in Awake, tracks the control
 * that currently takes mouse input, and shows one shared tooltip label for whichever control last
 * asked for it. Controls call into it on mouse events and visibility changes, so Get returns null
 * until this Awake has run.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public enum CursorTypes
{
    e_cursor_normal = 0,
    e_cursor_boost,
    e_cursor_disabled,
    e_cursor_move,
    bag
}

[System.Serializable]
public class CursorData
{
    public CursorTypes m_type;
    public Texture2D m_texture;
    public Vector2 m_hotspot;
}

public class UISystem : MonoBehaviour
{
    public CanvasScaler m_canvasScaler;
    public AudioData m_buttonClickSound;
    public UILabel m_tooltipLabel;

    public UIControl m_levelPanel;              // The in-level panels, shown while a level is loaded
    public SettingsPanel m_settingsPanel;
    public AlmanacPanel m_almanacPanel;
    public TutorialPanel m_tutorialPanel;
    public TutoriralGraphicsPanel m_tutorialGraphicsPanel;
    public SpawnPreviewPanel m_spawnPreviewPanel;
    public DebugPanel m_debugPanel;
    public WaveEditorPanel m_waveEditorPanel;
    public BuildingPanel m_buildingPanel;
    public ReadyDefendButton m_readyDefendButton;
    public UIControl m_timeRewinderButton;
    public ResourcesPanel m_resourcesPanel;
    public LoadingPanel m_loadingPanel;
    public VictoryDefeatPanel m_victoryDefeatPanel;
    public PostLevelSurveyPanel m_postLevelSurveyPanel;
    public UIControl m_gameCompletePanel;
    public UIControl m_freeDemoCompletePanel;
    public UIControl m_bugReportPanel;
    public UIControl m_allWavesPanel;
    public UIControl m_creditsPanel;

    public UIControl m_currentInputControl { get; private set; }

    /// <summary>
    /// Each Awake overwrites this, so when there is more than one UISystem, Get returns the one
    /// that woke last.
    /// </summary>
    static UISystem m_instance;
    /// <summary>
    /// This is the control whose tooltip is shown now. HideTooltip acts only for this control, so a
    /// control that stops hovering cannot hide a tooltip another control has since taken.
    /// </summary>
    UIControl m_tooltipControl;

    public static UISystem Get()
    {
        return m_instance;
    }

    void Awake()
    {
        m_instance = this;
    }

    public void SetInputControl(UIControl control)
    {
        m_currentInputControl = control;
    }

    public void ClearInputControl()
    {
        m_currentInputControl = null;
    }

    /** Shows the control's tooltip text at its anchor and offset; an empty text shows nothing */
    public void ShowTooltip(UIControl control)
    {
        if (control.m_tooltipText == string.Empty)
        {
            HideTooltip(control);
            return;
        }

        m_tooltipControl = control;
        m_tooltipLabel.SetText(control.m_tooltipText);

        Vector2 size = control.GetSize();
        // The position is the control's anchored position plus its size scaled by the normalized
        // anchor. For example, a 200x50 control at (10,20) with anchor (0,1) puts the tooltip at
        // (10,70) before the offset is added.
        Vector2 position = control.m_rectTransform.anchoredPosition + new Vector2(size.x * control.m_tooltipAnchor.x, size.y * control.m_tooltipAnchor.y);
        m_tooltipLabel.SetAnchoredPositionRaw(position + (Vector2)control.m_tooltipOffset);
        m_tooltipLabel.SetVisible(true);
    }

    public void HideTooltip(UIControl control)
    {
        if (m_tooltipControl != control)
            return;

        m_tooltipControl = null;
        m_tooltipLabel.SetVisible(false);
    }

    /** The game stays paused while a pausing panel is open */
    public bool AllPausePanelsClosed()
    {
        // Only the settings and almanac panels count here.
        return !m_settingsPanel.m_visible && !m_almanacPanel.m_visible;
    }

    public void ToggleDebugMenus()
    {
        m_debugPanel.ToggleVisible();
        m_waveEditorPanel.ToggleVisible();
    }
}
