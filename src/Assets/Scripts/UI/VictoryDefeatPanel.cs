using UnityEngine;
using UnityEngine.UI;

public class VictoryDefeatPanel : UIControl {

	public string m_victoryString;				// "Victory!"
	public string m_defeatString;				// "Defeat"
	public string m_endlessEnabledTooltip;		// "Play an endless challenge version of this level!"
	public string m_endlessDisabledTooltip; 	// "This level has no endless challenge"	
	public AudioData m_victoryStinger;			// Plays on victory
	public AudioData m_defeatStinger;			// Plays on defeat

	public UIImage m_cakeImage;					// Image of cake, same as in in-game panel
	public UIImage m_cakeBandaidImage;			// Band-aid on cake image, same as in in-game panel
	public UILabel m_victoryDefeatLabel;		// Victory! or Defeat!
	
	public UIButton m_continueButton;			// Continue to next level only
	public UIButton m_restartLevelButton;		// Restart level only
	public UIButton m_playEndlessButton;		// Play level in endless mode only
	public UIButton m_worldMapButton;			// Return to world map only
	public UIButton m_demoContinueButton;		// Event demo has a different "continue" setup
	public UIButton m_demoRestartLevelButton;	// Event demo has a different "restart" setup
	
	
	
	
	/// <summary>
	/// Picks the buttons for the result and run mode, then plays the matching animation and stinger
	/// and shows the cake state.
	/// </summary>
	public void ShowVictoryDefeatPanel(bool victory) {
		UISystem uiSystem = UISystem.Get();
		Level level = Level.Get();

		uiSystem.m_tutorialPanel.SetVisible(false);

		SetVisible(true);

		// Narrow down possibilities - tutorial level or standard level
		// Standard level options are not as fine-tuned as the wider net will catch more things

		m_demoContinueButton.SetVisible(false);		
		m_demoRestartLevelButton.SetVisible(false);		

		// Both demo buttons are hidden first, so none stay visible from an earlier showing.
		if(victory) {
			// Continue is available on tutorial levels and the stage demo only

			if(level.m_tutorialLevel || GameSystem.Get().m_runMode == RunMode.stageDemo) {
				m_continueButton.SetVisible(true);
				m_worldMapButton.SetVisible(false);
				m_playEndlessButton.SetVisible(false);
			} else if(GameSystem.Get().m_runMode == RunMode.eventDemo) {
				m_demoContinueButton.SetVisible(true);
				m_continueButton.SetVisible(false);
				m_worldMapButton.SetVisible(false);
				m_playEndlessButton.SetVisible(true);
			} else {

				// Standard levels
				m_continueButton.SetVisible(false);
				m_worldMapButton.SetVisible(true);
				m_playEndlessButton.SetVisible(true);
			}
			
			m_restartLevelButton.SetVisible(false);		
			
			// Praise
			// Can the player play endless for this level?
			if(level.m_endlessSpawnData.spawnPoints.Count == 0) {
				m_playEndlessButton.SetEnabled(false);
				m_playEndlessButton.SetTooltipTextFromGamestringPath(m_endlessDisabledTooltip);
			} else {
				m_playEndlessButton.SetEnabled(true);
				m_playEndlessButton.SetTooltipTextFromGamestringPath(m_endlessEnabledTooltip);
			}
			
			AnimationSystem.SetState(m_animator, AnimStates.victory);
			
			AudioEngine.Play(m_victoryStinger);
		} else {
			// Condolences
			
			m_continueButton.SetVisible(false);
			m_playEndlessButton.SetVisible(false);
			
			// A loss in the event demo offers only the demo restart, with no world map button.
			if(GameSystem.Get().m_runMode == RunMode.eventDemo) {
				m_demoRestartLevelButton.SetVisible(true);
				m_worldMapButton.SetVisible(false);
			} else {
				m_restartLevelButton.SetVisible(true);
				m_worldMapButton.SetVisible(true);
			}
			
			AnimationSystem.SetState(m_animator, AnimStates.defeat);
			
			AudioEngine.Play(m_defeatStinger);
		}

		// Cake display
		
		StructureUnit cakeUnit = UnitSystem.Get().m_cakeUnit;
		m_cakeImage.SetImage(cakeUnit.m_spriteRenderer.sprite);
		
		m_cakeImage.SetVisible(true);
		
		// The band-aid shows only when the cake has lost HP and m_victoryLevel is below
		// C_MAX_VIC_LEVEL.
		if(cakeUnit.m_currentHP != cakeUnit.m_maxHP && GameSystem.Get().m_victoryLevel < GameConstants.C_MAX_VIC_LEVEL) {
			m_cakeBandaidImage.SetVisible(true);
		} else {
			m_cakeBandaidImage.SetVisible(false);
		}

		if(victory) {
			m_victoryDefeatLabel.SetTextFromGamestringPath(m_victoryString);
		} else {
			m_victoryDefeatLabel.SetTextFromGamestringPath(m_defeatString);
		}
	}

	
	
	public void ContinueButtonClick() {
		GameSystem gameSys = GameSystem.Get();

		gameSys.NextLevel();
	}

	
	
	public void ResetButtonClick() {
		GameSystem.Get().ResetLevel();
	}


	public void WorldMapButtonClick() {
		GameSystem gameSys = GameSystem.Get();

		gameSys.LoadLevel(gameSys.m_worldMapLevel.m_id, false, true, false, false);
	}




	public void PlayEndlessButtonClick() {
		GameSystem.Get().StartEndlessChallenge();
	}

}
