/*
 * Turns look input into player rotation each frame while the game mode allows play: yaw turns the
 * whole player object and pitch tilts only the camera follow target. Initialize subscribes to look
 * input, the active player and the game mode, and caches each latest value in a field.
 * PostInitialize then reads the player's object, follow target and mouse sensitivity, so the
 * active player must already be set by then.
 */
using System;
using Core.Providers.GameState;
using Core.Providers.PlayerSettings;
using Core.Settings;
using Core.Systems.InputSystem;
using GameScene.LocalProviders.PlayerState;
using GameScene.Views;
using UniRx;
using UnityEngine;
using VContainer.Unity;
using Object = UnityEngine.Object;

namespace GameScene.PlayerSystem
{
    public class PlayerCameraService : IDisposable, ITickable, IPostInitializable, IInitializable
    {
        private readonly IInputService _inputService;
        private readonly IPlayerStateProvider _playerStateProvider;
        private readonly IGameStateProvider _stateProvider;
        private readonly IPlayerSettingsProvider _playerSettingsProvider;
        private readonly WorldSettingsSo _worldSettings;

        private PlayerView _playerView;
        private GameObject _playerGameObject;
        private Unity.Cinemachine.CinemachineCamera _camera;
        private Transform _cameraTarget;
        /// <summary>
        /// True only in Play or EveryThing mode; otherwise Tick skips all rotation and the view
        /// stays still.
        /// </summary>
        private bool _active;

        private Vector2 _lookDirection;
        private Vector3 _cameraPosition;

        /// <summary>
        /// Pitch and yaw each keep a target that input moves directly and a current value that
        /// eases toward it; only the current value is applied.
        /// </summary>
        private float _pitch;
        private float _targetPitch;

        /// <summary>
        /// Read once in PostInitialize; ApplyLook uses this cached value.
        /// </summary>
        private float _currentSensitivity;

        private float _yaw;
        private float _targetYaw;

        private readonly CompositeDisposable _disposables = new();

        public PlayerCameraService(IInputService inputService, IPlayerStateProvider playerStateProvider,
            IGameStateProvider stateProvider, WorldSettingsSo worldSettings,
            IPlayerSettingsProvider playerSettingsProvider)
        {
            _inputService = inputService;
            _playerStateProvider = playerStateProvider;
            _worldSettings = worldSettings;
            _stateProvider = stateProvider;
            _playerSettingsProvider = playerSettingsProvider;
        }

        public void Initialize()
        {
            _inputService.GameLook
                .Subscribe(inputVector =>
                {
                    _lookDirection = inputVector;
                }).AddTo(_disposables);

            _playerStateProvider.ActivePlayer.Subscribe(player =>
            {
                _playerView = player;
            }).AddTo(_disposables);

            _stateProvider.CurrentMode.Subscribe(mode => { _active = mode is GameMode.Play or GameMode.EveryThing; })
                .AddTo(_disposables);
        }

        public void PostInitialize()
        {
            _playerGameObject = _playerView.gameObject;
            _cameraTarget = _playerView.cameraFollowTarget;
            _currentSensitivity = _playerSettingsProvider.MouseSensitivity.Value;
        }

        public void Tick()
        {
            if (!_active) return;

            ApplyLook();
        }

        private void ApplyLook()
        {
            // Example: look y of 0.5, sensitivity 1 and a 0.02 s frame give 0.5 * 1 * 0.02 * 200 =
            // 2 degrees, subtracted so that positive y tilts the view up.
            _targetPitch -= _lookDirection.y * _currentSensitivity * Time.deltaTime * 200;
            _targetPitch = Mathf.Clamp(_targetPitch, _worldSettings.pitchMin, _worldSettings.pitchMax);
            // A factor of deltaTime * camAcceleration, e.g. 0.02 * 10 = 0.2, moves pitch a fifth
            // of the way to its target each frame; only pitch is clamped, yaw grows freely.
            _pitch = Mathf.Lerp(_pitch, _targetPitch,
                Time.deltaTime * _worldSettings.camAcceleration);

            _targetYaw += _lookDirection.x * _currentSensitivity * Time.deltaTime * 200;
            _yaw = Mathf.Lerp(_yaw, _targetYaw, Time.deltaTime * _worldSettings.camAcceleration);

            // The body turns only horizontally, while the follow target's local rotation carries
            // the tilt.
            _playerGameObject.transform.rotation = Quaternion.Euler(0f, _yaw, 0f);
            _cameraTarget.localRotation = Quaternion.Euler(_pitch, 0f, 0f);
        }

        public void Dispose()
        {
            // Ends the three subscriptions made in Initialize.
            _disposables.Dispose();
        }
    }
}
