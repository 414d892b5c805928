namespace ProtoClasses
{
	// A recorded ability cast, played back by AbilCommand.PlaybackCastStart.
	public class AbilityCastDataProto
	{
		public int m_targetUnitTag;
		public float m_targetPointX;
		public float m_targetPointY;
	}
}
