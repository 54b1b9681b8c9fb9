/*
 * Wraps PlayerPrefs to store and read strings, ints, floats, bools and JSON-serialized objects by
 * key. Every call with a null or empty key does nothing, or returns the given default. Writes stay
 * pending in PlayerPrefs until CommitSaves, which each save method calls itself when commitSaves
 * is true.
 */
using MideRel.Logs;
using UnityEngine;

namespace MideRel.SaveManger
{
    public static class JellySaveManager
    {
        public static void DeleteKey(string key, bool commitSaves = false)
        {
            if (string.IsNullOrEmpty(key))
            {
                return;
            }

            PlayerPrefs.DeleteKey(key);

            if (commitSaves)
            {
                CommitSaves();
            }
        }

        public static void SaveString(string key, string toSave, bool commitSaves = false)
        {
            // A null or empty value is skipped rather than stored, so the key keeps whatever it
            // held before.
            if (string.IsNullOrEmpty(toSave) || string.IsNullOrEmpty(key))
            {
                return;
            }

            PlayerPrefs.SetString(key, toSave);

            if (commitSaves)
            {
                CommitSaves();
            }
        }

        public static void SaveBool(string key, bool toSave, bool commitSaves = false)
        {
            if (string.IsNullOrEmpty(key))
            {
                return;
            }

            // The bool is stored as 1 or 0, so it reads back through the int Load overload. The
            // nested call never commits; the check below handles that.
            SaveInt(key, toSave ? 1 : 0, false);

            if (commitSaves)
            {
                CommitSaves();
            }
        }

        public static void SaveInt(string key, int toSave, bool commitSaves = false)
        {
            if (string.IsNullOrEmpty(key))
            {
                return;
            }

            PlayerPrefs.SetInt(key, toSave);

            if (commitSaves)
            {
                CommitSaves();
            }
        }

        public static void SaveFloat(string key, float toSave, bool commitSaves = false)
        {
            if (string.IsNullOrEmpty(key))
            {
                return;
            }

            PlayerPrefs.SetFloat(key, toSave);

            if (commitSaves)
            {
                CommitSaves();
            }
        }

        public static void SaveObject(string key, object toSave, bool commitSaves = false)
        {
            if (toSave == null || string.IsNullOrEmpty(key))
            {
                return;
            }

            // Serialization goes through JsonUtil. An empty result counts as failure: it is logged
            // with the object and nothing is written.
            var jsonString = JsonUtil.Serialize(toSave);

            if (string.IsNullOrEmpty(jsonString))
            {
                JellyLog.Log("SaveManager.Save(object): Failed to serialize object {0}.", LogLevelType.Error, toSave);
                return;
            }

            // The string is saved here without a commit; the commit flag is applied once below.
            SaveString(key, jsonString);

            if (commitSaves)
            {
                CommitSaves();
            }
        }

        public static void CommitSaves()
        {
            // Writes all pending PlayerPrefs changes to storage.
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Reads back what SaveString wrote. The default is returned for an empty key or for a key
        /// with no stored string.
        /// </summary>
        public static string Load(string key, string defaultValue)
        {
            if (string.IsNullOrEmpty(key))
            {
                return defaultValue;
            }

            return PlayerPrefs.GetString(key, defaultValue);
        }

        public static int Load(string key, int defaultValue)
        {
            if (string.IsNullOrEmpty(key))
            {
                return defaultValue;
            }

            return PlayerPrefs.GetInt(key, defaultValue);
        }

        public static float Load(string key, float defaultValue)
        {
            if (string.IsNullOrEmpty(key))
            {
                return defaultValue;
            }

            return PlayerPrefs.GetFloat(key, defaultValue);
        }

        public static T Load<T>(string key, T defaultValue) where T : class
        {
            if (string.IsNullOrEmpty(key))
            {
                return defaultValue;
            }

            // Using null as the default lets both a missing key and a stored empty string fall
            // through to defaultValue instead of being deserialized.
            string stringResult = PlayerPrefs.GetString(key, null);

            if (string.IsNullOrEmpty(stringResult))
            {
                return defaultValue;
            }

            return JsonUtil.Deserialize<T>(stringResult);
        }
    }
}
