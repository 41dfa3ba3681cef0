/*
 * Moves a slider vertically above its start position by currentValue × sliderHeight. Vertical
 * mouse movement changes currentValue only while the slider is held. Update keeps gliding toward
 * the target every frame, held or not.
 */
using Core.Systems.InputSystem;
using UIScene.Interfaces;
using UniRx;
using UnityEngine;
using VContainer;

namespace UIScene.Views
{
    public class RightSliderView : MonoBehaviour, IInteractable
    {
        [Header("Slider Settings")] [Range(0f, 1f)] [SerializeField]
        private float currentValue;

        [SerializeField] private float startSliderValue = 0.5f;
        [SerializeField] private float sliderHeight = 4f;

        private readonly CompositeDisposable _disposables = new();

        private const float Sensitivity = 0.2f;
        private const float SmoothSpeed = 10f;

        private bool _active;
        private Vector3 _startLocalPosition;
        private float _targetY;
        private IInputService _inputService;

        [Inject]
        private void Construct(
            IInputService inputService
        )
        {
            _inputService = inputService;
        }

        public void Start()
        {
            // Whatever position the object has at Start becomes the value-0 end of the range.
            _startLocalPosition = transform.localPosition;

            // Overwrites any inspector currentValue; with the defaults, 0.5 × 4 places the slider
            // 2 units above where it started.
            currentValue = startSliderValue;

            _targetY = _startLocalPosition.y + currentValue * sliderHeight;
            transform.localPosition =
                new Vector3(_startLocalPosition.x, _targetY, _startLocalPosition.z);

            _inputService.MenuLook.Subscribe(HandleInput).AddTo(_disposables);
        }

        public void Interact(bool active)
        {
            _active = active;
        }

        private void Update()
        {
            var targetPosition = new Vector3(_startLocalPosition.x, _targetY, _startLocalPosition.z);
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
            // Example: mouse Y 10 at deltaTime 0.02 adds 10 × 0.2 × 0.02 = 0.04. The value stays
            // clamped to 0–1, so the slider stays within sliderHeight of the start.
            currentValue = Mathf.Clamp01(
                currentValue + (mouseY * Sensitivity * Time.deltaTime)
            );

            _targetY = _startLocalPosition.y + (currentValue * sliderHeight);
        }
        
        private void OnDestroy()
        {
            _disposables.Dispose();
        }
    }
}
