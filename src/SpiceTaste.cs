// The taste a spice or sauce adds to the food it lands on.
public enum SpiceTaste
{
	SALTY,
	PEPPERY,
	HOT,
	SOUR,
	SOY,
	KETCHUP,
	DRESSING
}
