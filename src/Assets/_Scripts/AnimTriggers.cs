// Animator trigger names
public enum AnimTriggers
{
	fire,
	rest
}
