using System.Collections.Generic;
using UnityEngine;

// The building books: a button per structure, and the cake button until the cake is placed.
public class BuildingPanel : UIControl
{
	public BuildingButton m_cakeButton;
	public List<BuildingButton> m_buildingButtons = new List<BuildingButton>();
	public UIControl m_books;

	public void SetBooksEnabled(bool enabled)
	{
		for (int i = 0; i < m_buildingButtons.Count; i++)
			m_buildingButtons[i].SetEnabled(enabled);
	}

	public void SetBooksVisible(bool visible)
	{
		m_books.SetVisible(visible);
	}

	public void SetCakeButtonVisible(bool visible)
	{
		m_cakeButton.SetVisible(visible);
	}
}
