using System;
using System.Collections.Generic;
using UnityEngine;
using ProtoClasses;

/// <summary>
/// Shows m_entryCount rows: the top scores merged with fake ones by value. When the local player
/// ranks past the last row, it adds a break row and the scores around the player.
/// </summary>
public class UILeaderboard : UIControl
{
    public int m_entryCount = 14;
    public LeaderboardEntry m_entryPrefab;
    public int m_entriesReservedForPlayerScore = 3;
    public int m_entrySpacing = 34;
    public Vector2 m_entryOffset;
    public string m_leaderboardDefaultName;
    public string m_fakeLeaderboardNamePath;
    public List<int> m_fakeLeaderboardScores;
    public UILabel m_loadingLabel;
    public UILabel m_errorLabel;

    List<LeaderboardEntry> m_leaderboardEntries = new List<LeaderboardEntry>();
    string m_level = string.Empty;
    bool m_waitingOnQuery = false;

    #region Unity Functions

    protected override void Awake()
    {
        base.Awake();

        SetUpLeaderboard();
    }

    #endregion

    //  Called by owning UI screen.
    public void FrameUpdate()
    {
        // Polls only while the last UpdateLeaderboard found the query pending. m_waitingOnQuery
        // starts false, so nothing happens until UpdateLeaderboard has been called once.
        if (!m_visible)
            return;

        if (m_level == string.Empty)
            return;

        if (!m_waitingOnQuery)
            return;

        UpdateLeaderboard();
    }

    //  Sets up the leaderboard entries.
    public void SetUpLeaderboard()
    {
        // Rows are rebuilt only when the count changed, so a second call with the same count keeps
        // their text.
        if (m_leaderboardEntries.Count != m_entryCount)
        {
            for (int i = 0; i < m_leaderboardEntries.Count; ++i)
            {
                Destroy(m_leaderboardEntries[i].gameObject);
            }

            m_leaderboardEntries.Clear();

            for (int i = 0; i < m_entryCount; ++i)
            {
                GameObject entryObj = Instantiate(m_entryPrefab.gameObject);
                entryObj.transform.SetParent(transform, true);
                entryObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

                RectTransform rectTransform = entryObj.GetComponent<RectTransform>();
                // Rows run downward: with spacing 34, row 2 sits 68 below m_entryOffset.
                rectTransform.anchoredPosition = new Vector2(m_entryOffset.x, m_entryOffset.y - m_entrySpacing * i);


                LeaderboardEntry entry = entryObj.GetComponent<LeaderboardEntry>();
                entry.SetBlank();

                m_leaderboardEntries.Add(entry);
            }
        }
    }

    //  Sets the level for this UILeaderboard to retrieve leaderboard scores for.
    public void SetLevel(string level)
    {
        m_level = level;
    }

    //  Waits for the query to complete, then updates the UILeaderboard's entries with those scores.
    public void UpdateLeaderboard()
    {
        if (m_level == string.Empty)
            return;

        LeaderboardDataProto data = LeaderboardCache.GetDataForLevel(m_level);
        if (data.waitingOnQuery)
        {
            m_waitingOnQuery = true;
            m_loadingLabel.SetVisible(true);
            m_errorLabel.SetVisible(false);

            // Hide the leaderboard entries.
            for (int i = 0; i < m_leaderboardEntries.Count; ++i)
                m_leaderboardEntries[i].SetVisible(false);
        }
        else if (data.queryError)
        {
            m_waitingOnQuery = false;
            m_loadingLabel.SetVisible(false);
            m_errorLabel.SetVisible(true);

            // Hide the leaderboard entries.
            for (int i = 0; i < m_leaderboardEntries.Count; ++i)
                m_leaderboardEntries[i].SetVisible(false);
        }
        else      // Received some valid data, and it's finished and not an error!!
        {
            m_waitingOnQuery = false;
            m_loadingLabel.SetVisible(false);
            m_errorLabel.SetVisible(false);

            // Now show the leaderboard entries.
            for (int i = 0; i < m_entryCount; ++i)
                m_leaderboardEntries[i].SetVisible(true);


            // The loop above indexes up to m_entryCount, so rows must be rebuilt after it changes.
            int actualEntryCount = m_entryCount;

            //  Setup for reserving the last few entries for player scores that are nearby the player's.
            if (data.localPlayerRank + 1 > m_entryCount)
            {
                // Reached only when the player's 0-based rank lies past the last row; a rank of -1
                // never gets here.
                if (m_entriesReservedForPlayerScore > 0)  //  Variable greater than zero means that we are reserving entries for the player's score.
                {
                    //  This section of UI Entries is for scores adjacent to the player's.
                    int newEntryCount = m_entryCount - m_entriesReservedForPlayerScore;

                    // Example: 14 rows with 3 reserved gives 11. Row 10 becomes the break, rows 11
                    // to 13 the player's neighbourhood, and rows 0 to 9 the top list. At 2 or
                    // fewer, nothing is reserved.
                    if (newEntryCount > 2)    //  The player's score did not make it into the top, and there are entries for players beneath it.
                    {
                        int currentUIEntry = newEntryCount - 1;

                        m_leaderboardEntries[currentUIEntry].SetAsBreak();

                        currentUIEntry += 1;

                        int currentScoreIndex;
                        string leaderboardName;

                        //  This section is for the adjacent scores that are above the player's score.
                        int entriesAbovePlayerScore = (m_entriesReservedForPlayerScore - 1) / 2;
                        int entriesBelowPlayerScore = m_entriesReservedForPlayerScore - entriesAbovePlayerScore - 1;

                        for (int i = 0; i < entriesAbovePlayerScore; ++i)
                        {
                            // Assumes names and scores hold at least rank + 1 items. Shown ranks
                            // are the query index + 1.
                            currentScoreIndex = data.localPlayerRank - (entriesAbovePlayerScore - i);
                            leaderboardName = LeaderboardName(data.names[currentScoreIndex]);

                            m_leaderboardEntries[currentUIEntry].SetEntryValues(currentScoreIndex + 1, leaderboardName, data.scores[currentScoreIndex], false);

                            currentUIEntry++;
                        }

                        currentScoreIndex = data.localPlayerRank;
                        leaderboardName = LeaderboardName(data.names[currentScoreIndex]);

                        m_leaderboardEntries[currentUIEntry].SetEntryValues(currentScoreIndex + 1, leaderboardName, data.scores[currentScoreIndex], true);

                        currentUIEntry++;

                        //  This section is for the adjacent scores that are below the player's score.
                        for (int i = 0; i < entriesBelowPlayerScore; ++i)
                        {
                            currentScoreIndex = data.localPlayerRank + i + 1;

                            // Rows past the last score are blanked.
                            if (currentScoreIndex >= data.scores.Count)  //  The player's ranking is the worst ranking, so there are no scores below it.
                            {
                                m_leaderboardEntries[currentUIEntry].SetBlank();
                            }
                            else
                            {
                                leaderboardName = LeaderboardName(data.names[currentScoreIndex]);

                                m_leaderboardEntries[currentUIEntry].SetEntryValues(currentScoreIndex + 1, leaderboardName, data.scores[currentScoreIndex], false);
                            }

                            currentUIEntry++;
                        }

                        // Drops the reserved rows and the break from the top list: 14 - (3 + 1) =
                        // 10.
                        actualEntryCount -= m_entriesReservedForPlayerScore + 1;
                    }
                }
            }

            //  This part of the function fills out the upper part of the leaderboard, sorting it between fake and real scores:
            int actualQueryDataIndex = 0;
            int fakeScoreIndex = 0;

            // A merge that assumes both lists run best first. A fake score goes first only when
            // strictly higher, so ties show the real one. The event demo shows no fakes.
            for (int i = 0; i < actualEntryCount; ++i)
            {
                //  Is the next fake score higher than the next real score (if it is not, realize the next real score using the else branch)?
                if (GameSystem.Get().m_runMode != RunMode.eventDemo && fakeScoreIndex < m_fakeLeaderboardScores.Count
                    && (actualQueryDataIndex >= data.scores.Count || m_fakeLeaderboardScores[fakeScoreIndex] > data.scores[actualQueryDataIndex]))
                {
                    // Ranks in the top list count fake rows too. The fake name's gamestring path
                    // is m_fakeLeaderboardNamePath with the fake index appended.
                    m_leaderboardEntries[i].SetEntryValues(i + 1, GameStrings.String(m_fakeLeaderboardNamePath + fakeScoreIndex), m_fakeLeaderboardScores[fakeScoreIndex], false);
                    fakeScoreIndex++;
                }
                else      // We're realizing real scores now
                {
                    if (actualQueryDataIndex < data.scores.Count)
                    {
                        string name = LeaderboardName(data.names[actualQueryDataIndex]);

                        m_leaderboardEntries[i].SetEntryValues(i + 1, name, data.scores[actualQueryDataIndex], actualQueryDataIndex == data.localPlayerRank);
                        actualQueryDataIndex++;
                    }
                    else
                    {
                        m_leaderboardEntries[i].SetBlank();
                    }
                }
            }
        }
    }

    // Private sub-function that returns name appropriately if it's defaulted.
    private string LeaderboardName(string name)
    {
        // Only an empty name is replaced; null is returned as is.
        if (name == string.Empty)
            name = GameStrings.String(m_leaderboardDefaultName);

        return name;
    }

    //  Sets the UILeaderboard in the loading state, VISUALLY.
    public void PutLeaderboardInLoadingState()
    {
        // Leaves m_waitingOnQuery unchanged, so FrameUpdate does not start polling from this call
        // alone.
        m_loadingLabel.SetVisible(true);
        m_errorLabel.SetVisible(false);

        // Hide the leaderboard entries.
        for (int i = 0; i < m_leaderboardEntries.Count; ++i)
            m_leaderboardEntries[i].SetVisible(false);
    }
}
