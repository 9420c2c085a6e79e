// Touch priorities: TouchSystem calls the delegates in this order, GUI first.
public enum TouchWoosun
{
	GUI,
	TRAY_ITEMS,
	SHELVES_FOOD,
	SHELVES,
	FOOD,
	TOOL,
	TRAY,
	LAST
}
