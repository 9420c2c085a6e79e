// The cooking effect a tool applies to the food in it.
public enum GiguHyogwa
{
	FRYING,
	BOILING,
	BAKEING,
	DEEPFRYING
}
