using System.Collections.Generic;
using UnityEngine;

// A level on the world map; shown once its prerequisite level is won.
public class MapNode : UIControl
{
	public LevelData m_levelData;
	public MapNode m_prerequisiteLevel;
	public UIImage m_image;
	public List<Sprite> m_victoryLevelSprites = new List<Sprite>();		// By victory level: not won, won, won untouched

	public void SetMapNodeImage()
	{
		int victoryLevel = PlayerProgress.GetVictoryLevelForLevel(m_levelData.m_id);
		if (victoryLevel < m_victoryLevelSprites.Count)
			m_image.SetImage(m_victoryLevelSprites[victoryLevel]);
	}

	public void NodeClicked()
	{
		WorldMapPanel worldMapPanel = WorldMapPanel.Get();
		worldMapPanel.SetSelectedNode(this);
		worldMapPanel.TutorialStep2();
		PlayerProgress.SetLastLevel(m_levelData.m_id);
		worldMapPanel.m_mapNodePopupPanel.SetNode(this);
	}
}
