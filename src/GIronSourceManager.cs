using UnityEngine;
using System;

/// <summary>
/// Wraps ironSource rewarded and interstitial ads; both kinds report through the single callbackEnd
/// as (failed, name or message, amount or code).
/// </summary>
public class GIronSourceManager : GSingletonMono<GIronSourceManager>
{
	/// <summary>
	/// A show call replaces this, so one pending outcome is tracked at a time across both ad kinds.
	/// </summary>
	public System.Action<bool, string, int> callbackEnd { set; get;}
	public System.Action<bool> callbackReady { set; get;}

	public override void Awake()
	{
		base.Awake();

		IronSource.Agent.reportAppStarted();

		// Turns on client-side reward callbacks, which RewardedVideoAdRewardedEventCB relies on.
		IronSourceConfig.Instance.setClientSideCallbacks(true);

		IronSource.Agent.validateIntegration();
	}

	void Start()
	{
		//Add Callback for reward AD Listener
		IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEventCB;
		IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEventCB;
		IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEventCB;
		IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEventCB;
		IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEventCB;
		IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEventCB;
		IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEventCB;
		IronSourceEvents.onRewardedVideoAdClickedEvent += RewardedVideoAdClickedEventCB;

		// Add interstitial Listener
		IronSourceEvents.onInterstitialAdReadyEvent += InterstitialAdReadyEvent;
		IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialAdLoadFailedEvent;
		IronSourceEvents.onInterstitialAdShowSucceededEvent += InterstitialAdShowSucceededEvent;
		IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialAdShowFailEvent;
		IronSourceEvents.onInterstitialAdClickedEvent += InterstitialAdClickedEvent;
		IronSourceEvents.onInterstitialAdOpenedEvent += InterstitialAdOpenedEvent;
		IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;
		IronSourceEvents.onInterstitialAdRewardedEvent += InterstitialAdRewardedEvent;
	}

	void OnApplicationPause(bool isPaused)
	{        
		IronSource.Agent.onApplicationPause(isPaused);
	}

	public void Init(string key)
	{
		// The device id is set as the user id before init.
		IronSource.Agent.setUserId(SystemInfo.deviceUniqueIdentifier);
		IronSource.Agent.init(key);
	}
		
	public bool isReadyReward{get{return IronSource.Agent.isRewardedVideoAvailable();}}

	public int GetPlacementRewardAmout(string placeName)
	{
		var placement = IronSource.Agent.getPlacementInfo(placeName);

		if(placement != null)
		{
			return placement.getRewardAmount();
		}

		// 0 when the placement name is unknown.
		return 0;
	}

	public void ShowReward(string placeName, Action<bool, string, int> callback)
	{
		this.callbackEnd = callback;

		if(isReadyReward == true)
		{
			IronSource.Agent.showRewardedVideo(placeName);
		}
		else
		{
			// When no video is ready the caller is told at once that it failed, with an empty
			// message and 0.
			if(this.callbackEnd != null) this.callbackEnd( true, string.Empty, 0);
		}
	}

	#region RewardCallback

	private void RewardedVideoAvailabilityChangedEventCB(bool canShowAd)
	{
		// Indicates if there are rewarded videos available.
		Debug.LogFormat( "RewardedVideoAvailabilityChangedEventCB canShowAd={0}", canShowAd);

		if(this.callbackReady != null) this.callbackReady(canShowAd);
	}


	private void RewardedVideoAdOpenedEventCB()
	{
		// The Rewarded Video ad view has opened.
		// Your activity will lose focus. Please avoid performing heavy 
		// tasks till the video ad will be closed.
		Debug.LogFormat( "RewardedVideoAdOpenedEventCB");
	}

	private void RewardedVideoAdRewardedEventCB(IronSourcePlacement ssp)
	{
		// The user completed to watch the video, and should be rewarded.
		// The placement parameter will include the reward data. 
		// When using sever-toserver callbacks, you may ignore this event and wait for the ironSource server callback. 
		Debug.LogFormat( "RewardedVideoAdOpenedEventCB name={0}, amount={1}", ssp.getRewardName(), ssp.getRewardAmount());

		// Success carries the placement's reward name and amount.
		if(this.callbackEnd != null) this.callbackEnd(false, ssp.getRewardName(), ssp.getRewardAmount());
	}


	private void RewardedVideoAdClosedEventCB()
	{
		// The rewarded video ad was closed. 
		// Your activity will now regain its focus.
		Debug.LogFormat( "RewardedVideoAdClosedEventCB");
	}

	private void RewardedVideoAdStartedEventCB()
	{
		Debug.LogFormat( "RewardedVideoAdStartedEventCB");
	}

	private void RewardedVideoAdEndedEventCB()
	{
		Debug.LogFormat( "RewardedVideoAdEndedEventCB");
	}

	private void RewardedVideoAdShowFailedEventCB(IronSourceError error)
	{
		// The Rewarded Video ad was failed to show.
		Debug.LogFormat( "RewardedVideoAdShowFailedEventCB code={0}, msg={1}", error.getCode(), error.getDescription());

		if(this.callbackEnd != null) this.callbackEnd(true, error.getDescription(), error.getCode());
	}

	private void RewardedVideoAdClickedEventCB(IronSourcePlacement ssp)
	{
		// Invoked when the rewarded video ad was clicked.
		// This callback is not supported by all networks, and we recommend using it only if  
		// it's supported by all networks you included in your build. 
		Debug.LogFormat( "RewardedVideoAdClickedEventCB name={0}", ssp.getRewardName());

		// A click is no outcome of the video: the caller hears only of its reward or its failure.
	}

	#endregion

	#region INTERSTITIAL AD

	public bool isReadyInterstitial {get{ return IronSource.Agent.isInterstitialReady();}}

	public void LoadInterstitial()
	{
		Debug.LogFormat("LoadInterstitial");

		IronSource.Agent.loadInterstitial();
	}

	public void ShowInterstitial(System.Action<bool, string, int> callback)
	{
		Debug.LogFormat("ShowInterstitial");

		this.callbackEnd = callback;

		if(isReadyInterstitial == true)
		{
			IronSource.Agent.showInterstitial();
		}
		else
		{
			// Same immediate failure report as ShowReward when nothing is loaded.
			if(this.callbackEnd != null) this.callbackEnd( true, string.Empty, 0);
		}
	}

	#endregion

	#region INTERSTITIAL CALLBACK HANDLER
	void InterstitialAdReadyEvent() 
	{
		Debug.LogFormat("InterstitialAdReadyEvent");
	}

	void InterstitialAdLoadFailedEvent(IronSourceError error) 
	{
		Debug.LogFormat("InterstitialAdLoadFailedEvent code={0}, msg={1}", error.getCode(), error.getDescription());

		// A failed load is no outcome of a show, so callbackEnd, still set from an earlier show,
		// is not told of it; ShowInterstitial reports an interstitial that is not loaded.
	}

	void InterstitialAdShowSucceededEvent() 
	{
		Debug.LogFormat("InterstitialAdShowSucceededEvent");

		// An interstitial counts as done once it is shown, with no name and 0.
		if(this.callbackEnd != null) this.callbackEnd(false, null, 0);
	}

	void InterstitialAdShowFailEvent(IronSourceError error) 
	{
		Debug.LogFormat("InterstitialAdShowFailEvent code={0}, msg={1}", error.getCode(), error.getDescription());

		if(this.callbackEnd != null) this.callbackEnd(true, error.getDescription(), error.getCode());
	}

	void InterstitialAdClickedEvent() 
	{
		Debug.LogFormat("InterstitialAdClickedEvent");
	}

	void InterstitialAdOpenedEvent() 
	{
		Debug.LogFormat("InterstitialAdOpenedEvent");
	}

	void InterstitialAdClosedEvent() 
	{
		Debug.LogFormat("InterstitialAdClosedEvent");
	}
	void InterstitialAdRewardedEvent() 
	{
		Debug.LogFormat("InterstitialAdRewardedEvent");
	}

	#endregion 
}
