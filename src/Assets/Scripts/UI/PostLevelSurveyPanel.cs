/*
 * A star rating control. Hovering fills the stars up to the hovered one for a moment, a click
 * fixes m_rating as a 1-based count, and showing the panel resets it to zero.
 */
using System.Collections.Generic;

// The star rating shown beside the victory/defeat panel.
public class PostLevelSurveyPanel : UIControl
{
	public List<StarRatingButton> m_stars = new List<StarRatingButton>();

	public int m_rating { get; private set; }

	public override void OnControlShow()
	{
		m_rating = 0;
		for (int i = 0; i < m_stars.Count; i++)
			m_stars[i].SetFilled(false);
	}

	public void StarHoverEnter(StarRatingButton star)
	{
		// IndexOf returns -1 for a star that is not in the list, so then no star gets a temporary
		// fill.
		int index = m_stars.IndexOf(star);
		for (int i = 0; i < m_stars.Count; i++)
			m_stars[i].SetTempFill(i <= index);
	}

	public void StarHoverExit()
	{
		for (int i = 0; i < m_stars.Count; i++)
			m_stars[i].ClearTempFill();
	}

	public void StarClick(StarRatingButton star)
	{
		// Example: clicking the third star gives 3 and fills indices 0 to 2. A star not in the
		// list gives 0.
		m_rating = m_stars.IndexOf(star) + 1;
		for (int i = 0; i < m_stars.Count; i++)
			m_stars[i].SetFilled(i < m_rating);
	}

	public void CloseButtonClicked()
	{
		SetVisible(false);
	}
}
