// Stand-in for the AlleTro native bridge (ads, billing, Game Center, analytics, the phone's pages, mail and share sheet).
// Nothing is reachable here: billing is unavailable, no ad is ever loaded, sign-in never happens on its own.
// What the phone would show is recorded in `shown` for the host to print.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AlleTro
{
	public class Bridge : MonoBehaviour
	{
		public const string BillingUnavailable = "BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE";

		/// <summary>What the phone was asked to show, one line each.</summary>
		public static List<string> shown = new List<string>();

		// Billing
		public static event Action<string, string, string, bool> OnTransactionComplete;
		public static event Action<bool, string, string> OnProductConsumed;
		public static event Action<bool> OnRestoreComplete;
		public static event Action<bool> OnBillingConnected;
		public static event Action<bool> OnRetrieveProductFinished;
		// Ads: (state, tag)
		public static event Action<string, string> InterstitialAdDisplayListenerDelegate;
		public static event Action<string, string> VideoAdDisplayListenerDelegate;
		public static event Action<string, string> IncentivizedAdDisplayListenerDelegate;
		// Game Center
		public static event Action<bool> OnGameCenterAuth;
		public static event Action<bool, int> OnScoreLoaded;
		public static event Action OnPlayerDisconnected;

		/// <summary>Clears what one start leaves behind. The billing listeners stay: the game adds them once per process
		/// (AppEventHandler.listnersAddedBilling), as a native plug-in keeps them across scene loads.</summary>
		public static void Reset()
		{
			shown.Clear();
			OnBillingConnected = null;
			OnRetrieveProductFinished = null;
			InterstitialAdDisplayListenerDelegate = null;
			VideoAdDisplayListenerDelegate = null;
			IncentivizedAdDisplayListenerDelegate = null;
			OnGameCenterAuth = null;
			OnScoreLoaded = null;
			OnPlayerDisconnected = null;
		}

		/**************** Billing ****************/

		public static void addProduct(string productId) { }
		public static void addEventListener(string eventName) { }
		public static void SubscribeInAppPurchases() { }

		public static bool IsStoreLoaded { get { return false; } }
		public static bool IsConnected { get { return false; } }

		/// <summary>The store can't be reached: the setup answers at once that billing is not connected.</summary>
		public static void loadStore()
		{
			OnBillingConnected?.Invoke(false);
		}

		public static void RetrieveProducDetails()
		{
			OnRetrieveProductFinished?.Invoke(false);
		}

		public static void buyProduct(string productId)
		{
			shown.Add("purchase: " + productId + " (billing unavailable)");
			OnTransactionComplete?.Invoke("failed", productId, BillingUnavailable, false);
		}

		public static void Consume(string productId)
		{
			OnProductConsumed?.Invoke(false, productId, BillingUnavailable);
		}

		public static bool IsProductPurchased(string productId)
		{
			return false;
		}

		/// <summary>No store, so no price to give.</summary>
		public static string getProductLocalizedPrice(string productId)
		{
			return "";
		}

		public static void restorePurchases()
		{
			OnRestoreComplete?.Invoke(false);
		}

		/**************** Ads (none is ever loaded) ****************/

		public static void startHeyzapAds(string publisherId, string flags) { }
		public static void setDisplayListenerHeyzapAds(string listener) { }
		public static void fetchHZInterstitialAd(string tag) { }
		public static void fetchHZVideoAd(string tag) { }
		public static void fetchHZIncentivizedAd(string tag) { }
		public static bool isAvailableHZIncentivizedAd(string tag) { return false; }
		public static void showHZInterstitialAd(string tag) { shown.Add("ad: interstitial"); }
		public static void showHZVideoAd(string tag) { shown.Add("ad: video"); }
		public static void showHZIncentivizedAd(string tag) { shown.Add("ad: incentivized"); }

		/**************** Game Center (sign-in unavailable) ****************/

		public static bool IsPlayerConnected { get { return false; } }
		public static void initGameCenterManager() { }
		public static void loadCurrentPlayerScore(string leaderboardId) { }
		public static void showLeaderboard(string leaderboardId) { shown.Add("leaderboard: " + leaderboardId); }
		public static void reportScore(int score, string leaderboardId) { shown.Add("score: " + score + " to " + leaderboardId); }
		public static void UnlockAchievement(string achievementId) { shown.Add("achievement: " + achievementId); }

		/**************** The phone ****************/

		public static void showMessage(string title, string text)
		{
			AndroidMessage.Create(title, text, "Ok");
		}

		public static void openUrl(string url) { shown.Add("page: " + url); }
		public static void sendMail(string subject, string address) { shown.Add("mail: " + subject + " to " + address); }
		public static void startShareIntent(string title, string text) { shown.Add("share: " + title + " | " + text); }
		public static void viewStoreProduct(string productId) { shown.Add("store page: " + productId); }
		public static void EnableImmersiveMode() { }
		public static void CancelAllLocalNotifications() { }
		public static void ApplicationIconBadgeNumber(int number) { }

		public void logEventGoogleAnalytics(string category, string action, string label = "", long value = 0) { }
		public void logScreenGoogleAnalytics(string screen) { }

		/**************** Test-only: what the store, the ad network or Game Center would answer ****************/

		public static void RaiseTransactionComplete(string state, string productId, string error, bool isSuccess)
		{
			OnTransactionComplete?.Invoke(state, productId, error, isSuccess);
		}

		public static void RaiseProductConsumed(bool isSuccess, string productId, string error)
		{
			OnProductConsumed?.Invoke(isSuccess, productId, error);
		}

		public static void RaiseGameCenterAuth(bool isSuccess) { OnGameCenterAuth?.Invoke(isSuccess); }
		public static void RaiseScoreLoaded(bool isSuccess, int score) { OnScoreLoaded?.Invoke(isSuccess, score); }

		/// <summary>kind: "interstitial", "video" or "incentivized"; state e.g. "audio_starting", "audio_finished",
		/// "incentivized_result_complete".</summary>
		public static void RaiseAdDisplay(string kind, string state, string tag)
		{
			Action<string, string> listener = kind == "interstitial" ? InterstitialAdDisplayListenerDelegate
				: kind == "video" ? VideoAdDisplayListenerDelegate : IncentivizedAdDisplayListenerDelegate;
			listener?.Invoke(state, tag);
		}
	}
}
