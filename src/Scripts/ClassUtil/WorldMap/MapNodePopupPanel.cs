/*
 * SetNode stores the clicked node, shows the panel and fills in the name, creep icons and
 * leaderboard. UpdateCreepTypes and PlayButtonClicked read m_node, so SetNode must run first.
 */
using System.Collections.Generic;

// A map node's level: its name, its creeps (marked while their almanac page is unseen), its leaderboard and Play.
public class MapNodePopupPanel : UIControl
{
	public UILabel m_levelNameLabel;
	public List<UIImage> m_creepImages = new List<UIImage>();
	public List<UIImage> m_newCreepImages = new List<UIImage>();
	public UILeaderboard m_leaderboard;

	public MapNode m_node { get; private set; }

	public void SetNode(MapNode node)
	{
		m_node = node;
		SetVisible(true);
		m_levelNameLabel.SetTextFromGamestringPath(node.m_levelData.m_displayName);
		UpdateCreepTypes();
		m_leaderboard.SetLevel(node.m_levelData.m_id);
		m_leaderboard.UpdateLeaderboard();
	}

	public void UpdateCreepTypes()
	{
		List<EnemyUnit> creeps = m_node.m_levelData.m_creeps;
		for (int i = 0; i < m_creepImages.Count; i++)
		{
			bool shown = i < creeps.Count;
			m_creepImages[i].SetVisible(shown);
			// The same index reads m_newCreepImages, so that list needs at least as many entries.
			// The && stops creeps[i] being read for slots past the creep count, and those slots
			// stay hidden.
			m_newCreepImages[i].SetVisible(shown && creeps[i].m_almanacPage && !PlayerProgress.HasCreepPageBeenViewed(creeps[i].m_almanacPage.name));
			if (shown)
				m_creepImages[i].SetImage(creeps[i].CreepIcon());
		}
	}

	void Update()
	{
		m_leaderboard.FrameUpdate();
	}

	public void PlayButtonClicked()
	{
		GameSystem.Get().LoadLevel(m_node.m_levelData.m_id, false, true, false, false);
	}
}
