/*
 * Settings for one randomly spaced background layer: sprite pool, vertical range, gap range,
 * relative speed and sort order.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BackgroundObject", menuName = "Game/BackgroundRandom", order = 1)]
public class BackgroundRandom : ScriptableObject
{
	public Sprite[] SpriteArray;

	public float MinY;

	public float MaxY;

	public float MinGap;

	public float MaxGap;

	public float MoveSpeed;

	public int SortLayer;
}
