// A level's own script, beside its Level: driven by GameSystem and Level.
public interface ILevelScript
{
	void Initialize();
	void Think();						// Each game loop
	void FrameUpdate();					// Each frame
	void TransitionToDay();				// At the start of each day
	void Cleanup();						// When the level is left
	void SpecialMessage(string msg, object obj);
}
