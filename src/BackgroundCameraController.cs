/*
 * Cycles a camera's background through a list of colors, blending each one into the next over 25
 * seconds. Other code drives it by calling MyUpdate with a frame delta, and must call
 * SetBackgroundColors first. Awake stores the latest instance in the static field.
 */
using UnityEngine;

public class BackgroundCameraController : MonoBehaviour
{
    public static BackgroundCameraController Instance;
    private const float COLOR_CHANGE_TIME = 25;
    public Camera Camera;
    Color[] colors;
    float colorTimer = 0;
    int colorIndex = 0;
    void Awake()
    {
        Instance = this;
        Camera = GetComponent<Camera>();
    }

    public void MyUpdate(float deltaTime)
    {
        colorTimer += deltaTime;
        // Blend fraction: at 12.5 seconds this gives 0.5, halfway to the next color.
        float timePercentage = colorTimer / COLOR_CHANGE_TIME;
        if (colorTimer >= COLOR_CHANGE_TIME)
        {
            colorTimer = 0;
            ++colorIndex;
            // The modulo wraps the index, so with 3 colors an index of 3 shows colors[0] again.
            Camera.backgroundColor = colors[colorIndex%colors.Length]; 
        }
        else
        {
            Camera.backgroundColor = Color.Lerp(colors[colorIndex % colors.Length], colors[(colorIndex + 1) % colors.Length], timePercentage);
        }
    }

    public void SetBackgroundColors(Color[] colors)
    {
        Camera.backgroundColor = colors[0];
        this.colors = colors;
    }

    public void SetPosition(Vector3 position)
    {
        this.transform.position = position;
    }
}
