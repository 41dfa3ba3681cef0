/*
 * Loads player settings from the save service under a fixed key, falling back to the defaults on
 * PlayerWorldSettingsSo, and exposes sensitivity and volume as reactive values. Each setter
 * updates the reactive value, then the stored data object, and then writes it back at once.
 * Initialize must run before the getters or setters are used, since the properties are created
 * there.
 */
using System;
using Core.Settings;
using Core.Systems.SaveSystem;
using UniRx;
using VContainer.Unity;

namespace Core.Providers.PlayerSettings
{
    public class PlayerSettingsService : IPlayerSettingsProvider, IPlayerSettingsController, IInitializable, IDisposable
    {
        private const string SaveKey = "PlayerSettings_v3";
        private readonly ISaveService _saveSystem;
        private readonly PlayerWorldSettingsSo _playerWorldSettings;

        private PlayerSettingsData _currentData;

        private ReactiveProperty<float> _mouseSensitivity;
        private ReactiveProperty<float> _masterVolume;
        
        public IReadOnlyReactiveProperty<float> MouseSensitivity => _mouseSensitivity;
        public IReadOnlyReactiveProperty<float> MasterVolume => _masterVolume;

        public PlayerSettingsService(ISaveService saveSystem, PlayerWorldSettingsSo playerWorldSettings)
        {
            _saveSystem = saveSystem;
            _playerWorldSettings = playerWorldSettings;
        }

        public void Initialize()
        {
            // The asset's playerSettings is the value returned when nothing is saved under the
            // key.
            _currentData = _saveSystem.Load(SaveKey, _playerWorldSettings.playerSettings);
            _mouseSensitivity = new ReactiveProperty<float>(_currentData.mouseSensitivity);
            _masterVolume = new ReactiveProperty<float>(_currentData.masterVolume);
        }

        public void SetSensitivity(float value)
        {
            // The reactive value is set first, so listeners such as the mixer volume in
            // AudioService react before the write; a ReactiveProperty only notifies when the value
            // actually changes.
            _mouseSensitivity.Value = value;
            _currentData.mouseSensitivity = value;
            Save();
        }

        public void SetVolume(float value)
        {
            _masterVolume.Value = value;
            _currentData.masterVolume = value;
            Save();
        }
        
        public void Save()
        {
            _saveSystem.Save(SaveKey, _currentData);
        }

        public void Dispose()
        {
            // Null-conditional because the properties exist only after Initialize has run.
            _mouseSensitivity?.Dispose();
            _masterVolume?.Dispose();
        }
    }
}
