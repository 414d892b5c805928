using UnityEngine;

// A creep: walks its path to the cake, cell by cell, and hurts the cake on arrival.
public class EnemyUnit : Unit
{
	public string m_id;
	public CreepAlmanacData m_almanacPage;
	public FCircleCollider m_circleCollider;
	public Sprite m_icon;
	public FixedPoint m_speed = 1;			// Cells per second
	public int m_cakeDamage = 1;
	public int m_strength = 1;				// Summed into swarm pattern strength
	public bool m_flying;
	public bool m_invulnerable;

	public FixedPoint m_distanceTravelled { get; private set; }		// What "farthest advanced" sorts by

	private GridCoords m_cell;
	private bool m_hasNextCell;
	private GridCoords m_nextCell;

	public Sprite CreepIcon()
	{
		return m_icon;
	}

	public void Spawn(GridCoords cell)
	{
		m_cell = cell;
		SetPosition(cell.Center());
	}

	public override void Think()
	{
		base.Think();

		FixedPoint step = m_speed * SpeedMultiplier() / GameConstants.C_GAME_LOOPS_PER_SECOND;
		while (step > 0)
		{
			if (!m_hasNextCell)
			{
				// The path is searched again at every cell, so newly placed structures are walked around.
				Pathing pathing = new Pathing(m_cell, null, m_flying);
				if (pathing.m_path.Count < 2)
					return;
				m_nextCell = pathing.m_path[1];
				m_hasNextCell = true;
			}

			FVector2 target = m_nextCell.Center();
			FixedPoint distance = FVector2.Distance(GetPosition(), target);
			if (distance > step)
			{
				SetPosition(GetPosition() + (target - GetPosition()) * (step / distance));
				m_distanceTravelled += step;
				return;
			}

			SetPosition(target);
			m_distanceTravelled += distance;
			step -= distance;
			m_cell = m_nextCell;
			m_hasNextCell = false;

			StructureUnit cake = UnitSystem.Get().m_cakeUnit;
			if (cake && cake.OccupiesCell(m_cell))
			{
				ReachCake(cake);
				return;
			}
		}
	}

	private void ReachCake(StructureUnit cake)
	{
		GameSystem gameSystem = GameSystem.Get();
		if (!gameSystem.m_debugSettings.m_cakeInvulnerable)
			cake.m_currentHP = Mathf.Max(0, cake.m_currentHP - m_cakeDamage);
		gameSystem.m_cakeTouched = true;
		Remove();
	}

	public void TakeDamage(int damage)
	{
		if (m_invulnerable || m_currentHP <= 0)
			return;

		m_currentHP -= damage;
		if (m_currentHP <= 0)
			Remove();
	}
}
