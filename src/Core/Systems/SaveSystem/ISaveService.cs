namespace Core.Systems.SaveSystem
{
    /// <summary>
    /// A key never saved loads as the given default.
    /// </summary>
    public interface ISaveService
    {
        T Load<T>(string key, T defaultValue);
        void Save<T>(string key, T value);
    }
}
