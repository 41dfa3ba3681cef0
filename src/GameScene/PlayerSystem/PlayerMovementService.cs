using System;
using Core.Providers.GameState;
using Core.Settings;
using Core.Systems.InputSystem;
using GameScene.LocalProviders.PlayerState;
using GameScene.Views;
using UniRx;
using UnityEngine;
using VContainer;
using VContainer.Unity;

namespace GameScene.PlayerSystem
{
    /// <summary>
    /// Moves the active player's CharacterController from move, sprint and jump input with the
    /// world settings' movement values, only in Play and EveryThing modes.
    /// </summary>
    public class PlayerMovementService : IInitializable, ITickable, IDisposable
    {
        /// <summary>
        /// Keeps pressing the controller into the ground so isGrounded stays true on flat ground
        /// and down slopes.
        /// </summary>
        private const float GroundedVerticalSpeed = -2f;
        private const float InputDeadZone = 0.01f;

        private readonly IInputService _inputService;
        private readonly IPlayerStateProvider _playerStateProvider;
        private readonly IGameStateProvider _stateProvider;
        private readonly WorldSettingsSo _settings;

        private readonly CompositeDisposable _disposables = new();

        private PlayerView _playerView;
        private bool _active;

        private Vector3 _moveDirection = Vector3.forward;
        private float _horizontalSpeed;
        private float _verticalSpeed;
        private float _sprintModifier = 1f;
        private float _coyoteTimer;

        private bool _jumpRequested;
        private bool _jumpReleased;

        [Inject]
        public PlayerMovementService(IInputService inputService, IPlayerStateProvider playerStateProvider,
            IGameStateProvider stateProvider, WorldSettingsSo settings)
        {
            _inputService = inputService;
            _playerStateProvider = playerStateProvider;
            _stateProvider = stateProvider;
            _settings = settings;
        }

        public void Initialize()
        {
            _playerStateProvider.ActivePlayer
                .Subscribe(player => _playerView = player)
                .AddTo(_disposables);

            _stateProvider.CurrentMode
                .Subscribe(mode => _active = mode is GameMode.Play or GameMode.EveryThing)
                .AddTo(_disposables);

            // Presses are kept until the next Tick, so a press and release within one frame still
            // give a short jump.
            _inputService.OnJumpStarted.Subscribe(_ => _jumpRequested = true).AddTo(_disposables);
            _inputService.OnJumpEnded.Subscribe(_ => _jumpReleased = true).AddTo(_disposables);
        }

        public void Tick()
        {
            if (!_active || _playerView == null) return;

            var controller = _playerView.controller;
            float deltaTime = Time.deltaTime;
            bool grounded = controller.isGrounded;

            UpdateSprint(deltaTime);
            UpdateHorizontal(grounded, deltaTime);
            UpdateVertical(grounded, deltaTime);

            _jumpRequested = false;
            _jumpReleased = false;

            Vector3 velocity = _moveDirection * _horizontalSpeed + Vector3.up * _verticalSpeed;
            controller.Move(velocity * deltaTime);
        }

        private void UpdateSprint(float deltaTime)
        {
            if (_inputService.IsSprinting.Value)
            {
                _sprintModifier = Mathf.MoveTowards(_sprintModifier, _settings.maxSprintMod,
                    _settings.sprintAcceleration * deltaTime);
            }
            else
            {
                _sprintModifier = Mathf.MoveTowards(_sprintModifier, 1f, _settings.sprintDeceleration * deltaTime);
            }
        }

        /// <summary>
        /// Speed and direction change separately: speed moves toward the target at acceleration,
        /// and the direction of travel turns toward the input at tiltSpeed or airTiltSpeed, read
        /// as radians per second.
        /// </summary>
        private void UpdateHorizontal(bool grounded, float deltaTime)
        {
            Vector2 input = _inputService.Move.Value;
            // Input is relative to the player's yaw: x is right, y is forward.
            Vector3 inputDirection = _playerView.transform.rotation * new Vector3(input.x, 0f, input.y);
            inputDirection.y = 0f;

            float inputAmount = Mathf.Clamp01(inputDirection.magnitude);
            float targetSpeed = 0f;

            if (inputAmount > InputDeadZone)
            {
                Vector3 wantedDirection = inputDirection.normalized;

                if (_horizontalSpeed <= InputDeadZone)
                {
                    // From standing the player sets off straight in the input direction.
                    _moveDirection = wantedDirection;
                }
                else
                {
                    float turnSpeed = grounded ? _settings.tiltSpeed : _settings.airTiltSpeed;
                    float maxStep = turnSpeed * Mathf.Rad2Deg * deltaTime;
                    float angle = Vector3.SignedAngle(_moveDirection, wantedDirection, Vector3.up);
                    _moveDirection = Quaternion.Euler(0f, Mathf.Clamp(angle, -maxStep, maxStep), 0f) * _moveDirection;
                }

                targetSpeed = _settings.maxSpeed * _sprintModifier * inputAmount;
            }

            _horizontalSpeed = Mathf.MoveTowards(_horizontalSpeed, targetSpeed, _settings.acceleration * deltaTime);
        }

        private void UpdateVertical(bool grounded, float deltaTime)
        {
            if (grounded)
            {
                _coyoteTimer = _settings.coyoteTime;
            }
            else
            {
                _coyoteTimer -= deltaTime;
            }

            if (grounded && _verticalSpeed <= 0f)
            {
                _verticalSpeed = GroundedVerticalSpeed;
            }
            else
            {
                float gravity = _verticalSpeed < 0f ? _settings.gravity * _settings.fallMultiplier : _settings.gravity;
                _verticalSpeed -= gravity * deltaTime;
            }

            if (_jumpRequested && _coyoteTimer > 0f)
            {
                _verticalSpeed = Mathf.Sqrt(2f * _settings.gravity * _settings.maxJumpHeight);
                // Used up, so a second press in the air cannot jump again within coyote time.
                _coyoteTimer = 0f;
            }

            if (_jumpReleased && _verticalSpeed > 0f)
            {
                float minJumpSpeed = Mathf.Sqrt(2f * _settings.gravity * _settings.minJumpHeight);
                if (_verticalSpeed > minJumpSpeed) _verticalSpeed = minJumpSpeed;
            }
        }

        public void Dispose()
        {
            _disposables.Dispose();
        }
    }
}
