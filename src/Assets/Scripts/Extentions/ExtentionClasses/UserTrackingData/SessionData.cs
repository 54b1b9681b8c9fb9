/*
 * Tallies what happens on one gift screen: amounts of claimed gifts per valuable type, friends
 * sent gifts, and distinct gift ids sent. The counters have private setters, so only the three
 * update methods change them.
 */
using System.Collections.Generic;

public class GiftScreenCloseData
{
  /// <summary>
  /// Distinct non-null gift ids; NumberOfUniqueGiftsSent always equals its Count.
  /// </summary>
  private HashSet<string> uniqeGiftsSent;

  public GiftScreenCloseData()
  {
    uniqeGiftsSent = new HashSet<string>();
  }

  public int NumberOfClaimedGifts { get; private set; }

  public int NumberOfUniqueGiftsSent { get; private set; }

  public int NumberOfFriendsSentGift { get; private set; }

  public int NumberOfSpinsClaimed { get; private set; }

  public int NumberOfCashClaimed { get; private set; }

  public int NumberOfShieldsClaimed { get; private set; }

  public int NumberOfCoinsClaimed { get; private set; }

  /// <summary>
  /// Adds Amount to the counter for its type, then counts the gift itself: a Cash gift of 500 adds
  /// 500 to NumberOfCashClaimed and 1 to NumberOfClaimedGifts.
  /// </summary>
  public void GiftClaimed(Web_Service.ServerObjects.DataObjects.ValuablesAmountData valuable)
  {
    switch (valuable.Valuable)
    {
      // Unknown adds no amount, yet the gift is still counted below.
      case Web_Service.ServerObjects.DataObjects.GiftValuableType.Unknown:
        break;
      case Web_Service.ServerObjects.DataObjects.GiftValuableType.Cash:
        NumberOfCashClaimed += valuable.Amount;
        break;
      case Web_Service.ServerObjects.DataObjects.GiftValuableType.Spins:
        NumberOfSpinsClaimed += valuable.Amount;
        break;
      case Web_Service.ServerObjects.DataObjects.GiftValuableType.Shield:
        NumberOfShieldsClaimed += valuable.Amount;
        break;
      case Web_Service.ServerObjects.DataObjects.GiftValuableType.SlotCoin:
        NumberOfCoinsClaimed += valuable.Amount;
        break;
      default:
        Debugger.Log("Invalid GiftValuableType", Debugger.LogLevelType.Log);
        break;
    }

    NumberOfClaimedGifts++;
  }

  public void UpdateNumberOfFriendsSentGift(int numberOfFriends)
  {
    NumberOfFriendsSentGift += numberOfFriends;
  }

  public void UPdateNumberOfUniqueGiftsSent(string giftId)
  {
    // Null or repeated ids change nothing: sending ids a, b, a leaves the count at 2.
    if (giftId != null && !uniqeGiftsSent.Contains(giftId))
    {
      uniqeGiftsSent.Add(giftId);
      NumberOfUniqueGiftsSent = uniqeGiftsSent.Count;
    }
  }
}
