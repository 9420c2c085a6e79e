// The character's reaction to a food: its score band, or the spice that is too strong.
public enum EumsikGop
{
	LOVE,
	LIKE,
	NEUTRAL,
	DISLIKE,
	HATE,
	IGNORE,
	WARM,
	HOT,
	PEPPERY,
	SALTY,
	SOUR
}
