/*
 * Editor-created asset for one background theme: its random and repeating layers, block sprite,
 * colors and type.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BackgroundData", menuName = "Game/Background", order = 1)]
public class Background : ScriptableObject
{
	public BackgroundRandom[] RandomObjects;

	public BackgroundRepeating[] RepeatingObjects;

	public Sprite SpriteBlock;

	public Color[] BackgroundColors;

	public BackgroundType BGType;
}
