// One day's ability use, collected by DataCollection.
public class AbilityUsageDataProto
{
	public int carrotFired;
	public int cleaverFired;
	public int frostingFired;
	public int rollingPinFired;
	public int strawberryFired;
	public int watermelonFired;
}
