/*
 * Shows one ranked score, a blank row or a "..." break row, and each setter writes all three
 * labels and the highlight, so a reused row keeps nothing from its last use.
 */
using UnityEngine;

// One row of a UILeaderboard.
public class LeaderboardEntry : UIControl
{
    public UILabel m_rankLabel;
    public UILabel m_nameLabel;
    public UILabel m_scoreLabel;
    public UIImage m_localPlayerHighlight;

    public void SetBlank()
    {
        SetEntryText(string.Empty, string.Empty, string.Empty, false);
    }

    /** The row between the top list and the player's neighbourhood */
    public void SetAsBreak()
    {
        SetEntryText("...", string.Empty, string.Empty, false);
    }

    public void SetEntryValues(int rank, string name, int score, bool isLocalPlayer)
    {
        SetEntryText(rank.ToString(), name, score.ToString(), isLocalPlayer);
    }

    void SetEntryText(string rank, string name, string score, bool isLocalPlayer)
    {
        m_rankLabel.SetText(rank);
        m_nameLabel.SetText(name);
        m_scoreLabel.SetText(score);
        // Only SetEntryValues with isLocalPlayer set shows the highlight, while blank and break
        // rows always hide it.
        m_localPlayerHighlight.SetVisible(isLocalPlayer);
    }
}
