/*
 * Scrolls one layer of randomly chosen sprites at random heights and gaps. Init fills the screen;
 * each MyUpdate then moves the sprites, destroys those past the left edge and spawns a new one
 * once the newest has moved left of the right edge. lastObject tracks the most recently spawned
 * sprite and anchors the next spawn.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomGroupController : MonoBehaviour
{
	public SpriteRenderer SpritePrefab;

	private Sprite[] spriteArray;
	private float minY;
	private float maxY;
	private float minGap;
	private float maxGap;
	private float speed;
	private List<SpriteRenderer> allSprites;
	private float nextObjectDistance;
	private Transform lastObject;
	private int sortingOrder;
	private float currentSpriteWidth;

	public void Init(BackgroundRandom background)
	{
		float xPos = 0;
		allSprites = new List<SpriteRenderer>();

		spriteArray = background.SpriteArray;
		minY = background.MinY;
		maxY = background.MaxY;
		minGap = background.MinGap;
		maxGap = background.MaxGap;
		// MoveSpeed 0.5 gives 0.5*300-300 = -150 units per second; MoveSpeed 1 gives 0.
		speed = background.MoveSpeed * 300 - 300; // compensation for camera speed (300)
		sortingOrder = background.SortLayer;

		float ccXPos = xPos - Screen.width / 2f;
		// The first sprite starts randomly between -Screen.width/2 and 0. For example, width 1080
		// gives -540 to 0, and sprites are placed until x reaches 1080.
		float xStart = ccXPos + UnityEngine.Random.Range(0f, Screen.width / 2f);
		while(xStart < xPos + Screen.width)
		{
			Sprite sprite = spriteArray[UnityEngine.Random.Range(0, spriteArray.Length)];
			currentSpriteWidth = sprite.bounds.size.x;
			instantiateObject(new Vector3(xStart, UnityEngine.Random.Range(minY, maxY)), sprite, sortingOrder);
			xStart += UnityEngine.Random.Range(minGap, maxGap) + currentSpriteWidth;
		}

		nextObjectDistance = UnityEngine.Random.Range(minGap, maxGap);
	}

	public void MyUpdate(float deltaTime)
	{
		for(int i = allSprites.Count - 1; i >= 0; i--)
		{
			SpriteRenderer sprite = allSprites[i];
			// A sprite is removed once its x plus its width drops below -Screen.width. Iterating
			// backward keeps the indices valid during removal.
			if(sprite.transform.position.x + sprite.bounds.size.x < -Screen.width)
			{
				allSprites.Remove(sprite);
				Destroy(sprite.gameObject);
			}
			else
			{
				sprite.transform.position += new Vector3(deltaTime * speed, 0);
			}
		}

		// At most one sprite spawns per call. It is placed after lastObject by the new sprite's
		// width plus the gap drawn on the previous spawn.
		if(lastObject.position.x < Screen.width)
		{
			Sprite sprite = spriteArray[UnityEngine.Random.Range(0, spriteArray.Length)];
			currentSpriteWidth = sprite.bounds.size.x;
			instantiateObject(
				new Vector3(lastObject.position.x + currentSpriteWidth + nextObjectDistance, UnityEngine.Random.Range(minY,
							maxY)), sprite, sortingOrder);

			nextObjectDistance = UnityEngine.Random.Range(minGap, maxGap);
		}
	}

	public void RemoveAll()
	{
		for(int i = allSprites.Count - 1; i >= 0; i--)
		{
			SpriteRenderer sprite = allSprites[i];
			allSprites.Remove(sprite);
			Destroy(sprite.gameObject);
		}
	}

	private void instantiateObject(Vector3 position, Sprite sprite, int order)
	{
		SpriteRenderer renderer = Instantiate(SpritePrefab);
		renderer.sprite = sprite;
		renderer.transform.position = position;
		renderer.gameObject.SetActive(true);
		renderer.sortingOrder = order;
		renderer.transform.SetParent(this.gameObject.transform);
		allSprites.Add(renderer);
		lastObject = renderer.transform;
	}
}
