using System;
using UnityEngine;

public static class JellyUniqueIdentifierUtil
{
    private const string ADVERTISER_ID_KEY = "JellyAdvertiserId";

    public static string GetUniqueIdentifier()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }

    public static string GetAdvertiserId()
    {
        string advertiserId = PlayerPrefs.GetString(ADVERTISER_ID_KEY, string.Empty);
        if (string.IsNullOrEmpty(advertiserId))
        {
            advertiserId = Guid.NewGuid().ToString();
            PlayerPrefs.SetString(ADVERTISER_ID_KEY, advertiserId);
        }

        return advertiserId;
    }
}
