/*
 * Opens the wave editor through the debug menus, sets a spawn point, night and wave count, and
 * reads back its rows and stat labels. Closing the editor writes the edited spawn data to the XML
 * file that a later level load reads. Each test saves the shipped file's bytes in the constructor
 * and writes them back in Dispose, so a dump never carries over into the next test.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

// The wave editor edits a level's spawn data, pushes it back on close and dumps the XML the level reads.
public class WaveEditorTests : IDisposable
{
	// A dump replaces the copy that the next load reads: the shipped one is put back.
	readonly string m_file = Path.Combine(AppContext.BaseDirectory, GameConstants.C_SPAWN_DATA_DIR + "Level01" + GameConstants.C_SPAWN_DATA_EXT);
	/// <summary>
	/// The shipped XML bytes, kept so Dispose can write them back over any dump.
	/// </summary>
	readonly byte[] m_shipped;

	public WaveEditorTests()
	{
		m_shipped = File.ReadAllBytes(m_file);
	}

	public void Dispose()
	{
		File.WriteAllBytes(m_file, m_shipped);
	}

	/// <summary>
	/// Loads the level and toggles the debug menus, which shows the wave editor. The panel is
	/// returned for assertions.
	/// </summary>
	static WaveEditorPanel Open(string levelID)
	{
		Boot.Level(levelID);
		Boot.Type("UISystem.ToggleDebugMenus");
		return UISystem.Get().m_waveEditorPanel;
	}

	/// <summary>
	/// Types the text into the named edit box, then fires its confirm handler. Any edit other than
	/// nightEdit confirms the wave count.
	/// </summary>
	static void Set(string edit, string text)
	{
		Boot.Type("UIEditBox[" + edit + "].SetText " + text);
		Boot.Type(edit == "nightEdit" ? "WaveEditorPanel.NightEditConfirm" : "WaveEditorPanel.WaveCountEditConfirm");
	}

	/// <summary>
	/// One WaveConfig per wave row, in panel order, for the selected spawn point and night.
	/// </summary>
	static WaveConfig[] Rows(WaveEditorPanel editor)
	{
		return editor.m_waveConfigContentPanel.GetComponentsInChildren<WaveConfig>();
	}

	[Fact]
	public void EditedWavesAreDumpedAndALevelLoadedFromTheFileSpawnsThem()
	{
		WaveEditorPanel editor = Open("Level01");
		Set("waveCountEdit", "3");		// no spawn point chosen yet: nothing to apply
		Assert.Equal("0", editor.m_waveCountEdit.GetText());
		Boot.Type("UIListItemButton[SpawnPoint0].OnListItemClick");
		Assert.Equal("SpawnPoint0", editor.m_spawnPointsList.m_selectedPointLabel.GetText());
		Set("nightEdit", "2");
		Assert.Equal(6, Rows(editor)[0].m_count);
		Set("nightEdit", "1");
		Assert.Equal("4", editor.m_totalStrValueLabel.GetText());
		Set("waveCountEdit", "2");

		WaveConfig added = Rows(editor)[1];
		added.m_countEdit.SetText("2");
		added.CountEditConfirm();
		added.m_spawnDelayEdit.SetText("1");
		added.SpawnDelayEditConfirm();
		added.m_swarmPatternDropdown.SelectItem("Flies");
		added.SwarmPatternDropdownValueChanged();
		Assert.Equal("8", editor.m_totalStrValueLabel.GetText());	// 4 ants, 2 flies of strength 2
		Assert.Equal("7.5", editor.m_spawnDurationValueLabel.GetText());

		// Toggling the menus again closes the editor, which pushes the edits to the level and
		// dumps the XML checked below.
		Boot.Type("UISystem.ToggleDebugMenus");
		Assert.Contains("<SpawnWave count=\"2\" spawnDelay=\"1\" waveDelay=\"0\" swarmPattern=\"Flies\" />", File.ReadAllText(m_file));

		// The reset reloads the level from the dumped file. The edited flies wave must then spawn
		// once defence starts.
		Boot.Type("GameSystem.ResetLevel");
		Boot.Type("BuildingButton[Cake].Click");
		Boot.Type("Player.ClickCell 10 4");
		Boot.Run(2f);
		Boot.Type("ReadyDefendButton.Click");
		Boot.Run(8f);
		Assert.Contains(UnitSystem.Get().m_activeEnemyUnits, e => e.m_id == "Fly");
	}

	[Fact]
	public void TheNightIsClampedToTheLevelsNights()
	{
		WaveEditorPanel editor = Open("Level01");
		Set("nightEdit", "9");
		Assert.Equal("4", editor.m_nightEdit.GetText());
		Assert.Equal(4, editor.m_nightSlider.GetCurrentValue());
		// 115 is the gold total up to night 4. Night 1 alone gives 40.
		Assert.Equal("115", editor.m_totalGoldValueLabel.GetText());
		Set("nightEdit", "0");
		Assert.Equal("1", editor.m_nightEdit.GetText());
		Assert.Equal("40", editor.m_totalGoldValueLabel.GetText());
	}

	[Fact]
	public void AWaveCountKeepsTheOldWavesAddsDefaultOnesAndReachesTheLevelOnlyOnClose()
	{
		WaveEditorPanel editor = Open("Level01");
		// Closing and reopening the editor brings it back before a spawn point is picked. The
		// unnamed click then selects the first list item.
		Boot.Type("UISystem.ToggleDebugMenus");
		Boot.Type("UISystem.ToggleDebugMenus");
		Boot.Type("UIListItemButton.OnListItemClick");
		Set("nightEdit", "4");
		Set("waveCountEdit", "3");
		WaveConfig[] rows = Rows(editor);
		// Two waves already exist and are kept. The third is a default row with count 0 and no
		// swarm pattern.
		Assert.Equal(new[] { 5, 3, 0 }, rows.Select(r => r.m_count));
		Assert.Equal("Flies", rows[1].m_swarmPattern.m_id);
		Assert.Null(rows[2].m_swarmPattern);

		Set("waveCountEdit", "1");
		Assert.Equal("Ants", Rows(editor).Single().m_swarmPattern.m_id);
		// The level's night 4 (index 3) still holds 2 waves, because cutting the count to 1 only
		// reaches the level on close.
		Assert.Equal(2, Level.Get().m_spawnPoints[0].m_spawnNights[3].m_waves.Count);
	}

	[Fact]
	public void StatsSumTheSpawnPointsOverTheLongestDurationAndTheGoldUpToTheNight()
	{
		WaveEditorPanel editor = Open("Level04");
		Set("nightEdit", "3");
		// 3 ants-and-beetles (strength 4) over 4s at one point, 3 flies (2) over 2s at the other; gold 40+25+25
		UILabel[] stats = { editor.m_totalStrValueLabel, editor.m_spawnDurationValueLabel, editor.m_avgStrPerSecValueLabel, editor.m_totalGoldValueLabel, editor.m_strPerGoldValueLabel, editor.m_strPerSPerGoldValueLabel };
		// Totals traced: strength 3×4 + 3×2 = 18, duration is the longer 4s, 18 / 4 = 4.5 per
		// second, gold 90, 18 / 90 = 0.2, and 4.5 / 90 = 0.05.
		Assert.Equal(new[] { "18", "4", "4.5", "90", "0.2", "0.05" }, stats.Select(l => l.GetText()));
		editor.m_spawnPointsList.ListButtonClicked("SpawnPoint1");
		// After SpawnPoint1 is selected, the wave duration shows only that point's 2s.
		Assert.Equal("2s", editor.m_waveDurationLabel.GetText());
	}
}
