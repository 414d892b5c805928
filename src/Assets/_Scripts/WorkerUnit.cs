using UnityEngine;

public enum WorkerJob
{
	build,
	sell,
	upgrade,
	harvest,
	chop,
	ability
}

// An eggbird at work on a structure, in one of Player.m_activeWorkers' slots.
public class WorkerUnit : Unit
{
	public WorkerJob m_job;
	public StructureUnit m_structureAssignment;
	public AudioData m_abilitySound;

	// Leaves the structure; the egg comes back to the player only when returnEgg is set.
	public void Remove(bool returnEgg)
	{
		Player player = Player.Get();
		for (int i = 0; i < player.m_activeWorkers.Length; i++)
		{
			if (player.m_activeWorkers[i] == this)
				player.m_activeWorkers[i] = null;
		}

		if (returnEgg)
			player.ModifyWorkers(1);

		Remove();
	}
}
