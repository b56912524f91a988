/*
 * Runs once before the first scene loads. It sets the frame rate, starts the tracking, analytics,
 * notification, IAP, level, audio and data managers, then configures ads, remote config defaults
 * and a persistent Android audio object. DataManager must be initialized before the ads check
 * reads its gameData.
 */
using System.Collections.Generic;
using UnityEngine;
using Belravio;
using Belravio.Audio;

public class AutoInitializer
{
	private static System.Action<FirebaseRemoteConfig.FetchStatus> ed;
	
	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
	public static void Initialize()
	{
		Application.targetFrameRate = 60;

		TrackingManager.Initialize<AppsFlyerModule>();
		AnalyticsManager.Initialize<FirebaseAnalyticsModule>();
		NotificationManager.Initialize<OneSignalModule>();
		IAPManager.Initialize<UnityIAPModule>();

		CreateLevelManager.Instance.Initialize();

		AudioManager.Initialize();

		DataManager.Instance.Initialize();

		// Enable ads
		if( DataManager.Instance.gameData.AdsEnabled )
		{
			// When ads are enabled, every Android AdMob ad unit is marked for auto-load before
			// AdManager.Initialize runs.
			foreach( AppConfig.AdMobAdUnitConfig adUnit in AppConfig.Instance.AdMob.Android.AdUnitList )
			{
				adUnit.AutoLoad = true;
			}
		}

		AdManager.Initialize<AdMobModule>();

		// Fallback remote config values. The return interstitial interval is 3*60 = 180.
		Dictionary<string, object> defaultValues = new Dictionary<string, object>
		{
			{ Constants.RETURN_INTERSTITIAL_INTERVAL, 3*60 },
			{ Constants.ADS_SCORE_THRESHOLD, 30 },
			{ Constants.GAME_OVER_INTERSTITIAL_INTERVAL, 30 },
		};

		FirebaseRemoteConfig.Initialize( defaultValues, status =>
		{

		});
		var gameObject = new GameObject("~AndroidAudioManager");
		gameObject.AddComponent<AndroidAudioManager>();
		Object.DontDestroyOnLoad(gameObject);

	}
}
