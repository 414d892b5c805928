using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using System.Diagnostics;
using Ionic.Zip;
using UnityEngine.SceneManagement;

using Debug = UnityEngine.Debug;

/// <summary>
/// Title screen: starts play by run mode, opens settings, and downloads and installs patcher and
/// game updates.
/// </summary>
public class SplashScreenPanel : UIControl {

	public UIButton m_settingsButton;
	public UIButton m_playButton;

	public UIControl m_updateAvailablePanel;
	public UILabel m_versionLabel;
	
	public UIControl m_downloadPanel;
	public UISlider m_downloadProgress;
	public UILabel m_statusLabel;
	public UILabel m_errorLabel;

	public string m_downloadString;				// "Downloading files"
	public string m_extractString;				// "Extracting files"
	public string m_deleteString;				// "Deleting old files"
	public string m_copyString;					// "Copying new files"
	public string m_cleanupString;				// "Cleaning up"
	public string m_doneString;					// "Done! Starting new Slice N Splat"
	public string m_errorString;				// "Sorry, an error occured!"
	public string m_downloadFailString;			// "Downloading failed..."




	/// <summary>
	/// Set only in Awake, and only when a GameSystem already exists.
	/// </summary>
	private static SplashScreenPanel m_instance;
	
	public static SplashScreenPanel Get() {
		return m_instance;
	}

	
	private bool m_patcherNeedsUpdate = false;
	private bool m_gameNeedsUpdate = false;
		
	/// <summary>
	/// Set by BuildDownloadComplete.
	/// </summary>
	private bool m_buildDownloadComplete = false;	// Set to true when the download is complete (externally)
	private WWW m_currentDownload = null;			// Current download 
	
	
	
	
	
	protected override void Awake() {

		// Disclaimer / hack: If we hit 'play' in the middle of a session, Unity won't unload the game scene. This is undesirable.
		// This unloads game scene if we're not on the splash screen
		if(GameSystem.Get() == null) {
			// Returns before m_instance and base.Awake are set up, so this instance is never
			// registered.
			GameSystem.LoadGameSystem(SceneManager.GetActiveScene().name);
			return;
		}
		
		m_instance = this;
		base.Awake();
	}
	
	
	
	protected override void Start() {
		base.Start();

		GameSystem gameSys = GameSystem.Get();

		m_versionLabel.SetText(gameSys.m_buildID);
		
		// A patcher build ID of 0 or less means there is nothing to compare, so no patcher update
		// is offered.
		if(gameSys.m_latestPatcherBuildID > 0) {
			// Update patcher if need be
			if(gameSys.m_forcePatcherDownload || gameSys.m_gameSettings.m_lastReleasePatcherDownloadedInt <= 0 || gameSys.m_gameSettings.m_lastReleasePatcherDownloadedInt < gameSys.m_latestPatcherBuildID) {
				m_patcherNeedsUpdate = true;
			}			
		}
		
		// Update game if need be
		string versionString = gameSys.m_buildID;		
		
		// Don't have a game with an empty build ID, and we need an update if the returned build isn't the same as ours
		if((gameSys.m_latestGameBuildID != String.Empty) && (gameSys.m_latestGameBuildID != versionString)) {
			m_gameNeedsUpdate = true;
		}
		
		if(m_patcherNeedsUpdate || m_gameNeedsUpdate) {
			m_updateAvailablePanel.SetVisible(true);
		}


		UISystem.Get().m_loadingPanel.FadeOut();
	}

	
	
	
	public void PlayButtonClicked() {
		GameSystem gameSys = GameSystem.Get();

		int currentTutorialIndex = 0;

		// Alpha, standalone, free demo and Steam all resume at the first uncompleted tutorial, or
		// at the world map once the completed count reaches the tutorial count. The event demo
		// needs a non-empty m_demoLevels. Any other run mode does nothing.
		switch (gameSys.m_runMode) {
		case RunMode.eventDemo:
			// Load first demo level 
			gameSys.LoadLevel(gameSys.m_demoLevels[0], false, true, false, false);
			break;
		case RunMode.stageDemo:
			gameSys.LoadLevel(gameSys.m_stageDemoLevel, false, true, false, false);
			break;
		case RunMode.alpha:
			currentTutorialIndex = PlayerProgress.GetTutorialLevelsCompleted();
			if(currentTutorialIndex >= gameSys.m_tutorialLevels.Count) {
				gameSys.LoadLevel(gameSys.m_worldMapLevel.m_id, false, true, false, false);
			} else {
				gameSys.LoadLevel(gameSys.m_tutorialLevels[currentTutorialIndex], false, true, false, false);				
			}
			break;
		case RunMode.standalone:
			currentTutorialIndex = PlayerProgress.GetTutorialLevelsCompleted();
			if(currentTutorialIndex >= gameSys.m_tutorialLevels.Count) {
				gameSys.LoadLevel(gameSys.m_worldMapLevel.m_id, false, true, false, false);
			} else {
				gameSys.LoadLevel(gameSys.m_tutorialLevels[currentTutorialIndex], false, true, false, false);
			}
			break;
		case RunMode.freeDemo:
			currentTutorialIndex = PlayerProgress.GetTutorialLevelsCompleted();
			if(currentTutorialIndex >= gameSys.m_tutorialLevels.Count) {
				gameSys.LoadLevel(gameSys.m_worldMapLevel.m_id, false, true, false, false);
			} else {
				gameSys.LoadLevel(gameSys.m_tutorialLevels[currentTutorialIndex], false, true, false, false);				
			}
			break;
		case RunMode.steam:
			currentTutorialIndex = PlayerProgress.GetTutorialLevelsCompleted();
			if(currentTutorialIndex >= gameSys.m_tutorialLevels.Count) {
				gameSys.LoadLevel(gameSys.m_worldMapLevel.m_id, false, true, false, false);
			} else {
				gameSys.LoadLevel(gameSys.m_tutorialLevels[currentTutorialIndex], false, true, false, false);				
			}
			break;
		case RunMode.debug:
			gameSys.LoadLevel(gameSys.m_defaultStartupLevel.m_id, false, true, false, false);						
			break;
		}
	}
	
	
	
	
	public void SettingsButtonClicked() {
		UISystem.Get().m_settingsPanel.ToggleVisible();
	}
	
	
	public void DownloadButtonClicked() {
		StartCoroutine(UpdatePatcherAndGame());
	}
	
	// Download both the patcher, if patcher needs update, and the game
	// If we're downloading the patcher, first it will be downloaded, unpacked, and put in the right directory
	// After that, the patcher will be invoked, and it will check for a game update
	public IEnumerator UpdatePatcherAndGame() {
		
		GameSystem gameSys = GameSystem.Get();
		DataQuerySystem dataQuery = DataQuerySystem.Get();
		
		// Play stays disabled until a download error occurs or no game update follows.
		m_playButton.SetEnabled(false);
		
		m_updateAvailablePanel.SetVisible(false);
		
		// Only run this part if patcher needs updating
		if(m_patcherNeedsUpdate) {
			
			m_downloadPanel.SetVisible(true);
			m_currentDownload = null;
			m_downloadProgress.SetCurrentValue(0.0f);
			m_downloadProgress.SetVisible(true);		
			m_statusLabel.SetTextFromGamestringPath(m_downloadString);
			
			m_buildDownloadComplete = false;

			dataQuery.DownloadBuild(GameConstants.C_BUILD_ZIP_FILE);

			// Coroutine - set in DownloadBuild()
			while(m_buildDownloadComplete == false) {
				if(m_currentDownload != null) {
					if(m_currentDownload.isDone && m_currentDownload.error != null) {
						m_errorLabel.SetText(m_currentDownload.error + "\n" + GameStrings.String(m_errorString));
						m_errorLabel.SetVisible(true);
						
						m_playButton.SetEnabled(true);
												
						yield break;
					}
					
					m_downloadProgress.SetCurrentValue(m_currentDownload.progress);
				}
				
				yield return new WaitForSeconds(0.05f);
			}
			
			m_downloadProgress.SetVisible(false);
			m_statusLabel.SetTextFromGamestringPath(m_extractString);
			
			// Extract
			
			using (ZipFile zip = ZipFile.Read(GameConstants.C_TEMP_DIR + GameConstants.C_BUILD_ZIP_FILE)) {
				zip.ExtractAll(GameConstants.C_TEMP_DIR + GameConstants.C_EXTRACT_DIR, ExtractExistingFileAction.OverwriteSilently);
			}
			
			m_statusLabel.SetTextFromGamestringPath(m_deleteString);
			
			// Do the platform-dependent deletions
			
			if(gameSys.m_debugOrRelease == DebugOrRelease.release) {
				if(File.Exists(GameConstants.C_PATCHER_EXE_FILE_WIN)) {
					File.Delete(GameConstants.C_PATCHER_EXE_FILE_WIN);
				}
			} else if(gameSys.m_debugOrRelease == DebugOrRelease.debug) {
				if(File.Exists(GameConstants.C_PATCHER_DEBUG_EXE_FILE_WIN)) {
					File.Delete(GameConstants.C_PATCHER_DEBUG_EXE_FILE_WIN);
				}				
			}
			
			if(gameSys.m_debugOrRelease == DebugOrRelease.release) {
				if(Directory.Exists(GameConstants.C_PATCHER_DATA_DIR_WIN))
					Directory.Delete(GameConstants.C_PATCHER_DATA_DIR_WIN, true);
			} else if(gameSys.m_debugOrRelease == DebugOrRelease.debug) {
				if(Directory.Exists(GameConstants.C_PATCHER_DEBUG_DATA_DIR_WIN))
					Directory.Delete(GameConstants.C_PATCHER_DEBUG_DATA_DIR_WIN, true);				
			}
			
			m_statusLabel.SetTextFromGamestringPath(m_copyString);
			
			// Do the copy
			Util.DirectoryCopy(GameConstants.C_TEMP_DIR + GameConstants.C_EXTRACT_DIR, String.Empty, true);
			
			m_statusLabel.SetTextFromGamestringPath(m_cleanupString);

			// Clean up
			Directory.Delete(GameConstants.C_TEMP_DIR, true);
			
			m_statusLabel.SetTextFromGamestringPath(m_doneString);
			
			// Recorded and written to disk, so the next Start does not offer the same patcher
			// again.
			gameSys.m_gameSettings.m_lastReleasePatcherDownloadedInt = gameSys.m_latestPatcherBuildID;
			
			gameSys.WriteGameSettingsToDisk();
		
			// A short pause keeps the "done" text on screen before quitting or returning.
			yield return new WaitForSeconds(0.125f);	
		}
		
		// The game update is left to the patcher: it is launched and this application quits. Its
		// file name is set only for release or debug builds.
		if(m_gameNeedsUpdate) {	
			Process patcherProc = new Process();
			
			if(gameSys.m_debugOrRelease == DebugOrRelease.release) {
				patcherProc.StartInfo.FileName = GameConstants.C_PATCHER_EXE_FILE_WIN;
			} else if(gameSys.m_debugOrRelease == DebugOrRelease.debug) {
				patcherProc.StartInfo.FileName = GameConstants.C_PATCHER_DEBUG_EXE_FILE_WIN;
			}
			
			patcherProc.Start();
			
			Application.Quit();
		} else {
			m_downloadPanel.SetVisible(false);
			m_playButton.SetEnabled(true);
		}
	}
	
	
	/// <summary>
	/// Called when the build download finishes; this ends the wait loop in UpdatePatcherAndGame.
	/// </summary>
	public void BuildDownloadComplete() {
		m_buildDownloadComplete = true;
	}


	public void BuildDownloadFailed() {
		m_downloadProgress.SetVisible(false);
		
		m_statusLabel.SetTextFromGamestringPath(m_downloadFailString);
		m_errorLabel.SetTextFromGamestringPath(m_errorString);
			
		m_errorLabel.SetVisible(true);			
	}
	
	
	// Called by data query obj to watch WWW.download
	public void SetCurrentDownload(WWW www) {
		m_currentDownload = www;
	}

}
