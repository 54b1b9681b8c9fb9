using System;
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using PirateKings.Assets.Scripts.Web_Service.ServerObjects;
using PirateKings.Framework.DataTypes;

namespace PirateKings.Managers.Language
{
    public interface ILanguageManager
    {
        bool IsLanguageFeatureOn { get; }
        string CurrentLanguageName { get; }
        string CurrentLanguageCode { get; }
        ChestClientData WoodenChestData { get; }
        ShareGameLocalizedData ShareGameLocalizedData { get; }

        void SetNextLanguage();
        void GetLanguage(Action<GetLanguageResponse> callback);
        void SetDeviceLanguageByFeatureFlag(bool isFeatureOn, bool isFirstTime);
    }
}
