using UnityEngine;

public class MyAdManager : MonoBehaviour {
    public static MyAdManager Instance;

    /// <summary>
    /// Unscaled seconds since the last interstitial; GameManager resets it after one is shown.
    /// </summary>
    public static float InterstitialTimer;

    void Awake() {
        Instance = this;
    }

    void Update() {
        InterstitialTimer += Time.unscaledDeltaTime;
    }

    public void RemoveAllAds() {
        DataManager.Instance.gameData.AdsEnabled = false;
        DataManager.Instance.SaveData();
    }
}
