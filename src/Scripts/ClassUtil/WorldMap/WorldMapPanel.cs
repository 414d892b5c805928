/*
 * Drives the world map screen. It collects the MapNode children and shows or hides each node by
 * run mode and by whether its prerequisite level has a victory. On start it runs the one-time
 * tutorial, the completion popups, the cloud covers over locked worlds, stat reporting and
 * unpausing. Get returns the instance stored in Awake. When no GameSystem exists yet, Awake asks
 * it to load using the current scene's name and returns before base Awake and node collection.
 */
using System.Collections.Generic;
	
public class WorldMapPanel : UIControl
{
	public MapNodePopupPanel m_mapNodePopupPanel;

	public UnityEngine.Transform m_world2Clouds;
	public UnityEngine.Transform m_world3Clouds;

	public LevelData m_endOfGameLevel;
	public LevelData m_endOfFreeDemoLevel;
	public LevelData m_world2UnlockLevel;
	public LevelData m_world3UnlockLevel;

	public List<MapNode> m_strawberryLevels;
	public List<MapNode> m_carrotLevels;
	public List<MapNode> m_pineappleLevels;

	public UIButton m_almanacButton;

	public TutorialPanel m_tutorialPanel1;
	public UIImage m_tutorialArrow1;
	public TutorialPanel m_tutorialPanel2;
	public UIImage m_tutorialArrow2;

	static WorldMapPanel m_instance = null;

	public List<MapNode> m_mapNodes { get; private set; }
	public MapNode m_selectedNode { get; private set; }

	private bool m_runningTutorial = false;

	public static WorldMapPanel Get() 
	{
		return m_instance;
	}

	protected override void Awake()
	{
		if ( GameSystem.Get() == null )
		{
			GameSystem.LoadGameSystem( UnityEngine.SceneManagement.SceneManager.GetActiveScene().name );
			return;
		}
		
		base.Awake();

		m_instance = this;

		m_mapNodes = new List<MapNode>();
		// Only active children are collected, and they fill the list just created.
		GetComponentsInChildren<MapNode>( false, m_mapNodes );
	}

	protected override void Start()
	{
		base.Start();

		GameSystem gameSys = GameSystem.Get();

		UpdateMap();

		List<string> levelIDs = new List<string>();
		for ( int index = 0; index < m_mapNodes.Count; index++ )
		{
			levelIDs.Add( m_mapNodes[index].m_levelData.m_id );
		}
		// Leaderboard data is requested for the level of every collected node.
		LeaderboardCache.QueryData( levelIDs, false );

		if ( !PlayerProgress.HasSeenWorldMapTutorial() )
		{
			StartTutorial();
		}

		// The end-of-game popup shows once, in steam or standalone mode, after the end level has a
		// victory. The demo popup has no seen flag, so it shows on every map start once the demo's
		// last level is won.
		if ( ( gameSys.m_runMode == RunMode.steam || gameSys.m_runMode == RunMode.standalone )
			&& !PlayerProgress.HasSeenEndOfGamePopup() && PlayerProgress.GetVictoryLevelForLevel( m_endOfGameLevel.m_id ) > 0 )
		{
			UISystem.Get().m_gameCompletePanel.SetVisible( true );
			PlayerProgress.SetHasSeenEndOfGamePopup();
		}
		else if ( gameSys.m_runMode == RunMode.freeDemo && PlayerProgress.GetVictoryLevelForLevel( m_endOfFreeDemoLevel.m_id ) > 0 )
		{
			UISystem.Get().m_freeDemoCompletePanel.SetVisible( true );
		}

		m_almanacButton.SetVisible( true );

		// unlock clouds
		if ( gameSys.m_runMode != RunMode.freeDemo && PlayerProgress.GetVictoryLevelForLevel( m_world2UnlockLevel.m_id ) > 0 )
		{
			m_world2Clouds.gameObject.SetActive( false );
		}
		else
		{
			m_world2Clouds.gameObject.SetActive( true );
		}
		if ( gameSys.m_runMode != RunMode.freeDemo && PlayerProgress.GetVictoryLevelForLevel( m_world3UnlockLevel.m_id ) > 0 )
		{
			m_world3Clouds.gameObject.SetActive( false );
		}
		else
		{
			m_world3Clouds.gameObject.SetActive( true );
		}

		// update steam stats
		List<string>			levelList			= new List<string>();
		List<AchievementStats>	achievementStatList	= new List<AchievementStats>();
		List<int>				statValueList		= new List<int>();
		
		for ( int levelIndex = 0; levelIndex < m_strawberryLevels.Count; levelIndex++ )
		{
			levelList.Add( m_strawberryLevels[levelIndex].m_levelData.m_id );
		}
		achievementStatList.Add( AchievementStats.STAT_STRAWBERRY_LEVELS_NO_TOUCHING );
		statValueList.Add( PlayerProgress.GetNoTouchingCountForLevels( levelList ) );
		
		levelList.Clear();
		for ( int levelIndex = 0; levelIndex < m_carrotLevels.Count; levelIndex++ )
		{
			levelList.Add( m_carrotLevels[levelIndex].m_levelData.m_id );
		}
		achievementStatList.Add( AchievementStats.STAT_CARROT_LEVELS_NO_TOUCHING );
		statValueList.Add( PlayerProgress.GetNoTouchingCountForLevels( levelList ) );

		levelList.Clear();
		for ( int levelIndex = 0; levelIndex < m_pineappleLevels.Count; levelIndex++ )
		{
			levelList.Add( m_pineappleLevels[levelIndex].m_levelData.m_id );
		}		
		achievementStatList.Add( AchievementStats.STAT_PINEAPPLE_LEVELS_NO_TOUCHING );
		statValueList.Add( PlayerProgress.GetNoTouchingCountForLevels( levelList ) );

		SteamManager.SetMultipleStats( achievementStatList, statValueList );

		UISystem.Get().m_loadingPanel.FadeOut();

		gameSys.SetPaused( false ); // Always ensure game starts unpaused
		gameSys.SetHiddenPause( false );
	}

	public override void MouseDown()
	{
		base.MouseDown();
		// A click on the map background hides the node popup and the second tutorial step, and
		// sets the last level to empty.
		m_mapNodePopupPanel.SetVisible( false );
		PlayerProgress.SetLastLevel( string.Empty );
		m_tutorialPanel2.SetVisible( false );
		m_tutorialArrow2.SetVisible( false );
	}

	public void UpdateMap()
	{
		GameSystem gameSys = GameSystem.Get();

		m_mapNodePopupPanel.SetVisible( false );
		for ( int nodeIndex = 0; nodeIndex < m_mapNodes.Count; nodeIndex++ )
		{
			MapNode node = m_mapNodes[nodeIndex];
			MapNode prereqNode = node.m_prerequisiteLevel;

			// ensure we don't show the hidden free demo levels as available
			if ( gameSys.m_runMode == RunMode.freeDemo )
			{
				// In free demo the demo branch always ends in continue, so the general rule below
				// never runs for it.
				if ( !gameSys.m_freeDemoLevelList.Contains( node.m_levelData ) )
				{
					node.SetVisible( false );
					continue;
				}

				// Don't show any that don't have the appropriate prerequisite passed, either
				if ( prereqNode && PlayerProgress.GetVictoryLevelForLevel( prereqNode.m_levelData.m_id ) == 0 )
				{
					node.SetVisible( false );
					continue;
				}
				else
				{
					node.SetMapNodeImage();
					node.SetVisible( true );
					continue;
				}
			}

			// A node without a prerequisite is always shown; otherwise the prerequisite level
			// needs a nonzero victory level.
			if ( prereqNode && PlayerProgress.GetVictoryLevelForLevel( prereqNode.m_levelData.m_id ) == 0 )
			{
				node.SetVisible( false );
			}
			else
			{
				node.SetMapNodeImage();
				node.SetVisible( true );
			}
		}
	}

	public void SetSelectedNode( MapNode node )
	{
		m_selectedNode = node;
	}

	public void SettingsButtonClicked()
	{
		UISystem sys = UISystem.Get();
		// Settings toggles only while the bug report panel is not visible in the hierarchy.
		if ( !sys.m_bugReportPanel.GetVisibleInHierarchy() )
		{
			sys.m_settingsPanel.ToggleVisible();
		}
	}

	public void AlmanacButtonClicked()
	{
		UISystem.Get().m_almanacPanel.ToggleVisible();
	}

	public void StartTutorial()
	{
		// The flag lets TutorialStep2 act only after StartTutorial. Step 2 marks the tutorial as
		// seen and clears the flag, so later calls do nothing.
		m_runningTutorial = true;
		m_tutorialPanel1.SetTutorialText( "Tutorial/WorldMap1", false );
		m_tutorialPanel1.SetVisible( true );
		m_tutorialArrow1.SetVisible( true );
	}

	public void TutorialStep2()
	{
		if ( !m_runningTutorial )
		{
			return;
		}

		m_tutorialPanel1.SetVisible( false );
		m_tutorialArrow1.SetVisible( false );

		m_tutorialPanel2.SetTutorialText( "Tutorial/WorldMap2", false );
		m_tutorialPanel2.SetVisible( true );
		m_tutorialArrow2.SetVisible( true );

		PlayerProgress.SetHasSeenWorldMapTutorial();
		m_runningTutorial = false;
	}
}
