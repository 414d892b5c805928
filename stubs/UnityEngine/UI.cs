// Stand-in for Unity's uGUI components (UnityEngine.UI): they keep their values, nothing is drawn (not Unity).
using System;
using System.Collections.Generic;

namespace UnityEngine.UI;

public abstract class Graphic : MonoBehaviour
{
    Color col = Color.white;
    public virtual Color color { get => col; set => col = value; }
    public bool raycastTarget { get; set; } = true;
}

public abstract class MaskableGraphic : Graphic { }

public class Text : MaskableGraphic
{
    string str = "";
    public virtual string text { get => str; set => str = value ?? ""; }
    public Font font { get; set; }
    public int fontSize { get; set; } = 14;
}

public class Image : MaskableGraphic { public Sprite sprite { get; set; } }
public class RawImage : MaskableGraphic { public Texture texture { get; set; } }

public class Selectable : MonoBehaviour { public bool interactable { get; set; } = true; }
public class Button : Selectable { }
public class Toggle : Selectable { public bool isOn { get; set; } }

public class Slider : Selectable
{
    float min, max = 1f, current;
    public float minValue { get => min; set { min = value; current = Mathf.Clamp(current, min, max); } }
    public float maxValue { get => max; set { max = value; current = Mathf.Clamp(current, min, max); } }
    public virtual float value { get => current; set => current = Mathf.Clamp(value, min, max); }
}

public class InputField : Selectable
{
    string str = "";
    public string text { get => str; set => str = value ?? ""; }
}

public class Dropdown : Selectable
{
    [Serializable]
    public class OptionData
    {
        public OptionData() { }
        public OptionData(string text) => this.text = text;
        public string text { get; set; }
    }

    List<OptionData> opts = new();
    int index;
    public List<OptionData> options { get => opts; set => opts = value ?? new(); }
    // As Unity's: ignored while there are no options, else clamped to them.
    public int value { get => index; set { if (opts.Count > 0) index = Mathf.Clamp(value, 0, opts.Count - 1); } }
    /// <summary>
    /// Setting value or options never writes the selected option's text here; Unity's dropdown
    /// refreshes its caption on each change.
    /// </summary>
    public Text captionText { get; set; }

    // Unity's default dropdown holds its caption in a child "Label".
    protected virtual void Awake()
    {
        if (captionText) return;
        var label = new GameObject("Label");
        label.transform.SetParent(transform, false);
        captionText = label.AddComponent<Text>();
    }
}

public class CanvasScaler : MonoBehaviour
{
    public Vector2 referenceResolution { get; set; } = new(800, 600);
    public float matchWidthOrHeight { get; set; }
}
