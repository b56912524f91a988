using System;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Belravio
{
    [CreateAssetMenu(fileName = "AppConfig")]
    public class AppConfig : ScriptableObject
    {
        private static AppConfig _instance;
        public static AppConfig Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = Resources.Load<AppConfig>("AppConfig");
                }

                return _instance;
            }
        }

        [System.Serializable]
        public class AdManagerConfig
        {
            public bool AudioMute = true;
            public InterstitialAdOnResumeConfig InterstitialAdOnResume;
        }

        [System.Serializable]
        public class InterstitialAdOnResumeConfig
        {
            public bool Enable;
            public string Category;
            public float MinIntervalTimeSec = 30.0f;
            public float LoadingTimeSec = 0.7f;
        }

        [System.Serializable]
        public class AppsFlyerConfig
        {
            public string DevKey;
            public string IOSAppID;
        }

        [System.Serializable]
        public class OneSignalConfig
        {
            public OneSignalConfigiOS IOS;
            public OneSignalConfigAndroid Android;
        }

        [System.Serializable]
        public class OneSignalConfigiOS
        {
            public string AppID;
        }

        [System.Serializable]
        public class OneSignalConfigAndroid
        {
            public string AppID;
            public string GoogleProjectNumber;
        }

        [System.Serializable]
        public class AdMobConfig
        {
            public AdMobConfigPlatform IOS;
            public AdMobConfigPlatform Android;

            public AdMobConfigPlatform Current
            {
                get
                {
#if UNITY_EDITOR
                    return (AdMobChangePlatformInEditor == RuntimePlatform.IPhonePlayer) ? IOS : Android;
#elif UNITY_IOS
                    return IOS;
#elif UNITY_ANDROID
                    return Android;
#else
                    Debug.LogError("Unknown platform.");
                    return null;
#endif
                }
            }

#if UNITY_EDITOR
            public RuntimePlatform AdMobChangePlatformInEditor = RuntimePlatform.Android;
#endif

            [HideInInspector]
            public List<string> AdMobModuleClassNameList;
        }

        [System.Serializable]
        public class AdMobConfigPlatform
        {
            public string AppId;
            public List<AdMobAdUnitConfig> AdUnitList;
        }

        [System.Serializable]
        public class AdMobAdUnitConfig
        {
            public string Category;
            public string AdUnitId;
            public AdType AdType;
            public BannerAdSize AdSize;
            public bool AutoLoad = true;
        }

        [System.Serializable]
        public class AdMobAppLovinConfig
        {
            public string SdkKey = "YOUR_APPLOVIN_SDK_KEY";
        }

        [System.Serializable]
        public class FirebaseRemoteConfigConfig
        {
            public long CacheExpirationSec = 60 * 60 * 24; // 1 day
            public long CacheExpirationSecDev = 300; // 5 minutes
        }

        [System.Serializable]
        public class UnityIAPConfig
        {
            public List<IAPProductConfig> Products;
            [HideInInspector]
            public string CallbackClassName;
        }

        [System.Serializable]
        public class IAPProductConfig
        {
            public string Name;
            public string ProductId;
            public IAPProductType ProductType;
        }

        public AdManagerConfig AdManager;
        public AppsFlyerConfig AppsFlyer;
        public OneSignalConfig OneSignal;
        public AdMobConfig AdMob;
        public AdMobAppLovinConfig AdMobAppLovin;
        public FirebaseRemoteConfigConfig FirebaseRemoteConfig;
        public UnityIAPConfig UnityIAP;
    }
}
