namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Implemented by the app to handle purchases that an ad triggers.
    /// </summary>
    public interface ICustomInAppPurchaseProcessor
    {
        /// <summary>
        /// Gets called when a custom in app purchased is triggered.
        /// </summary>
        /// <param name="purchase">Purchase.</param>
        void ProcessInAppPurchase(ICustomInAppPurchase purchase);
    }
}
