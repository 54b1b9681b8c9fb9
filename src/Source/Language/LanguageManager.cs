using System;
using System.Collections.Generic;
using System.Globalization;
using Assets.Scripts.Web_Service;
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using I2.Loc;
using MideRel;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.Web_Service.ServerObjects;
using PirateKings.Framework.DataTypes;

namespace PirateKings.Managers.Language
{
    public class LanguageManager: ILanguageManager
    {
        private const string ENGLISH_LANGUAGE_CODE = "en";
        private const string SPANISH_LANGUAGE_CODE = "es";
        private static readonly CultureInfo EnglishCulture = new CultureInfo("en");
        private static readonly CultureInfo SpanishCulture = new CultureInfo("es");

        private readonly IList<CultureInfo> _allLanguages = new[]
        {
            EnglishCulture,
            SpanishCulture
        };

        private int _currentLangIndex;
        private ShareGameLocalizedData _shareGameLocalizedData;

        public LanguageManager()
        {
            SetupLanguageIndex();
        }

        #region Implementation of ILanguageManager

        public bool IsLanguageFeatureOn { get; private set; }

        public string CurrentLanguageName
        {
            get { return LocalizationManager.CurrentLanguage; }
        }

        #region Language code

        public string CurrentLanguageCode
        {
            get { return LocalizationManager.GetLanguageCode(LocalizationManager.CurrentLanguage); }
        }

        #endregion

        #region Wooden Chest

        public ChestClientData WoodenChestData { get; private set; }

        #endregion

        #endregion

        /// <summary>
        /// Matches the culture's English name, such as "English" or "Spanish", against the
        /// localization manager's current language, ignoring case. If nothing matches, the index
        /// ends at Count, not at a valid entry.
        /// </summary>
        private void SetupLanguageIndex()
        {
            _currentLangIndex = 0;
            while (_currentLangIndex < _allLanguages.Count)
            {
                var currentLang = _allLanguages[_currentLangIndex];
                if (currentLang.EnglishName.Equals(LocalizationManager.CurrentLanguage, StringComparison.OrdinalIgnoreCase))
                {
                    break;
                }
                _currentLangIndex++;
            }
        }

        private void SetLanguage(CultureInfo cultureInfo, bool isToSaveLanguage)
        {
            // Only the exact names "en" and "es" pass. Any other name, including regional forms
            // like "es-MX", is replaced with English.
            switch (cultureInfo.Name)
            {
                case SPANISH_LANGUAGE_CODE:
                case ENGLISH_LANGUAGE_CODE:
                    break;
                default:
                    cultureInfo = EnglishCulture;
                    break;
            }
            LocalizationManager.SetLanguageAndCode(cultureInfo.EnglishName, cultureInfo.Name);
            // Re-syncs the index after every change, so the increment in SetNextLanguage never
            // builds up past one step.
            SetupLanguageIndex();

            if (isToSaveLanguage)
            {
                SaveManager.SavedLanguage = cultureInfo.EnglishName;
            }
        }

        public void SetNextLanguage()
        {
            _currentLangIndex++;
            // The index can exceed the list because the search below leaves it at Count when
            // nothing matches, so the modulo wraps it. With two languages: 0 (English) gives 1
            // (Spanish), 1 gives 2 % 2 = 0 (English), and an unmatched 2 gives 3 % 2 = 1
            // (Spanish).
            var cultureInfo = _allLanguages[_currentLangIndex % _allLanguages.Count];
            SetLanguage(cultureInfo, true);

            ReportLanguageChange(cultureInfo.EnglishName);

            LanguageChangedTracelog(cultureInfo.EnglishName);

            // The local switch is applied before the server call, so the UI changes without
            // waiting for the response.
            JellyServiceLocator.CkmClient.SetLanguage(cultureInfo.Name, OnServerSetLanguageResponse);
        }

        private void OnServerSetLanguageResponse(SetLanguageResponse response)
        {
            // The cache is updated before the event fires, so listeners read the new share texts.
            // The event fires even when the response is null or invalid.
            UpdateLocalizedDataOnSet(response);

            JellyServiceLocator.GameplayEventBus.ReportServerLanguageSet(response);
        }

        private void UpdateLocalizedDataOnSet(SetLanguageResponse response)
        {
            if (response != null && response.IsValid)
            {
                UpdateShareGameData(response.ShareGame);
            }
            else
            {
                Debugger.Log("SetLanguage response is null", Debugger.LogLevelType.Error);
            }
        }

        private void UpdateLocalizedDataOnGet(GetLanguageResponse response)
        {
            if (response != null && response.IsValid)
            {
                UpdateShareGameData(response.ShareGame);

                UpdateWoodenChestData(response.WoodenChest);
            }
            else
            {
                Debugger.Log("GetLanguage response is null", Debugger.LogLevelType.Error);
            }
        }

        private void UpdateShareGameData(ShareGameLocalizedData shareGameData)
        {
            // A null payload keeps whatever texts are already cached.
            if (shareGameData == null)
            {
                Debugger.Log("Share Game Localized data is null", Debugger.LogLevelType.Error);
                return;
            }

            // Copies field by field into the cached instance instead of replacing it, so
            // references handed out earlier also see the new texts.
            var toUpdate = GetValidatedShareGameData();
            toUpdate.AttackDamageTitle = shareGameData.AttackDamageTitle;
            toUpdate.AttackDamageShareText = shareGameData.AttackDamageShareText;
            toUpdate.AttackDestroyTitle = shareGameData.AttackDestroyTitle;
            toUpdate.AttackDestroyText = shareGameData.AttackDestroyText;
            toUpdate.AttackShieldTitle = shareGameData.AttackShieldTitle;
            toUpdate.AttackShieldText = shareGameData.AttackShieldText;
            toUpdate.PromoPopupTitle = shareGameData.PromoPopupTitle;
            toUpdate.PromoPopupText = shareGameData.PromoPopupText;
            toUpdate.StealTitle = shareGameData.StealTitle;
            toUpdate.StealText = shareGameData.StealText;
        }

        /// <summary>
        /// Built lazily from local strings, so callers always get non-null share data, even before
        /// any server response.
        /// </summary>
        private ShareGameLocalizedData GetValidatedShareGameData()
        {
            if (_shareGameLocalizedData == null) //Fall back on locale
                _shareGameLocalizedData = new ShareGameLocalizedData
                {
                    AttackDamageTitle = PirateKingStrings.ShareGame.ShareGameAttackDamageTitle,
                    AttackDamageShareText = PirateKingStrings.ShareGame.ShareGameAttackDamageText,
                    AttackDestroyTitle = PirateKingStrings.ShareGame.ShareGameAttackDamageTitle,
                    AttackDestroyText = PirateKingStrings.ShareGame.ShareGameAttackDamageText,
                    AttackShieldTitle = PirateKingStrings.ShareGame.ShareGameAttackShieldTitle,
                    AttackShieldText = PirateKingStrings.ShareGame.ShareGameAttackShieldText,
                    StealTitle = PirateKingStrings.ShareGame.ShareGameStealTitle,
                    StealText = PirateKingStrings.ShareGame.ShareGameStealTitle,
                    PromoPopupTitle = PirateKingStrings.ShareGame.ShareGamePromoPopupTitle,
                    PromoPopupText = PirateKingStrings.ShareGame.ShareGamePromoPopupTitle
                };
            return _shareGameLocalizedData;
        }

        private void UpdateWoodenChestData(ChestClientData woodenChestData)
        {
            if (woodenChestData == null)
            {
                UnityEngine.Debug.LogError("woodenChestData null on get language");
                return;
            }

            // Until a valid GetLanguage response arrives, this stays null. A null payload keeps
            // the previous value.
            WoodenChestData = woodenChestData;
        }

        #region Implementation of ILanguageManager

        public ShareGameLocalizedData ShareGameLocalizedData
        {
            get { return GetValidatedShareGameData(); }
        }

        public void GetLanguage(Action<GetLanguageResponse> callback)
        {
            JellyServiceLocator.CkmClient.GetLanguage(response =>
            {
                // The callback runs before the cached share and chest data are updated, so it
                // still sees the previous values.
                callback.SafeInvoke(response);
                UpdateLocalizedDataOnGet(response);
            });
        }

        private static void LanguageChangedTracelog(string newLanguageName)
        {
            string traceLogMessage = string.Format("Language switched to: {0}", newLanguageName);

            JellyServiceLocator.TraceLogManager.WriteEntry(traceLogMessage, "Main");
        }

        private void ReportLanguageChange(string newLanguageName)
        {
            AnalyticsManager.LogLanguageChange(newLanguageName);
        }

        public void SetDeviceLanguageByFeatureFlag(bool isFeatureOn, bool isFirstTime)
        {
            IsLanguageFeatureOn = isFeatureOn;
            if (isFeatureOn)
            {
                SetSavedOrDeviceLanguage(isFirstTime);
            }
            else
            {
                // Not saved, so the stored choice survives while the feature is off and applies
                // again once it returns.
                SetEnglishLanguage(false);
            }
        }

        private void SetSavedOrDeviceLanguage(bool isFirstTime)
        {
            if (isFirstTime)
            {
                SetDeviceLanguage();
            }
            else
            {
                SetSavedLanguage();
            }
        }

        private void SetDeviceLanguage()
        {
            // The enum name, for example "Spanish", is mapped to a supported language. An
            // unsupported one falls back to English, which is still saved.
            string deviceLanguage = UnityEngine.Application.systemLanguage.ToString();
            string supportedLanguage = LocalizationManager.GetSupportedLanguage(deviceLanguage);
            if (string.IsNullOrEmpty(supportedLanguage))
            {
                SetEnglishLanguage(true);
            }
            else
            {
                var cultureInfo = new CultureInfo(LocalizationManager.GetLanguageCode(supportedLanguage));
                SetLanguage(cultureInfo, true);
            }
        }

        private void SetSavedLanguage()
        {
            string savedLanguage = SaveManager.SavedLanguage;
            string languageCode = LocalizationManager.GetLanguageCode(savedLanguage);
            // An unknown or missing saved language falls back to English. It is not written back,
            // because it came from storage.
            if (languageCode.IsNullOrEmpty())
            {
                languageCode = ENGLISH_LANGUAGE_CODE;
            }
            var cultureInfo = new CultureInfo(languageCode);
            SetLanguage(cultureInfo, false);
        }

        private void SetEnglishLanguage(bool isToSaveLanguage)
        {
            SetLanguage(EnglishCulture, isToSaveLanguage);
        }

        #endregion
    }
}
