// The cream piping machine, with its piping head.
public class PippingMachineController : Singleton<PippingMachineController>
{
	public PipperController pipperController;
}
