#region Using

using System;
using System.Collections;
using Assets.Scripts.Utils;
using Assets.Scripts.Web_Service.ServerObjects;
using MideRel;
using MideRel.Extensions;
using PirateKings.Framework.Services;
using UnityEngine;

#endregion

/// <summary>
/// Responsible to connect to prelogin server and receive pre login data.
/// </summary>
public class PreloginManager
{
	#region Const/Static

	/// <summary>
	/// How many seconds we wait for pre login file to be completely loaded before timing out
	/// and sending false to the callback as a fail-save.
	/// </summary>
	private const float TIMEOUT_SECONDS = 10f;

	#endregion

	/// <summary>
	/// Default c'tor.
	/// </summary>
	public PreloginManager()
	{
		PushNotificationDeepLinkHandler = new Assets.Scripts.Managers.Handlers.PushNotificationDeepLinkHandler();
	}

	#region Properties

	/// <summary>
	/// (Bindable) CoroutineService to use for executing functions after time.
	/// </summary>
	// ReSharper disable once UnassignedGetOnlyAutoProperty
    [Inject]
	public ICoroutineService CoroutineService { get; set; }

	/// <summary>
	/// Reference to all the data which is contained in PreloginData.
	/// Used to obtain prelogin date in a prelogin status.
	/// This reference will be null until LoadPreloginData() is done.
	/// </summary>
	public PreloginData Data { get; private set; }

	/// <summary>
	/// The reference to the Push Notification Deep Link handler.
	/// Used to set/obtain certain parameters that are set when a Push Notification has been opened (clicked) from outside the app.
	/// </summary>
	public Assets.Scripts.Managers.Handlers.PushNotificationDeepLinkHandler PushNotificationDeepLinkHandler { get; private set; }

	private static string DataFileURL
	{
		get { return string.Format("{0}?{1}", JellyServiceLocator.GameConfig.PreloginDataAddress, UnityEngine.Random.value); }
	}

	#endregion

	/// <summary>
	/// Loads Pre login data from server asynchronously.
	/// Calls callback bool and final data. 
	/// If the callback's bool is false, we should assume the default values are used.
	/// </summary>
	public IEnumerator LoadPreloginData(Action<bool, PreloginData> callback)
	{
		Debugger.Log("Begin load prelogin data from URL: " + DataFileURL);

		bool dataLoadedSuccessfully = false;
        string rawData = null;
		yield return CoroutineService.StartCoroutine(WWWUtil.LoadTextFromWeb(DataFileURL, s => rawData = s, TIMEOUT_SECONDS));

        if (string.IsNullOrEmpty(rawData))
        {
            Data = new PreloginData();
            Debugger.Log("Failed to load raw prelogin data. Initialized with defaults", Debugger.LogLevelType.Error);
            callback.SafeInvoke(dataLoadedSuccessfully, Data);
            yield break;
        }

        yield return CoroutineService.StartCoroutine(JsonUtil.LoadJsonData<PreloginData>(rawData, data =>
        {
            Data = data;
        }));

        if (Data == null)
        {
            // We retain the default empty values.
            Data = new PreloginData {IsDefaultValues = true};
            Debugger.Log("Failed to deserialize received prelogin data. Initialized with defaults", Debugger.LogLevelType.Error);
        }
        else
        {
            if (JellyServiceLocator.GameConfig.IsDevelopment)
            {
                Debugger.Log(string.Format("Finished loading prelogin data:\n{0}", rawData), Debugger.LogLevelType.Error);
            }
            dataLoadedSuccessfully = true;
        }

        callback.SafeInvoke(dataLoadedSuccessfully, Data);
	}
}
