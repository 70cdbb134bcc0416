// Stand-in for the ad service: the rewarded video is always loaded and counts as watched at once;
// a loaded interstitial is shown once (written to the log).
using System;
using UnityEngine;

public class AdManager : MonoBehaviour {

	bool interstitialLoaded;

	public bool IsRewadVideoLoaded {
		get { return true; }
	}

	public void LoadInterstitial() {
		interstitialLoaded = true;
	}

	public void ShowInterstitialIfPossible(Action callback) {
		if (interstitialLoaded) {
			interstitialLoaded = false;
			Debug.Log("interstitial shown");
		}
		callback();
	}

	public void ShowRewardVideo(Action callback) {
		Debug.Log("rewarded video watched");
		callback();
	}
}
