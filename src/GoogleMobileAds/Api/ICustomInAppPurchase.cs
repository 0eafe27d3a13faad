namespace GoogleMobileAds.Api
{
    /// <summary>
    /// ProductId names the item, and RecordResolution reports how the purchase ended.
    /// </summary>
    public interface ICustomInAppPurchase
    {
        string ProductId { get; }

        /// <summary>
        /// Records the onscreen resolution of the purchase.
        /// </summary>
        /// <param name="resolution">Resolution.</param>
        void RecordResolution(PurchaseResolutionType resolution);
    }
}
