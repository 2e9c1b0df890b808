// Stand-in for the ironSource ads plugin (IronSource.Agent, IronSourceEvents, IronSourceConfig): no ad network here, so ads are never ready; loads and shows fail on the frame loop.
using System;
using UnityEngine;

public class IronSource
{
	public static readonly IronSource Agent = new IronSource();

	static IronSourceError NoFill() { return new IronSourceError(509, "No ads to show"); }

	public void init(string appKey) { Engine.Post(() => IronSourceEvents.RewardedVideoAvailabilityChanged(false)); }
	public void setUserId(string userId) { }
	public void reportAppStarted() { }
	public void validateIntegration() { Debug.Log("[IronSource] no ad networks integrated"); }
	/// <summary>
	/// Empty here. In the ironSource plugin, this call tells the SDK that the app paused or
	/// resumed.
	/// </summary>
	public void onApplicationPause(bool isPaused) { }

	public bool isRewardedVideoAvailable() { return false; }
	/// <summary>
	/// Gives null for every placement name. The ironSource agent gives a placement that holds the
	/// reward name and amount configured for it.
	/// </summary>
	public IronSourcePlacement getPlacementInfo(string placementName) { return null; }
	public void showRewardedVideo(string placementName) { Engine.Post(() => IronSourceEvents.RewardedVideoShowFailed(NoFill())); }

	public bool isInterstitialReady() { return false; }
	public void loadInterstitial() { Engine.Post(() => IronSourceEvents.InterstitialLoadFailed(NoFill())); }
	public void showInterstitial() { Engine.Post(() => IronSourceEvents.InterstitialShowFailed(NoFill())); }
}

public class IronSourceConfig
{
	public static readonly IronSourceConfig Instance = new IronSourceConfig();
	public void setClientSideCallbacks(bool status) { }
}

public class IronSourcePlacement
{
	readonly string m_rewardName;
	readonly int m_rewardAmount;

	public string getRewardName() { return m_rewardName; }
	public int getRewardAmount() { return m_rewardAmount; }
}

public class IronSourceError
{
	readonly int m_code;
	readonly string m_description;

	public IronSourceError(int errorCode, string errorDescription)
	{
		m_code = errorCode;
		m_description = errorDescription;
	}

	public int getCode() { return m_code; }
	public string getDescription() { return m_description; }
}

public static class IronSourceEvents
{
	public static event Action onRewardedVideoAdOpenedEvent;
	public static event Action onRewardedVideoAdClosedEvent;
	public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
	public static event Action onRewardedVideoAdStartedEvent;
	public static event Action onRewardedVideoAdEndedEvent;
	public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
	public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;
	public static event Action<IronSourcePlacement> onRewardedVideoAdClickedEvent;

	public static event Action onInterstitialAdReadyEvent;
	public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent;
	public static event Action onInterstitialAdShowSucceededEvent;
	public static event Action<IronSourceError> onInterstitialAdShowFailedEvent;
	public static event Action onInterstitialAdClickedEvent;
	public static event Action onInterstitialAdOpenedEvent;
	public static event Action onInterstitialAdClosedEvent;
	public static event Action onInterstitialAdRewardedEvent;

	internal static void RewardedVideoAvailabilityChanged(bool available) { onRewardedVideoAvailabilityChangedEvent?.Invoke(available); }
	internal static void RewardedVideoShowFailed(IronSourceError error) { onRewardedVideoAdShowFailedEvent?.Invoke(error); }
	internal static void InterstitialLoadFailed(IronSourceError error) { onInterstitialAdLoadFailedEvent?.Invoke(error); }
	internal static void InterstitialShowFailed(IronSourceError error) { onInterstitialAdShowFailedEvent?.Invoke(error); }
}
