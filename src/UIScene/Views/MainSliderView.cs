/*
 * Runs the menu's start lever. While it is held, vertical mouse movement sets a 0–1 value that
 * picks a target between the start and end points, and Update glides the lever there. Passing
 * halfway switches the mode from None to First, which blocks the lever until the mode changes
 * again. Reaching the end point loads the world scene and sets mode Third.
 */
using System;
using Core.Providers.SceneState;
using Core.Settings;
using Core.Systems.InputSystem;
using Core.Systems.SceneSystem;
using UIScene.Interfaces;
using UniRx;
using UnityEngine;
using VContainer;

namespace UIScene.Views
{
    public class MainSliderView : MonoBehaviour, IInteractable
    {
        [SerializeField] private float sensitivity = 10f;
        [SerializeField] private float smoothSpeed = 10f;

        [SerializeField] private Transform startPoint;
        [SerializeField] private Transform endPoint;

        private readonly CompositeDisposable _disposables = new();

        private bool _active;
        private Vector3 _startLocalPosition;
        private Vector3 _endLocalPosition;
        private Vector3 _targetLocalPosition;
        private float _currentValue;
        private bool _canUseRn = true;
        private bool _wasPastMiddle;

        //Inject
        private ISceneStateController _sceneController;
        private ISceneStateProvider _sceneStateProvider;
        private IInputService _inputService;
        private ISceneService _sceneService;
        private WorldSettingsSo _worldSettingsSo;

        [Inject]
        private void Construct(
            ISceneService sceneService,
            WorldSettingsSo worldSettings,
            IInputService inputService,
            ISceneStateController sceneController,
            ISceneStateProvider sceneStateProvider
        )
        {
            _sceneService = sceneService;
            _worldSettingsSo = worldSettings;
            _inputService = inputService;
            _sceneController = sceneController;
            _sceneStateProvider = sceneStateProvider;
        }

        public void Start()
        {
            // A missing point falls back to the lever's own position; with both missing, start and
            // end coincide, and the first active Update already counts as arrival.
            _startLocalPosition = startPoint?.localPosition ?? transform.localPosition;
            _endLocalPosition = endPoint?.localPosition ?? transform.localPosition;
            _targetLocalPosition = _startLocalPosition;
            transform.localPosition = _startLocalPosition;

            // Subscribing emits the current mode at once, so the lever starts blocked if the scene
            // opens in First.
            _sceneStateProvider.CurrentMode.Subscribe(mode => _canUseRn = mode != SceneMode.First).AddTo(_disposables);

            _inputService.MenuLook.Subscribe(HandleInput).AddTo(_disposables);
        }

        public void Interact(bool active)
        {
            _active = active;
        }

        private void Update()
        {
            if (!_canUseRn)
            {
                return;
            }

            if (!_active)
            {
                return;
            }
            
            // Each frame closes a deltaTime × smoothSpeed fraction of the remaining gap, for
            // example 0.016 × 10 = 16%. The lever only moves while held, so releasing stops it
            // where it is.
            transform.localPosition = Vector3.Lerp(
                transform.localPosition,
                _targetLocalPosition,
                Time.deltaTime * smoothSpeed
            );

            DetectMiddleCrossing();
            
            // Arrival is within 0.01 local units. _active is cleared first, so later frames do not
            // repeat the load and mode change unless the lever is grabbed again.
            if (Vector3.Distance(transform.localPosition, _endLocalPosition) <= 0.01f)
            {
                _active = false;
                _sceneService.LoadScene(_worldSettingsSo.sceneName);
                _sceneController.SetMode(SceneMode.Third);
            }
        }

        private void HandleInput(Vector2 inputVector)
        {
            if (!_canUseRn)
            {
                return;
            }

            if (!_active) return;

            var mouseY = inputVector.y;
            // Example: mouse Y 2, sensitivity 10 and deltaTime 0.016 add 0.32. The clamp keeps the
            // value between 0 (start) and 1 (end).
            _currentValue = Mathf.Clamp01(_currentValue + (mouseY * sensitivity * Time.deltaTime));

            _targetLocalPosition = Vector3.Lerp(
                _startLocalPosition,
                _endLocalPosition,
                _currentValue
            );
        }
        
        private void DetectMiddleCrossing()
        {
            var totalDistance = Vector3.Distance(_startLocalPosition, _endLocalPosition);

            // Avoid divide-by-zero if start & end positions are identical
            if (totalDistance < 0.001f)
                return;

            var currentDistance = Vector3.Distance(_startLocalPosition, transform.localPosition);

            // Progress is straight-line distance from the start over the total length; for
            // example, 1.1 / 2 = 0.55 counts as past the middle.
            var progress = currentDistance / totalDistance;

            // Check if we've passed the middle (50%)
            if (progress >= 0.5f && !_wasPastMiddle)
            {
                // The flag is never reset, so this fires at most once per lever, and it only sets
                // First if the mode is still None.
                _wasPastMiddle = true;

                // Trigger once
                if (_sceneStateProvider.CurrentMode.Value == SceneMode.None)
                {
                    _sceneController.SetMode(SceneMode.First);
                }
            }
        }
        
        private void OnDestroy()
        {
            _disposables.Dispose();
        }
    }
}
