/*
 * Awake caches the Tower, Harvestable and AbilCommand components, lets the base set HP and
 * register with UnitSystem, then centres the position on the cell footprint. Each game loop, Think
 * expires buffs, runs the tower and every ability, and refreshes the ability button. Upgrades go
 * through the state field. ApplyUpgrade marks one pending and upgrading and hands a job to Player.
 * CompleteUpgrade or CancelUpgrade returns the structure to active. On completion the bonuses from
 * all applied upgrades are summed again and pushed into each ability.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum StructureStates
{
	active,
	workerAssigned,			// A worker builds, harvests or chops it
	upgrading,
	underDeconstruction		// Being sold
}

// Cake, walls, towers, plants and breakables: a structure standing on grid cells.
public class StructureUnit : Unit
{
	/// <summary>
	/// Tower.Think attacks only while this is active, and the ability button shows only while it is
	/// active.
	/// </summary>
	public StructureStates m_state = StructureStates.active;
	public GridCoords m_gridPosition;			// Lower-left cell
	public int m_width = 1;
	public int m_height = 1;
	public bool m_blocksPathing = true;
	public bool m_isCake;
	public FVector2 m_facing = new FVector2(1, 0);
	public Resources m_cost;
	public FixedPoint m_buildTime = 1;
	public int m_totalGoldInvestment;
	public Animator m_animator;
	public SpriteRenderer m_spriteRenderer;
	public TowerAlmanacData m_almanacPage;
	public List<UpgradeData> m_upgrades = new List<UpgradeData>();
	public StructureUnit m_unitMountedOnThisStructure;
	public GameObject m_noTargetIcon;
	public GameObject m_noWorkerIcon;
	public GameObject m_cooldownIcon;
	public float m_iconFlashTime = 1f;
	public UIButton m_abilityButton;			// The structure's UI
	public bool m_stunned;

	public bool m_onGrid = true;				// False while harvested: the plant no longer takes its cells
	public bool m_castingAbility { get; private set; }
	public Tower m_towerComponent { get; private set; }
	public Harvestable m_harvestableComponent { get; private set; }
	public AbilCommand[] m_abilities { get; private set; }
	public List<Buff> m_structureBuffs { get { return m_buffs; } }
	/// <summary>
	/// Filled and emptied by ProjectileUnit.AttachBeyond while a pin is attached.
	/// </summary>
	public List<Unit> m_rollingPinsAttachedToThisStructure = new List<Unit>();
	public UpgradeData m_pendingUpgrade { get; private set; }

	/// <summary>
	/// Together with m_pendingUpgrade, this decides HasUpgrade and so the order in which
	/// NextUpgrade offers upgrades.
	/// </summary>
	private List<UpgradeData> m_appliedUpgrades = new List<UpgradeData>();

	protected override void Awake()
	{
		m_towerComponent = GetComponent<Tower>();
		m_harvestableComponent = GetComponent<Harvestable>();
		m_abilities = GetComponents<AbilCommand>();
		base.Awake();
		// The component lookups and base registration come first; the position is then derived
		// from the serialized lower-left cell.
		SetGridPosition(m_gridPosition);
	}

	void Start()
	{
		if (m_almanacPage)
			PlayerProgress.UnlockTowerPage(m_almanacPage.name);
		UpdateStructureUI();
	}

	public void SetGridPosition(GridCoords position)
	{
		m_gridPosition = position;
		// Centres the unit on its footprint: a 2x2 at (3,5) sits at (4,6), a 1x1 at (3,5) at
		// (3.5,5.5).
		SetPosition(new FVector2((FixedPoint)position.x + (FixedPoint)m_width / 2, (FixedPoint)position.y + (FixedPoint)m_height / 2));
	}

	/// <summary>
	/// Gives the cells the footprint would cover with its lower-left at position, which need not be
	/// the current one. Cells come column by column.
	/// </summary>
	public List<GridCoords> CellsAt(GridCoords position)
	{
		List<GridCoords> cells = new List<GridCoords>();
		for (int x = 0; x < m_width; x++)
		{
			for (int y = 0; y < m_height; y++)
				cells.Add(new GridCoords(position.x + x, position.y + y));
		}
		return cells;
	}

	public bool OccupiesCell(GridCoords cell)
	{
		// Ranges are half-open: a 2-wide structure at x=3 covers x=3 and x=4, not x=5.
		return cell.x >= m_gridPosition.x && cell.x < m_gridPosition.x + m_width && cell.y >= m_gridPosition.y && cell.y < m_gridPosition.y + m_height;
	}

	// Added to ability ranges and radii: the distance from the centre to the structure's edge.
	public FixedPoint InnerRadius()
	{
		// Mathf.Min works on the ints before the FixedPoint halving: 2x3 gives 1, 1x1 gives 0.5.
		return (FixedPoint)Mathf.Min(m_width, m_height) / 2;
	}

	public override void Think()
	{
		// Buff expiry runs first, and through OnBuffsChanged it can change ability ranges before
		// the tower and abilities act this loop.
		base.Think();

		if (m_towerComponent)
			m_towerComponent.Think();

		for (int i = 0; i < m_abilities.Length; i++)
			m_abilities[i].Think();

		UpdateStructureUIAbilityReadyState();
	}

	protected override void OnBuffsChanged()
	{
		for (int i = 0; i < m_abilities.Length; i++)
			m_abilities[i].UpdateRange();
	}

	public override void Remove()
	{
		UnitSystem unitSystem = UnitSystem.Get();
		// Clears UnitSystem's cake reference so it does not keep pointing at a removed cake.
		if (unitSystem.m_cakeUnit == this)
			unitSystem.m_cakeUnit = null;
		base.Remove();
	}

	public void SetFacing(FVector2 facing)
	{
		m_facing = facing;
		// The rotation is the angle from the origin to the facing vector, so (1,0) gives the
		// unrotated sprite.
		transform.localEulerAngles = new Vector3(0f, 0f, Util.AngleBetweenPoints(new FVector2(0, 0), facing));
	}

	#region Icons and structure UI

	public void FlashNoTargetIcon() { FlashIcon(m_noTargetIcon); }
	public void FlashNoWorkerIcon() { FlashIcon(m_noWorkerIcon); }
	public void FlashCooldownIcon() { FlashIcon(m_cooldownIcon); }

	private void FlashIcon(GameObject icon)
	{
		if (icon)
			StartCoroutine(FlashIconCoroutine(icon));
	}

	private IEnumerator FlashIconCoroutine(GameObject icon)
	{
		icon.SetActive(true);
		// WaitForSeconds counts Unity's scaled time, not game loops.
		yield return new WaitForSeconds(m_iconFlashTime);
		icon.SetActive(false);
	}

	public void SetCastingAbility(bool casting)
	{
		m_castingAbility = casting;
	}

	// The ability button shows while abilities are enabled and the structure is active.
	public void UpdateStructureUI()
	{
		if (m_abilityButton)
			m_abilityButton.SetVisible(m_abilities.Length > 0 && GameSystem.Get().m_abilitiesEnabled && m_state == StructureStates.active);
		UpdateStructureUIAbilityReadyState();
	}

	public void UpdateStructureUIAbilityReadyState()
	{
		// Only the first ability drives the button; AbilityButtonClicked also starts targeting on
		// that one only.
		if (m_abilityButton && m_abilities.Length > 0)
			m_abilityButton.SetEnabled(m_abilities[0].AbilityReadyToUse());
	}

	public void AbilityButtonClicked()
	{
		if (m_abilities.Length > 0)
			m_abilities[0].TargetingStart();
	}

	#endregion

	#region Upgrades

	/// <summary>
	/// Upgrades are offered strictly in list order. A pending one counts as taken, and null means
	/// every upgrade is applied or pending.
	/// </summary>
	public UpgradeData NextUpgrade()
	{
		for (int i = 0; i < m_upgrades.Count; i++)
		{
			if (!HasUpgrade(m_upgrades[i]))
				return m_upgrades[i];
		}
		return null;
	}

	public bool HasUpgrade(UpgradeData upgrade)
	{
		return m_appliedUpgrades.Contains(upgrade) || m_pendingUpgrade == upgrade;
	}

	// Starts the upgrade: a worker upgrades the structure and the effects come when the job is done.
	public void ApplyUpgrade(UpgradeData upgrade)
	{
		m_pendingUpgrade = upgrade;
		m_state = StructureStates.upgrading;
		UpdateStructureUI();
		// The worker count the job asks for comes from the upgrade's cost.
		Player.Get().StartJob(this, WorkerJob.upgrade, upgrade.m_upgradeTime, upgrade.m_cost.workers);
	}

	public void CancelUpgrade()
	{
		m_pendingUpgrade = null;
		m_state = StructureStates.active;
		UpdateStructureUI();
	}

	// The upgrade's bonuses, summed over every upgrade applied, go to the abilities.
	public void CompleteUpgrade()
	{
		// Relies on ApplyUpgrade having set m_pendingUpgrade; the pending upgrade's gold is added
		// to the structure's total investment.
		m_appliedUpgrades.Add(m_pendingUpgrade);
		m_totalGoldInvestment += m_pendingUpgrade.m_cost.gold;
		m_pendingUpgrade = null;
		m_state = StructureStates.active;

		// Totals are rebuilt from scratch, so each Update call gets the full sum rather than an
		// increment. Bonuses of 2 then 3 give a damage bonus of 5. For projectile and buff, the
		// last non-null one in applied order wins.
		UpgradeData total = ScriptableObject.CreateInstance<UpgradeData>();
		for (int i = 0; i < m_appliedUpgrades.Count; i++)
		{
			UpgradeData upgrade = m_appliedUpgrades[i];
			total.m_damageBonus += upgrade.m_damageBonus;
			total.m_splashRadiusBonus += upgrade.m_splashRadiusBonus;
			total.m_cooldownReduction += upgrade.m_cooldownReduction;
			total.m_missileBonus += upgrade.m_missileBonus;
			total.m_lineWidthBonus += upgrade.m_lineWidthBonus;
			total.m_percentCurrentHPDamageBonus += upgrade.m_percentCurrentHPDamageBonus;
			total.m_percentMaxHPDamageBonus += upgrade.m_percentMaxHPDamageBonus;
			if (upgrade.m_projectile)
				total.m_projectile = upgrade.m_projectile;
			if (upgrade.m_buff)
				total.m_buff = upgrade.m_buff;
		}

		for (int i = 0; i < m_abilities.Length; i++)
		{
			AbilCommand ability = m_abilities[i];
			ability.UpdateProjectileDamage(total.m_damageBonus);
			ability.UpdateProjectileSplashRadius(total.m_splashRadiusBonus);
			ability.UpdateCDR(total.m_cooldownReduction);
			ability.UpdateNumberOfMissiles(total.m_missileBonus);
			ability.UpdateLineTargetingWidth(total.m_lineWidthBonus);
			ability.UpdatePercentCurrentHPDamage(total.m_percentCurrentHPDamageBonus);
			ability.UpdatePercentMaxHPDamage(total.m_percentMaxHPDamageBonus);
			ability.UpdateProjectile(total.m_projectile);
			ability.UpdateBuff(total.m_buff);
			ability.UpdateRange();
		}
		// Destroys the temporary ScriptableObject once its values have been handed to the
		// abilities.
		Destroy(total);
		UpdateStructureUI();
	}

	#endregion
}
