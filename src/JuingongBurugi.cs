// The character the title screen chose for the next scene.
public class JuingongBurugi
{
	public static Character CharacterToLoad;
}
