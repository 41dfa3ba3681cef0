/*
 * Turns a menu camera from the mouse position. Each nonzero look delta reads the cursor and
 * converts it to a -1..1 offset from the screen center. That offset sets a curved parallax tilt
 * and may trigger an edge turn of the base yaw, and Tick eases both toward their targets and
 * composes the camera rotation. Scene mode None blocks edge turns, and the first turn switches the
 * scene to mode Second.
 */
using System;
using UnityEngine;
using VContainer;
using VContainer.Unity;
using UniRx;
using Core.Systems.InputSystem;
using Core.Providers.SceneState;

namespace UIScene.CameraControlSystem
{
    public class CameraControlService : IInitializable, IDisposable, ITickable
    {
        private readonly IInputService _inputService;
        private readonly Unity.Cinemachine.CinemachineCamera _camera;
        private readonly ISceneStateController _sceneStateController;
        private readonly ISceneStateProvider _sceneStateProvider;

        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        /// <summary>
        /// Maximum parallax in degrees: 15 of yaw for a full horizontal offset, 10 of pitch for a
        /// full vertical one.
        /// </summary>
        private readonly Vector2 _maxRotationAngles = new Vector2(15f, 10f);
        private readonly float _smoothSpeed = 5f;
        private readonly float _curvePower = 2f;

        private readonly int _pointsCount = 2;
        /// <summary>
        /// Hysteresis: a turn fires at 97% of the way to a screen edge and re-arms only after the
        /// cursor returns inside 75%, so resting at the edge turns once.
        /// </summary>
        private readonly float _edgeTurnThreshold = 0.97f;
        private readonly float _edgeResetThreshold = 0.75f;

        private Quaternion _initialRotation;
        private Quaternion _targetParallax = Quaternion.identity;
        private Quaternion _currentParallax = Quaternion.identity;
        private Vector2 _screenCenter;

        private float _targetBaseYaw = 0f;
        private float _currentInterpolatedYaw = 0f;

        private bool _canTurn = true;
        private bool _isTurnBlocked;

        // Track a turn
        private bool _wasTurned = false;

        [Inject]
        public CameraControlService(
            IInputService inputService,
            Unity.Cinemachine.CinemachineCamera camera,
            ISceneStateController sceneStateController,
            ISceneStateProvider sceneStateProvider)
        {
            _inputService = inputService;
            _camera = camera;
            _sceneStateController = sceneStateController;
            _sceneStateProvider = sceneStateProvider;
        }

        public void Initialize()
        {
            _initialRotation = _camera.transform.rotation;
            // The center is captured once here and used for all later normalization.
            _screenCenter = new Vector2(Screen.width / 2f, Screen.height / 2f);

            CenterCursor();

            _sceneStateProvider.CurrentMode
                .Subscribe(mode => _isTurnBlocked = mode == SceneMode.None)
                .AddTo(_disposables);

            _inputService.MenuLook
                .Where(delta => delta != Vector2.zero)
                .Subscribe(_ =>
                {
                    ProcessMouseMovement(_inputService.MousePosition);
                })
                .AddTo(_disposables);
        }

        /// <summary>
        /// Warping to the center makes the first readings start near zero offset, and confinement
        /// keeps the cursor within the normalized range.
        /// </summary>
        private void CenterCursor()
        {
            Cursor.visible = true;          // Keep it visible
            Cursor.lockState = CursorLockMode.Confined; // Keep confined to screen

            if (UnityEngine.InputSystem.Mouse.current != null)
            {
                UnityEngine.InputSystem.Mouse.current.WarpCursorPosition(_screenCenter);
            }
        }

        private void ProcessMouseMovement(Vector2 mousePos)
        {
            // Example: on a 1920-wide screen, x 1440 gives rawX 0.5, which the curve turns into
            // 0.25, for a 3.75-degree yaw tilt.
            float rawX = Mathf.Clamp((mousePos.x - _screenCenter.x) / _screenCenter.x, -1f, 1f);
            float rawY = Mathf.Clamp((mousePos.y - _screenCenter.y) / _screenCenter.y, -1f, 1f);

            CheckEdgeTurn(rawX);

            float curvedX = Mathf.Sign(rawX) * Mathf.Pow(Mathf.Abs(rawX), _curvePower);
            float curvedY = Mathf.Sign(rawY) * Mathf.Pow(Mathf.Abs(rawY), _curvePower);

            _targetParallax = Quaternion.Euler(-curvedY * _maxRotationAngles.y, curvedX * _maxRotationAngles.x, 0f);
        }

        private void CheckEdgeTurn(float normalizedX)
        {
            // While turns are blocked, neither turning nor re-arming happens, so _canTurn keeps
            // its state.
            if (_isTurnBlocked) return;

            float absX = Mathf.Abs(normalizedX);

            if (!_canTurn && absX < _edgeResetThreshold)
            {
                _canTurn = true;
            }

            if (_canTurn && absX >= _edgeTurnThreshold)
            {
                if (!_wasTurned)
                {
                    _sceneStateController.SetMode(SceneMode.Second);
                    _wasTurned = true;
                }

                // With two points the step is 180 degrees; the target yaw accumulates without
                // wrapping.
                float angleStep = 360f / _pointsCount;
                float direction = Mathf.Sign(normalizedX);

                _targetBaseYaw += direction * angleStep;
                _canTurn = false;
            }
        }

        public void Tick()
        {
            // Both ease by deltaTime times 5 per frame, about 8% of the remaining gap at 60 fps;
            // the factor is clamped at 1 for long frames.
            _currentInterpolatedYaw = Mathf.Lerp(_currentInterpolatedYaw, _targetBaseYaw, Time.deltaTime * _smoothSpeed);
            _currentParallax = Quaternion.Slerp(_currentParallax, _targetParallax, Time.deltaTime * _smoothSpeed);

            Quaternion baseRotation = Quaternion.Euler(0f, _currentInterpolatedYaw, 0f);
            // Yaw is applied before the parallax so the tilt stays relative to the turned view.
            _camera.transform.rotation = _initialRotation * baseRotation * _currentParallax;
        }

        public void Dispose()
        {
            _disposables.Dispose();
        }
    }
}
