// Stand-in for the EasyMobile asset's ad, billing and store-review services. No ad network, store or
// payment is reached: billing answers unpaid, so a purchase fails and nothing is owned, unless a test's
// own call puts the product into ownedProducts.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EasyMobile
{
	/// <summary>
	/// Ad, billing and review state sits in public static fields and sets that a test may set
	/// directly, and every call answers at once from them rather than through a network callback.
	/// </summary>
	public enum BannerAdPosition
	{
		Top,
		Bottom
	}

	public enum InterstitialAdNetwork
	{
		None
	}

	public class AdLocation
	{
		public static readonly AdLocation Default = new AdLocation();
	}

	public static class Advertising
	{
		public static event Action<InterstitialAdNetwork, AdLocation> InterstitialAdCompleted;
		public static event Action AdsRemoved;

		/// <summary>The banner's state: null when there is none, else whether it shows.</summary>
		public static bool? bannerShowing;
		public static bool adsRemoved;
		public static bool interstitialReady = true;

		public static void ShowBannerAd(BannerAdPosition position)
		{
			if (!adsRemoved)
			{
				bannerShowing = true;
			}
		}

		public static void HideBannerAd()
		{
			if (bannerShowing != null)
			{
				bannerShowing = false;
			}
		}

		public static void DestroyBannerAd()
		{
			bannerShowing = null;
		}

		public static bool IsInterstitialAdReady()
		{
			return interstitialReady && !adsRemoved;
		}

		/// <summary>The stand-in's ad closes at once.</summary>
		public static void ShowInterstitialAd()
		{
			Debug.Log("Interstitial ad shown");
			InterstitialAdCompleted?.Invoke(InterstitialAdNetwork.None, AdLocation.Default);
		}

		public static void RemoveAds()
		{
			adsRemoved = true;
			bannerShowing = null;
			AdsRemoved?.Invoke();
		}
	}

	public class IAPProduct
	{
		public string Name;
	}

	public static class InAppPurchasing
	{
		public static event Action<IAPProduct> PurchaseCompleted;
		public static event Action<IAPProduct> PurchaseFailed;
		public static event Action RestoreCompleted;
		public static event Action RestoreFailed;

		public static readonly HashSet<string> ownedProducts = new HashSet<string>();

		public static void Purchase(string productName)
		{
			IAPProduct product = new IAPProduct { Name = productName };
			if (ownedProducts.Contains(productName))
			{
				PurchaseCompleted?.Invoke(product);
			}
			else
			{
				PurchaseFailed?.Invoke(product);
			}
		}

		public static bool IsProductOwned(string productName)
		{
			return ownedProducts.Contains(productName);
		}
	}

	public class RatingDialogContent
	{
		public readonly string[] texts;

		public RatingDialogContent(string title, string message, string lowRatingMessage, string highRatingMessage,
			string postponeButtonText, string refuseButtonText, string rateButtonText, string cancelButtonText,
			string feedbackButtonText)
		{
			texts = new[] { title, message, lowRatingMessage, highRatingMessage, postponeButtonText, refuseButtonText,
				rateButtonText, cancelButtonText, feedbackButtonText };
		}
	}

	public static class StoreReview
	{
		/// <summary>
		/// Always true in this stub, whereas EasyMobile checks its rating-request limits, such as
		/// the delay after installation and the yearly cap.
		/// </summary>
		public static bool CanRequestRating()
		{
			return true;
		}

		public static void RequestRating(RatingDialogContent content)
		{
			Debug.Log("Rating dialog: " + string.Join(" | ", content.texts));
		}
	}
}
