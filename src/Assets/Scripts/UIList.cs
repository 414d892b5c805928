/*
 * Builds a list of buttons by cloning a template UIListItemButton once per string under a content
 * panel. Each button's click comes back here through ListButtonClicked, which subclasses override.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIList : UIControl
{
    public UIListItemButton m_listButton;
    public Transform m_contentPanel;

    public void PopulateList(List<string> list)
    {
        ClearList();

        if (list == null)
            return;

        for (int i = 0; i < list.Count; ++i)
        {
            GameObject listItemButtonObj = Instantiate(m_listButton.gameObject);
            UIListItemButton listItemButton = listItemButtonObj.GetComponent<UIListItemButton>();

            listItemButton.SetText(list[i]);
            listItemButton.SetListControl(this);

            listItemButton.transform.SetParent(m_contentPanel, false);
        }
    }

    public void ClearList()
    {
        // Destroy takes effect at the end of the frame, so the old items still sit under the panel
        // until then.
        foreach (Transform child in m_contentPanel.transform)
        {
            Destroy(child.gameObject);
        }
    }

    public virtual void ListButtonClicked(string buttonText) { }
}
