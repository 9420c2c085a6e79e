// The character's state while being fed.
public enum JuingongSangtae
{
	IDLE,
	GAPEING,
	EATING,
	REACTING
}
