/*
 * Turns keyboard and touch input into events for subscribers, which GameManager registers in its
 * Start.
 */
using UnityEngine;

public class InputManager : MonoBehaviour {
    public static InputManager Instance;
    public delegate void TouchHandler();
    public delegate void InputHandler(KeyCode key);
    public TouchHandler TouchEventHandler;
    public InputHandler InputEventHandler;

    /// <summary>
    /// Only these keys are polled, matching the keys GameManager's inputHandler reacts to.
    /// </summary>
    private KeyCode[] keycodes = new[] {KeyCode.Space, KeyCode.R, KeyCode.Alpha1, KeyCode.P, KeyCode.O};

    void Awake() {
        Instance = this;
    }
    
    void Update() {
        // check for key downs
        foreach (KeyCode key in keycodes) {
            // Each listed key raises at most one event per frame, on the frame it goes down.
            if (Input.GetKeyDown(key) && InputEventHandler != null) {
                InputEventHandler(key);
            }
        }
        
        // check for touch input
        if (Input.touchCount > 0) {
            // Only the first touch's Began phase counts. Touches over an EventSystem UI object are
            // ignored, so tapping buttons does not also jump.
            if (Input.GetTouch(0).phase == TouchPhase.Began) {
                if (TouchEventHandler != null) {
                    if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)) {
                        TouchEventHandler();
                    }  
                }
            }
        }
        
    }
}
