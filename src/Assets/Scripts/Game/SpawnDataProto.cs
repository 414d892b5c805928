using System.Collections.Generic;

namespace ProtoClasses
{
	// A level's spawn data: for each spawn point, by index, its nights.
	public class SpawnDataProto
	{
		public List<List<SpawnNight>> spawnPoints = new List<List<SpawnNight>>();
	}
}
