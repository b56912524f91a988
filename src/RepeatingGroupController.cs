/*
 * Tiles one background sprite with two renderers placed side by side. Each MyUpdate scrolls both
 * and moves whichever has fully passed the left edge to just right of the other.
 */
using UnityEngine;

public class RepeatingGroupController : MonoBehaviour
{
	public SpriteRenderer Sprite1;
	public SpriteRenderer Sprite2;

	private float speed;
	private float spriteWidth;

	public void Init(BackgroundRepeating background)
	{
		speed = background.Speed * 300 - 300; // compensation for camera speed (300)

		Sprite1.sprite = background.Sprite;
		Sprite2.sprite = background.Sprite;

		Sprite1.sortingOrder = background.SortLayer;
		Sprite2.sortingOrder = background.SortLayer;

		// The width is truncated to a whole number, so tiles step by integers; for example, 512.7
		// becomes 512.
		spriteWidth = (int)background.Sprite.bounds.size.x;

		float xPos = 0;

		// Sprite1 starts one screen width left of 0, with Sprite2 directly after it.
		Sprite1.gameObject.transform.position = new Vector3(xPos - Screen.width, background.YPosition, 0);
		Sprite2.gameObject.transform.position = Sprite1.gameObject.transform.position + new Vector3(spriteWidth, 0);

		this.gameObject.SetActive(true);
	}


	public void MyUpdate(float deltaTime)
	{
		float xPos = 0;

		Sprite1.gameObject.transform.position += new Vector3(speed * deltaTime, 0);
		Sprite2.gameObject.transform.position += new Vector3(speed * deltaTime, 0);

		// The else-if lets only one sprite wrap per call, so both never jump at once.
		if(Sprite1.gameObject.transform.position.x + spriteWidth < xPos - Screen.width)
		{
			Sprite1.gameObject.transform.position = Sprite2.gameObject.transform.position + new Vector3(spriteWidth, 0);
		}
		else if(Sprite2.gameObject.transform.position.x + spriteWidth < xPos - Screen.width)
		{
			Sprite2.gameObject.transform.position = Sprite1.gameObject.transform.position + new Vector3(spriteWidth, 0);
		}
	}
}
