/*
 * Wraps a Unity Dropdown so its options can be filled from a list of strings and an entry picked
 * by index or by exact text. Both selection paths set the dropdown value and also write the
 * caption text directly.
 */
using System.Collections.Generic;
using UnityEngine.UI;

public class UIDropdown : UIControl
{
    public Dropdown m_dropdown;

    public void SetList(List<string> list)
    {
        m_dropdown.options.Clear();

        for (int i = 0; i < list.Count; ++i)
        {
            Dropdown.OptionData option = new Dropdown.OptionData();
            option.text = list[i];

            m_dropdown.options.Add(option);
        }
    }

    public void ClearList()
    {
        m_dropdown.options.Clear();
    }

    public void SelectItem(int index)
    {
        // Out-of-range indices are ignored and leave the current selection unchanged, which
        // includes every index when the list is empty.
        if (index < 0 || index >= m_dropdown.options.Count)
            return;

        m_dropdown.value = index;
        m_dropdown.captionText.text = m_dropdown.options[index].text;
    }

    public void SelectItem(string text) //  Select the item in the dropdown menu which contains the given text.
    {
        // Picks the first option whose text matches exactly; with no match nothing changes.
        for (int i = 0; i < m_dropdown.options.Count; ++i)
        {
            if (m_dropdown.options[i].text == text)
            {
                m_dropdown.value = i;
                m_dropdown.captionText.text = text;

                break;
            }
        }
    }

    public int CurrentSelectionIndex()
    {
        return m_dropdown.value;
    }

    public string CurrentSelectionText()
    {
        return m_dropdown.options[m_dropdown.value].text;
    }

    public virtual void DropdownValueChanged(int newValue) { }
}
