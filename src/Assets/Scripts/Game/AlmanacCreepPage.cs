using UnityEngine;

// One creep's page of the almanac; without a page it is hidden.
public class AlmanacCreepPage : UIControl
{
	public UILabel m_nameLabel;
	public UIImage m_image;
	public UILabel m_descriptionLabel;

	public void PopulateCreepPage(CreepAlmanacData page)
	{
		SetVisible(page != null);
		if (page == null)
			return;

		m_nameLabel.SetTextFromGamestringPath(page.m_name);
		m_image.SetImage(page.m_image);
		m_descriptionLabel.SetTextFromGamestringPath(page.m_description);
	}
}
