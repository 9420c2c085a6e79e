// How the character opened its mouth: to ignore the food, to eat it or to drink.
public enum JuingongLeepBulimSangtae
{
	IGNORE,
	NORMAL,
	DRINK
}
