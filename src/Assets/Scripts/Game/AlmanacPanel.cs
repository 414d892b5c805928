/*
 * Shows an in-game reference book of tower and creep pages, limited to the pages the player has
 * unlocked at the moment it opens. OnControlShow rebuilds the unlocked lists from the authored
 * order lists, pauses the game and fills either the tower panel (one page at a time) or the creep
 * panel (two pages side by side). The paging, tab and jump methods move m_towerPageIndex or
 * m_creepPageIndex, call the matching Populate method, then set the previous and next buttons'
 * visibility. Paging runs as one sequence: after the last tower page comes creep page 0, and going
 * back from creep page 0 leads to the last tower page.
 */
using UnityEngine;
using System.Collections.Generic;

public class AlmanacPanel : UIControl
{

    /// <summary>
    /// Every page in authored display order; only the unlocked ones are copied into m_towerPages
    /// and m_creepPages.
    /// </summary>
    public List<TowerAlmanacData>   m_towerPageOrder;
    public List<CreepAlmanacData>   m_creepPageOrder;

    /// <summary>
    /// Rebuilt on every show, so the page indexes refer to these unlocked lists, not to the order
    /// lists.
    /// </summary>
    public List<TowerAlmanacData>   m_towerPages { get; private set; }
    public List<CreepAlmanacData>   m_creepPages { get; private set; }

    /// <summary>
    /// Horizontal distance in local units between neighbouring creep icons on a tower page.
    /// </summary>
    public int                      m_creepListSpacing = 70;
    /// <summary>
    /// Caps the icons placed; candidates whose creep page is locked don't count toward it.
    /// </summary>
    public int                      m_maxCreepsToShow = 6;

    public UIButton                 m_creepListPrefab;
    /// <summary>
    /// Gamestring path shown instead of a number when a tower's range depends on pathing.
    /// </summary>
    public string                   m_variableRangeString;

    public UIButton                 m_previousPageButton;
    public UIButton                 m_nextPageButton;

    public UIButton                 m_creepsTabButtonLeft;
    public UIButton                 m_creepsTabButtonRight;

    public UIControl                m_towerPanel;
    public UILabel                  m_towerNameLabel;
    public UIImage                  m_towerImage;
    public UILabel                  m_towerDPSValueLabel;
    public UILabel                  m_towerRangeValueLabel;
    public UILabel                  m_towerPerTargetHitLabel;
    public UILabel                  m_towerDescriptionLabel;

    public UIImage                  m_towerAbilityImage;
    public UILabel                  m_towerAbilityDescriptionLabel;

    public UILabel                  m_towerUpgrade1NameLabel;
    public UIImage                  m_towerUpgrade1Image;
    public UILabel                  m_towerUpgrade1DescriptionLabel;

    public UILabel                  m_towerUpgrade2NameLabel;
    public UIImage                  m_towerUpgrade2Image;
    public UILabel                  m_towerUpgrade2DescriptionLabel;

    public UILabel                  m_mostEffectiveAgainstLabel;
    public UIImage                  m_mostEffectiveAgainstBacking;
    public UIControl                m_creepListStartPosition;
    /// <summary>
    /// Icons spawned for the current tower page; they are destroyed and cleared on each repopulate
    /// so they don't pile up.
    /// </summary>
    private List<UIButton>          m_towerPanelCreepList = new List<UIButton>();

    public UIControl                m_creepPanel;
    public AlmanacCreepPage         m_creepPage1;
    public AlmanacCreepPage         m_creepPage2;

    /// <summary>
    /// Which panel is current; it decides what OnControlShow populates and how the page buttons
    /// move.
    /// </summary>
    private bool m_towersShowing = true;

    private int m_towerPageIndex = 0;
    /// <summary>
    /// Index of the left-hand creep page, kept even so pages come in pairs, e.g. 0 shows pages 0
    /// and 1, and 2 shows pages 2 and 3.
    /// </summary>
    private int m_creepPageIndex = 0;

    protected override void Awake()
    {
        base.Awake();

        m_towerPages = new List<TowerAlmanacData>();
        m_creepPages = new List<CreepAlmanacData>();
    }

    public override void OnControlShow()
    {
        // Cleared and refilled on every show so pages unlocked since the last show appear, in
        // authored order.
        m_towerPages.Clear();
        m_creepPages.Clear();

        for (int i = 0; i < m_towerPageOrder.Count; ++i)
        {
            if (PlayerProgress.TowerPageUnlocked(m_towerPageOrder[i].name) == true)
                m_towerPages.Add(m_towerPageOrder[i]);
        }

        for (int i = 0; i < m_creepPageOrder.Count; ++i)
        {
            if (PlayerProgress.CreepPageUnlocked(m_creepPageOrder[i].name) == true)
                m_creepPages.Add(m_creepPageOrder[i]);
        }

        // Sets button visibility at the ends of the sequence, because the Populate calls below
        // don't set it.
        if (m_towersShowing && m_towerPageIndex == 0)
            m_previousPageButton.SetVisible(false);

        // At or past Count - 2 the right-hand page is the last one or empty, e.g. with 5 pages,
        // index 4 shows page 4 alone.
        if (!m_towersShowing && m_creepPageIndex >= m_creepPages.Count - 2)
            m_nextPageButton.SetVisible(false);

        if (m_towersShowing)
            PopulateTowerPanel();
        else
            PopulateCreepPanel();

        PlayerProgress.IncrementAlmanacUsage();

        // The game stays paused while the panel is open; OnControlHide undoes this.
        GameSystem.Get().SetPaused(true);
    }

    public override void OnControlHide()
    {
        // Unpauses only when no other pause panel is still open.
        if (UISystem.Get().AllPausePanelsClosed())
            GameSystem.Get().SetPaused(false);
    }

    public void PopulateTowerPanel()
    {
        m_towersShowing = true;

        TowerAlmanacData page = m_towerPages[m_towerPageIndex];

        m_towerNameLabel.SetTextFromGamestringPath(page.m_name);
        m_towerImage.SetImage(page.m_image);

        m_towerPerTargetHitLabel.SetVisible(page.m_splashDamage);

        m_towerDescriptionLabel.SetTextFromGamestringPath(page.m_description);

        m_towerAbilityImage.SetImage(page.m_abilityImage);
        m_towerAbilityDescriptionLabel.SetTextFromGamestringPath(page.m_abilityDescription);

        m_towerUpgrade1NameLabel.SetTextFromGamestringPath(page.m_upgrade1Name);
        m_towerUpgrade1Image.SetImage(page.m_upgrade1Image);
        m_towerUpgrade1DescriptionLabel.SetTextFromGamestringPath(page.m_upgrade1Description);

        m_towerUpgrade2NameLabel.SetTextFromGamestringPath(page.m_upgrade2Name);
        m_towerUpgrade2Image.SetImage(page.m_upgrade2Image);
        m_towerUpgrade2DescriptionLabel.SetTextFromGamestringPath(page.m_upgrade2Description);

        // Damage per hit times attacks per second, in FixedPoint, then rounded to an integer for
        // the label; e.g. 12 damage at 1.5 attacks per second gives 18.
        FixedPoint dps = page.m_tower.m_projectileProps.m_damage * page.m_tower.m_attacksPerSecond;
        int roundedDPS = FixedPoint.RoundToInt(dps);

        m_towerDPSValueLabel.SetText(roundedDPS);
        if (page.m_tower.m_rangeAffectedByPathing == true)
            m_towerRangeValueLabel.SetTextFromGamestringPath(m_variableRangeString);
        else
            m_towerRangeValueLabel.SetText(page.m_tower.m_range);

        // Destroy old creep icons before repopulating the list.
        for (int i = 0; i < m_towerPanelCreepList.Count; i++)
        {
            Destroy(m_towerPanelCreepList[i].gameObject);
        }

        m_towerPanelCreepList.Clear();

        int iconIndex = 0;
        for (int i = 0; i < page.m_mostEffectiveAgainstList.Count; i++)
        {
            // Skips creeps whose almanac page isn't unlocked, judged by the first creep in the
            // swarm pattern.
            if (m_creepPages.Contains(page.m_mostEffectiveAgainstList[i].m_creeps[0].m_almanacPage) == false)
                continue;

            // Checked after the unlock filter, so only placed icons count against the limit.
            if (m_towerPanelCreepList.Count >= m_maxCreepsToShow)
                break;

            GameObject obj = Instantiate<GameObject>(m_creepListPrefab.gameObject);
            obj.transform.SetParent(m_towerPanel.transform, true);
            // SetParent with worldPositionStays adjusts local scale to keep world scale, so it is
            // reset to 1 here.
            obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            Vector2 iconPosition = m_creepListStartPosition.transform.localPosition;
            // iconIndex counts placed icons, so skipped patterns leave no gaps: the third placed
            // icon sits 2 × spacing (140 at the default 70) right of the start marker.
            iconPosition += new Vector2(m_creepListSpacing * iconIndex, 0);

            obj.transform.localPosition = iconPosition;

            SwarmPattern preferredCreepType = page.m_mostEffectiveAgainstList[i];
    
            SpawnPreviewWave preferredCreepWave = obj.GetComponent<SpawnPreviewWave>();
            UIButton preferredCreepButton = obj.GetComponent<UIButton>();

            preferredCreepWave.SetImage(preferredCreepType.GetPreviewImage());
            preferredCreepWave.SetCreep(preferredCreepType.m_creeps[0]);
            preferredCreepWave.SetCountVisible(false);

            // A pattern's own display name is used when set; otherwise the tooltip uses its first
            // creep's name.
            if (preferredCreepType.m_displayName != string.Empty)
                preferredCreepWave.SetTooltip(GameStrings.String(preferredCreepType.m_displayName));
            else
                preferredCreepWave.SetTooltip(GameStrings.String(preferredCreepType.m_creeps[0].m_displayName));

            iconIndex++;

            m_towerPanelCreepList.Add(preferredCreepButton);
        }

        // The heading and its backing show only when at least one icon was placed.
        if (m_towerPanelCreepList.Count > 0)
        {
            m_mostEffectiveAgainstLabel.SetVisible(true);
            m_mostEffectiveAgainstBacking.SetVisible(true);
        }
        else
        {
            m_mostEffectiveAgainstLabel.SetVisible(false);
            m_mostEffectiveAgainstBacking.SetVisible(false);
        }

        m_creepsTabButtonLeft.SetVisible(false);
        m_creepsTabButtonRight.SetVisible(true);

        m_creepPanel.SetVisible(false);
        m_towerPanel.SetVisible(true);
    }

    public void PopulateCreepPanel()
    {
        m_towersShowing = false;

        // Either slot may be null when the index runs past the list, e.g. an odd count leaves the
        // right page empty, and PopulateCreepPage then receives null.
        CreepAlmanacData page1 = null;
        if (m_creepPageIndex < m_creepPages.Count)
        {
            page1 = m_creepPages[m_creepPageIndex];
            // Showing a page marks it as viewed in the player's progress.
            PlayerProgress.SetCreepPageViewed(page1.name);
        }

        CreepAlmanacData page2 = null;
        if (m_creepPageIndex + 1 < m_creepPages.Count)
        {
            page2 = m_creepPages[m_creepPageIndex + 1];
            PlayerProgress.SetCreepPageViewed(page2.name);
        }

        m_creepPage1.PopulateCreepPage(page1);
        m_creepPage2.PopulateCreepPage(page2);

        m_creepsTabButtonLeft.SetVisible(true);
        m_creepsTabButtonRight.SetVisible(false);

        m_towerPanel.SetVisible(false);
        m_creepPanel.SetVisible(true);

        // Once the pages are marked viewed, any open view that lists creep types is refreshed.
        WorldMapPanel worldMapPanel = WorldMapPanel.Get();
        if (worldMapPanel && worldMapPanel.m_mapNodePopupPanel.GetVisibleInHierarchy())
        {
            worldMapPanel.m_mapNodePopupPanel.UpdateCreepTypes();
        }

        if (UISystem.Get().m_spawnPreviewPanel.GetVisibleInHierarchy())
        {
            UISystem.Get().m_spawnPreviewPanel.RedrawPanel();
        }
    }

    public void CloseButtonClicked()
    {
        SetVisible(false);
    }

    /// <summary>
    /// Steps back one tower page or one pair of creep pages; from the first creep pair it crosses
    /// to the last tower page, and moving back always leaves a later page, so next is shown.
    /// </summary>
    public void PreviousPageButtonClicked()
    {
        if (m_towersShowing)
        {
            m_towerPageIndex--;
            PopulateTowerPanel();

            if (m_towerPageIndex == 0)
                m_previousPageButton.SetVisible(false);
        }
        else
        {
            if (m_creepPageIndex == 0)
            {
                m_towersShowing = true;
                m_towerPageIndex = m_towerPages.Count - 1;
                PopulateTowerPanel();

                if (m_towerPageIndex == 0)
                    m_previousPageButton.SetVisible(false);
            }
            else
            {
                // Steps back by two so the index stays even.
                m_creepPageIndex -= 2;
                PopulateCreepPanel();
            }
        }

        m_nextPageButton.SetVisible(true);
    }

    public void NextPageButtonClicked()
    {
        if (m_towersShowing)
        {
            // On the last tower page, next crosses over to the first creep pair.
            if (m_towerPageIndex < m_towerPages.Count - 1)
            {
                m_towerPageIndex++;
                PopulateTowerPanel();
            }
            else
            {
                m_towersShowing = false;
                m_creepPageIndex = 0;
                PopulateCreepPanel();

                if (m_creepPageIndex >= m_creepPages.Count - 2)
                    m_nextPageButton.SetVisible(false);
            }
        }
        else
        {
            // Advances one pair; e.g. with 6 pages it goes 0, 2, 4, and at 4 (which is at least 6
            // - 2) next is hidden.
            m_creepPageIndex += 2;
            PopulateCreepPanel();

            if (m_creepPageIndex >= m_creepPages.Count - 2)
                m_nextPageButton.SetVisible(false);
        }

        m_previousPageButton.SetVisible(true);
    }

    /// <summary>
    /// Searches the unlocked tower pages for the unit's page; if that page is locked, nothing
    /// changes.
    /// </summary>
    public void JumpToTower(StructureUnit tower)
    {
        TowerAlmanacData towerType = tower.m_almanacPage;

        for (int i = 0; i < m_towerPages.Count; i++)
        {
            if (m_towerPages[i] == towerType)
            {
                m_towersShowing = true;
                m_towerPageIndex = i;
                PopulateTowerPanel();

                if (m_towerPageIndex == 0)
                    m_previousPageButton.SetVisible(false);

                m_nextPageButton.SetVisible(true);
            }
        }
    }

    public void TowersButtonClicked()
    {
        m_towerPageIndex = 0;
        PopulateTowerPanel();
        m_previousPageButton.SetVisible(false);
        m_nextPageButton.SetVisible(true);
    }

    public void CreepsButtonClicked()
    {
        m_creepPageIndex = 0;
        PopulateCreepPanel();
        // Previous stays visible on the first creep pair because it leads back to the tower pages.
        m_previousPageButton.SetVisible(true);
        m_nextPageButton.SetVisible(m_creepPageIndex < m_creepPages.Count - 2);
    }

    public void JumpToCreep(EnemyUnit creep)
    {
        CreepAlmanacData creepPage = creep.m_almanacPage;

        for (int i = 0; i < m_creepPages.Count; i++)
        {
            if (m_creepPages[i] == creepPage)
            {
                m_towersShowing = false;
                m_creepPageIndex = i;

                // Rounds an odd index down so the pair starts even, e.g. page 5 is shown at index
                // 4 beside page 4.
                if (m_creepPageIndex % 2 == 1)
                    m_creepPageIndex--;

                PopulateCreepPanel();

                if (m_creepPageIndex >= m_creepPages.Count - 2)
                    m_nextPageButton.SetVisible(false);

                m_previousPageButton.SetVisible(true);
            }
        }
    }

    /// <summary>
    /// Takes effect at the next show, which then opens on the first tower page.
    /// </summary>
    public void ResetPageIndexes()
    {
        m_towersShowing = true;
        m_towerPageIndex = 0;
        m_creepPageIndex = 0;
    }
}
