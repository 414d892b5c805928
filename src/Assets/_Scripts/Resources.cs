using System;

// The player's stock or a cost: workers are eggs, gold is flour, upgradium is spice.
[Serializable]
public struct Resources
{
	public int workers;
	public int gold;
	public int upgradium;

	public Resources(int workers, int gold, int upgradium)
	{
		this.workers = workers;
		this.gold = gold;
		this.upgradium = upgradium;
	}
}
