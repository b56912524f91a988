/*
 * Turns clicks on the pause and resume buttons into calls of PauseEventHandler and
 * ResumeEventHandler, for whatever code has subscribed; a click with no subscriber does nothing.
 * The Show and Hide methods only toggle the button and the canvas, so other code decides when each
 * is visible.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseManager : MonoBehaviour {
    public static PauseManager Instance;
    public delegate void PauseHandler();
    public PauseHandler PauseEventHandler;
    public PauseHandler ResumeEventHandler;

    public Button PauseButton;
    public Button ResumeButton;
    public GameObject PauseCanvas;

    void Awake() {
        Instance = this;
        PauseButton.onClick.AddListener(() => {
            if (PauseEventHandler != null) {
                PauseEventHandler();
            }
        });
        ResumeButton.onClick.AddListener(() => {
            if (ResumeEventHandler != null) {
                ResumeEventHandler();
            }
        });
    }

    public void ShowPauseButton() {
        PauseButton.gameObject.SetActive(true);
    }

    public void HidePauseButton() {
        PauseButton.gameObject.SetActive(false);
    }

    public void ShowPauseCanvas() {
        PauseCanvas.SetActive(true);
    }

    public void HidePauseCanvas() {
        PauseCanvas.SetActive(false);
    }
}
