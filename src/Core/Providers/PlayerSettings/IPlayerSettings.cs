/*
 * Splits player settings into a read side with reactive sensitivity and master volume and a write
 * side with setters and Save, both implemented by PlayerSettingsService.
 */
using UniRx;

namespace Core.Providers.PlayerSettings
{
    public interface IPlayerSettingsProvider
    {
        IReadOnlyReactiveProperty<float> MouseSensitivity { get; }
        IReadOnlyReactiveProperty<float> MasterVolume { get; }
    }

    public interface IPlayerSettingsController
    {
        void SetSensitivity(float value);
        void SetVolume(float value);
        /// <summary>
        /// The setters already save, so this writes the current data again on demand.
        /// </summary>
        void Save();
    }
}
