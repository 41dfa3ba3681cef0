/*
 * Connects the volume and sensitivity sliders to the player settings and the main light to the
 * scene mode. Start seeds each slider from the stored setting, then forwards every slider value
 * change to the settings controller. OnDestroy saves the settings and releases the subscriptions.
 */
using System;
using Core.Providers.PlayerSettings;
using Core.Providers.SceneState;
using Core.Systems.InputSystem;
using UniRx;
using UnityEngine;
using VContainer;

namespace UIScene.Views
{
    public class MainMenuSettingsView : MonoBehaviour
    {
        [Header("UI Views")]
        [SerializeField] private SettingsSliderView volumeSlider;
        [SerializeField] private SettingsSliderView sensitivitySlider;
        [SerializeField] private MainLightView mainLightView;

        private readonly CompositeDisposable _disposables = new();
        
        private IPlayerSettingsController _settingsController;
        private IPlayerSettingsProvider _settingsProvider;
        private ISceneStateProvider _sceneStateProvider;
        private IInputService _inputService;

        [Inject]
        public void Construct(
            IPlayerSettingsController settingsController,
            IPlayerSettingsProvider settingsProvider,
            IInputService inputService,
            ISceneStateProvider sceneStateProvider
        )
        {
            _settingsController = settingsController;
            _settingsProvider = settingsProvider;
            _inputService = inputService;
            _sceneStateProvider = sceneStateProvider;
        }

        private void Start()
        {

            // Init must run before the Value subscriptions below, because subscribing emits the
            // current value at once; in the other order the unseeded 0 would reach the controller.
            volumeSlider.Init(_inputService, _settingsProvider.MasterVolume.Value);
            sensitivitySlider.Init(_inputService, _settingsProvider.MouseSensitivity.Value);

            volumeSlider.Value
                .Subscribe(volume => _settingsController.SetVolume(volume))
                .AddTo(_disposables);

            sensitivitySlider.Value
                .Subscribe(sensitivity => _settingsController.SetSensitivity(sensitivity))
                .AddTo(_disposables);

            // Any mode other than None makes SetCool widen the light; returning to None does not
            // narrow it again.
            _sceneStateProvider.CurrentMode
                .Subscribe(mode => { mainLightView.SetCool(mode != SceneMode.None); })
                .AddTo(_disposables);
        }

        private void OnDestroy()
        {
            // Save runs before disposing, after every slider change has already reached the
            // controller.
            _settingsController.Save();
            _disposables.Dispose();
        }
    }
}
