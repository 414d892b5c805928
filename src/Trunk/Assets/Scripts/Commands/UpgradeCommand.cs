/*
 * Offers the next upgrade of a structure; SetUpgrade must be called first to load the upgrade, its
 * icon and the target structure. The command is visible when the player holds the upgrade's
 * upgradium cost and the structure lacks the upgrade. It is enabled when the structure is active
 * and the full cost is affordable. Execute checks both again before paying and applying.
 */
using UnityEngine;

public class UpgradeCommand : Command
{
	public string               m_costsString;
	public string               m_notEnoughEggsString;
	public string               m_notEnoughFlourString;
	public string               m_notEnoughSpiceString;
	public string               m_cantUpgradeWhileUnderConstructionString;

	private UpgradeData         m_upgrade;
	private StructureUnit       m_targetStructure;

    public override void Execute()
    {
		// base.Execute runs first, even when the upgrade is then refused.
		base.Execute();

        if (!m_upgrade)
		{
			return;
		}

		if (!IsVisible() || !IsEnabled())
		{
			return;
		}

		Player.Get().SubtractResources(m_upgrade.m_cost);
		m_targetStructure.ApplyUpgrade(m_upgrade);
		
		UISystem.Get().m_resourcesPanel.HideSpiceTutorial2();
    }
	
	public override bool IsVisible()
	{
        Player player = Player.Get();

		return base.IsVisible() &&
			m_upgrade &&
			m_targetStructure &&
			player.HasUpgradium(m_upgrade.m_cost.upgradium) &&
			!m_targetStructure.HasUpgrade(m_upgrade);
	}

    public override bool IsEnabled()
    {
		return base.IsEnabled() &&
			m_upgrade &&
			m_targetStructure.m_state == StructureStates.active && 
			Player.Get().HasResources(m_upgrade.m_cost);
    }

	public override string GenerateTooltip()
	{
		if (!m_upgrade)
		{
			return string.Empty;
		}

        Player player = Player.Get();
		bool hasWorkers = player.HasWorkers(m_upgrade.m_cost.workers);
		bool hasGold = player.HasGold(m_upgrade.m_cost.gold);
        bool hasUpgradium = player.HasUpgradium(m_upgrade.m_cost.upgradium);
		// The upgrade name is shown in white above its description, followed by one line per
		// unaffordable resource and a line when the structure is not active.
		string tooltip = "<color=#FFFFFFFF>" + GameStrings.String(m_upgrade.m_name) + "</color>\n";

		tooltip += GameStrings.String(m_upgrade.m_description, m_upgrade);

		if (!hasWorkers)
		{
			tooltip += "\n" + GameStrings.String(m_notEnoughEggsString);
		}

		if (!hasGold)
		{
			tooltip += "\n" + GameStrings.String(m_notEnoughFlourString);
		}

        if (!hasUpgradium)
        {
            tooltip += "\n" + GameStrings.String(m_notEnoughSpiceString);
        }

		if (m_targetStructure.m_state != StructureStates.active)
		{
			tooltip += "\n" + GameStrings.String(m_cantUpgradeWhileUnderConstructionString);
		}

		return tooltip;
	}

	public void SetUpgrade(StructureUnit sUnit)
	{
		m_upgrade = sUnit.NextUpgrade();

		// With no further upgrade, m_upgrade becomes null, and the icon and target structure keep
		// their previous values.
		if (m_upgrade == null)
			return;

		m_icon = m_upgrade.m_icon;
		m_targetStructure = sUnit;
	}
}
