// The kind of a food blueprint.
public enum EumsikJongryu
{
	NORMAL,
	EGG
}
