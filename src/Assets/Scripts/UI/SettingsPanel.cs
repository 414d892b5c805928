/*
 * Runs a pause-style settings window. On show it fills the display and audio controls from the
 * live screen state and the saved game settings, then pauses the game. The resolution, quality and
 * fullscreen handlers only stage a choice, and they keep the Apply button enabled while any staged
 * value differs from what is live. The apply coroutine then pushes the staged values to the screen
 * and quality settings and saves. Audio changes take effect at once, written both to the settings
 * object and to the master mixer, and hiding the panel saves settings and unpauses once no other
 * pause panel is open.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public class SettingsPanel : UIControl {

	public float m_mobileHeight;			// Window height in mobile

	public UIDropdown m_resolutionsDropdown;
	public UILabel m_resolutionsLabel;

	public UIDropdown m_qualityDropdown;
	public UILabel m_qualityLabel;

	public UICheckbox m_fullscreenCheckbox;

	public UIButton m_applyButton;

	public UISlider m_fxVolumeSlider;		
	public UICheckbox m_fxOnCheckbox;		
	public UISlider m_musicVolumeSlider;	
	public UICheckbox m_musicOnCheckbox;	

	public UIButton m_restartLevelButton;	
	public UIButton m_returnToMapButton;	
	public UIButton m_debugButton;			
	public UIButton m_resetDemoButton;		

	public UIButton m_exitToDesktopButton; 




	/// <summary>
	/// While this is false the four audio handlers return at once, so filling the sliders and
	/// checkboxes in OnControlShow cannot write values back or touch the mixer if those setters
	/// raise change callbacks.
	/// </summary>
	private bool m_controlsEnabled = true;	

	private int m_resolutionIndex;
	private int m_qualityIndex;

	/// <summary>
	/// Cleared for the two frames after a resolution change is applied; SetVisible ignores every
	/// show or hide request while it is false.
	/// </summary>
	private bool m_canBeClosed = true;		

	/// <summary>
	/// Kept in the same order as the resolutions dropdown entries, so a dropdown index reads
	/// straight into this list.
	/// </summary>
	private List<Resolution> m_resolutions = new List<Resolution>();

	private List<string> m_qualityLevels = new List<string>();	

	private bool m_intendedFullscreen = true;
	/// <summary>
	/// A width of 0, as in this default, tells the apply coroutine that no resolution was picked,
	/// so it only switches fullscreen.
	/// </summary>
	private Resolution m_intendedResolution = default(Resolution);




	/// <summary>
	/// Rebuilds both dropdowns on every show and preselects the entries that match the live screen
	/// and the saved quality level.
	/// </summary>
	public override void OnControlShow() {
		GameSystem gameSys = GameSystem.Get();

		m_controlsEnabled = false;

		if(GameSystem.GetPlatformType() == PlatformType.desktop) {
			m_resolutions = gameSys.ResolutionsList();
			// Falls back to the first entry when no listed resolution matches the screen; e.g.
			// with 1280x720 and 1920x1080 listed and the screen at 1920x1080, the loop picks index
			// 1.
			m_resolutionIndex = 0;
						
			m_resolutionsDropdown.ClearList();
			
			List<string> resolutionStrings = new List<string>();		
			for(int i = 0; i < m_resolutions.Count; ++i) {
				resolutionStrings.Add(m_resolutions[i].width + "x" + m_resolutions[i].height);
				
				if((m_resolutions[i].width == Screen.width) && (m_resolutions[i].height == Screen.height)) {
					m_resolutionIndex = i;
				}
			}
			
			m_resolutionsDropdown.SetList(resolutionStrings);
			m_resolutionsDropdown.SelectItem(m_resolutionIndex);
			
			m_qualityLevels.Clear();
			for(int i = 0; i < QualitySettings.names.Length; ++i) {
				m_qualityLevels.Add(QualitySettings.names[i]);
			}
			
			// The saved level is preselected, not the live QualitySettings level; the two agree
			// after an apply, which also saves it.
			m_qualityIndex = gameSys.m_gameSettings.m_qualityLevel;

			m_qualityDropdown.ClearList();
			m_qualityDropdown.SetList(m_qualityLevels);
			m_qualityDropdown.SelectItem(m_qualityIndex);

			m_exitToDesktopButton.SetVisible(true);
		} else {
			// Mobile settings hides all the options, enlarges window
			Vector2 newSize = GetSize();

			newSize.y = m_mobileHeight;
			SetSizeRaw(newSize);

			m_resolutionsDropdown.SetVisible(false);
			m_resolutionsLabel.SetVisible(false);
			m_qualityDropdown.SetVisible(false);
			m_qualityLabel.SetVisible(false);
			m_fullscreenCheckbox.SetVisible(false);
			m_applyButton.SetVisible(false);

			m_exitToDesktopButton.SetVisible(false);
		}

		// Set on both platforms, though on mobile the checkbox is hidden.
		m_fullscreenCheckbox.SetChecked(Screen.fullScreen);

		UpdateApplyButtonState();

		m_fxVolumeSlider.SetCurrentValue(gameSys.m_gameSettings.m_sfxVolume);
		m_fxOnCheckbox.SetChecked(gameSys.m_gameSettings.m_sfxOn);
		m_musicVolumeSlider.SetCurrentValue(gameSys.m_gameSettings.m_musicVolume);
		m_musicOnCheckbox.SetChecked(gameSys.m_gameSettings.m_musicOn);

		string currLevel = gameSys.m_activeLevelID;
		// Neither restart nor return-to-map is offered on the world map or the splash screen.
		bool onSpecialLevel = (currLevel == gameSys.m_worldMapLevel.m_id) || (currLevel == gameSys.m_splashScreenLevel.m_id);

		m_restartLevelButton.SetVisible(!onSpecialLevel);

		// Return to map needs every tutorial level done, e.g. with three tutorial levels it stays
		// hidden until the completed count reaches 3. It is never shown in the event demo.
		if((gameSys.m_runMode != RunMode.eventDemo) && (PlayerProgress.GetTutorialLevelsCompleted() >= gameSys.m_tutorialLevels.Count) && !onSpecialLevel) {
			m_returnToMapButton.SetVisible(true);
		} else {
			m_returnToMapButton.SetVisible(false);
		}			

		m_debugButton.SetVisible(gameSys.m_debuggingEnabled);
		m_resetDemoButton.SetVisible((gameSys.m_runMode == RunMode.eventDemo) && (GameSystem.GetPlatformType() == PlatformType.mobile));

		if(GameSystem.GetPlatformType() == PlatformType.mobile) {
			m_exitToDesktopButton.SetVisible(false);
		}

		m_controlsEnabled = true;

		// Pausing comes last, after every control holds its value; OnControlHide undoes it.
		gameSys.SetPaused(true);
	}

	
	
	
	/// <summary>
	/// Unpausing is skipped while another pause panel is still open, so closing this one does not
	/// resume play underneath it.
	/// </summary>
	public override void OnControlHide() {
		GameSystem gameSys = GameSystem.Get();
		gameSys.WriteGameSettingsToDisk();

		if(UISystem.Get().AllPausePanelsClosed()) {
			gameSys.SetPaused(false);
		}
	}

	
	
	
	public override void SetVisible(bool visible) {
		// Calls made while a resolution change settles are dropped, not queued, so the caller must
		// repeat them.
		if(!m_canBeClosed) return;

		base.SetVisible(visible);
	}

	
	
	
	/// <summary>
	/// Only stages the pick; nothing changes on screen until Apply.
	/// </summary>
	public void ResolutionsDropdownValueChanged() {
		m_resolutionIndex = m_resolutionsDropdown.CurrentSelectionIndex();

		m_intendedResolution = m_resolutions[m_resolutionIndex];

		UpdateApplyButtonState();
	}

	
	
	
	public void QualityDropdownValueChanged() {
		m_qualityIndex = m_qualityDropdown.CurrentSelectionIndex();

		UpdateApplyButtonState();
	}

	
	
	
	public void FullscreenCheckboxValueChanged() {
		m_intendedFullscreen = m_fullscreenCheckbox.GetChecked();

		UpdateApplyButtonState();
	}

	
	
	
	/// <summary>
	/// Compares the staged values with the live screen and the saved quality level; the button is
	/// enabled when any one of them differs.
	/// </summary>
	private void UpdateApplyButtonState() {
		GameSystem gameSys = GameSystem.Get();

		bool settingsChanged = 
				m_intendedFullscreen != Screen.fullScreen 
			||	m_intendedResolution.width != Screen.width 
			||	m_intendedResolution.height != Screen.height 
			||  m_qualityIndex != gameSys.m_gameSettings.m_qualityLevel;

		if(settingsChanged) {
			m_applyButton.SetEnabled(true);
		} else {
			m_applyButton.SetEnabled(false);
		}
	}

	
	
	
	public void ApplyButtonClick() {
		if(GameSystem.GetPlatformType() == PlatformType.mobile) return;

		StartCoroutine(ApplyButtonClickCoroutine());
	}
	/// <summary>
	/// Applies the staged display settings, then waits for two end-of-frame points before
	/// refreshing the camera and the resolution list. Unity applies a resolution change later, not
	/// at the call, so the waits let Screen report the new size first.
	/// </summary>
	public IEnumerator ApplyButtonClickCoroutine() {
		GameSystem gameSys = GameSystem.Get();
		
		if(m_intendedResolution.width != 0) {
			Screen.SetResolution(m_intendedResolution.width, m_intendedResolution.height, m_intendedFullscreen);
		} else {
			Screen.fullScreen = m_intendedFullscreen;
		}

		// The true argument lets the quality switch also apply its expensive changes, such as
		// anti-aliasing.
		QualitySettings.SetQualityLevel(m_qualityIndex, true);

		m_applyButton.SetEnabled(false);
		// Blocks closing the panel until the waits below are over.
		m_canBeClosed = false;

		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		m_canBeClosed = true;

		Level level = Level.Get();
		if(level) {
			level.m_mainCamera.UpdateCameraSize();
		}

		// Rebuilt so the dropdown marks the entry matching the new screen size, the same way
		// OnControlShow does.
		m_resolutions = gameSys.ResolutionsList();
		m_resolutionIndex = 0;			
		m_resolutionsDropdown.ClearList();
		
		List<string> resolutionStrings = new List<string>();		
		for(int i = 0; i < m_resolutions.Count; ++i) {
			resolutionStrings.Add(m_resolutions[i].width + "x" + m_resolutions[i].height);
			
			if(m_resolutions[i].width == Screen.width && m_resolutions[i].height == Screen.height) {
				m_resolutionIndex = i;
			}
		}
		
		m_resolutionsDropdown.SetList(resolutionStrings);
		m_resolutionsDropdown.SelectItem(m_resolutionIndex);

		// Quality is saved only here, after it has been applied; this panel does not store
		// resolution or fullscreen in the game settings.
		gameSys.m_gameSettings.m_qualityLevel = m_qualityIndex;
		gameSys.WriteGameSettingsToDisk();
	}

	
	
	
	/// <summary>
	/// Turning the checkbox off sends the mixer the dB value for 0 percent but keeps the saved
	/// volume, so turning it back on restores the slider's level.
	/// </summary>
	public void FXOnCheckboxValueChanged() {
		if(!m_controlsEnabled) return;

		bool isOn = m_fxOnCheckbox.GetChecked();

		GameSystem.Get().m_gameSettings.m_sfxOn = isOn;

		float newDBValue;
		if(isOn) {
			newDBValue = Util.PercentToDB(GameSystem.Get().m_gameSettings.m_sfxVolume);
		} else {
			newDBValue = Util.PercentToDB(0.0f);
		}

		// Writes an exposed master-mixer parameter, whose name must match the one exposed on the
		// mixer asset.
		AudioEngine.Get().m_masterMixer.SetFloat("PlayerFXVolumeSetting", newDBValue);
	}

	
	
	
	/// <summary>
	/// The saved volume follows the slider even while the effects checkbox is off; the mixer only
	/// receives it once the checkbox is on.
	/// </summary>
	public void FXVolumeSliderValueChanged() {
		if(!m_controlsEnabled) return;

		bool isOn = m_fxOnCheckbox.GetChecked();
		float sliderValue = m_fxVolumeSlider.GetCurrentValueFloat();

		GameSystem.Get().m_gameSettings.m_sfxVolume = sliderValue;

		float newDBValue;
		if(isOn) {
			newDBValue = Util.PercentToDB(sliderValue);
		} else {
			newDBValue = Util.PercentToDB(0.0f);
		}

		AudioEngine.Get().m_masterMixer.SetFloat("PlayerFXVolumeSetting", newDBValue);
	}

	
	
	
	/// <summary>
	/// Same scheme as the effects checkbox, on the music mixer parameter.
	/// </summary>
	public void MusicOnCheckboxValueChanged() {
		if(!m_controlsEnabled) return;

		bool isOn = m_musicOnCheckbox.GetChecked();

		GameSystem.Get().m_gameSettings.m_musicOn = isOn;

		float newDBValue;
		if(isOn) {
			newDBValue = Util.PercentToDB(GameSystem.Get().m_gameSettings.m_musicVolume);
		} else {
			newDBValue = Util.PercentToDB(0.0f);
		}

		AudioEngine.Get().m_masterMixer.SetFloat("PlayerMusicVolumeSetting", newDBValue);
	}

	
	
	
	/// <summary>
	/// Same scheme as the effects slider, on the music mixer parameter.
	/// </summary>
	public void MusicVolumeSliderValueChanged() {
		if(!m_controlsEnabled) return;

		bool isOn = m_musicOnCheckbox.GetChecked();
		float sliderValue = m_musicVolumeSlider.GetCurrentValueFloat();

		GameSystem.Get().m_gameSettings.m_musicVolume = sliderValue;

		float newDBValue;
		if(isOn) {
			newDBValue = Util.PercentToDB(sliderValue);
		} else {
			newDBValue = Util.PercentToDB(0.0f);
		}

		AudioEngine.Get().m_masterMixer.SetFloat("PlayerMusicVolumeSetting", newDBValue);
	}

	
	
	
	/// <summary>
	/// Unpauses directly, not through the open-panel check used in OnControlHide.
	/// </summary>
	public void RestartLevelButtonClick() {
		GameSystem gameSys = GameSystem.Get();
		gameSys.ResetLevel();
		SetVisible(false);

		gameSys.SetPaused(false);
	}

	
	
	
	/// <summary>
	/// Writes the resume save before leaving the level for the world map.
	/// </summary>
	public void ReturnToMapButtonClick() {
		GameSystem gameSys = GameSystem.Get();
		gameSys.WriteResumeSaveToDisk();
		gameSys.LoadLevel(gameSys.m_worldMapLevel.m_id, false, true, false, false);
		SetVisible(false);

		gameSys.SetPaused(false);
	}

	
	
	
	/// <summary>
	/// Desktop only; progress goes to the resume save before the application quits.
	/// </summary>
	public void QuitButtonClicked() {
		if(GameSystem.GetPlatformType() != PlatformType.desktop) return;

		GameSystem.Get().WriteResumeSaveToDisk();

		Application.Quit();
	}				

	
	
	
	public void DebugButtonClick() {
		UISystem.Get().ToggleDebugMenus();
	}

	
	
	
	public void ResetDemoButtonClick() {
		GameSystem.Get().ResetDemo();
	}

	
	
	
	public void CreditsButtonClick() {
		UISystem.Get().m_creditsPanel.SetVisible(true);
	}
}
