/*
 * Schedules local push notifications through ELANManager from the current game state and rebuilds
 * the schedule whenever the app pauses or the localization changes. The constructor cancels all
 * pending notifications and subscribes to both events, and Dispose unsubscribes.
 * RecalculateLocalNotifications cancels everything, then registers general reminders at 1, 2 and 7
 * days, a special-offer reminder and state-based reminders for spins, the daily coin and the cash
 * bucket. It ends with FinalizePlayerPrefChanges. The enabled flag is stored in SaveManager.
 */
using I2.Loc;
using MideRel.Utils;
using PirateKings.Assets.Scripts.Managers;
using UnityEngine;

// ReSharper disable once CheckNamespace

public class ClientSideNotifications : IClientSideNotifications, System.IDisposable
{
    /// <summary>
    /// Holds the flag from the most recent RegisterNotification call; a call passing true stops
    /// pause-triggered recalculation until a later call passes false.
    /// </summary>
    private bool _isDisableRecalculation;
    public ClientSideNotifications()
    {
        // Cancels whatever was scheduled before, whether or not notifications are enabled.
        ClearNotifications();
        LocalizationManager.OnLocalizeEvent += LocalizationManagerOnLocalizeEvent;
        JBMonoHelper.HelperGameObject.ApplicationPause += OnApplicationPause;
    }

    public bool IsEnabled
    {
        get { return SaveManager.AreClientSideNotificationsEnabled; }
        // Persists the setting, then applies it at once: enabling reschedules and disabling
        // cancels every notification.
        set
        {
            SaveManager.AreClientSideNotificationsEnabled = value;
            if (value)
            {
                RecalculateLocalNotifications();
            }
            else
            {
                ClearNotifications();
            }
        }
    }

    public void Dispose()
    {
        JBMonoHelper.HelperGameObject.ApplicationPause -= OnApplicationPause;
        LocalizationManager.OnLocalizeEvent -= LocalizationManagerOnLocalizeEvent;
    }

    private void LocalizationManagerOnLocalizeEvent()
    {
        RecalculateLocalNotifications();
    }

    public void RecalculateLocalNotifications()
    {
        if (!IsEnabled)
        {
            return;
        }

        // The scheduling below reads several singletons, so nothing is changed until the
        // GameManager is initialized.
        if (JellySingletonHolder<GameManager, GameManager>.Instance == null || !JellySingletonHolder<GameManager, GameManager>.Instance.IsInit)
        {
            return;
        }

        // Cancels before the login check, so when the login response disables local pushes, no
        // notifications remain.
        ClearNotifications();
        if (LoginResponseContainer.LoginResponse == null || !LoginResponseContainer.LoginResponse.IsLocalPushEnabled)
        {
            return;
        }

        string message;
        string id;
        if (MideRel.JellyServiceLocator.IslandShop.NotificationCount > 0)
        {
            message = PirateKingStrings.LocalNotifications.LocalGeneralCanBuy;
            id = "LocalGeneral_CanBuy";
        }
        else
        {
            message = PirateKingStrings.LocalNotifications.LocalGeneralMissYou;
            id = "LocalGeneral_MissYou";
        }

        // The same message and id are used for all three reminders.
        this.RegisterNotification(message, id, System.DateTime.Now.AddDays(1), false);
        this.RegisterNotification(message, id, System.DateTime.Now.AddDays(2), false);
        this.RegisterNotification(message, id, System.DateTime.Now.AddDays(7), false);

        RegisterSpecialOfferPush();

        // The spins reminder fires when the spin bar is full, and only when the player has 10
        // spins or fewer.
        if (JellySingletonHolder<GameManager,GameManager>.Instance.Spins <= 10)
        {
            this.RegisterNotification(PirateKingStrings.LocalNotifications.LocalSpinsFull, "LocalSpins_Full", System.DateTime.Now.Add(JellySingletonHolder<SpinBar,SpinBar>.Instance.GetTimeForFullSpins()), false);
        }

        if (!JellySingletonHolder<SlotMachine,SlotMachine>.Instance.HasFreeCoin)
        {
            this.RegisterNotification(PirateKingStrings.LocalNotifications.LocalDailycoin, "LocalDailycoin", System.DateTime.Now.AddSeconds(JellySingletonHolder<TokenCountdown, TokenCountdown>.Instance.RemainingSeconds), false);
        }

        var bucket = JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance;
        if (bucket.IsEnabled && !bucket.IsLocked)
        {
            var maxBucketCap = Assets.Scripts.Web_Service.CompletedIslandsDataManager.GetAbsoluteMaxBucketCap();
            var cashMachinCashRateForBucketCap = Assets.Scripts.Web_Service.CompletedIslandsDataManager.GetTotalCashRate();
            var bucketCurrentCash = Assets.Scripts.Web_Service.CompletedIslandsDataManager.GetCurrentBucketCashAmount();
            // Guards against division by zero and against a bucket that is already full. Example:
            // cap 1000, current 400 and rate 150 give 600/150 = 4 hours, with the second reminder
            // at 28 hours; the rate is treated as per hour.
            if (cashMachinCashRateForBucketCap > 0 && maxBucketCap > 0 && bucketCurrentCash < maxBucketCap)
            {
                float remainingAmount = maxBucketCap - bucketCurrentCash;
                float hoursFromNow = remainingAmount / cashMachinCashRateForBucketCap;
                this.RegisterNotification(PirateKingStrings.LocalNotifications.LocalBucketFull, "LocalBucket_Full", System.DateTime.Now.AddHours(hoursFromNow), false);
                this.RegisterNotification(PirateKingStrings.LocalNotifications.LocalBucketFullSleep, "LocalBucket_FullSleep", System.DateTime.Now.AddHours( hoursFromNow + 24) , false);
            }
        }
        ELANManager.FinalizePlayerPrefChanges();
    }

    private void RegisterSpecialOfferPush()
    {
        var bundleDataManager=MideRel.JellyServiceLocator.SpecialOfferBundleBundleDataManager;
        if (bundleDataManager == null)
        {

            return;
        }
        if (bundleDataManager.ShouldSendRemainder)
        {
            // Uses the default flag, so it also re-enables pause recalculation.
            this.RegisterNotification(bundleDataManager.RemainderPushMessage, "Special_Offer_Ending",bundleDataManager.SendRemainderPushAt);
        }
    }

    public  void ClearNotifications()
    {
        ELANManager.CancelAllNotifications(false);
    }

    public void RegisterNotification(string message, string pushId, System.DateTime when, bool isDisableRecalculation = false)
    {
        _isDisableRecalculation = isDisableRecalculation;
        // The delay is whole seconds from now, truncated; a past time gives a negative delay.
        ELANManager.SendNotification( "Pirate Kings", message, pushId, (long)(when - System.DateTime.Now).TotalSeconds, false);
    }

    private System.Collections.IDictionary CreateNotificationDataForIos(string pushId)
    {
        System.Collections.IDictionary p=new System.Collections.Generic.Dictionary<string, object>()
        {
            {
              "notificationData",new System.Collections.Generic.Dictionary<string,string>()
              {
                  {"Id",pushId}
              }  
            }
        };
        return p;
    }
    /// <summary>
    /// Rebuilds the schedule only when the app goes to the background, not when it resumes.
    /// </summary>
    private  void OnApplicationPause(bool didPause)
    {
        if (_isDisableRecalculation)
        {
            return;
        }
        if (didPause)
        {
            RecalculateLocalNotifications();

        }
    }
}
