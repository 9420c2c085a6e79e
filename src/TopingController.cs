// The topping tool; its presence puts cream on chocolate foods.
public class TopingController : Singleton<TopingController>
{
}
