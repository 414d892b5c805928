/*
 * Wraps a Text component as a UIControl whose text may be a plain string or a gamestring path
 * looked up through GameStrings.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UILabel : UIControl
{
    public Text m_textComponent;

    protected override void Start()
    {
        base.Start();

        // The text set in the scene is treated as a gamestring path at startup. It is replaced
        // only when GameStrings returns a non-empty string for it; otherwise the scene text stays.
        string gamestringText = GameStrings.String(GetText());
        if (gamestringText != string.Empty)
            SetText(gamestringText);
    }

    #region Setting and getting settings

    public void SetFont(Font font)
    {
        m_textComponent.font = font;
    }

    public Font GetFont()
    {
        return m_textComponent.font;
    }

    public void SetFontSize(int fontSize)
    {
        m_textComponent.fontSize = fontSize;
    }

    public int GetFontSize()
    {
        return m_textComponent.fontSize;
    }

    /// <summary>
    /// Unlike the startup lookup, this writes the result even when it is empty.
    /// </summary>
    public void SetTextFromGamestringPath(string path)
    {
        m_textComponent.text = GameStrings.String(path);
    }

    public void SetText(string text)
    {
        m_textComponent.text = text;
    }

    public void SetText(int text)
    {
        m_textComponent.text = text.ToString();
    }

    public void SetText(float text)
    {
        m_textComponent.text = text.ToString();
    }

    public string GetText()
    {
        return m_textComponent.text;
    }

    public void SetColor(Color color)
    {
        m_textComponent.color = color;
    }

    public Color GetColor()
    {
        return m_textComponent.color;
    }

    #endregion
}
