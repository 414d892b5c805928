/*
 * Builds and tears down a structure's command menu. Open first closes any menu that is open, then
 * adds one button per shown command. It keeps m_commands and m_buttons in the same order, so
 * CommandClicked's index selects both. Close hides the tower range indicator that Open turned on,
 * destroys the buttons and clears both lists. The single instance is stored in Awake and returned
 * by Get.
 */
using System.Collections.Generic;
using UnityEngine;

// The menu of a clicked structure: a button for each of its visible commands, and the almanac button.
public class RadialMenu : UIControl
{
	public UIButton m_commandButtonPrefab;
	public UIButton m_almanacButton;

	public StructureUnit m_structure { get; private set; }

	private static RadialMenu m_instance;
	private List<Command> m_commands = new List<Command>();
	private List<UIButton> m_buttons = new List<UIButton>();

	public static RadialMenu Get()
	{
		return m_instance;
	}

	protected override void Awake()
	{
		base.Awake();
		m_instance = this;
	}

	public void Open(StructureUnit structure)
	{
		Close();
		m_structure = structure;

		Command[] commands = structure.GetComponents<Command>();
		for (int i = 0; i < commands.Length; i++)
		{
			// An upgrade command is pointed at this structure before its visibility, enabled state
			// and tooltip are read.
			if (commands[i] is UpgradeCommand)
				((UpgradeCommand)commands[i]).SetUpgrade(structure);
			// While GameSystem has abilities disabled, ability commands get no button at all.
			if (commands[i] is AbilCommand && !GameSystem.Get().m_abilitiesEnabled)
				continue;
			if (!commands[i].IsVisible())
				continue;

			UIButton button = Instantiate(m_commandButtonPrefab);
			// The name prefix is the button's index in m_commands, for example 0:UpgradeCommand.
			button.name = m_commands.Count + ":" + commands[i].GetType().Name;
			button.transform.SetParent(transform, false);
			button.SetImage(commands[i].m_icon);
			button.SetTooltipText(commands[i].GenerateTooltip());
			button.SetEnabled(commands[i].IsEnabled());
			m_commands.Add(commands[i]);
			m_buttons.Add(button);
		}

		m_almanacButton.SetVisible(structure.m_almanacPage);
		if (structure.m_towerComponent)
			structure.m_towerComponent.SetRangeIndicatorVisible(true);
		SetVisible(true);
	}

	public void Close()
	{
		if (m_structure && m_structure.m_towerComponent)
			m_structure.m_towerComponent.SetRangeIndicatorVisible(false);
		m_structure = null;

		for (int i = 0; i < m_buttons.Count; i++)
			Destroy(m_buttons[i].gameObject);
		m_buttons.Clear();
		m_commands.Clear();
		SetVisible(false);
	}

	// A command's button: an ability starts targeting, others execute; a disabled one shows why.
	public void CommandClicked(int index)
	{
		Command command = m_commands[index];
		if (!command.IsEnabled())
		{
			// The tooltip is rebuilt at click time instead of reusing the one set in Open. The
			// menu stays open.
			m_buttons[index].SetTooltipText(command.GenerateTooltip());
			UISystem.Get().ShowTooltip(m_buttons[index]);
			return;
		}

		if (command is AbilCommand)
			((AbilCommand)command).TargetingStart();
		else
			command.Execute();
		// The menu closes whether the command started targeting or executed.
		Close();
	}

	public void AlmanacButtonClicked()
	{
		AlmanacPanel almanacPanel = UISystem.Get().m_almanacPanel;
		almanacPanel.SetVisible(true);
		// This reads m_structure, so it needs the menu to still be open; Close sets it to null.
		almanacPanel.JumpToTower(m_structure);
	}
}
