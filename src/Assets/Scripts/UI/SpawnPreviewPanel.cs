/*
 * Shows a row of creep icons with counts for the coming night. AddWaveData folds each wave's
 * creeps into the parallel lists m_creeps and m_counts, merging entries by creep id. RedrawPanel
 * then rebuilds one SpawnPreviewWave per entry in that same order, and DecrementCreepCount relies
 * on that shared order to tick counts down.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class SpawnPreviewPanel : UIControl {

	public GameObject m_spawnWavePrefab;

	public string m_waveStringLink; 		
	public UILabel m_waveCountLabel;		
	public UIControl m_wavesControl;		
	
	public int c_xOffset = 50;				// wave 1's x, relative to the parent
	public int c_yOffset = 80;

	public int c_rectWidthPerCreep = 136;	// Wave panel width, for each creep
	public int c_rectWidthPadding = 60;		// Wave panel width, buffer
	
	private List<EnemyUnit> m_creeps = new List<EnemyUnit>();
	/// <summary>
	/// Same length and order as m_creeps; entry i is the running total for creep i.
	/// </summary>
	private List<int> m_counts = new List<int>();
	
	private List<SpawnPreviewWave> m_waves = new List<SpawnPreviewWave>();




	public void UpdateWaveLabel(int currentDay) {
		Level level = Level.Get();
		// The day shown is capped at the level's day count, e.g. day 12 of 10 reads 10/10.
		m_waveCountLabel.SetText(GameStrings.String(m_waveStringLink) + Mathf.Min(currentDay, level.m_dayCount) + "/" + level.m_dayCount);
	}

	
	
	
	public void ClearWaveData() {
		m_creeps.Clear();
		m_counts.Clear();

		RedrawPanel();
	}

	
	
	
	/// <summary>
	/// Every creep in a wave's swarm pattern gets that wave's full count; e.g. a count-5 wave of
	/// creeps A and B plus a count-3 wave of A gives A 8 and B 5. New data adds to what is already
	/// listed until ClearWaveData.
	/// </summary>
	public void AddWaveData(SpawnNight spawnNight) {
		if(spawnNight == null || spawnNight.m_waves.Count == 0) return;

		for(int i = 0; i < spawnNight.m_waves.Count; ++i) {
			SwarmPattern swarmPattern = UnitSystem.Get().SwarmPatternFromId(spawnNight.m_waves[i].m_swarmPattern);

			for(int j = 0; j < swarmPattern.m_creeps.Count; ++j) {
				int existingIndex = ListIndexForCreep(swarmPattern.m_creeps[j]);

				if(existingIndex < 0) {
					m_creeps.Add(swarmPattern.m_creeps[j]);
					m_counts.Add(spawnNight.m_waves[i].m_count);
				} else {
					m_counts[existingIndex] += spawnNight.m_waves[i].m_count;
				}
			}
		}

		RedrawPanel();
	}

	
	
	
	public void RedrawPanel() {
		for(int i = 0; i < m_waves.Count; ++i) {
			Destroy(m_waves[i].gameObject);
		}
		m_waves.Clear();

		for(int i = 0; i < m_creeps.Count; ++i) {
			GameObject obj = Instantiate(m_spawnWavePrefab);
			RectTransform objRect = obj.GetComponent<RectTransform>();
			SpawnPreviewWave spawnWave = obj.GetComponent<SpawnPreviewWave>();

			// Each entry sits c_rectWidthPerCreep further right than the last; with the defaults
			// the third creep (i = 2) lands at x 2*136+50 = 322.
			float xPos = i * c_rectWidthPerCreep + c_xOffset;

			obj.transform.SetParent(m_wavesControl.transform, false);			
			objRect.anchoredPosition = new Vector2(xPos, c_yOffset);

			spawnWave.SetCreep(m_creeps[i]);
			spawnWave.SetImage(m_creeps[i].CreepIcon());
			spawnWave.SetCount(m_counts[i]);

			string displayName = GameStrings.String(m_creeps[i].m_displayName);
			spawnWave.SetTooltip(displayName);

			m_waves.Add(spawnWave);
		}

		// With the defaults, three creeps give a width of 3*136+60 = 468; the height comes from
		// this panel's own rect, not from the waves control.
		int newXSize = m_creeps.Count * c_rectWidthPerCreep + c_rectWidthPadding;
		Vector2 newRectSize = new Vector2 (newXSize, m_rectTransform.sizeDelta.y);
		
		m_wavesControl.m_rectTransform.sizeDelta = newRectSize;

		// An empty list hides the whole panel.
		if(m_creeps.Count == 0) {
			SetVisible(false);
		} else {
			SetVisible(true);
		}
	}

	
	
	
	private int ListIndexForCreep(EnemyUnit creep) {
		for(int i = 0; i < m_creeps.Count; ++i) {
			if(creep.m_id == m_creeps[i].m_id) {
				return i;
			}
		}

		return -1;
	}

	
	
	
	/// <summary>
	/// Index i into m_waves also indexes m_counts, because both follow m_creeps order; only the
	/// first matching entry is decremented.
	/// </summary>
	public void DecrementCreepCount(EnemyUnit creep) {
		for(int i = 0; i < m_waves.Count; ++i) {
			if(m_waves[i].m_creep.m_id == creep.m_id) {
				m_counts[i]--;
				m_waves[i].SetCount(m_counts[i]);
				break;
			}
		}
	}

	
	
	
	public void ToggleAllWavesPanel() {
		UISystem.Get().m_allWavesPanel.ToggleVisible();
	}
}
