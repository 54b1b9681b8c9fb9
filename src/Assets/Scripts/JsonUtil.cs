using System;
using Newtonsoft.Json;
using System.Collections;
using MideRel.Extensions;
using MideRel.Logs;

public static class JsonUtil
{
    public static string Serialize(object toSerialize)
    {
        return JsonConvert.SerializeObject(toSerialize);
    }

    public static T Deserialize<T>(string json)
    {
        return JsonConvert.DeserializeObject<T>(json);
    }

    public static IEnumerator LoadJsonData<T>(string json, Action<T> callback)
    {
        T data = default(T);
        try
        {
            data = Deserialize<T>(json);
        }
        catch (Exception exception)
        {
            JellyLog.Log("JsonUtil.LoadJsonData<{0}>: {1}", LogLevelType.Error, typeof(T).Name, exception.Message);
        }

        callback.SafeInvoke(data);
        yield break;
    }
}
