/*
 * Moves the highscore marker to a given x at y 0 and activates it.
 */
using UnityEngine;

public class HighscoreLineController : MonoBehaviour {
    public static HighscoreLineController Instance;

    void Awake() {
        Instance = this;
    }

    public void Init(float xPosition) {
        gameObject.transform.position = new Vector3(xPosition, 0f);
        gameObject.SetActive(true);
    }
}
