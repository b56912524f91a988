/*
 * Shows a fading copy of a transform's pose. Init copies position and rotation, activates the
 * object and starts a half-second countdown. Update uses unscaled time, so the fade continues even
 * when Time.timeScale is 0. It lowers sprite alpha from 1 toward 0, then destroys the object.
 */
using UnityEngine;

public class ShadowImageController : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;

    private const float LIFESPAN = 0.5f;

    private bool initialized = false;
    private float timer = 0;
    	
	public void Init(Transform transform)
    {
        initialized = true;
        timer = LIFESPAN;
        gameObject.transform.position = transform.position;
        gameObject.transform.rotation = transform.rotation;
        gameObject.SetActive(true);
    }

    private void Update()
    {
        if (initialized)
        {
            timer -= Time.unscaledDeltaTime;
            if (timer <= 0)
            {
                initialized = false;
                gameObject.SetActive(false);
                Destroy(gameObject);
            }
            else
            {
                spriteRenderer.color = new Color(1, 1, 1, timer / LIFESPAN);
            }
        }
    }
}
