/*
 * A build button. While enabled, a click hands its structure prefab to Player to start placement.
 * It can pulse its image between white and a flash colour until StopFlashing.
 */
using UnityEngine;

// Starts placing its structure; its tooltip gives the structure's name and cost.
public class BuildingButton : UIButton
{
	public StructureUnit m_structurePrefab;
	public Color m_flashColor = Color.yellow;

	public bool m_flashing { get; private set; }

	public void Click()
	{
		if (IsEnabled())
			Player.Get().StartPlacement(m_structurePrefab);
	}

	public override void MouseEnter()
	{
		SetTooltipText(GameStrings.String(m_structurePrefab.m_displayName) + "\n" + GameStrings.ResourceCostString(m_structurePrefab.m_cost, Player.Get().m_resources));
		base.MouseEnter();
	}

	void Update()
	{
		// |sin(4t)| repeats every π/4 s, about 0.79 s. It reads unscaled time, so the pulse keeps
		// going when game time is slowed or paused.
		if (m_flashing)
			m_imageComponent.color = Color.Lerp(Color.white, m_flashColor, Mathf.Abs(Mathf.Sin(Time.unscaledTime * 4f)));
	}

	public void StartFlashing()
	{
		m_flashing = true;
	}

	public void StopFlashing()
	{
		m_flashing = false;
		// The tint is reset here because Update stops writing the colour once flashing ends, which
		// would leave it mid-pulse.
		m_imageComponent.color = Color.white;
	}
}
