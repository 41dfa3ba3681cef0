/*
 * A vertical settings slider that exposes its 0–1 value as a reactive property. Init must be
 * called before use: it seeds the value, places the slider that many sliderHeights above its
 * current position and subscribes to mouse look input. While the slider is held, vertical mouse
 * movement changes the value, and Update eases the slider toward the matching height.
 */
using System;
using Core.Systems.InputSystem;
using UIScene.Interfaces;
using UniRx;
using UnityEngine;

namespace UIScene.Views
{
    public class SettingsSliderView : MonoBehaviour, IInteractable
    {
        [Header("Slider Settings")]
        [SerializeField] private float sliderHeight = 4f;

        private readonly CompositeDisposable _disposables = new();
        private readonly ReactiveProperty<float> _valueSubject = new();
        public IReadOnlyReactiveProperty<float> Value => _valueSubject;

        private const float Sensitivity = 0.8f;
        private const float SmoothSpeed = 10f;

        private bool _active;
        private Vector3 _startLocalPosition;
        private float _targetY;
        private float _currentValue;

        private IInputService _inputService;

        public void Init(
            IInputService inputService, 
            float initialValue
            )
        {
            _inputService = inputService;

            // Out-of-range stored settings are clamped; for example, 1.3 becomes 1, which places
            // the slider a full sliderHeight up.
            _currentValue = Mathf.Clamp01(initialValue);
            _valueSubject.Value = _currentValue;

            _startLocalPosition = transform.localPosition;
            _targetY = _startLocalPosition.y + (_currentValue * sliderHeight);
            transform.localPosition = new Vector3(
                _startLocalPosition.x,
                _targetY,
                _startLocalPosition.z
            );

            _inputService.MenuLook
                .Subscribe(HandleInput)
                .AddTo(_disposables);
        }
        
        public void Interact(bool active)
        {
            _active = active;
        }

        private void Update()
        {
            var targetPosition = new Vector3(
                _startLocalPosition.x,
                _targetY,
                _startLocalPosition.z
            );

            // Runs whether held or not, so after release the slider finishes easing to its target,
            // closing deltaTime × 10 of the gap per frame.
            transform.localPosition = Vector3.Lerp(
                transform.localPosition,
                targetPosition,
                Time.deltaTime * SmoothSpeed
            );
        }

        private void HandleInput(Vector2 inputVector)
        {
            if (!_active) return;

            var mouseY = inputVector.y;

            var newValue = Mathf.Clamp01(
                _currentValue + (mouseY * Sensitivity * Time.deltaTime)
            );

            // Steps of 0.001 or less are dropped without accumulating; for example, mouse Y 0.05 ×
            // 0.8 × 0.02 = 0.0008 per frame never moves the value. Pushing past an end also yields
            // no change.
            if (!(Mathf.Abs(_currentValue - newValue) > 0.001f))
            {
                return;
            }
            
            _currentValue = newValue;
            _targetY = _startLocalPosition.y + (_currentValue * sliderHeight);
            _valueSubject.Value = _currentValue;
        }

        private void OnDestroy()
        {
            _disposables.Dispose();
            _valueSubject.Dispose();
        }
    }
}
