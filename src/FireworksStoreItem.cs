/*
 * A ScriptableObject asset for one fireworks type. It holds designer-set fields plus runtime
 * properties that IAPController fills from store data and saved local unlocks. The derived
 * properties combine them: an item is available if it is purchased, unlocked by default, or
 * unlocked locally. Its display name uses the store title only when the item was found in the
 * store and the title is non-empty.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Fireworks.asset")]
[System.Serializable]
public class FireworksStoreItem : ScriptableObject
{
    public string DefaultName;
    public GameObject FireworksEffect;
    public bool DefaultIsUnlocked;
    public string GeneralID; // this is the ID configured within the Unity IAP
    public string GooglePlayID; // this is the product ID that is setup in Google Play console

    public bool IsPurchased { get; set; }

    public float LocalizedPrice { get; set; }

    public string LocalizedPriceString { get; set; }

    public string IsoCurrencyCode { get; set; }

    public bool IsAvailableToPurchase { get; set; }

    public bool FoundInStore { get; set; }

    public string ItemNameInStore { get; set; }

    public bool IsUnlockedLocally { get; set; }

    public string PriceText
    {
        get
        {
            // Uses the numeric price and currency code, not LocalizedPriceString; for example,
            // 0.99 and "USD" give "0.99 USD".
            return string.Format("{0} {1}", this.LocalizedPrice, this.IsoCurrencyCode);
        }
    }

    public bool IsUnlocked
    {
        get
        {
            return this.DefaultIsUnlocked || this.IsUnlockedLocally;
        }
    }

    public string ItemName
    {
        get
        {
            return this.FoundInStore && !string.IsNullOrEmpty(this.ItemNameInStore) ? this.ItemNameInStore : this.DefaultName;
        }
    }

    public bool IsAvailable
    {
        get
        {
            return this.IsPurchased || this.IsUnlocked;
        }
    }
}
