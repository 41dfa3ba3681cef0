using UnityEngine;

namespace Core.Systems.SaveSystem
{
    /// <summary>
    /// Values go to PlayerPrefs as JSON and are written at once; a string is stored as it is, since
    /// JsonUtility only serializes objects.
    /// </summary>
    public class SaveService : ISaveService
    {
        public T Load<T>(string key, T defaultValue)
        {
            if (!PlayerPrefs.HasKey(key)) return defaultValue;
            var json = PlayerPrefs.GetString(key);
            return typeof(T) == typeof(string) ? (T)(object)json : JsonUtility.FromJson<T>(json);
        }

        public void Save<T>(string key, T value)
        {
            PlayerPrefs.SetString(key, value is string text ? text : JsonUtility.ToJson(value));
            PlayerPrefs.Save();
        }
    }
}
