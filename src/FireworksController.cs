/*
 * Plays a one-shot fireworks animation at a given position after a delay, then removes the object
 * once five seconds have passed since its updates began.
 */
using UnityEngine;

public class FireworksController : MonoBehaviour 
{
    private float delayCounter = 0;
    private float delay;
    public void Init(Vector3 position, float delay = 0f)
    {
        this.delay = delay;
        transform.position = position;
        gameObject.SetActive(true);
    }

    private void Update()
    {
        delayCounter += Time.deltaTime;
        if(delayCounter >delay)
        {
            // Pushing the delay to the maximum stops this check from passing again, so the
            // animation starts only once.
            delay = float.MaxValue;
            GetComponent<Animator>().Play("Fireworks");
        }
        if (delayCounter > 5)
        {
            gameObject.SetActive(false);
            Destroy(gameObject);
        }
    }
}
