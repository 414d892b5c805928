/*
 * Keeps the player's stock and eggbird workers, and turns clicks on grid cells into structure
 * placements, ability targets or a radial menu. A placement checks that the footprint cells are
 * clear and that every spawn point keeps a path to the cake, then charges the cost and starts a
 * build job. Each job (build, upgrade, harvest, chop, sell) has an end game loop, a worker if a
 * slot was free, and the eggs it took. Think, called each game loop by GameSystem, completes the
 * jobs that are due, and CancelWork undoes a job still running.
 */
using System.Collections.Generic;
using UnityEngine;

public enum StructurePlacementMode
{
	none,
	structure,			// Placing a structure from the building panel
	abilityTarget		// Choosing an ability's target
}

// The player: stock, eggbird workers, placement and targeting by grid cell, and the workers' jobs.
public class Player : MonoBehaviour
{
	/// <summary>
	/// One task on one structure, running until m_endLoop.
	/// </summary>
	private class Job
	{
		public StructureUnit m_structure;
		public WorkerUnit m_worker;
		public WorkerJob m_job;
		public int m_endLoop;
		public int m_eggs;				// Eggs the job took, back when it ends
	}

	public Resources m_resources;
	public WorkerUnit m_workerPrefab;
	/// <summary>
	/// One slot per eggbird, sized by SetUpForLevel; a filled slot is a spawned worker.
	/// </summary>
	public WorkerUnit[] m_activeWorkers = new WorkerUnit[0];
	public AudioData m_errorSoundTowerActivation;
	public FixedPoint m_chopTime = 2;
	public FixedPoint m_sellTime = 1;
	public FootprintVisual m_footprintPrefab;
	public PathingLine m_pathingLine;
	public Color m_validColor = Color.green;
	public Color m_invalidColor = Color.red;

	public StructurePlacementMode m_placementMode { get; private set; }

	private static Player m_instance;
	private StructureUnit m_placementPrefab;
	private AbilCommand m_targetingAbility;
	private List<FootprintVisual> m_footprints = new List<FootprintVisual>();
	/// <summary>
	/// Seconds for one half of the footprint pulse.
	/// </summary>
	private const float C_FOOTPRINT_PULSE_TIME = 0.5f;
	private float m_footprintPulseTimer = 0.0f;
	private bool m_footprintPulseForward = true;
	private List<Job> m_jobs = new List<Job>();

	public static Player Get()
	{
		return m_instance;
	}

	void Awake()
	{
		m_instance = this;
	}

	#region Resources and workers

	/// <summary>
	/// This debug setting makes every Has check pass and makes SubtractResources do nothing.
	/// </summary>
	private bool Unlimited()
	{
		return GameSystem.Get().m_debugSettings.m_unlimitedResources;
	}

	public bool HasWorkers(int count) { return Unlimited() || m_resources.workers >= count; }
	public bool HasGold(int amount) { return Unlimited() || m_resources.gold >= amount; }
	public bool HasUpgradium(int amount) { return Unlimited() || m_resources.upgradium >= amount; }

	public bool HasResources(Resources cost)
	{
		return HasWorkers(cost.workers) && HasGold(cost.gold) && HasUpgradium(cost.upgradium);
	}

	public void ModifyWorkers(int delta)
	{
		// Applies even with unlimited resources; the job methods pass 0 eggs in that case.
		m_resources.workers += delta;
	}

	public void SubtractResources(Resources cost)
	{
		if (Unlimited())
			return;
		m_resources.workers -= cost.workers;
		m_resources.gold -= cost.gold;
		m_resources.upgradium -= cost.upgradium;
	}

	public void AddResources(Resources amount)
	{
		m_resources.workers += amount.workers;
		m_resources.gold += amount.gold;
		m_resources.upgradium += amount.upgradium;
	}

	// A level's start: its stock and its eggbirds.
	public void SetUpForLevel(Resources resources, int workerCount)
	{
		m_resources = resources;
		// The level's worker count replaces any workers in the starting stock.
		m_resources.workers = workerCount;
		// Fresh slots, all empty.
		m_activeWorkers = new WorkerUnit[workerCount];
		Clear();
	}

	public void Clear()
	{
		m_jobs.Clear();
		EndPlacement();
	}

	public WorkerUnit SpawnWorkerOnStructure(StructureUnit structure, WorkerJob job)
	{
		// Takes the first empty slot. With every slot filled it returns null, and the job still
		// runs without a worker.
		for (int i = 0; i < m_activeWorkers.Length; i++)
		{
			if (m_activeWorkers[i])
				continue;

			// Falls back to a bare GameObject with a WorkerUnit when no prefab is set.
			WorkerUnit worker = m_workerPrefab ? Instantiate(m_workerPrefab) : new GameObject("Worker").AddComponent<WorkerUnit>();
			worker.m_job = job;
			worker.m_structureAssignment = structure;
			worker.SetPosition(structure.GetPosition());
			m_activeWorkers[i] = worker;
			return worker;
		}
		return null;
	}

	#endregion

	#region Placement and targeting (the mouse on the grid)

	public void StartPlacement(StructureUnit prefab)
	{
		// Ends any placement or targeting first, so only one mode is ever active.
		CancelPlacement();
		m_placementPrefab = prefab;
		m_placementMode = StructurePlacementMode.structure;
	}

	public void AbilTargetingStart(AbilCommand abil)
	{
		CancelPlacement();
		m_targetingAbility = abil;
		m_placementMode = StructurePlacementMode.abilityTarget;
	}

	public void CancelPlacement()
	{
		// Only targeting has an ability to tell; a structure placement just ends.
		if (m_placementMode == StructurePlacementMode.abilityTarget)
			m_targetingAbility.TargetingCancel();
		EndPlacement();
	}

	private void EndPlacement()
	{
		m_placementMode = StructurePlacementMode.none;
		m_placementPrefab = null;
		m_targetingAbility = null;
		for (int i = 0; i < m_footprints.Count; i++)
			Destroy(m_footprints[i].gameObject);
		m_footprints.Clear();
		if (m_pathingLine)
		{
			m_pathingLine.StopErrorFlashing();
			m_pathingLine.SetVisible(false);
		}
		// Goes to the level script, if there is one, each time placement ends.
		SendLevelMessage("Level06StopFlashingRocks", null);
	}

	// The cursor over a cell: shows the footprint and the path the enemies would take.
	public void HoverCell(int x, int y)
	{
		if (m_placementMode != StructurePlacementMode.structure)
			return;

		GridCoords position = new GridCoords(x, y);
		List<GridCoords> cells = m_placementPrefab.CellsAt(position);
		bool valid = PlacementValid(position);

		// Footprints are rebuilt on every hover: one per cell, coloured by whether the placement
		// is valid.
		for (int i = 0; i < m_footprints.Count; i++)
			Destroy(m_footprints[i].gameObject);
		m_footprints.Clear();
		for (int i = 0; i < cells.Count && m_footprintPrefab; i++)
		{
			FootprintVisual footprint = Instantiate(m_footprintPrefab);
			footprint.SetPosition(cells[i]);
			footprint.SetColor(valid ? m_validColor : m_invalidColor);
			m_footprints.Add(footprint);
		}

		// Null when there are no spawn points, or when a structure other than the cake is placed
		// before any cake exists; no line is then shown.
		Pathing wouldBePath = PreviewPathing(position, false);
		if (m_pathingLine && wouldBePath != null)
		{
			m_pathingLine.SetVisible(true);
			if (wouldBePath.m_pathFound)
			{
				m_pathingLine.StopErrorFlashing();
				m_pathingLine.SetPoints(wouldBePath.Points());
			}
			else
			{
				// A blocked path has no points, so the current path is shown flashing instead.
				Pathing currentPath = PreviewPathing(position, true);
				m_pathingLine.SetPoints(currentPath.Points());
				m_pathingLine.StartErrorFlashing();
			}
		}
		// The level script gets the would-be path, which may be null.
		SendLevelMessage("Level06StartFlashingRocks", wouldBePath);
	}

	// The path from the first spawn point with the structure at the position (or, withoutStructure, as it is now).
	private Pathing PreviewPathing(GridCoords position, bool withoutStructure)
	{
		Level level = Level.Get();
		if (level.m_spawnPoints.Count == 0)
			return null;

		GridCoords start = level.m_spawnPoints[0].m_gridPosition;
		if (withoutStructure)
			return new Pathing(start);
		// Without a cake there is no goal, except when the cake itself is being placed.
		if (!m_placementPrefab.m_isCake && !UnitSystem.Get().m_cakeUnit)
			return null;
		return PathWith(start, m_placementPrefab, position);
	}

	// The path from a cell with the structure standing at the position: a cake is the goal, others may block.
	private static Pathing PathWith(GridCoords start, StructureUnit structure, GridCoords position)
	{
		List<GridCoords> cells = structure.CellsAt(position);
		// A cake's cells become the goal. A blocking structure's cells are passed as blocked, and
		// a non-blocking one leaves the path as it is.
		return structure.m_isCake ? new Pathing(start, null, false, cells) : new Pathing(start, structure.m_blocksPathing ? cells : null);
	}

	private bool PlacementValid(GridCoords position)
	{
		// With mustHavePath false, any clear placement is valid while there is no cake yet.
		return ValidateGridClearForStructure(position, m_placementPrefab) && ValidatePathingForStructure(position, m_placementPrefab, mustHavePath: false);
	}

	// A click on a cell: places, targets or opens the structure's radial menu.
	public void ClickCell(int x, int y)
	{
		GridCoords position = new GridCoords(x, y);
		if (m_placementMode == StructurePlacementMode.structure)
		{
			PlaceStructure(position);
		}
		else if (m_placementMode == StructurePlacementMode.abilityTarget)
		{
			TargetCell(position);
		}
		else
		{
			// A plant being harvested no longer takes its cell, but it can still be clicked.
			StructureUnit structure = UnitSystem.Get().m_activeStructureUnits.Find(s => !s.m_onGrid && s.OccupiesCell(position)) ?? UnitSystem.Get().StructureAtCell(position);
			if (structure)
				RadialMenu.Get().Open(structure);
			else
				RadialMenu.Get().Close();
		}
	}

	private void PlaceStructure(GridCoords position)
	{
		// Refreshes the footprints and path line for this cell before checking it.
		HoverCell(position.x, position.y);
		// On failure the line flashes and the error sound plays, and placement mode stays on for
		// another try.
		if (!PlacementValid(position) || !HasResources(m_placementPrefab.m_cost))
		{
			if (m_pathingLine)
				m_pathingLine.StartErrorFlashing();
			AudioEngine.Play(m_errorSoundTowerActivation);
			return;
		}

		StructureUnit prefab = m_placementPrefab;
		// Kept in a local because EndPlacement clears m_placementPrefab.
		EndPlacement();

		SubtractResources(prefab.m_cost);
		StructureUnit structure = Instantiate(prefab);
		structure.SetGridPosition(position);
		structure.m_state = StructureStates.workerAssigned;
		// The gold paid here is what a later sale refunds.
		structure.m_totalGoldInvestment = prefab.m_cost.gold;
		if (structure.m_isCake)
		{
			UnitSystem.Get().m_cakeUnit = structure;
			UISystem.Get().m_buildingPanel.SetCakeButtonVisible(false);
		}
		// With unlimited resources the job takes no eggs, so none come back when it ends.
		StartJob(structure, WorkerJob.build, structure.m_buildTime, Unlimited() ? 0 : prefab.m_cost.workers);
	}

	private void TargetCell(GridCoords position)
	{
		AbilCommand ability = m_targetingAbility;
		FVector2 point = position.Center();
		// Direction abilities skip the range check; any other type needs the cell's centre within
		// m_finalRange of the caster.
		if (ability.m_targetType != TargetTypes.direction && FVector2.Distance(ability.m_caster.GetPosition(), point) > ability.m_finalRange)
		{
			AudioEngine.Play(m_errorSoundTowerActivation);
			return;
		}

		// Only a structure target needs a structure on the cell; other types take the cell's
		// centre as their point.
		if (ability.m_targetType == TargetTypes.structure)
		{
			StructureUnit target = UnitSystem.Get().StructureAtCell(position);
			if (!target)
			{
				AudioEngine.Play(m_errorSoundTowerActivation);
				return;
			}
			EndPlacement();
			ability.SetTargetStructureAndStartCast(target);
		}
		else
		{
			EndPlacement();
			ability.SetTargetPointAndStartCast(point);
		}
	}

	private void SendLevelMessage(string msg, object obj)
	{
		Level level = Level.Get();
		if (level && level.m_levelScript != null)
			level.m_levelScript.SpecialMessage(msg, obj);
	}

	// Called each frame by GameSystem.
	public void FrameUpdate()
	{
		if (m_placementMode != StructurePlacementMode.structure)
			return;
		if (m_pathingLine)
			m_pathingLine.FrameUpdate();

		// The footprints pulse: t from 0 to 1, then back
		m_footprintPulseTimer += Time.deltaTime;
		// With 0.5 s halves, a timer at 0.6 s drops to 0.1 s and flips direction, giving t = 0.2.
		if (m_footprintPulseTimer > C_FOOTPRINT_PULSE_TIME)
		{
			m_footprintPulseTimer -= C_FOOTPRINT_PULSE_TIME;
			m_footprintPulseForward = !m_footprintPulseForward;
		}
		for (int i = 0; i < m_footprints.Count; i++)
			m_footprints[i].UpdateColor(m_footprintPulseTimer / C_FOOTPRINT_PULSE_TIME, m_footprintPulseForward);
	}

	#endregion

	#region Validation

	// The structure's cells at that position lie in the grid and hold no other structure.
	public bool ValidateGridClearForStructure(GridCoords position, StructureUnit structure)
	{
		Level level = Level.Get();
		List<GridCoords> cells = structure.CellsAt(position);
		for (int i = 0; i < cells.Count; i++)
		{
			if (!level.InGrid(cells[i]))
				return false;
			StructureUnit other = UnitSystem.Get().StructureAtCell(cells[i]);
			// The structure's own cells don't count against it.
			if (other && other != structure)
				return false;
		}
		return true;
	}

	// With the structure's cells blocked, every spawn point still has a path to the cake. Without a cake, mustHavePath decides.
	public bool ValidatePathingForStructure(GridCoords position, StructureUnit structure, bool mustHavePath)
	{
		// With no cake, a placement preview passes and a check with mustHavePath fails.
		if (!structure.m_isCake && !UnitSystem.Get().m_cakeUnit)
			return !mustHavePath;

		// Every spawn point must still reach the cake; with no spawn points this is true.
		return Level.Get().m_spawnPoints.TrueForAll(s => PathWith(s.m_gridPosition, structure, position).m_pathFound);
	}

	#endregion

	#region Jobs

	public void StartJob(StructureUnit structure, WorkerJob job, FixedPoint time, int eggs)
	{
		Job newJob = new Job();
		newJob.m_structure = structure;
		newJob.m_worker = SpawnWorkerOnStructure(structure, job);
		newJob.m_job = job;
		// Due on the current loop plus the time in loops; Think completes it on the first loop at
		// or past that.
		newJob.m_endLoop = GameSystem.Get().m_gameLoop + time.ToGameLoops();
		newJob.m_eggs = eggs;
		m_jobs.Add(newJob);
	}

	private Job JobOn(StructureUnit structure)
	{
		return m_jobs.Find(j => j.m_structure == structure);
	}

	private void EndJob(Job job)
	{
		m_jobs.Remove(job);
		if (job.m_worker)
			job.m_worker.Remove(false);
		// The job's eggs come back when it ends, whether it completes or is cancelled.
		ModifyWorkers(job.m_eggs);
	}

	// Called each game loop: jobs whose time is done complete.
	public void Think()
	{
		int gameLoop = GameSystem.Get().m_gameLoop;
		// Iterates over a copy because EndJob removes jobs from m_jobs.
		List<Job> jobs = new List<Job>(m_jobs);
		for (int i = 0; i < jobs.Count; i++)
		{
			Job job = jobs[i];
			if (gameLoop < job.m_endLoop)
				continue;

			EndJob(job);
			StructureUnit structure = job.m_structure;
			switch (job.m_job)
			{
				case WorkerJob.build:
					structure.m_state = StructureStates.active;
					structure.UpdateStructureUI();
					if (structure.m_isCake)
						Level.Get().m_cakeRetrievalComplete = true;
					break;
				case WorkerJob.upgrade:
					structure.CompleteUpgrade();
					break;
				default:		// Harvest, chop and sale take the structure away
					structure.Remove();
					break;
			}
		}
	}

	// Harvest: the plant's value is paid out at once, it stops taking its cells and goes when the job ends.
	public void BreakHarvestable(StructureUnit structure)
	{
		Resources value = structure.m_harvestableComponent.m_resourceValue;
		// A plant's workers part is negative for the eggs it takes. With workers -2, eggs is 2, so
		// the stock drops by 2 now and gets the 2 back when the job ends.
		int eggs = Unlimited() ? 0 : -value.workers;
		AddResources(new Resources(-eggs, value.gold, value.upgradium));
		structure.m_state = StructureStates.workerAssigned;
		// Off the grid, the plant no longer takes its cells, but ClickCell can still find it.
		structure.m_onGrid = false;
		StartJob(structure, WorkerJob.harvest, structure.m_harvestableComponent.m_harvestTime, eggs);
	}

	// Chop: one egg; the breakable goes when the job ends.
	public void BreakBreakable(StructureUnit structure)
	{
		int eggs = Unlimited() ? 0 : 1;
		ModifyWorkers(-eggs);
		structure.m_state = StructureStates.workerAssigned;
		StartJob(structure, WorkerJob.chop, m_chopTime, eggs);
	}

	// Sale: the structure's investment is refunded at once; it goes when the job ends.
	public void SellStructure(StructureUnit structure)
	{
		// The refund is paid when the sale starts; CancelWork takes it back.
		AddResources(new Resources(0, structure.m_totalGoldInvestment, 0));
		structure.m_state = StructureStates.underDeconstruction;
		StartJob(structure, WorkerJob.sell, m_sellTime, 0);
	}

	// Undoes the job in progress on the structure.
	public void CancelWork(StructureUnit structure)
	{
		Job job = JobOn(structure);
		if (job == null)
			return;

		// EndJob has already returned the eggs; the job's outcome is undone after it.
		EndJob(job);
		switch (job.m_job)
		{
			case WorkerJob.build:
				// Gold and upgradium come back here; the workers part came back through EndJob.
				AddResources(new Resources(0, structure.m_cost.gold, structure.m_cost.upgradium));
				if (structure.m_isCake)
					UISystem.Get().m_buildingPanel.SetCakeButtonVisible(true);
				structure.Remove();
				break;
			case WorkerJob.harvest:
				Resources value = structure.m_harvestableComponent.m_resourceValue;
				// The paid-out gold and upgradium are taken back, and the plant returns to the
				// grid.
				SubtractResources(new Resources(0, value.gold, value.upgradium));
				structure.m_onGrid = true;
				structure.m_state = StructureStates.active;
				break;
			case WorkerJob.sell:
				// The sale refund is taken back.
				SubtractResources(new Resources(0, structure.m_totalGoldInvestment, 0));
				structure.m_state = StructureStates.active;
				break;
			case WorkerJob.upgrade:
				UpgradeData upgrade = structure.m_pendingUpgrade;
				AddResources(new Resources(0, upgrade.m_cost.gold, upgrade.m_cost.upgradium));
				structure.CancelUpgrade();
				break;
			default:
				// A chop or any other job leaves the structure in place and active again.
				structure.m_state = StructureStates.active;
				break;
		}
	}

	#endregion
}
