using UnityEngine;

// The kitchen's plate-decoration button: its animation calls attention, its hint colour marks it.
public class plateDeCoButton : MonoBehaviour
{
	public Animation anim;
	public SpriteRenderer sprite;

	public void SetHintColorOff()
	{
		sprite.color = Color.white;
	}
}
