/*
 * Static flags and the most recent LoginResponse, readable and writable from anywhere. Nothing
 * here sets or resets them.
 */
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using UnityEngine;

public static class LoginResponseContainer
{
    public static bool ShowInvitePopup;

    public static bool AreNewsQueued;

    public static bool IsPromotionalQueued;

    public static bool IsFacebookConnectedQueued;

    public static bool IsDailyBonusQueued;

    public static bool IsTryingFBConnect;
    
    public static LoginResponse LoginResponse { get; set; }
}
