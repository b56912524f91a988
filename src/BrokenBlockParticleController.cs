/*
 * Plays a short broken-block particle effect whose material matches a background theme, then
 * removes itself. Init picks the material, places and activates the object and restarts the timer
 * that Update advances each frame.
 */
using UnityEngine;

public class BrokenBlockParticleController : MonoBehaviour
{
	public Material MountainMaterial;
	public Material DesertMaterial;
	public Material SnowMountainMaterial;
	public Material CaveMaterial;
	public Material BeachMaterial;

	private float timer;

	public void Init(Vector3 position, BackgroundType type)
	{
		Material backgroundMaterail = null;
		switch (type)
		{
			case BackgroundType.Mountain:
				backgroundMaterail = MountainMaterial;
				break;
			case BackgroundType.Desert:
				backgroundMaterail = DesertMaterial;
				break;
			case BackgroundType.SnowMountain:
				backgroundMaterail = SnowMountainMaterial;
				break;
			case BackgroundType.Cave:
				backgroundMaterail = CaveMaterial;
				break;
			case BackgroundType.Beach:
				backgroundMaterail = BeachMaterial;
				break;

			// An unknown theme is logged and falls back to the mountain material.
			default:
				Debug.LogError(string.Format("Could not find BackgroundType: {0}. Add it to BlockController.cs", type));
				backgroundMaterail = MountainMaterial;
				break;
		}
		
		GetComponent<Renderer>().material = backgroundMaterail;
		gameObject.transform.position = position;
		gameObject.SetActive(true);
		// Resetting here makes Update count the lifetime from this call.
		timer = 0;
	}

	void Update()
	{
		timer += Time.deltaTime;
		// After more than 8 seconds the object is deactivated and destroyed.
		if (timer > 8) {
			gameObject.SetActive(false);
			GameObject.Destroy(gameObject);
		}
	}
}
