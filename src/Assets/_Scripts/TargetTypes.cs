// What an ability is aimed at: itself (cast at once), a point within range, a direction, or a structure.
public enum TargetTypes
{
	/// <summary>
	/// An unassigned field of this type holds self, the 0 value.
	/// </summary>
	self,
	point,
	direction,
	structure
}
