using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FadeCanvasController : MonoBehaviour {
    public static FadeCanvasController Instance;

    private const float FADE_TIME = 0.5f;

    public Image FadeImage;

    void Awake() {
        Instance = this;
    }

    /// <summary>
    /// Fades the full-screen image in over half a second of unscaled time, then calls onFaded.
    /// </summary>
    public void FadeOut(Action onFaded) {
        StartCoroutine(fadeOut(onFaded));
    }

    private IEnumerator fadeOut(Action onFaded) {
        float timer = 0f;
        FadeImage.color = new Color(0, 0, 0, 0);
        FadeImage.gameObject.SetActive(true);
        while (timer < FADE_TIME) {
            yield return null;
            timer += Time.unscaledDeltaTime;
            FadeImage.color = new Color(0, 0, 0, Mathf.Clamp01(timer / FADE_TIME));
        }
        onFaded();
    }
}
