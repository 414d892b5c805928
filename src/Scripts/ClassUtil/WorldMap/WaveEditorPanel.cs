/*
 * Copies the loaded level's per-spawn-point, per-night wave lists into a working set, edits them
 * night by night, and writes them back to the level and to an XML file. The working set is
 * m_spawnNightArrays[spawn point][night index], parallel to m_spawnPointNames. The slider and edit
 * box are 1-based; m_currentNightArrayIndex is 0-based. Showing the panel reloads only when the
 * set no longer matches the active level, and hiding it pushes edits and dumps XML. RedrawPanel
 * recomputes the stats and rebuilds one WaveConfig row per wave of the selected spawn point and
 * night, and UpdateWaveData stores a row's values.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;

public class WaveEditorPanel : UIControl
{
	public WaveConfig m_waveConfigPrefab;
	public SpawnPointList m_spawnPointsList;
	public UIEditBox m_nightEdit;
	public UISlider m_nightSlider;
	public UILabel m_totalStrValueLabel;
	public UILabel m_avgStrPerSecValueLabel;
	public UILabel m_spawnDurationValueLabel;
	public UILabel m_strPerGoldValueLabel;
	public UILabel m_strPerSPerGoldValueLabel;
	public UILabel m_totalGoldValueLabel;
	public UIEditBox m_waveCountEdit;
	public Transform m_waveConfigContentPanel;
	public UILabel m_waveDurationLabel;

	/// <summary>
	/// Number of nights in the loaded level, used as the slider maximum and the clamp bound for
	/// typed nights.
	/// </summary>
	private int m_nightIndexCount = 0;
	private int m_currentNightArrayIndex = 0;
	/// <summary>
	/// Cleared while this code writes to the edit boxes or slider, so their change handlers return
	/// early instead of acting on the code's own updates.
	/// </summary>
	private bool m_controlsEnabled = true;
	/// <summary>
	/// Level ID the working set was loaded from, compared with the active level to detect a stale
	/// set.
	/// </summary>
	private string m_currentLevelName = string.Empty;

	/// <summary>
	/// Rows built by RedrawPanel, destroyed and rebuilt on every redraw.
	/// </summary>
	private List<WaveConfig> m_waveConfigPanels = new List<WaveConfig>();

	private int m_selectedSpawnPoint = -1; // -1 means no spawn point selected
	private List<string> m_spawnPointNames = new List<string>();
	/// <summary>
	/// One entry per spawn point in level.m_spawnPoints order. Each entry is the night list that
	/// CopySpawnNights returned for m_nightIndexCount nights.
	/// </summary>
	private List<List<SpawnNight>> m_spawnNightArrays = new List<List<SpawnNight>>();

	public void LoadSpawnDataFromLevel() 
	{
		if ( !GameSystem.Get().m_levelLoaded )
		{
			return;
		}
		Level level = Level.Get();
		// Controls stay disabled while the slider and edit box are set below, so their handlers do
		// not run against the half-loaded state.
		m_controlsEnabled = false;

		m_nightIndexCount = level.m_dayCount;
		m_currentNightArrayIndex = 0;
		m_spawnNightArrays.Clear();

		m_spawnPointNames = new List<string>();
		for ( int spawnIndex = 0; spawnIndex < level.m_spawnPoints.Count; spawnIndex++ )
		{
			SpawnPoint spawnPoint = level.m_spawnPoints[spawnIndex];
			m_spawnNightArrays.Add( spawnPoint.CopySpawnNights( m_nightIndexCount ) );
			m_spawnPointNames.Add( spawnPoint.name );
		}
		m_spawnPointsList.ClearList();
		m_spawnPointsList.PopulateList( m_spawnPointNames );
		// The selection resets because the list was repopulated; with -1 the panel shows no wave
		// rows.
		m_selectedSpawnPoint = -1;
		m_spawnPointsList.m_selectedPointLabel.SetText( string.Empty );

		m_nightSlider.SetMinValue( 1 );
		m_nightSlider.SetMaxValue( m_nightIndexCount );
		// Night index 0 is shown as night 1.
		m_nightSlider.SetCurrentValue( m_currentNightArrayIndex+1 );
		m_nightEdit.SetText( m_currentNightArrayIndex+1 );

		m_controlsEnabled = true;

		m_currentLevelName = GameSystem.Get().m_activeLevelID;

		RedrawPanel();
	}

	public void PushSpawnDataToLevel()
	{
		if ( !GameSystem.Get().m_levelLoaded )
		{
			return;
		}
		// Nothing is written when the set came from another level or the spawn point counts
		// differ, because index i must map to level spawn point i.
		if ( !ValidateSpawnPointsMatchCurrentLevel() )
		{
			return;
		}

		Level level = Level.Get();
		if ( level == null )
		{
			return;
		}

		for ( int spawnIndex = 0; spawnIndex < level.m_spawnPoints.Count; spawnIndex++ )
		{
			level.UpdateSpawnPointData( spawnIndex, m_spawnNightArrays[spawnIndex] );
		}
	}

	private bool ValidateSpawnPointsMatchCurrentLevel()
	{
		if ( !GameSystem.Get().m_levelLoaded )
		{
			return false;
		}
		int unsavedSpawnPoints = m_spawnNightArrays.Count;
		// An empty working set counts as a mismatch, so the first OnControlShow always loads.
		if ( unsavedSpawnPoints == 0 )
		{
			return false;
		}

		if ( GameSystem.Get().m_activeLevelID != m_currentLevelName )
		{
			return false;
		}

		Level level = Level.Get();
		if ( level == null )
		{
			return false;
		}
		int numSpawnPoints = level.m_spawnPoints.Count;
		if ( numSpawnPoints != unsavedSpawnPoints )
		{
			return false;
		}

		return true;
	}

	public override void OnControlShow()
	{
		if ( !ValidateSpawnPointsMatchCurrentLevel() )
		{
			LoadSpawnDataFromLevel();
		}
	}

	public override void OnControlHide()
	{
		// Pushing checks the match itself; the XML dump is gated the same way, so a stale set is
		// neither applied nor written.
		PushSpawnDataToLevel(); // save spawn data
		if ( ValidateSpawnPointsMatchCurrentLevel() )
		{
			DumpDataToXMLFile();
		}
	}

	public void UpdateWaveData( WaveConfig waveConfig )
	{
		// A new SpawnWave is built from the row with its delays converted to game loops. It
		// replaces the entry at the row's wave ID in the selected spawn point's current night.
		// Rows exist only while a spawn point is selected, because RedrawPanel makes none
		// otherwise.
		SpawnWave wave = new SpawnWave();
		wave.m_count = waveConfig.m_count;
		wave.m_spawnDelayLoops = waveConfig.m_spawnDelay.ToGameLoops();
		wave.m_waveDelayLoops = waveConfig.m_waveDelay.ToGameLoops();

		if ( waveConfig.m_swarmPattern )
		{
			wave.m_swarmPattern = waveConfig.m_swarmPattern.m_id;
		}
		else
		{
			// Without a pattern, the wave stores an empty ID.
			wave.m_swarmPattern = string.Empty;
		}

		int waveID = waveConfig.m_waveID;
		m_spawnNightArrays[m_selectedSpawnPoint][m_currentNightArrayIndex].m_waves[waveID] = wave;
	}

	public void SpawnPointSelected( string spawnName ) 
	{
		// This is a linear search by name. With duplicate names the first match wins, and an
		// unknown name keeps the previous selection.
		for ( int index = 0; index < m_spawnPointNames.Count; index++ )
		{
			if ( m_spawnPointNames[index] == spawnName )
			{
				m_selectedSpawnPoint = index;
				break;
			}
		}
		RedrawPanel();
	}

	public void NightEditConfirm()
	{
		if ( !m_controlsEnabled )
		{
			return;
		}

		// validate night number
		int enteredNight = Util.IntParseFast( m_nightEdit.GetText() );
		// Example with 7 nights: entering 0 becomes 1 and entering 9 becomes 7, and the box is
		// rewritten in both cases. The array index is the clamped night minus one.
		int clampedNight = Mathf.Clamp( enteredNight, 1, m_nightIndexCount );
		m_controlsEnabled = false;
		if ( enteredNight != clampedNight )
		{
			m_nightEdit.SetText( clampedNight );	// update text box to clamped value
		}
		m_nightSlider.SetCurrentValue( clampedNight );
		m_controlsEnabled = true;

		m_currentNightArrayIndex = clampedNight-1;
		RedrawPanel();
	}

	public void NightSliderValueChanged()
	{
		if ( !m_controlsEnabled )
		{
			return;
		}
		int sliderValue = m_nightSlider.GetCurrentValue();
		m_controlsEnabled = false;
		// The edit box is updated with controls disabled, so its own handler ignores this echo.
		m_nightEdit.SetText( sliderValue );
		m_controlsEnabled = true;

		m_currentNightArrayIndex = sliderValue-1;
		RedrawPanel();
	}

	public void WaveCountEditConfirm()
	{
		if ( !m_controlsEnabled )
		{
			return;
		}

		// validate wave count
		int enteredCount = Util.IntParseFast( m_waveCountEdit.GetText() );
		// Negative counts become 0; there is no upper bound.
		int clampedCount = Mathf.Max( enteredCount, 0 );
		if ( enteredCount != clampedCount )
		{
			m_controlsEnabled = false;
			m_waveCountEdit.SetText( clampedCount );	// update text box to clamped value
			m_controlsEnabled = true;
		}

		// With no spawn point selected, only the display refreshes and no count is stored.
		if ( m_selectedSpawnPoint == -1 )
		{
			RedrawPanel();
			return;
		}

		List<SpawnWave> newWaves = new List<SpawnWave>();
		SpawnNight night = m_spawnNightArrays[m_selectedSpawnPoint][m_currentNightArrayIndex];
		// Existing waves are kept up to the new count and the rest are filled with default waves.
		// For example, 3 waves resized to 5 keeps all 3 and adds 2, and resized to 2 keeps the
		// first 2.
		int loopIndex = Mathf.Min( night.m_waves.Count, clampedCount );
		for ( int i = 0; i < loopIndex; i++ )
		{
			newWaves.Add( night.m_waves[i] );	// preserve old spawns where possible to maintain old data set
		}
		for ( int i = loopIndex; i < clampedCount; i++ )
		{
			newWaves.Add( new SpawnWave() );	// create new default spawns for the others
		}
		m_spawnNightArrays[m_selectedSpawnPoint][m_currentNightArrayIndex].m_waves = newWaves;

		RedrawPanel();
	}

	public void RedrawStats()
	{
		if ( !GameSystem.Get().m_levelLoaded ) 
		{
			return;
		}

		// Strength is summed over all spawn points. Duration is the longest single spawn point's
		// total for the current night, not a sum.
		int totalStrength = 0; // for all spawn points
		FixedPoint timeDelay = 0; // all loops, all counts, at largest spawn point
		for ( int spawnIndex = 0; spawnIndex < m_spawnNightArrays.Count; spawnIndex++ ) // for each spawn point
		{
			SpawnNight night = m_spawnNightArrays[spawnIndex][m_currentNightArrayIndex];
			int waveCount = night.m_waves.Count;
			FixedPoint spawnDuration = 0;
			for ( int waveIndex = 0; waveIndex < waveCount; waveIndex++ ) // for each wave loop
			{
				SpawnWave wave = night.m_waves[waveIndex];
				SwarmPattern pattern = UnitSystem.Get().SwarmPatternFromId( wave.m_swarmPattern );
				// Waves whose pattern ID does not resolve are logged and add no strength, but
				// their timing still counts.
				if ( !pattern )
				{
					print( "no swarm pattern: " + wave.m_swarmPattern );
				}
				else
				{
					totalStrength += pattern.StrengthRating() * wave.m_count;
				}
				// Each wave spans (count - 1) spawn gaps plus its wave delay. For example, count 5
				// with a 0.5s spawn delay and a 2s wave delay gives 4 × 0.5 + 2 = 4s. A count of 0
				// adds only the wave delay.
				spawnDuration += (FixedPoint)Mathf.Max( wave.m_count - 1, 0 ) * FixedPoint.GameLoopsToTime( wave.m_spawnDelayLoops );
				spawnDuration += FixedPoint.GameLoopsToTime( wave.m_waveDelayLoops );
			}
			if ( spawnIndex == m_selectedSpawnPoint )
			{
				// Only the selected spawn point's duration reaches this label; with nothing
				// selected the label keeps its old text.
				m_waveDurationLabel.SetText( spawnDuration.ToString() + "s" );
			}
			timeDelay = FixedPoint.Max( timeDelay, spawnDuration );
		}

		m_totalStrValueLabel.SetText( totalStrength );
		m_spawnDurationValueLabel.SetText( (string)timeDelay );
		float avgStrPerSec = 0f;
		if ( timeDelay > 0 )
		{
			avgStrPerSec = (float)totalStrength / (float)timeDelay;
		}
		m_avgStrPerSecValueLabel.SetText( avgStrPerSec );


		// Gold is summed over days 0 to the current night index, capped at the last m_goldPerDay
		// entry. For example, night index 4 with 3 entries sums entries 0 to 2. An empty list
		// gives -1 and a total of 0.
		int dayIndex = Mathf.Min( m_currentNightArrayIndex, Level.Get().m_goldPerDay.Count - 1);
		int totalGold = 0;
		for ( int index = 0; index <= dayIndex; index++ )
		{
			totalGold += Level.Get().m_goldPerDay[index];
		}
		float strPerGold = 0f;
		float strPerSecPerGold = 0f;
		// Both gold ratios stay 0 when the gold total is 0.
		if ( totalGold > 0 )
		{
			strPerGold = (float)totalStrength / (float)totalGold;
			strPerSecPerGold = avgStrPerSec / totalGold;
		}
		m_strPerGoldValueLabel.SetText( strPerGold );
		m_strPerSPerGoldValueLabel.SetText( strPerSecPerGold );
		m_totalGoldValueLabel.SetText( totalGold );
	}

	public void RedrawPanel()
	{
		RedrawStats();

		// With nothing selected, an empty SpawnNight is used and waveCount stays 0, so old rows
		// are cleared and none are built.
		SpawnNight spawnNight = new SpawnNight();
		int waveCount = 0;
		if ( m_selectedSpawnPoint != -1 )
		{
			spawnNight = m_spawnNightArrays[m_selectedSpawnPoint][m_currentNightArrayIndex];
			waveCount = spawnNight.m_waves.Count;
		}
		m_controlsEnabled = false;
		m_waveCountEdit.SetText( waveCount );
		m_controlsEnabled = true;

		// Rows are always rebuilt from scratch, so row i matches wave i of the current night.
		for ( int index = m_waveConfigPanels.Count - 1; index >= 0; index-- )
		{
			UnityEngine.Object.Destroy( m_waveConfigPanels[index].gameObject );
		}
		m_waveConfigPanels.Clear();
		for ( int i = 0; i < waveCount; i++ )
		{
			SpawnWave wave = spawnNight.m_waves[i];
			// A null entry is shown with default values but is not written back to the list.
			if ( wave == null )
			{
				wave = new SpawnWave();
			}

			SwarmPattern swarmPattern = UnitSystem.Get().SwarmPatternFromId( wave.m_swarmPattern );
			
			GameObject waveObject = GameObject.Instantiate( m_waveConfigPrefab.gameObject );
			WaveConfig waveConfig = waveObject.GetComponent<WaveConfig>();
			waveConfig.transform.SetParent( m_waveConfigContentPanel, false );
			// Delays are passed as time values converted from game loops, with i as the row's wave
			// index and this panel as owner.
			waveConfig.SetupPanel( i, wave.m_count, FixedPoint.GameLoopsToTime( wave.m_spawnDelayLoops ), FixedPoint.GameLoopsToTime( wave.m_waveDelayLoops ), swarmPattern, this );
			m_waveConfigPanels.Add( waveConfig );
		}
	}

	public void DumpDataToXMLFile()
	{
		if ( !GameSystem.Get().m_levelLoaded ) 
		{
			return;
		}

		// The file name is the level's spawn data asset name plus the extension, and the directory
		// is created when missing.
		string filePath = GameConstants.C_SPAWN_DATA_DIR;
		string fileName = Level.Get().m_spawnDataFile.name + GameConstants.C_SPAWN_DATA_EXT;

		DirectoryInfo testDir = new DirectoryInfo( filePath );
		if ( !testDir.Exists )
		{
			Directory.CreateDirectory( filePath );
		}

		XmlDocument xmlDoc = new XmlDocument();
		// The XML layout is a SpawnPoints root with one SpawnPoint per spawn point (name, index),
		// then one SpawnNight per night (index), then one SpawnWave per wave. Each SpawnWave holds
		// count, delays as time values rather than loops, and the swarm pattern ID.
		XmlNode docNode = xmlDoc.CreateXmlDeclaration( "1.0", "UTF-8", null );
		xmlDoc.AppendChild( docNode );

		XmlNode spawnPointsNode = xmlDoc.CreateElement( "SpawnPoints" );
		xmlDoc.AppendChild( spawnPointsNode );

		for ( int spawnIndex = 0; spawnIndex < m_spawnNightArrays.Count; spawnIndex++ ) // for each spawn point
		{
			XmlNode spawnPointNode = xmlDoc.CreateElement( "SpawnPoint" );
			XmlAttribute spawnNameAttr = xmlDoc.CreateAttribute( "name" );
			spawnNameAttr.Value = m_spawnPointNames[spawnIndex];
			spawnPointNode.Attributes.Append( spawnNameAttr );
			XmlAttribute spawnIndexAttr = xmlDoc.CreateAttribute( "index" );
			spawnIndexAttr.Value = spawnIndex.ToString();
			spawnPointNode.Attributes.Append( spawnIndexAttr );

			List<SpawnNight> spawnNights = m_spawnNightArrays[spawnIndex];
			for ( int nightIndex = 0; nightIndex < spawnNights.Count; nightIndex++ ) // for each night index
			{
				SpawnNight spawnNight = spawnNights[nightIndex];

				XmlNode spawnNightNode = xmlDoc.CreateElement( "SpawnNight" );
				XmlAttribute nightIndexAttr = xmlDoc.CreateAttribute( "index" );
				nightIndexAttr.Value = nightIndex.ToString();
				spawnNightNode.Attributes.Append( nightIndexAttr );

				List<SpawnWave> waves = spawnNight.m_waves;
				for ( int waveIndex = 0; waveIndex < waves.Count; waveIndex++ ) // for each wave loop
				{
					SpawnWave wave = waves[waveIndex];
					XmlNode spawnWaveNode = xmlDoc.CreateElement( "SpawnWave" );
					XmlAttribute countAttr = xmlDoc.CreateAttribute( "count" );
					countAttr.Value = wave.m_count.ToString();
					spawnWaveNode.Attributes.Append( countAttr );
					XmlAttribute spawnDelayAttr = xmlDoc.CreateAttribute( "spawnDelay" );
					spawnDelayAttr.Value = FixedPoint.GameLoopsToTime( wave.m_spawnDelayLoops ).ToString();
					spawnWaveNode.Attributes.Append( spawnDelayAttr );
					XmlAttribute waveDelayAttr = xmlDoc.CreateAttribute( "waveDelay" );
					waveDelayAttr.Value = FixedPoint.GameLoopsToTime( wave.m_waveDelayLoops ).ToString();
					spawnWaveNode.Attributes.Append( waveDelayAttr );
					XmlAttribute swarmPatternAttr = xmlDoc.CreateAttribute( "swarmPattern" );
					swarmPatternAttr.Value = wave.m_swarmPattern;
					spawnWaveNode.Attributes.Append( swarmPatternAttr );

					spawnNightNode.AppendChild( spawnWaveNode );
				}
				spawnPointNode.AppendChild( spawnNightNode );
			}
			spawnPointsNode.AppendChild( spawnPointNode );
		}
		// The path is plain concatenation, so the directory constant needs a trailing separator
		// for the file to land inside it.
		xmlDoc.Save( filePath + fileName );
	}
}
