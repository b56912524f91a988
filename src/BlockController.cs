/*
 * Shows one terrain block whose sprite matches the current background theme, and later removes it,
 * optionally spawning a matching broken-block particle effect where it stood. Init must run before
 * the block appears, since it sets the sprite, moves the block and activates it.
 */
using UnityEngine;

public class BlockController : MonoBehaviour
{
	public Sprite MountainBlock;
	public Sprite DesertBlock;
	public Sprite SnowMountainBlock;
	public Sprite CaveBlock;
	public Sprite BeachBlock;

	public void Init(Vector3 position, BackgroundType type)
	{
		Sprite backgroundBlock = null;
		switch (type)
		{
			case BackgroundType.Mountain:
				backgroundBlock = MountainBlock;
				break;
			case BackgroundType.Desert:
				backgroundBlock = DesertBlock;
				break;
			case BackgroundType.SnowMountain:
				backgroundBlock = SnowMountainBlock;
				break;
			case BackgroundType.Cave:
				backgroundBlock = CaveBlock;
				break;
			case BackgroundType.Beach:
				backgroundBlock = BeachBlock;
				break;

			// An unlisted theme is logged and drawn with the mountain sprite, so the block still
			// appears.
			default:
				Debug.LogError(string.Format("Could not find BackgroundType: {0}. Add it to BlockController.cs", type));
				backgroundBlock = MountainBlock;
				break;
		}
		
		GetComponent<SpriteRenderer>().sprite = backgroundBlock;
		gameObject.transform.position = position;
		gameObject.SetActive(true);
	}

	public void Destroy(bool silent) {
		// Silent removal skips the particle effect; Column.Destroy passes its own silent flag
		// through here.
		if (!silent) {
			BrokenBlockParticleController blockParticle = PrefabManager.Instance.GetBrokenBlocksParticle();
			blockParticle.Init(gameObject.transform.position, BackgroundManager.Instance.GetCurrentBackground());
		}
		
		GameObject.Destroy(gameObject);
	}
}
