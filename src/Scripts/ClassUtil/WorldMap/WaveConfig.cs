/*
 * SetupPanel stores one wave's values and its editor, fills the boxes and lists every swarm
 * pattern id in the dropdown. It must run first, because each confirm handler reparses its box
 * into the stored value, reports the row to that editor and then has it redraw its stats.
 */
using System.Collections.Generic;
using System.Globalization;

// One wave's row in the wave editor: count, spawn delay, wave delay and swarm pattern; each edit goes back to the editor.
public class WaveConfig : UIControl
{
	public UIEditBox m_countEdit;
	public UIEditBox m_spawnDelayEdit;
	public UIEditBox m_waveDelayEdit;
	public UIDropdown m_swarmPatternDropdown;

	public int m_waveID { get; private set; }
	public int m_count { get; private set; }
	public FixedPoint m_spawnDelay { get; private set; }
	public FixedPoint m_waveDelay { get; private set; }
	public SwarmPattern m_swarmPattern { get; private set; }

	private WaveEditorPanel m_owner;

	public void SetupPanel(int waveID, int count, FixedPoint spawnDelay, FixedPoint waveDelay, SwarmPattern swarmPattern, WaveEditorPanel owner)
	{
		m_waveID = waveID;
		m_count = count;
		m_spawnDelay = spawnDelay;
		m_waveDelay = waveDelay;
		m_swarmPattern = swarmPattern;
		m_owner = owner;
		name = "Wave" + waveID;

		m_countEdit.SetText(count);
		m_spawnDelayEdit.SetText(spawnDelay.ToString());
		m_waveDelayEdit.SetText(waveDelay.ToString());

		List<string> patternIDs = new List<string>();
		List<SwarmPattern> patterns = UnitSystem.Get().m_swarmPatterns;
		for (int i = 0; i < patterns.Count; i++)
			patternIDs.Add(patterns[i].m_id);
		m_swarmPatternDropdown.SetList(patternIDs);
		// Without a pattern, the dropdown keeps its default selection while m_swarmPattern stays
		// null.
		if (swarmPattern)
			m_swarmPatternDropdown.SelectItem(swarmPattern.m_id);
	}

	public void CountEditConfirm()
	{
		// Only digits count, so "-5" gives 5 and an empty box gives 0.
		m_count = Util.IntParseFast(m_countEdit.GetText());
		WaveChanged();
	}

	public void SpawnDelayEditConfirm()
	{
		m_spawnDelay = ParseSeconds(m_spawnDelayEdit.GetText());
		WaveChanged();
	}

	public void WaveDelayEditConfirm()
	{
		m_waveDelay = ParseSeconds(m_waveDelayEdit.GetText());
		WaveChanged();
	}

	public void SwarmPatternDropdownValueChanged()
	{
		// A selection that matches no pattern gives null.
		m_swarmPattern = UnitSystem.Get().SwarmPatternFromId(m_swarmPatternDropdown.CurrentSelectionText());
		WaveChanged();
	}

	private static FixedPoint ParseSeconds(string text)
	{
		float seconds;
		float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds);
		// A failed parse leaves 0, and negatives clamp to 0. The invariant culture reads "1.5",
		// while "1,5" fails and gives 0.
		return seconds < 0f ? 0f : seconds;
	}

	private void WaveChanged()
	{
		m_owner.UpdateWaveData(this);
		m_owner.RedrawStats();
	}
}
