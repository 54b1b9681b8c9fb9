using System;
using System.Collections.Generic;
using Assets.Scripts.Web_Service;
using Assets.Scripts.Web_Service.ServerObjects;
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using PirateKings.Framework.DataTypes.Store;
using PirateKings.Web_Service.ServerObjects.Wheel;

public class LoginResponse : BaseServerResponse
{
    public string Key;
    public string SessionToken;
    public SimplePlayer PlayerMetaData;
    public ClientABVariables Variables;
    public DynamicParameter[] DynamicParameters;
    public DynamicParameter[] AttributionData;
    public Statistics Statistics;
    public List<int> WorldVersions;
    public BetWheelsData BetWheelsData;
    public WheelTutorialData WheelTutorial;
    public SpinWheelResponse StoredAttackOrSteal;
    public PowerupsDataResponse PowerupsDataResponse;
    public IslandShopPrices IslandShopPrice;
    public NavigationIconData PromotionalIconData;

    public ClientPremiumPackage CashStorePremiumPackage;
    public ClientPremiumPackage SpinStorePremiumPackage;
    public ClientPremiumPackage OutOfCashPremiumPackage;
    public ClientPremiumPackage OutOfSpinsPremiumPackage;
    public ClientPremiumPackage SlotTokensPremiumPackage;
    public ClientPremiumPackage CashUpsalePremiumPackage;
    public ClientPremiumPackage SpinUpsalePremiumPackage;
    public ClientPremiumPackage PowerupsPremiumPackage;
    public OutOfSpinsFunnelComponentDataResponse[] OutOfSpinsFunnelData;
    public SpecialOfferPremiumPackage SpecialOfferPremiumPackage;
    public TriggeredSalePremiumItem StoreNonPurchaseItem;
    public TriggeredSalePremiumItem NativeNonPurchaseItem;
    public PremiumStoreSaleType PremiumStoreSaleType;
    public float RemainingSaleSecondsV34;
    public bool IsPremiumStoreTimerVisible;

    public List<CompletedIslandEconomy> CompletedIslandEconomies;
    public List<CompletedIslandData> CompletedIslandsData;
    public int CompletedIslandsROIDays;
    public long CurrentBucketCashAmount;
    public float RepairItemPriceModifier;
    public bool IsRepairModifierEnabled;

    public int RemainingVideoBonuses;
    public int RemainingWoodenChestBonuses;
    public int RemainingSlotWoodenChestBonuses;
    public int RemainingOutOfSpinsWoodenChestBonuses;
    public int RemainingStealHintRVCap;
    public byte IncentivizedOfferSpinValue;
    public int SlotSpinTokens;
    public bool HasFreeSlotSpin;
    public int FreeSlotSpinsCount;
    public bool IsSlotCampaign;

    public bool IsConnectedToFacebook;
    public bool DidReceiveFBBonus;
    public bool DidReceiveInviteBonus;
    public bool IsViral;
    public bool IsPushEnabled;
    public bool IsLocalPushEnabled;
    public string GeneratedName;
    public string ShortCode;
    public string JellyId;
    public string ProfileID;
    public string UserProfileNames;
    public string TestID;
    public string IP;
    public double IPU;
    public double Oru;
    public double Or;
    public int SessionNumber;
    public int DaysSinceLastLoggedIn;
    public long SecondsSinceCreation;

    [Newtonsoft.Json.JsonIgnore]
    public DateTime CreateDate { get; private set; }

    public void RecalculateCreateDate()
    {
        CreateDate = DateTime.Now.AddSeconds(-SecondsSinceCreation);
    }

    public List<string> GetErrors()
    {
        var errors = new List<string>();
        if (IsConnectionFailure)
        {
            errors.Add("Connection failure");
        }
        else if (!IsValid)
        {
            errors.Add("Error code: " + ErrorCode);
        }
        else
        {
            if (string.IsNullOrEmpty(Key))
            {
                errors.Add("Missing secret key");
            }
            if (string.IsNullOrEmpty(SessionToken))
            {
                errors.Add("Missing session token");
            }
            if (PlayerState == null)
            {
                errors.Add("Missing player state");
            }
            if (Island == null)
            {
                errors.Add("Missing island");
            }
        }
        return errors;
    }

    public string GetDynamicParameterByName(string name, string defaultValue = null)
    {
        if (DynamicParameters != null)
        {
            foreach (DynamicParameter parameter in DynamicParameters)
            {
                if (parameter != null && parameter.Name == name)
                {
                    return parameter.Value;
                }
            }
        }
        return defaultValue;
    }
}
