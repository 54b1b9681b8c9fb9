/*
 * Captures the Firebase push token and hands it to callers, waiting a limited time for it to
 * arrive. Initialize subscribes to the token event. GetRegistrationId polls the shared static
 * field once per frame for up to five seconds and passes null to the callback if no token has come
 * by then.
 */
using System;
using System.Collections;
using Firebase.Messaging;
using UnityEngine;

public static class GCMManager 
{
    private const float TIMEOUT_SECONDS = 5f;
    private static string _registrationId;

    public static void Initialize()
    {
        FirebaseMessaging.TokenReceived += OnTokenReceived;
    }
        
    private static void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        if (token != null)
        {
            _registrationId = token.Token;
            Debugger.Log("Push token: " + _registrationId);
        }
    }

    public static IEnumerator GetRegistrationId(Action<string> callback)
    {
        float timeOut = Time.time + TIMEOUT_SECONDS;

        // If a token was already received, the loop is skipped and the callback fires on the first
        // step.
        while (_registrationId == null)
        {
            if (Time.time >= timeOut)
            {
                break;
            }
            yield return null;
        }

		callback(_registrationId);
    }
}
