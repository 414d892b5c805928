using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One-message tutorial. After a 0.25 s delay the stage goes from -1 to 0, placing the cake shows
/// the intro (1), and a panel click hides it (2). No later stage does anything.
/// </summary>
public class Level04 : MonoBehaviour, ILevelScript
{
	private bool m_scriptEnabled = true;
	private int m_tutorialStage;
	private TutorialPanel m_tutorialPanel;
	private bool m_timerActive = false;
	private float m_timerTriggerTime;

	public void Initialize()
	{
		UISystem uiSystem = UISystem.Get();
		GameSystem gameSystem = GameSystem.Get();

		// if the player has beaten this level, don't do anything
		if(PlayerProgress.GetVictoryLevelForLevel(gameSystem.m_activeLevelID) > 0 && gameSystem.m_runMode != RunMode.eventDemo)
		{
			// Beaten levels skip the tutorial except in event demo runs. m_tutorialPanel then
			// stays unset, which is why every method returns early.
			m_scriptEnabled = false;
			return;
		}

		m_tutorialPanel = uiSystem.m_tutorialPanel;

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
		Player player = Player.Get();

		// One-shot timer; returning here leaves the stage checks for the next Think.
		if(m_timerActive && Time.time >= m_timerTriggerTime)
		{
			m_timerActive = false;
			AdvanceTutorialStep();
			return;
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
			case 1: // intro message
			{
				// The key resolves to "Level04/Step1".
				m_tutorialPanel.SetTutorialText("Level04/Step" + m_tutorialStage, true);
				m_tutorialPanel.SetSizeRaw(new Vector2(650.0f, 170.0f));
				m_tutorialPanel.SetAnchoredPosition(new Vector2(685.0f, 305.0f));
				m_tutorialPanel.SetVisible(true);
			}
			break;
			case 2: // just waiting for the player to click the screen, acknowledging the first message
			{
				m_tutorialPanel.SetVisible(false);
			}
			break;
		}
	}
}
