using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public enum CursorTypes
{
    e_cursor_normal = 0,
    e_cursor_boost,
    e_cursor_disabled,
    e_cursor_move
}

[System.Serializable]
public class CursorData
{
    public CursorTypes m_type;
    public Texture2D m_texture;
    public Vector2 m_hotspot;
}
