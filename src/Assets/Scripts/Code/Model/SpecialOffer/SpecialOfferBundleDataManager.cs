/*
 * Holds the client-side state of one special offer bundle. SetupSpecialOffer checks the incoming
 * package and copies its display values into properties. It also builds an analytics JSON string,
 * works out a reminder time when the offer is time limited, and starts the offer image download as
 * a coroutine. Other code reads the properties, while MarkOneTimeOfferBought and
 * SetupNoSpecialOffer change them later. The _isDuringAssetsLoading flag ties SetupSpecialOffer,
 * CancelAssetLoading and the download callback together, so a replaced download is stopped and its
 * result ignored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using MideRel;
using MideRel.Extensions;
using PirateKings.Framework.DataTypes.Store;
using PirateKings.Framework.Services;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Managers
{
    public class SpecialOfferBundleDataManager : ISpecialOfferBundleDataManager
    {
        /// <summary>
        /// Seconds passed to the file cache as the time limit for the image download.
        /// </summary>
        private const float SPECIAL_OFFER_IMAGE_DOWNLOAD_TIMEOUT = 15.0f;
        /// <summary>
        /// Default lead time of 30 minutes, used when the package gives zero lead time for the
        /// ending reminder.
        /// </summary>
        private const double SEND_PUSH_BEFORE_SPECIAL_OFFER_END_DELAY_SECONDS = 1800.0;
        private const string SPECIAL_OFFER_GOING_TO_END_MESSAGE = "Your Special-Offer is about to run out, don’t miss your chance!";

        /// <summary>
        /// Last package that passed the checks. It is null before any valid setup and is left
        /// unchanged when SetupSpecialOffer rejects new data.
        /// </summary>
        private SpecialOfferPremiumPackage _data;

        private Coroutine _assetLoadingCoroutine;
        private readonly Vector2 _defaultPivot = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// True from the start of LoadBundleAssets until its callback finishes or
        /// CancelAssetLoading clears it.
        /// </summary>
        private bool _isDuringAssetsLoading;

        public void SetupNoSpecialOffer()
        {
            HasSpecialOffer = false;
            ImageSprite = null;
            IsOneTimeOfferBought = false;
        }

        public void MarkOneTimeOfferBought()
        {
            IsOneTimeOfferBought = true;
            // The reminder flag is cleared before the recalculation call, so the flag is already
            // off when notifications are recomputed.
            ShouldSendRemainder = false;
            ClientSideNotifications.RecalculateLocalNotifications();
        }

        public void SetupSpecialOffer(SpecialOfferPremiumPackage data)
        {
            // Rejected data only clears IsBundleDataValid; HasSpecialOffer, _data and the other
            // properties keep the values from any earlier valid setup.
            if (data == null)
            {
                Debugger.Log("Can't initialize special offer data. Data is invalid (null)");
                IsBundleDataValid = false;
                return;
            }

            if (!data.IsValid)
            {
                Debugger.Log("Can't initialize special offer data. Data is invalid", Debugger.LogLevelType.Error);
                LogSpecialOfferData(data);
                IsBundleDataValid = false;
                return;
            }

            IsOneTimeOfferBought = false;
            _data = data;
            HasSpecialOffer = true;
            IsBundleDataValid = true;
            BundleAnalyticsJson = CreateAnalyticsJson(data.BundleItems);
            LightestButtonColor = _data.ButtonColorA.ToRgbColor();
            DarkestButtonColor = _data.ButtonColorB.ToRgbColor();
            BottonTextStrokeColor = _data.StrokeColor.ToRgbColor();
            PackageId = _data.PremiumItemID;
            BundleItems = _data.BundleItems;
            
            if (_data.IsTimeLimited)
            {
                // Turns the relative RemainingTime into an absolute local end time, which
                // CalculateRemainingTimeSeconds later counts down from.
                SpecialOfferEndTime = DateTime.Now.AddSeconds(_data.RemainingTime);
                RegisterEndingPushNotification();
            }

            // A download still running for an earlier offer is stopped and its sprite cleared
            // before the new one starts, so only the latest offer's image is set.
            if (_isDuringAssetsLoading)
            {
                // Will cancel last try and start a new one
                CancelAssetLoading();
            }
            
            _assetLoadingCoroutine = LoadBundleAssets();
        }

        private void RegisterEndingPushNotification()
        {
            // Any nonzero lead time from the package is used; zero falls back to the 1800-second
            // default.
            bool isTimeBeforeEndingValid = !_data.SendPushSecondsBeforeEnds.Equals(0.0)
                                           || _data.SendPushSecondsBeforeEnds > 0.0;
            
            double beforeEndDurationSeconds = isTimeBeforeEndingValid 
                ? _data.SendPushSecondsBeforeEnds 
                : SEND_PUSH_BEFORE_SPECIAL_OFFER_END_DELAY_SECONDS;

            // Example: RemainingTime 7200 with the default lead of 1800 gives a delay of 5400, so
            // the reminder is due 90 minutes from now. RemainingTime 1000 gives 0, and no reminder
            // is scheduled.
            double delayFromSecondsRemaining = Math.Max(0.0, _data.RemainingTime - beforeEndDurationSeconds);
            if (delayFromSecondsRemaining.Equals(0.0))
            {
                // No need to send it since it expires in less then beforeEndDurationSeconds
                return;
            }

            RemainderPushMessage = _data.EndingPushMessage ?? SPECIAL_OFFER_GOING_TO_END_MESSAGE;
            
            SendRemainderPushAt = DateTime.Now.AddSeconds(delayFromSecondsRemaining);
            ShouldSendRemainder = true;
        }

        /// <summary>
        /// Builds a flat JSON object mapping each item's Valuable to its Amount, such as
        /// {"&lt;valuable1&gt;":5,"&lt;valuable2&gt;":10}. A null or empty list gives an empty
        /// string, not "{}".
        /// </summary>
        private string CreateAnalyticsJson(IList<BundleItem> bundleItems)
        {
            if (bundleItems == null || bundleItems.Count <= 0)
            {
                return string.Empty;
            }

            StringBuilder builder = new StringBuilder();
            builder.Append("{");
            for (int i = 0; i < bundleItems.Count; i++)
            {
                BundleItem bundleItem = bundleItems[i];
                // True for every item except the last one; it decides whether a comma follows the
                // entry.
                bool addedLastItem = i != bundleItems.Count - 1;
                string amount = string.Format("\"{0}\":{1}{2}", 
                    bundleItem.Valuable, 
                    bundleItem.Amount, 
                    addedLastItem ? "," : string.Empty);
                
                builder.Append(amount);
            }
            builder.Append("}");
            return builder.ToString();
        }

        private void CancelAssetLoading()
        {
            CoroutineService.StopCoroutine(_assetLoadingCoroutine);
            _isDuringAssetsLoading = false;
            ImageSprite = null;
        }
        
        public Coroutine LoadBundleAssets()
        {
            _isDuringAssetsLoading = true;

            return CoroutineService.StartCoroutine(JellyServiceLocator.FileCacheManager.GetTexture(_data.ImageURL, (texture, success) =>
            {
                // CancelAssetLoading clears this flag, so a callback that arrives after cancelling
                // logs an error and leaves ImageSprite alone.
                if (!_isDuringAssetsLoading)
                {
                    Debugger.Log("Can't load special offer image from: " + _data.ImageURL, Debugger.LogLevelType.Error);
                    return;
                }

                // On failure ImageSprite stays null and IsImageLoaded reports false, but the
                // loading flag is still cleared below.
                if (success)
                {
                    var rect = new Rect(0, 0, texture.width, texture.height);
                    // The whole texture becomes the sprite, with its pivot at the centre.
                    ImageSprite = Sprite.Create(texture, rect, _defaultPivot);
                }

                _isDuringAssetsLoading = false;
                return;
            }, SPECIAL_OFFER_IMAGE_DOWNLOAD_TIMEOUT));
        }

        public int CalculateRemainingTimeSeconds()
        {
            // The cast drops fractional seconds and the result is held at zero or more. Before any
            // time-limited setup the end time is the DateTime default, so this returns 0.
            int remainingTimeSeconds = (int)(SpecialOfferEndTime - DateTime.Now).TotalSeconds;
            return Math.Max(0, remainingTimeSeconds);
        }

        private void LogSpecialOfferData(SpecialOfferPremiumPackage data)
        {
            Debugger.Log("Received Specail Offer data: " + data);
        }

        public bool IsBanner
        {
            get { return _data.IsBanner; }
        }

        public bool IsOneTimeOffer
        {
            get
            {
                // Returns false, rather than reading the package, when no valid package has been
                // set yet.
                if (_data == null || !_data.IsValid)
                    return false;

                return _data.IsOneTimeOffer;
            }
        }

        public List<BundleItem> BundleItems { get; private set; }


        public bool HasSpecialOffer { get; private set; }

        public bool IsImageLoaded
        {
            get { return ImageSprite != null; }
        }

        public Sprite ImageSprite { get; private set; }
        [Inject]
        public IClientSideNotifications ClientSideNotifications { get; set; }
        [Inject]
        public ICoroutineService CoroutineService { get; set; }
        public bool IsBundleDataValid { get; private set; }
        public Color? LightestButtonColor { get; private set; }
        public Color? DarkestButtonColor { get; private set; }
        public Color? BottonTextStrokeColor { get; private set; }
        public DateTime SpecialOfferEndTime { get; private set; }
        public bool IsTimeLimited
        {
            get
            {
                if (_data == null || !_data.IsValid)
                    return false;

                return _data.IsTimeLimited;
            }
        }

        public string PackageId { get; private set; }
        public bool IsOneTimeOfferBought { get; private set; }
        public string BundleAnalyticsJson { get; private set; }
        public DateTime SendRemainderPushAt { get; private set; }
        public bool ShouldSendRemainder { get; private set; }
        public string RemainderPushMessage { get; private set; }
    }
}
