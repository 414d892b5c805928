/*
 * Runs a scripted tutorial as a numbered stage machine. Initialize locks most controls, finds the
 * pre-placed tower at m_strawberryTowerPosition and arms a 0.5 s timer that moves the stage from
 * -1 to 0. Each Think call fires that one-shot timer when due and pauses the game near a spawn
 * during stages 21 to 24. It also advances when the current stage's condition is met: a panel
 * click, entering or leaving placement mode, a build count, day or night, or an ability cast.
 * Every advance runs ExecuteTutorialStep, which lays out the panel and toggles hints for the new
 * stage; Cleanup restores the controls.
 */
using UnityEngine;

public class Tutorial02 : MonoBehaviour, ILevelScript {
    
    public TutorialPanel m_tutorialPanelPrefab;

    //Prefabs for the tutorial
    public StructureUnit m_strawberryTowerPrefab;

    public GameObject m_cakePlacementSprite;
    public GameObject m_wallPlacementSprite;
    public GameObject m_strawberryHoverHintSprite;

    public GridCoords m_strawberryTowerPosition;
    public GridCoords m_wallPosition1;

    public GameObject m_spawnArrow;
    public GameObject m_pathArrows;
    public GameObject m_strawberryArrow;
    
    /// <summary>
    /// Stage 11 completes once at least this many walls exist; stage 28 uses
    /// C_STRAWBERRY_PLACE_COUNT the same way for towers of the prefab.
    /// </summary>
    private const int C_WALL_PLACE_COUNT = 4;
    private const int C_STRAWBERRY_PLACE_COUNT = 2;
    /// <summary>
    /// Starts at -1 so the first timer advance lands on stage 0. A stage with no case in Think
    /// waits for the timer, and one with no case in ExecuteTutorialStep leaves the screen as it
    /// was.
    /// </summary>
    private int m_tutorialStage;
    private TutorialPanel m_tutorialPanel;
    /// <summary>
    /// One-shot timer: SetNextStepTimer arms it, and when Time.time reaches the trigger, Think
    /// clears it and advances one stage. Arming again replaces any pending time.
    /// </summary>
    private bool m_timerActive;
    private float m_timerTriggerTime;
    private StructureUnit m_strawberryTower;

    private UIImage m_cakeArrowUI;
    private UIImage m_wallArrowUI;
    private UIImage m_strawberryArrowUI;
    private UIImage m_incomingWavesArrowUI;

    public void Initialize() {
        UISystem uiSystem = UISystem.Get();
        GameSystem gameSystem = GameSystem.Get();
        UnitSystem unitSystem = UnitSystem.Get();

        m_tutorialPanel = uiSystem.m_tutorialPanel;

        //Disable inputs
        gameSystem.m_cancelCommandEnabled = false;
        gameSystem.m_abilitiesEnabled = false;
        uiSystem.m_buildingPanel.SetBooksEnabled(false);
        // The ready/defend button, the cake button and the time rewinder stay hidden until stage
        // 15, stage 2 and Cleanup reveal them.
        uiSystem.m_readyDefendButton.SetVisible(false);
        uiSystem.m_buildingPanel.SetCakeButtonVisible(false);
        uiSystem.m_timeRewinderButton.SetVisible(false);

        //Find the strawberry tower
        for (int s = 0; s < unitSystem.m_activeStructureUnits.Count; s++) {
            // Stage 7 reads this tower's tower component, so the level must place a tower at
            // m_strawberryTowerPosition. If several structures match, the last one in the list is
            // kept.
            if (unitSystem.m_activeStructureUnits[s].m_gridPosition == m_strawberryTowerPosition && unitSystem.m_activeStructureUnits[s].m_towerComponent) {
                m_strawberryTower = unitSystem.m_activeStructureUnits[s];
            }
        }

        m_cakeArrowUI = uiSystem.m_tutorialGraphicsPanel.m_cakeArrow;
        m_wallArrowUI = uiSystem.m_tutorialGraphicsPanel.m_wallArrow;
        m_strawberryArrowUI = uiSystem.m_tutorialGraphicsPanel.m_strawberryArrow;
        m_incomingWavesArrowUI = uiSystem.m_tutorialGraphicsPanel.m_incomingWavesArrow;

        m_tutorialStage = -1;
        SetNextStepTimer(0.5f);
    }

    public void Think() {
        GameSystem gameSystem = GameSystem.Get();
        UnitSystem unitSystem = UnitSystem.Get();
        Level level = Level.Get();

        //Check for tutorial step timer
        if (m_timerActive) {
            if (Time.time >= m_timerTriggerTime) {
                // The flag is cleared before advancing, so a stage that arms its own timer while
                // being executed keeps it.
                m_timerActive = false;
                AdvanceTutorialStep();
                return; //EARLY OUT to make sure things progress smoothly
            }
        }

        //Check for near spawn time pause logic
        if (m_tutorialStage >= 21 && m_tutorialStage <= 24) {
            if (gameSystem.m_specialTutorialPause == false) {
                // Loops until spawn point 0's next spawn, converted to seconds. Anything under one
                // second, such as 0.8 s, triggers the pause, and the m_specialTutorialPause check
                // keeps it from being set again while active. Stage 25 lifts it.
                FixedPoint nextSpawnSeconds = FixedPoint.GameLoopsToTime(level.m_spawnPoints[0].m_nextSpawnLoop - gameSystem.m_gameLoop);
                if (nextSpawnSeconds < (FixedPoint)1) {
                    gameSystem.SetTutorialPause(true);
                }
            }
        }
        
        // Each case tests the condition that ends the current stage. AdvanceTutorialStep then
        // increments the stage and lays out the next one in the same call.
        switch (m_tutorialStage) {
            case 0: {
                if (m_tutorialPanel.m_hasBeenClicked) {
                    AdvanceTutorialStep();
                }
            }
            break;
            //This is an arrow indication step
            case 1: {
                if (m_tutorialPanel.m_hasBeenClicked) {
                    AdvanceTutorialStep();
                }
            }
            break;
            case 2: {
                // Any placement mode, not only cake placement, ends stage 2.
                if (Player.Get().m_placementMode != StructurePlacementMode.none) {
                    AdvanceTutorialStep();
                }
            }
            break;
            case 3: {
                // Leaving placement mode means either a cake unit now exists or placement was
                // cancelled. Cancelling steps back to stage 2, so the cake button flashes and its
                // arrow returns.
                if (Player.Get().m_placementMode == StructurePlacementMode.none) {
                    if (unitSystem.m_cakeUnit != null) {
                        AdvanceTutorialStep();
                    }
                    else {
                        CakePlacementCanceled();
                    }
                }
            }
            break;
            case 4: {
                if (m_tutorialPanel.m_hasBeenClicked) {
                    AdvanceTutorialStep();
                }
            }
            break;
            case 5: {
                if (m_tutorialPanel.m_hasBeenClicked) {
                    AdvanceTutorialStep();
                }
            }
            break;
            case 7: {
                // Stage 7 has no layout of its own. It keeps stage 6's panel and hints and waits
                // until the tower's range indicator is shown.
                if (m_strawberryTower.m_towerComponent.RangeIndicatorVisible()) {
                    AdvanceTutorialStep();
                }
            }
            break;
            case 8: {
                if (m_tutorialPanel.m_hasBeenClicked) {
                    AdvanceTutorialStep();
                }
            }
            break;
            case 9: {
                if (m_tutorialPanel.m_hasBeenClicked) {
                    AdvanceTutorialStep();
                }
            }
            break;
            case 10: {
                if (Player.Get().m_placementMode != StructurePlacementMode.none) {
                    AdvanceTutorialStep();
                }
            }
            break;
            case 11: {
                // Walls are counted only outside placement mode. Cancelling a placement here does
                // not return to stage 10; the stage simply waits until four walls exist.
                if (Player.Get().m_placementMode == StructurePlacementMode.none) {
                    UpdateWallPlacementSprites();
                    if (unitSystem.StructureCount(unitSystem.m_wallUnit) >= C_WALL_PLACE_COUNT) {
                        AdvanceTutorialStep();
                    }
                }
            }
            break;
            case 12: {
                if (m_tutorialPanel.m_hasBeenClicked) {
                    AdvanceTutorialStep();
                }
            }
            break;
            case 13: {
                if (m_tutorialPanel.m_hasBeenClicked) {
                    AdvanceTutorialStep();
                }
            }
            break;
            case 15: {
                // Night starting ends stage 15. Stage 16 then hides the panel and arms a 7.75 s
                // timer, whose firing passes through the skipped stages 17 and 18 to stage 19.
                if (gameSystem.m_isDay == false) {
                    AdvanceTutorialStep();
                }
            }
            break;
            case 19: {
                // Any ability being cast ends the paused stage 19. Stage 20 unpauses and arms a
                // 3.2 s timer that leads through stage 21 to stage 22.
                if (gameSystem.m_abilitiesBeingCast.Count > 0) {
                    AdvanceTutorialStep();
                }
            }
            break;
            case 22: {
                if (m_tutorialPanel.m_hasBeenClicked) {
                    AdvanceTutorialStep();
                }
            }
            break;
            case 23: {
                if (m_tutorialPanel.m_hasBeenClicked) {
                    AdvanceTutorialStep();
                }
            }
            break;
            case 24: {
                if (m_tutorialPanel.m_hasBeenClicked) {
                    AdvanceTutorialStep();
                }
            }
            break;
            case 25: {
                // Stage 25 ran with the panel hidden and the game unpaused; it waits for the next
                // day.
                if (gameSystem.m_isDay) {
                    AdvanceTutorialStep();
                }
            }
            break;
            case 26: {
                if (m_tutorialPanel.m_hasBeenClicked) {
                    AdvanceTutorialStep();
                }
            }
            break;
            case 27: {
                if (m_tutorialPanel.m_hasBeenClicked) {
                    AdvanceTutorialStep();
                }
            }
            break;
            case 28: {
                // StructureCount is given the tower prefab, so stage 28 ends once at least two
                // such structures exist.
                if (unitSystem.StructureCount(m_strawberryTowerPrefab) >= C_STRAWBERRY_PLACE_COUNT) {
                    AdvanceTutorialStep();
                }
            }
            break;
            case 29: {
                // Night ends stage 29. Stage 30 hides the panel and arms a 9 s timer to reach
                // stage 31.
                if (gameSystem.m_isDay == false) {
                    AdvanceTutorialStep();
                }
            }
            break;
            case 31: {
                // Stage 31 has no layout and is first checked on the Think after the timer fires.
                // With workers available and the panel hidden, it advances to 32, whose panel
                // waits for an ability cast. Otherwise the extra increment makes the advance land
                // on 33, which only hides the panel, so step 32's panel is never shown.
                if (Player.Get().m_resources.workers > 0 && m_tutorialPanel.GetVisibleInHierarchy() == false) {
                    AdvanceTutorialStep();
                }
                else {
                    m_tutorialStage++; //technically goes to 32, which finishes the tutorial, but we want it more responsive
                    AdvanceTutorialStep();
                }
            }
            break;
            case 32: {
                // After stage 33 no case matches, so Think has nothing further to do.
                if (gameSystem.m_abilitiesBeingCast.Count > 0) {
                    AdvanceTutorialStep();
                }
            }
            break;
        }
    }

    public void FrameUpdate() {

    }

    public void TransitionToDay() {
        if (GameSystem.Get().m_currentDay == 1) {
            UISystem.Get().m_spawnPreviewPanel.SetVisible(false);
        }
    }

    public void Cleanup() {
        UISystem uiSystem = UISystem.Get();
        GameSystem gameSystem = GameSystem.Get();

        m_tutorialPanel.SetVisible(false);

        gameSystem.m_cancelCommandEnabled = true;
        gameSystem.m_abilitiesEnabled = true;
        uiSystem.m_buildingPanel.SetBooksEnabled(true);
        // Stage 26 disables the ready button until stage 29, so it is re-enabled here in case
        // Cleanup runs between them.
        uiSystem.m_readyDefendButton.ReadyButtonSetEnabled(true);
        // The time rewinder is shown only outside the alpha, event demo and stage demo run modes.
        if (gameSystem.m_runMode != RunMode.alpha &&
           gameSystem.m_runMode != RunMode.eventDemo &&
           gameSystem.m_runMode != RunMode.stageDemo) {
            uiSystem.m_timeRewinderButton.SetVisible(true);
        }
        
        //Stop any UI elements that might be flashing
        uiSystem.m_buildingPanel.m_cakeButton.StopFlashing();
        // Buttons 0 and 1 are the ones stages 10 and 28 set flashing.
        uiSystem.m_buildingPanel.m_buildingButtons[0].StopFlashing();
        uiSystem.m_buildingPanel.m_buildingButtons[1].StopFlashing();
        m_cakeArrowUI.SetVisible(false);
        m_wallArrowUI.SetVisible(false);
        m_strawberryArrowUI.SetVisible(false);
        m_incomingWavesArrowUI.SetVisible(false);

        //Make sure that the ReadyDefend button is very visible
        uiSystem.m_readyDefendButton.SetVisible(true);
    }


    public void SpecialMessage(string msg, object obj) {

    }

    /// <summary>
    /// The trigger is absolute: a call at Time.time 12.0 with 1.72 fires on the first Think at or
    /// after 13.72.
    /// </summary>
    private void SetNextStepTimer(float time) {
        m_timerTriggerTime = Time.time + time;
        m_timerActive = true;
    }

    /// <summary>
    /// The increment comes first, so ExecuteTutorialStep always lays out the stage just entered.
    /// Skip cases call this again, chaining through several stages in one call.
    /// </summary>
    private void AdvanceTutorialStep() {
        m_tutorialStage++;
        ExecuteTutorialStep();
    }

    private void ExecuteTutorialStep() {
        UISystem uiSystem = UISystem.Get();
        GameSystem gameSystem = GameSystem.Get();
        UnitSystem unitSystem = UnitSystem.Get();

        switch (m_tutorialStage) {
            //This first step is the welcome box
            case 0: {
                // The flag passed with the text is true exactly on the stages that Think advances
                // on a panel click. On the others, another event moves the tutorial on.
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, true); //Wait For Click
                                                                                            //Set Size and stuff
                m_tutorialPanel.SetSizeRaw(new Vector2(970, 170));
                m_tutorialPanel.SetAnchoredPosition(new Vector2(549, 314));
                m_tutorialPanel.SetVisible(true);
            }
            break;
            case 1: {
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, true);
                //Set size and stuff
                m_tutorialPanel.SetSizeRaw(new Vector2(570, 140));
                m_tutorialPanel.SetAnchoredPosition(new Vector2(381, -25));

                m_tutorialPanel.SetVisible(true);
            }
            break;
            case 2: {
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, false);
                //Set size and stuff
                m_tutorialPanel.SetSizeRaw(new Vector2(305, 110));
                m_tutorialPanel.SetAnchoredPosition(new Vector2(136, -283));
                
                m_tutorialPanel.SetVisible(true);
                // Reveals the cake button that Initialize hid and points the arrow at it.
                uiSystem.m_buildingPanel.SetCakeButtonVisible(true);
                uiSystem.m_buildingPanel.m_cakeButton.StartFlashing();
                m_cakeArrowUI.SetVisible(true);
            }
            break;
            case 3: {
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, false);
                //Set Size and stuff
                m_tutorialPanel.SetSizeRaw(new Vector2(475, 110));
                m_tutorialPanel.SetAnchoredPosition(new Vector2(326, 287));

                m_tutorialPanel.SetVisible(true);
                m_cakePlacementSprite.SetActive(true); //Make 1st Placement Square visible
                m_cakeArrowUI.SetVisible(false);
            }
            break;
            case 4: {
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, true); //Wait For Click
                //Set Size and stuff
                m_tutorialPanel.SetSizeRaw(new Vector2(910, 140));
                m_tutorialPanel.SetAnchoredPosition(new Vector2(549, 325));

                m_tutorialPanel.SetVisible(true);
                m_cakePlacementSprite.SetActive(false);
            }
            break;
            case 5: {
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, true); //Wait For Click
                //Set size and stuff
                m_tutorialPanel.SetSizeRaw(new Vector2(870, 170));
                m_tutorialPanel.SetAnchoredPosition(new Vector2(665, -388));

                m_tutorialPanel.SetVisible(true);
                m_spawnArrow.SetActive(true);
                m_pathArrows.SetActive(true);

            }
            break;
            case 6: {
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, false);
                //Set size and stuff
                m_tutorialPanel.SetSizeRaw(new Vector2(690, 150));
                m_tutorialPanel.SetAnchoredPosition(new Vector2(138, 50));

                m_tutorialPanel.SetVisible(true);
                m_strawberryHoverHintSprite.SetActive(true);

                //ARROW HERE
                m_spawnArrow.SetActive(false);
                m_pathArrows.SetActive(false);
                m_strawberryArrow.SetActive(true);

                // After 1.72 s the timer moves to stage 7, which keeps this panel and these hints.
                SetNextStepTimer(1.72f);
            }
            break;
            case 8: {
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, true);
                //Set size and stuff
                m_tutorialPanel.SetSizeRaw(new Vector2(690, 170));
                m_tutorialPanel.SetAnchoredPosition(new Vector2(412, 31));

                m_tutorialPanel.SetVisible(true);
                m_strawberryArrow.SetActive(false);
                m_strawberryHoverHintSprite.SetActive(false);
            }
            break;
            case 9: {
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, true);
                //Set size and stuff'
                m_tutorialPanel.SetSizeRaw(new Vector2(605, 170));
                m_tutorialPanel.SetAnchoredPosition(new Vector2(412, 31));

                m_tutorialPanel.SetVisible(true);
            }
            break;
            case 10: {
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, false);
                //Set size and stuff
                m_tutorialPanel.SetSizeRaw(new Vector2(695, 110));
                m_tutorialPanel.SetAnchoredPosition(new Vector2(187, -270));

                m_tutorialPanel.SetVisible(true);
                // Books, disabled since Initialize, become usable so building button 0 can be
                // pressed.
                uiSystem.m_buildingPanel.SetBooksEnabled(true);
                uiSystem.m_buildingPanel.SetBooksVisible(true);
                m_wallArrowUI.SetVisible(true);
                uiSystem.m_buildingPanel.m_buildingButtons[0].StartFlashing();
            }
            break;
            case 11: {
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, false);
                //Set size and say stuff
                m_tutorialPanel.SetSizeRaw(new Vector2(975, 110));
                m_tutorialPanel.SetAnchoredPosition(new Vector2(532, 0));

                m_tutorialPanel.SetVisible(true);
                m_wallArrowUI.SetVisible(false);
                m_wallPlacementSprite.SetActive(true);
            }
            break;
            case 12: {
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, true);
                //Set size and say stuff
                m_tutorialPanel.SetSizeRaw(new Vector2(840, 170));
                m_tutorialPanel.SetAnchoredPosition(new Vector2(460, 312));

                m_tutorialPanel.SetVisible(true);
                uiSystem.m_buildingPanel.m_buildingButtons[0].StopFlashing();
            }
            break;
            case 13: {
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, true);
                //Set size and say stuff
                m_tutorialPanel.SetSizeRaw(new Vector2(765, 170));
                m_tutorialPanel.SetAnchoredPosition(new Vector2(460, 312));

                m_tutorialPanel.SetVisible(true);
            }
            break;
            //Skip straight to 15
            case 14: {
                AdvanceTutorialStep();
            }
            break;
            case 15: {
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, false);
                //Set size and stuffs
                m_tutorialPanel.SetSizeRaw(new Vector2(790, 110));
                m_tutorialPanel.SetAnchoredPosition(new Vector2(792, -257));

                m_tutorialPanel.SetVisible(true);
                uiSystem.m_readyDefendButton.SetVisible(true);
            }
            break;
            case 16: {
                //Hide tutorial panel
                m_tutorialPanel.SetVisible(false);
                SetNextStepTimer(7.75f); //We need to set a timer to make sure that the day ends
            }
            break;
            //Skip this finacial step
            case 17: {
                AdvanceTutorialStep();
            }
            break;
            //Skip this dtbc step
            case 18: {
                AdvanceTutorialStep();
            }
            break;
            case 19: {
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, false);
                m_tutorialPanel.SetSizeRaw(new Vector2(725, 150));
                m_tutorialPanel.SetAnchoredPosition(new Vector2(410, 357));
                m_tutorialPanel.SetVisible(true);

                m_strawberryArrow.SetActive(true);

                //Enable ability for player
                gameSystem.m_abilitiesEnabled = true;
                //Show ability UI
                for (int u = 0; u < unitSystem.m_activeStructureUnits.Count; u++) {
                    unitSystem.m_activeStructureUnits[u].UpdateStructureUI();
                }

                //fire pause
                gameSystem.SetTutorialPause(true);
            }
            break;
            case 20: {
                //unpause
                gameSystem.SetTutorialPause(false);
                //Hide tutorial panel
                m_tutorialPanel.SetVisible(false);

                m_strawberryArrow.SetActive(false);

                SetNextStepTimer(3.2f);
            }
            break;
            case 21: {
                // Stage 21 passes straight to 22, so the near-spawn pause in Think effectively
                // applies from stage 22.
                AdvanceTutorialStep();
            }
            break;
            case 22: {
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, true);
                m_tutorialPanel.SetSizeRaw(new Vector2(705, 170));
                m_tutorialPanel.SetAnchoredPosition(new Vector2(410, 357));
                m_tutorialPanel.SetVisible(true);
            }
            break;
            case 23: {
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, true);
                m_tutorialPanel.SetSizeRaw(new Vector2(830, 170));
                m_tutorialPanel.SetAnchoredPosition(new Vector2(420, 357));
                m_tutorialPanel.SetVisible(true);
            }
            break;
            case 24: {
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, true);
                //Set size and stuff
                m_tutorialPanel.SetSizeRaw(new Vector2(825, 170));
                m_tutorialPanel.SetAnchoredPosition(new Vector2(410, 357));
                m_tutorialPanel.SetVisible(true);
            }
            break;
            case 25: {
                //Hide tutorial panel
                m_tutorialPanel.SetVisible(false);
                //Unpause
                gameSystem.SetTutorialPause(false);
            }
            break;
            case 26: {
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, true);
                m_tutorialPanel.SetSizeRaw(new Vector2(1090, 140));
                m_tutorialPanel.SetAnchoredPosition(new Vector2(676, 219));
                m_tutorialPanel.SetVisible(true);
                m_incomingWavesArrowUI.SetVisible(true);
                // The ready button stays disabled through the incoming-waves explanation and tower
                // building until stage 29 re-enables it.
                uiSystem.m_readyDefendButton.ReadyButtonSetEnabled(false);
            }
            break;
            case 27: {
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, true);
                m_tutorialPanel.SetSizeRaw(new Vector2(690, 170));
                m_tutorialPanel.SetAnchoredPosition(new Vector2(676, 219));
                m_tutorialPanel.SetVisible(true);
            }
            break;
            case 28: {
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, false);
                m_tutorialPanel.SetSizeRaw(new Vector2(610, 110));
                m_tutorialPanel.SetAnchoredPosition(new Vector2(350, -284));
                m_tutorialPanel.SetVisible(true);
                uiSystem.m_buildingPanel.m_buildingButtons[1].StartFlashing();
                m_incomingWavesArrowUI.SetVisible(false);
                m_strawberryArrowUI.SetVisible(true);
            }
            break;
            case 29: {
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, false);
                m_tutorialPanel.SetSizeRaw(new Vector2(500, 140));
                m_tutorialPanel.SetAnchoredPosition(new Vector2(792, -257));
                m_tutorialPanel.SetVisible(true);
                uiSystem.m_buildingPanel.m_buildingButtons[1].StopFlashing();
                m_strawberryArrowUI.SetVisible(false);
                uiSystem.m_readyDefendButton.ReadyButtonSetEnabled(true);
            }
            break;
            case 30: {
                m_tutorialPanel.SetVisible(false);
                SetNextStepTimer(9.0f);
            }
            break;
            case 32: {
                m_tutorialPanel.SetTutorialText("Tutorial02/Step" + m_tutorialStage, false);
                //Set size and stuff
                m_tutorialPanel.SetSizeRaw(new Vector2(705, 140));
                m_tutorialPanel.SetAnchoredPosition(new Vector2(-17, -349));
                m_tutorialPanel.SetVisible(true);
            }
            break;
            case 33: {
                // Final stage: only hides the panel.
                m_tutorialPanel.SetVisible(false);
            }
            break;
        }
    }

    /// <summary>
    /// Steps back one stage and replays it without incrementing, so stage 2's layout, flashing cake
    /// button and arrow return and Think again waits for placement mode.
    /// </summary>
    private void CakePlacementCanceled() {
        //Hide placement square
        m_cakePlacementSprite.SetActive(false);

        //Reset the stage
        m_tutorialStage--;

        //Re-execute 
        ExecuteTutorialStep();
    }

    /// <summary>
    /// Shows the wall hint unless some active structure already occupies m_wallPosition1; only that
    /// one position is checked.
    /// </summary>
    private void UpdateWallPlacementSprites() {
        UnitSystem unitSystem = UnitSystem.Get();
        m_wallPlacementSprite.SetActive(true);

        for (int s = 0; s < unitSystem.m_activeStructureUnits.Count; s++) {
            if (unitSystem.m_activeStructureUnits[s].m_gridPosition == m_wallPosition1) {
                m_wallPlacementSprite.SetActive(false);
            }
        }
    }
}
