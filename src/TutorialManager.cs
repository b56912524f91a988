using UnityEngine;

/// <summary>
/// Runs the first run's tutorial level: before each jump the level asks for, the game pauses with a
/// hint until a tap or Space jumps on. GameManager ignores taps during the tutorial, so this listens
/// to InputManager itself.
/// </summary>
public class TutorialManager : MonoBehaviour {
    public PlayerController Player;
    public GameObject Hint;
    /// <summary>
    /// Runner x positions, in order, where the tutorial level asks for a jump.
    /// </summary>
    public float[] JumpPositions;

    private int nextJump;
    private bool waiting;
    private bool listening;

    public void Init() {
        nextJump = 0;
        waiting = false;
        Hint.SetActive(false);
        if (!listening) {
            listening = true;
            InputManager.Instance.TouchEventHandler += jump;
            InputManager.Instance.InputEventHandler += inputHandler;
        }
    }

    /// <summary>
    /// Called by GameManager on each fixed step of the tutorial. Once every jump has been taught, it
    /// hands the run over before the runner reaches the tutorial star.
    /// </summary>
    public void MyFixedUpdate() {
        if (nextJump == JumpPositions.Length) {
            nextJump++;
            GameManager.Instance.TutorialFinished();
        } else if (!waiting && nextJump < JumpPositions.Length && Player.transform.position.x >= JumpPositions[nextJump]) {
            waiting = true;
            Hint.SetActive(true);
            GameManager.Instance.SetTutorialPaused(true);
        }
    }

    private void inputHandler(KeyCode key) {
        if (key == KeyCode.Space) {
            jump();
        }
    }

    private void jump() {
        if (!waiting) {
            return;
        }
        waiting = false;
        nextJump++;
        Hint.SetActive(false);
        GameManager.Instance.SetTutorialPaused(false);
        GameManager.Instance.TutorialJump();
    }
}
