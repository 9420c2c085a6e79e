/// <summary>
/// The characters that can be chosen; JUDY is the only one.
/// </summary>
public enum Character
{
	JUDY
}
