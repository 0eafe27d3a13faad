 /*
  * After each purchase, adds one step when the count of available store items is a positive
  * multiple of ten, such as 10 or 20.
  */
 using System.Linq;
using UnityEngine.SocialPlatforms;

public class LoyalCustomerAchievement : Achievement
{
    public override string AchievementId => "YOUR_ACHIEVEMENT_ID_LOYAL_CUSTOMER";

    public override void OnItemPurchased()
    {
        var availableCount = IAPController.Instance.StoreItems.Count(cur => cur.IsAvailable);

        if (availableCount > 0 && availableCount % 10 == 0)
        {
            IncrementalUnlock(1);
        }
    }
}
