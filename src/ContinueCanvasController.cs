/*
 * Init shows the continue canvas. Continue hides it and calls GameManager.ContinueGame, while End
 * hides it, fades the screen out and loads MyTop only once the fade has finished.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContinueCanvasController : MonoBehaviour {
    public static ContinueCanvasController Instance;

    public GameObject Canvas;
    public Button ContinueButton;
    public Button EndButton;

    void Awake() {
        Instance = this;
        ContinueButton.onClick.AddListener(() => {
            Hide();
            GameManager.Instance.ContinueGame();
        });
        EndButton.onClick.AddListener(() => {
            Hide();
            FadeCanvasController.Instance.FadeOut(() => {
                UnityEngine.SceneManagement.SceneManager.LoadScene("MyTop");
            });
        });
    }

    public void Init() {
        Canvas.SetActive(true);
    }

    public void Hide() {
        Canvas.SetActive(false);
    }
}
