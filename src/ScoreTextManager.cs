/*
 * Writes the score as plain digits into the score text and turns on the new-best label.
 */
using UnityEngine;
using TMPro;

public class ScoreTextManager : MonoBehaviour {
    public TextMeshProUGUI ScoreText;
    public GameObject NewBestLabel;

    public void SetScore(int score) {
        ScoreText.text = score.ToString();
    }

    public void SetHighscore() {
        NewBestLabel.SetActive(true);
    }
}
