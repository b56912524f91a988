/*
 * Settings for one tiled background layer: sprite, height, relative speed and sort order.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "RepeatingBackgroundObject", menuName = "Game/BackgroundRepeating", order = 1)]
public class BackgroundRepeating : ScriptableObject
{
	public Sprite Sprite;
	public float YPosition;
	public float Speed;
	public int SortLayer;
}
