// Stand-in for Plugin.InAppBilling (not served here): a store in which this user has bought nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public static class CrossInAppBilling
    {
        // Tests may put their own store here.
        public static IInAppBilling Current { get; set; } = new InAppBillingImplementation();
        public static bool IsSupported => Current != null;
    }

    public interface IInAppBilling
    {
        Task<bool> ConnectAsync(bool enablePendingPurchases = true);
        Task DisconnectAsync();
        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);
        Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);
        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null, string obfuscatedProfileId = null);
        Task<bool> AcknowledgePurchaseAsync(string purchaseToken);
    }

    public class InAppBillingPurchase
    {
        public string ProductId { get; set; }
        public string PurchaseToken { get; set; }
    }

    public class InAppBillingProduct { }

    public enum ItemType { Subscription }

    public enum PurchaseError { AppStoreUnavailable, BillingUnavailable, PaymentInvalid, PaymentNotAllowed }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(PurchaseError error) : base(error.ToString()) => PurchaseError = error;
        public PurchaseError PurchaseError { get; }
    }

    // No purchases, no products, and a purchase is never completed.
    class InAppBillingImplementation : IInAppBilling
    {
        /// <summary>
        /// Connecting succeeds at once here without reaching any store, while the plugin's result
        /// depends on the platform's billing service.
        /// </summary>
        public Task<bool> ConnectAsync(bool enablePendingPurchases = true) => Task.FromResult(true);
        public Task DisconnectAsync() => Task.CompletedTask;
        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType) => Task.FromResult(Enumerable.Empty<InAppBillingPurchase>());
        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds) => Task.FromResult(Enumerable.Empty<InAppBillingProduct>());
        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null, string obfuscatedProfileId = null) => Task.FromResult<InAppBillingPurchase>(null);
        /// <summary>
        /// Acknowledging gives false for any token in this stub, while the plugin reports whether
        /// the store accepted the purchase.
        /// </summary>
        public Task<bool> AcknowledgePurchaseAsync(string purchaseToken) => Task.FromResult(false);
    }
}
