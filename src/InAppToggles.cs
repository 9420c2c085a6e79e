// The ads mode kept in saved data; Ads_On (0) until something turns ads off.
public class InAppToggles
{
	public enum Mode
	{
		Ads_On
	}
}
