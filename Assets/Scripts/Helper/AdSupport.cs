/*
 * Shows an Android interstitial ad once every seven counted calls, keeping the count in the saved
 * player model. Every Java call runs on the activity's UI thread through runOnUiThread, where the
 * interstitial is created once and then loaded. Start must run first because it fetches the
 * activity. The count is changed both by callers and by the UI-thread show step, so both use the
 * shared lock.
 */
using System;
using GameModel;
using GameSerializer;
using UnityEngine;

namespace Assets.Scripts.Helper
{
	public class AdSupport : MonoBehaviour
	{
		private const int InterstitialRate = 7;
		private AndroidJavaObject activity;
		private AndroidJavaObject interstitial;

		private readonly object lockObject = new object();

		// Use this for initialization
		void Start()
		{
			var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			activity = player.GetStatic<AndroidJavaObject>("currentActivity");
			LoadInterstitialAndroid();
		}
		
		public void ShowInterstitial(bool onlyCount)
		{
			lock (lockObject)
			{
				var playerModel = SerializationHelper.PlayerModel;
				// Example: counts 0 to 6 just increment and preload. At 7 the ad shows, and the
				// count moves to 8 only after a successful show.
				if (playerModel.InterstitialRotation < InterstitialRate ||
					playerModel.InterstitialRotation%InterstitialRate != 0)
				{
					playerModel.InterstitialRotation++;
					LoadIfNotLoadedAndroid();
					return;
				}
			}
			
			// Counting-only calls return here at a multiple of seven without incrementing, so the
			// next full call still shows the ad.
			if (onlyCount)
				return;
			
			ShowInterstitialAndroid();
		}

		private void LoadIfNotLoadedAndroid()
		{
			var runnable = new AndroidJavaRunnable(DoLoadIfNotLoadedAndroid);
			activity.Call("runOnUiThread", runnable);
		}

		private void DoLoadIfNotLoadedAndroid()
		{
			DoCreateInterstitialAndroid();

			if (!interstitial.Call<bool>("isLoaded"))
				DoLoadInterstitialAndroid();
		}

		private void LoadInterstitialAndroid()
		{
			var runnable = new AndroidJavaRunnable(DoLoadInterstitialAndroid);
			activity.Call("runOnUiThread", runnable);
		}

		private void DoLoadInterstitialAndroid()
		{
			try
			{
				DoCreateInterstitialAndroid();

				var adRequestBuilder = new AndroidJavaObject("com.google.android.gms.ads.AdRequest$Builder");
				adRequestBuilder.Call<AndroidJavaObject>("addTestDevice", "YOUR_TEST_DEVICE_ID_1");
				adRequestBuilder.Call<AndroidJavaObject>("addTestDevice", "YOUR_TEST_DEVICE_ID_2");
				interstitial.Call("loadAd", adRequestBuilder.Call<AndroidJavaObject>("build"));
			}
			catch (Exception ex)
			{
				Debug.LogError("Failed to enable interstitials: " + ex);
				Application.Quit();
			}
		}

		private void DoCreateInterstitialAndroid()
		{
 			if (interstitial != null)
				return;

			interstitial = new AndroidJavaObject("com.google.android.gms.ads.InterstitialAd", activity);
			interstitial.Call("setAdUnitId", "YOUR_AD_UNIT_ID");
		}

		private void ShowInterstitialAndroid()
		{
			var runnable = new AndroidJavaRunnable(DoShowInterstitialAndroid);
			activity.Call("runOnUiThread", runnable);
		}

		private void DoShowInterstitialAndroid()
		{
			// When no ad is loaded yet, a load starts and the count stays as it is, so the next
			// call tries the show again.
			if (!interstitial.Call<bool>("isLoaded"))
			{
				DoLoadInterstitialAndroid();
				return;
			}

			interstitial.Call("show");
			
			lock (lockObject)
			{
				SerializationHelper.PlayerModel.InterstitialRotation++;
			}
		}
	}
}
