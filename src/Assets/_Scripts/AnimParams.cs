// Animator parameter names
public enum AnimParams
{
	NONE,
	casting
}
