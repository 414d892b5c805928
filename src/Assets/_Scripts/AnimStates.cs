// Animator state names
public enum AnimStates
{
	victory,
	defeat
}
