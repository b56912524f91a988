/*
 * Init places and activates a star; Destroy deactivates it and destroys its GameObject.
 */
using UnityEngine;

public class StarController : MonoBehaviour
{
	// Use this for initialization
	public void Init (Vector3 position) {
        gameObject.transform.position = position;
        gameObject.SetActive(true);
	}
	
    public void Destroy()
    {
        gameObject.SetActive(false);
        Destroy(gameObject);
    }
}
