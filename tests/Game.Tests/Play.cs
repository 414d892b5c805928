using System.Linq;
using UnityEngine;

// Plays a level as a player would, through the start's typed lines.
public static class Play
{
	public static Level Load(string levelID)
	{
		// This loads through the same typed command as the game's own buttons.
		Boot.Type("GameSystem.LoadLevel " + levelID + " false true false false");
		return Level.Get();
	}

	public static StructureUnit PlaceCake()
	{
		Boot.Type("BuildingButton[Cake].Click");
		Boot.Type("Player.ClickCell 9 3");
		Boot.Run(1.5f);
		return UnitSystem.Get().m_cakeUnit;
	}

	public static StructureUnit Place(string structure, int x, int y)
	{
		Boot.Type("BuildingButton[" + structure + "].Click");
		Boot.Type("Player.ClickCell " + x + " " + y);
		Boot.Run(2.5f);
		return UnitSystem.Get().StructureAtCell(new GridCoords(x, y));
	}

	// Ready, then frames until the day comes back or the level ends; with defend, each creep falls as it comes.
	public static void Night(bool defend)
	{
		GameSystem gameSystem = GameSystem.Get();
		Boot.Type("ReadyDefendButton.Click");
		// The cap is 3000 frames of 1/30 s, which is 100 s of game time, so a night that never
		// ends cannot hang the test.
		for (int i = 0; i < 3000 && !gameSystem.m_isDay && !gameSystem.m_levelEnded; i++)
		{
			if (defend)
			{
				// A copy is walked so that creeps leaving the active list do not disturb the loop.
				foreach (EnemyUnit enemy in UnitSystem.Get().m_activeEnemyUnits.ToArray())
					enemy.TakeDamage(1000);
			}
			Host.RunFrame(1f / 30f);
		}
	}

	public static void WinLevel()
	{
		// There is no cap here: this only returns once the level ends.
		while (!GameSystem.Get().m_levelEnded)
			Night(true);
	}
}
