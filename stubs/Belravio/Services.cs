// Stand-ins for the maker's SDK service managers and their modules: TrackingManager (AppsFlyerModule),
// AnalyticsManager (FirebaseAnalyticsModule), NotificationManager (OneSignalModule), AdManager (AdMobModule) and
// FirebaseRemoteConfig. The managers do their own part (forwarding, ad units from AppConfig, remote-config
// defaults); the modules stand for outside services and print one line when used.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belravio
{
	public enum AdType { Banner, Interstitial, Rewarded }
	public enum BannerAdSize { Banner, LargeBanner, MediumRectangle, SmartBanner }

	public class AppsFlyerModule
	{
		public void Start(string devKey) { Console.WriteLine("tracking: started"); }
	}

	public static class TrackingManager
	{
		public static void Initialize<T>() where T : AppsFlyerModule, new()
		{
			new T().Start(AppConfig.Instance.AppsFlyer.DevKey);
		}
	}

	public class OneSignalModule
	{
		public void Register(string appId) { Console.WriteLine("push: registered"); }
	}

	public static class NotificationManager
	{
		public static void Initialize<T>() where T : OneSignalModule, new()
		{
			new T().Register(AppConfig.Instance.OneSignal.Android.AppID);
		}
	}

	public class AnalyticsParameter
	{
		public AnalyticsParameter(string name, object value) { Name = name; Value = value; }
		public string Name { get; private set; }
		public object Value { get; private set; }
	}

	public class FirebaseAnalyticsModule
	{
		public void LogEvent(string name, AnalyticsParameter[] parameters)
		{
			Console.WriteLine("analytics: " + name + string.Concat(parameters.Select(p => " " + p.Name + "=" + p.Value)));
		}
	}

	public class AnalyticsManager
	{
		public static AnalyticsManager Instance { get; private set; }
		private FirebaseAnalyticsModule module;

		public static void Initialize<T>() where T : FirebaseAnalyticsModule, new()
		{
			Instance = new AnalyticsManager { module = new T() };
		}

		public void LogEvent(string name, params AnalyticsParameter[] parameters)
		{
			module.LogEvent(name, parameters);
		}
	}

	/// <summary>The ad network: a load fills at once, a show calls back when the ad is closed.</summary>
	public class AdMobModule
	{
		public void Load(AppConfig.AdMobAdUnitConfig unit) { Console.WriteLine("ads: load " + unit.AdType + " " + unit.Category); }
		public void Show(AppConfig.AdMobAdUnitConfig unit) { Console.WriteLine("ads: show " + unit.AdType + " " + unit.Category); }
	}

	/// <summary>Loads the ad units of AppConfig marked AutoLoad, and again after each is shown.</summary>
	public class AdManager
	{
		public static AdManager Instance { get; private set; }
		private AdMobModule module;
		private readonly HashSet<AppConfig.AdMobAdUnitConfig> loaded = new HashSet<AppConfig.AdMobAdUnitConfig>();

		public static void Initialize<T>() where T : AdMobModule, new()
		{
			Instance = new AdManager { module = new T() };
			foreach (AppConfig.AdMobAdUnitConfig unit in AppConfig.Instance.AdMob.Current.AdUnitList.Where(u => u.AutoLoad))
			{
				Instance.load(unit);
			}
		}

		public bool IsInterstitialAdLoaded(AdCategory category)
		{
			return loaded.Contains(interstitial(category));
		}

		public void ShowInterstitial(AdCategory category, Action<AdCategory, bool> onClosed)
		{
			AppConfig.AdMobAdUnitConfig unit = interstitial(category);
			bool shown = loaded.Remove(unit);
			if (shown)
			{
				module.Show(unit);
			}
			onClosed(category, shown);
			if (shown && unit.AutoLoad)
			{
				load(unit);
			}
		}

		private AppConfig.AdMobAdUnitConfig interstitial(AdCategory category)
		{
			return AppConfig.Instance.AdMob.Current.AdUnitList.FirstOrDefault(u => u.AdType == AdType.Interstitial && u.Category == category.ToString());
		}

		private void load(AppConfig.AdMobAdUnitConfig unit)
		{
			module.Load(unit);
			loaded.Add(unit);
		}
	}

	/// <summary>Answers from the defaults it was given; there is no server to fetch from.</summary>
	public class FirebaseRemoteConfig
	{
		public enum FetchStatus { Success, Failure }

		public static FirebaseRemoteConfig Instance { get; private set; }
		private Dictionary<string, object> values;

		public static void Initialize(Dictionary<string, object> defaultValues, Action<FetchStatus> onFetched)
		{
			Instance = new FirebaseRemoteConfig { values = new Dictionary<string, object>(defaultValues) };
			Console.WriteLine("remote config: no server, defaults kept");
			onFetched(FetchStatus.Failure);
		}

		public long GetLong(string key)
		{
			return values.TryGetValue(key, out object value) ? Convert.ToInt64(value) : 0;
		}
	}
}
