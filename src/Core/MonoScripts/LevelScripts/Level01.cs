using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tutorial stages run from -1 to 6. A 0.25 s timer moves -1 to 0. Placing the cake jumps 0
/// straight to 3, the intro. A worker on a harvestable moves to 4. The strawberry hint is 5, and
/// firing a strawberry moves to 6.
/// </summary>
public class Level01 : MonoBehaviour, ILevelScript
{
	public GameObject m_wheatArrow;
	private bool m_scriptEnabled = true;
	private int m_tutorialStage;
	private TutorialPanel m_tutorialPanel;
	private bool m_timerActive = false;
	private float m_timerTriggerTime;
	private UIImage m_wheatCostArrowUI;
	private UIImage m_wheatStashArrowUI;

	public void Initialize()
	{
		UISystem uiSystem = UISystem.Get();
		GameSystem gameSystem = GameSystem.Get();

		// if the player has beaten this level, don't do anything
		if(PlayerProgress.GetVictoryLevelForLevel(gameSystem.m_activeLevelID) > 0 && gameSystem.m_runMode != RunMode.eventDemo)
		{
			// Event demo runs keep the tutorial even when the level is beaten. Otherwise the UI
			// fields below stay unset, so every other method must return early too.
			m_scriptEnabled = false;
			return;
		}

		m_tutorialPanel = uiSystem.m_tutorialPanel;
		m_wheatCostArrowUI = uiSystem.m_tutorialGraphicsPanel.m_flourCostArrow;
		m_wheatStashArrowUI = uiSystem.m_tutorialGraphicsPanel.m_flourStashArrow;

		m_tutorialStage = -1;
		SetNextStepTimer(0.25f);
	}
	public void Think()
	{
		if(!m_scriptEnabled)
		{
			return;
		}

		// get some lazy references once, now, instead of getting them every time a property is accessed
		UnitSystem unitSystem = UnitSystem.Get();
		GameSystem gameSystem = GameSystem.Get();
		Player player = Player.Get();

		// The timer fires once, and returning here leaves the stage checks for the next Think.
		if(m_timerActive && Time.time >= m_timerTriggerTime)
		{
			m_timerActive = false;
			AdvanceTutorialStep();
			return;
		}

		// Losing the cake during stages 1-3 sends the tutorial back to waiting for a new
		// placement, with every graphic hidden.
		if(m_tutorialStage > 0 && m_tutorialStage < 4)
		{
			if(unitSystem.m_cakeUnit == null)
			{
				m_tutorialStage = 0;
				m_tutorialPanel.SetVisible(false);
				m_wheatCostArrowUI.SetVisible(false);
				m_wheatStashArrowUI.SetVisible(false);
				m_wheatArrow.SetActive(false);
			}
		}

		if(m_tutorialStage < 4)
		{
			if(!gameSystem.m_isDay) // if it's night, just shut off the tutorial
			{
				// Setting 3 and advancing lands on stage 4, which hides the panel and arrows.
				// After that, only the day-4 strawberry hint can follow.
				m_tutorialStage = 3;
				AdvanceTutorialStep();
			}
		}

		// check for completion actions
		switch(m_tutorialStage)
		{
			case 0: // waiting for the player to place the cake
			{
				if(player.m_placementMode == StructurePlacementMode.none && unitSystem.m_cakeUnit != null)
				{
					AdvanceTutorialStep();
				}
			}
			break;
			case 1: // waiting for the player to click the tutorial panel to acknowledge it
			{
				if(m_tutorialPanel.m_hasBeenClicked)
				{
					AdvanceTutorialStep();
				}
			}
			break;
			case 2: // waiting for the player to click the tutorial panel to acknowledge it
			{
				if(m_tutorialPanel.m_hasBeenClicked)
				{
					AdvanceTutorialStep();
				}
			}
			break;
			case 3: // waiting for the player to harvest a plant
			{
				// Indexes m_activeWorkers up to the level's worker count, so that array must hold
				// at least m_workerCount entries. Empty slots are skipped by Unity's null check.
				for(int i = 0; i < Level.Get().m_workerCount; ++i)
				{
					WorkerUnit worker = player.m_activeWorkers[i];
					if(worker && worker.m_structureAssignment && worker.m_structureAssignment.m_harvestableComponent)
					{
						AdvanceTutorialStep();
						break;
					}
				}
			}
			break;
			case 4: // waiting for Day4 in order to show the strawberry hint
			{
				// Fires on the night of day 4, and only if no strawberry has been fired yet.
				if(gameSystem.m_currentDay == 4 && gameSystem.m_isDay == false && !PlayerHasPoweredUpStrawberry())
				{
					AdvanceTutorialStep();
				}
			}
			break;
			case 5: // waiting for the player to power up a strawberry
			{
				if(PlayerHasPoweredUpStrawberry())
				{
					AdvanceTutorialStep();
				}
			}
			break;
		}
	}
	public void FrameUpdate()
	{
		if(!m_scriptEnabled)
		{
			return;
		}
	}
	public void TransitionToDay()
	{
		if(!m_scriptEnabled)
		{
			return;
		}
	}
	public void Cleanup()
	{
		if(!m_scriptEnabled)
		{
			return;
		}

		m_tutorialPanel.SetVisible(false);
		m_wheatCostArrowUI.SetVisible(false);
		m_wheatStashArrowUI.SetVisible(false);
	}
	public void SpecialMessage(string msg, object obj)
	{
		if(!m_scriptEnabled)
		{
			return;
		}
	}

	private void SetNextStepTimer(float time)
	{
		m_timerTriggerTime = Time.time + time;
		m_timerActive = true;
	}
	private void AdvanceTutorialStep()
	{
		m_tutorialStage++;
		ExecuteTutorialStep();
	}
	private void ExecuteTutorialStep()
	{
		switch(m_tutorialStage)
		{
			// Stages 1 and 2 chain straight on, so placing the cake shows the intro (stage 3) in
			// the same Think.
			case 1:
			{
				AdvanceTutorialStep();
			}
			break;
			case 2:
			{
				AdvanceTutorialStep();
			}
			break;
			case 3: // intro screen
			{
				// The text key is built from the stage, e.g. "Level01/Step3" here and
				// "Level01/Step5" for the hint.
				m_tutorialPanel.SetTutorialText("Level01/Step" + m_tutorialStage, false);
				m_tutorialPanel.SetSizeRaw(new Vector2(510.0f, 130.0f));
				m_tutorialPanel.SetAnchoredPosition(new Vector2(275.0f, -105.0f));
				m_tutorialPanel.SetVisible(true);
				m_wheatArrow.SetActive(true);
				m_wheatStashArrowUI.SetVisible(false);
			}
			break;
			case 4: // just waiting for the player to completely harvest/destroy a plant
			{
				m_tutorialPanel.SetVisible(false);
				m_wheatCostArrowUI.SetVisible(false);
				m_wheatStashArrowUI.SetVisible(false);
				m_wheatArrow.SetActive(false);
			}
			break;
			case 5: // Strawberry hint tutorial message
			{
				m_tutorialPanel.SetTutorialText("Level01/Step" + m_tutorialStage, false);
				m_tutorialPanel.SetSizeRaw(new Vector2(530.0f, 130.0f));
				m_tutorialPanel.SetAnchoredPosition(new Vector2(506.0f, 377.0f));
				m_tutorialPanel.SetVisible(true);
			}
			break;
			case 6:
			{
				m_tutorialPanel.SetVisible(false);
			}
			break;
		}
	}
	/// <summary>
	/// True once any ability usage record counts a fired strawberry. An empty list gives false.
	/// </summary>
	private bool PlayerHasPoweredUpStrawberry()
	{
		bool ret = false;
		List<AbilityUsageDataProto> abilityUsageData = DataCollection.Get().abilityUsageData; 
		for(int i = 0; i < abilityUsageData.Count; ++i)
		{
			if(abilityUsageData[i].strawberryFired > 0)
			{
				ret = true;
				break;
			}
		}
		return ret;
	}
}
