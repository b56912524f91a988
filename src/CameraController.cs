/*
 * Drives the main orthographic camera and keeps the background camera at the same zoom. During the
 * intro, UpdateInitializing widens the view from 375 to ZOOM_SIZE. While running, MyUpdate scrolls
 * the camera at a speed tuned to hold a set lead over the player. Powerup steps need SetPowerup or
 * SetPowerupWait first, which capture the starting X and a clamped player position to interpolate
 * against.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public static CameraController Instance;

    public Transform PlayerTransform;
    public GameObject FadeInBackground;
    public BackgroundCameraController backgroundCameraController;

    public const float INITIALIZE_TIME = 2;

    private Vector3 resetPosition;
    /// <summary>
    /// Target lead of the camera over the player: half the screen width minus 30%, which is 20% of
    /// it, so a 1000 pixel screen gives 200.
    /// </summary>
    private float cameraDiff;
    private float powerupStartingX;
    private Vector3 playerPos;

    private const float CAMERA_DEFAULT_Y = 960;
    private const float ZOOM_SIZE = 940f;
    private const float GAME_OVER_ZOOM_SIZE = 880f;
    private const float ZOOM_MAX_Y = 1545;
    private const float ZOOM_MIN_Y = 350;
    private const float POWERUP_ZOOM_SIZE = 350;
    private const float POWERUP_ZOOM_TIME = 0.4f;

    /// <summary>
    /// Horizontal scroll velocity; updateRunning rewrites x each frame and then moves the camera by
    /// it.
    /// </summary>
    private Vector3 speed = new Vector3(300f, 0);

    void Awake() {
        Instance = this;
        resetPosition = gameObject.transform.position;
        cameraDiff = Screen.width / 2f - Screen.width*0.3f;

        // Fixes the logical height at 1880 and derives the width from the aspect ratio, e.g. 1880
        // * 16/9 ≈ 3342.
        MyScreen.Height = 1880;
        MyScreen.Width = 1880 * Camera.main.aspect;
    }

    public void InitGame()
    {
        Camera.main.orthographicSize = backgroundCameraController.Camera.orthographicSize = 375;   
    }

    public void InitTutorial() {
        Camera.main.orthographicSize = backgroundCameraController.Camera.orthographicSize = ZOOM_SIZE;     
    }

    public void UpdateInitializing(float normalizedTime) {
        Camera camera = Camera.main;

        float size = Mathf.Lerp(375, ZOOM_SIZE, normalizedTime);
        backgroundCameraController.Camera.orthographicSize = size;
        camera.orthographicSize = size;
        // Shifts the camera right as it widens: size 375 gives X -282.5, and size 940 gives X 0.
        float offsetX = Camera.main.orthographicSize / 2 - 470;
        Vector3 newPos = new Vector3(offsetX, resetPosition.y, resetPosition.z);

        gameObject.transform.position = newPos;
        backgroundCameraController.SetPosition(newPos);

        // Pins the final size to ZOOM_SIZE once the intro has finished.
        if (normalizedTime >= 1.0f) {
            Camera camera2 = Camera.main;
            size = ZOOM_SIZE;
            backgroundCameraController.Camera.orthographicSize = size;
            camera2.orthographicSize = size;
        }
    }

    public void MyUpdate()
    {
        updateRunning();
    }

    private void updateRunning()
    {
        // With a lead over cameraDiff the camera slows to 270; with a lead under cameraDiff - 50,
        // SmoothDamp adjusts speed.x through its ref argument toward player X plus cameraDiff;
        // otherwise it cruises at 300.
        if (gameObject.transform.position.x - PlayerTransform.position.x > cameraDiff)
        {
            speed.x = 270f;
        }
        else if (gameObject.transform.position.x - PlayerTransform.position.x < cameraDiff - 50)
        {
            Mathf.SmoothDamp(gameObject.transform.position.x, PlayerTransform.position.x + cameraDiff, ref speed.x, 0.1f, 30000f);
        }
        else
        {
            speed.x = 300f;
        }

        gameObject.transform.position += speed * Time.deltaTime;
    }

    public void MyUpdatePowerup(PowerupSubstate substate, float normalizedTime)
    {
        switch(substate) {
        case PowerupSubstate.PowerupZoomIn:
            updatePowerupZoomIn(normalizedTime);
            break;

        case PowerupSubstate.PowerupZoomOut:
            updatePowerupZoomOut(normalizedTime);
            // Zoom-out and flying still scroll, so the camera keeps pace with the player.
            updateRunning();
            break;

        case PowerupSubstate.PowerupFlying:
            updatePowerupFlying(normalizedTime);
            updateRunning();
            break;
        }
    }

    private void updatePowerupZoomIn(float normalizedTime) {
        Camera camera = Camera.main;
        // Zooms from 940 to 350 while moving from the captured starting X and default height
        // toward the clamped player position.
        float size = Mathf.Lerp(ZOOM_SIZE, POWERUP_ZOOM_SIZE, normalizedTime);
        backgroundCameraController.Camera.orthographicSize = size;
        camera.orthographicSize = size;

        float newX = Mathf.Lerp(powerupStartingX, playerPos.x, normalizedTime);
        float newY = Mathf.Lerp(CAMERA_DEFAULT_Y, playerPos.y, normalizedTime);
        gameObject.transform.position = new Vector3(newX, newY, transform.position.z);
    }

    private void updatePowerupZoomOut(float normalizedTime) {
        Camera camera = Camera.main;
        float size = Mathf.Lerp(POWERUP_ZOOM_SIZE, ZOOM_SIZE, normalizedTime);
        backgroundCameraController.Camera.orthographicSize = size;
        camera.orthographicSize = size;

        // Only Y returns to 960; X is left to updateRunning, which the caller runs afterwards.
        float newY = Mathf.Lerp(playerPos.y, CAMERA_DEFAULT_Y, normalizedTime);
        gameObject.transform.position = new Vector3(transform.position.x, newY, transform.position.z);
    }

    public void UpdatePreGameOver(float normalizedTime) {
        Camera camera = Camera.main;
        // SmoothStep eases the narrowing from 940 to 880 at both ends.
        float size = Mathf.SmoothStep(ZOOM_SIZE, GAME_OVER_ZOOM_SIZE, normalizedTime);
        backgroundCameraController.Camera.orthographicSize = size;
        camera.orthographicSize = size;
    }

    private void updatePowerupFlying(float normalizedTime) {

    }

    public bool IsOffscreen(Vector3 position)
    {
        // Anything below y -85 counts as off screen whatever its X.
        if (position.y < -85) {
            return true;
        }

        float cameraRatio = Camera.main.aspect;
        // Orthographic size is half the view height, so aspect times it is half the width; with
        // aspect 16/9 and size 940 that is about 1671, making any X below camera X minus 1711 off
        // screen.
        float cameraWidth = cameraRatio * Camera.main.orthographicSize;
        if (position.x < transform.position.x - cameraWidth - 40)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the view's left edge, without the 40-unit margin that IsOffscreen adds.
    /// </summary>
    public float GetOffscreenX() {
        float cameraRatio = Camera.main.aspect;
        float cameraWidth = cameraRatio * Camera.main.orthographicSize;
        return transform.position.x - cameraWidth;
    }

    public void ResetPosition()
    {
        gameObject.transform.position = resetPosition;
    }

    public void SetBackgroundColor(Color color)
    {
        GetComponent<Camera>().backgroundColor = color;
    }

    public void SetFadeInBackground(bool show)
    {
        FadeInBackground.SetActive(show);
    }

    public void SetFadeInPercentage(float percentage)
    {
        FadeInBackground.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, percentage);
    }

    public void SetPowerup(bool instantPowerup, Vector3 playerPos) {
        powerupStartingX = transform.position.x;
        // Y is clamped to 350..1545 before the zoom steps interpolate toward it.
        this.playerPos = new Vector3(playerPos.x, Mathf.Clamp(playerPos.y, ZOOM_MIN_Y, ZOOM_MAX_Y));
    }

    public void SetPowerupWait(Vector3 playerPos) {
        powerupStartingX = transform.position.x;
        this.playerPos = new Vector3(playerPos.x, Mathf.Clamp(playerPos.y, ZOOM_MIN_Y, ZOOM_MAX_Y));
    }
}
