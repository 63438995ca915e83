/*
 * Checks for and buys a single subscription through the in-app billing plugin. The product id is
 * read from application resources, with an iOS key on iOS and an Android key on any other
 * platform. Each method connects, does its work and disconnects in a finally block. Null stands
 * for every kind of "no purchase", whether none exists, billing is unavailable, the user cancels
 * or an exception occurs.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Plugin.InAppBilling;
using Xamarin.Forms;

namespace BRINOFEN.Base.Services
{
	public class InAppPurchaseService
	{
		public async Task<InAppBillingPurchase> WasItemPurchasedAndStillActive()
		{
			// These resource lookups sit outside the try, so a missing key or a non-bool value
			// throws to the caller rather than returning null.
			if (!(bool)Application.Current.Resources["SupportInAppPurchases"])
			{
				return null;
			}
			string productId = Device.RuntimePlatform == "iOS" ?
				(string)Application.Current.Resources["iOSInAppPurchaseProductId"] :
				(string)Application.Current.Resources["AndroidInAppPurchaseProductId"];

			IInAppBilling billing = CrossInAppBilling.Current;
			try
			{
				if (!await billing.ConnectAsync(true))
				{
					return null;
				}

				// Of the listed subscription purchases, the first whose ProductId matches the
				// configured id is returned; no match gives null.
				var purchases = await billing.GetPurchasesAsync(ItemType.Subscription);

				if (purchases != null && purchases.Any(p => p.ProductId == productId))
				{
					var thePurchase = purchases.FirstOrDefault(p => p.ProductId == productId);
					return thePurchase;
				}
				return null;
			}
			catch (InAppBillingPurchaseException e1)
			{
			}
			catch (Exception e2)
			{
			}
			finally
			{
				// This also runs when ConnectAsync returned false and after the caught exceptions.
				// Those exceptions end here, and the method falls through to return null.
				await billing.DisconnectAsync();
			}
			return null;
		}

		/// <summary>
		/// Unlike the check above, this gate is the plugin's IsSupported flag rather than a
		/// resource. Missing resource keys throw inside the try and end as null.
		/// </summary>
		public async Task<InAppBillingPurchase> MakePurchase()
		{
			if (!CrossInAppBilling.IsSupported)
			{
				return null;
			}
			try
			{
				if (!await CrossInAppBilling.Current.ConnectAsync(true))
				{
					return null;
				}

				string productId = Device.RuntimePlatform == "iOS" ? 
					(string)Application.Current.Resources["iOSInAppPurchaseProductId"] : 
					(string)Application.Current.Resources["AndroidInAppPurchaseProductId"];
				
				string[] productIds = new string[]{productId};
				string RuntimeVersionPayload = (string)Application.Current.Resources["InAppPurchasePayload"];

				var products = await CrossInAppBilling.Current.GetProductInfoAsync(ItemType.Subscription, productIds);

				//We do not require a verification on a development basis and lack of external back end.
				//But it is suggested to implement one with your own solution before purchasing.

				var purchase = await CrossInAppBilling.Current.PurchaseAsync(productId, ItemType.Subscription, null);

				if (purchase == null)
				{
					return null;
				}
				else
				{
					// The purchase is acknowledged with its token before it is returned, so every
					// non-null result has been acknowledged.
					await CrossInAppBilling.Current.AcknowledgePurchaseAsync(purchase.PurchaseToken);

					//Purchased!
					return purchase;
				}
			}
			catch (InAppBillingPurchaseException purchaseEx)
			{

				//Billing Exception handle this based on the type
				string message = string.Empty;
				// The known store errors map to user-facing text and other errors leave it empty;
				// either way the result is null.
				switch (purchaseEx.PurchaseError)
				{
					case PurchaseError.AppStoreUnavailable:
						message = "Currently the app store seems to be unavailable, please try again later.";
						break;
					case PurchaseError.BillingUnavailable:
						message = "Billing seems to be unavailable, please try again later.";
						break;
					case PurchaseError.PaymentInvalid:
						message = "Payment seems to be invalid, please try again.";
						break;
					case PurchaseError.PaymentNotAllowed:
						message = "Payment does not seem to be enabled/allowed, please try again.";
						break;
					default:
						break;
				}

				if (!string.IsNullOrWhiteSpace(message))
				{
					return null;
				}
				return null;
			}
			catch (Exception exp)
			{
				return null;
			}
			finally
			{
				await CrossInAppBilling.Current.DisconnectAsync();
			}
		}
	}
}
