/*
 * Tracks which IInteractable is under the mouse and forwards left-button press and release to it.
 * Each Tick casts a ray from the camera through the mouse position and moves the hover target,
 * calling hover exit on the old target and hover enter on the new one. A press locks the current
 * target as the active one and stops hover updates until release, which ends the interaction and
 * clears the target so the next Tick picks hover up again.
 */
using System;
using Core.Systems.InputSystem;
using UIScene.Interfaces;
using UniRx;
using UnityEngine;
using VContainer;
using VContainer.Unity;
using Object = UnityEngine.Object;

namespace UIScene.RaycastSystem
{
    public class RaycastService : IRaycastService, ITickable, IInitializable, IDisposable
    {
        public IReadOnlyReactiveProperty<IInteractable> CurrentTarget => _currentTarget;

        private readonly Camera _camera;
        private readonly IInputService _inputService;
        private readonly CompositeDisposable _disposables = new();
        private readonly ReactiveProperty<IInteractable> _currentTarget = new();

        private IInteractable _activeInteractable;

        public RaycastService(
            IInputService inputService,
            Camera camera
        )
        {
            _inputService = inputService;
            _camera = camera;
        }

        public void Initialize()
        {
            _inputService.OnLmbStarted
                .Subscribe(_ => OnInteractionStart())
                .AddTo(_disposables);

            _inputService.OnLmbEnded
                .Subscribe(_ => OnInteractionEnd())
                .AddTo(_disposables);
        }

        public void Tick()
        {
            // While a press is held the target is frozen, so dragging off the object keeps
            // interacting with it.
            if (_activeInteractable != null)
                return;

            // Unity's bool check also catches a destroyed camera; the hover is then dropped.
            if (!_camera)
            {
                if (_currentTarget.Value != null)
                    ChangeTarget(null);

                return;
            }

            PerformRaycast(_camera);
        }

        private void PerformRaycast(Camera renderingCamera)
        {
            var mousePosition = _inputService.MousePosition;

            if (Physics.Raycast(renderingCamera.ScreenPointToRay(mousePosition), out var hit))
            {
                // Searches the hit collider's object and its children; a hit with no interactable
                // leaves the current target as it is, and only a complete miss clears it.
                var interactable = hit.collider.GetComponentInChildren<IInteractable>();
                if (interactable != null && interactable != _currentTarget.Value)
                {
                    ChangeTarget(interactable);
                }
            }
            else if (_currentTarget.Value != null)
            {
                ChangeTarget(null);
            }
        }

        private void ChangeTarget(IInteractable newTarget)
        {
            _currentTarget.Value?.OnHoverExit();

            _currentTarget.Value = newTarget;

            _currentTarget.Value?.OnHoverEnter();
        }

        private void OnInteractionStart()
        {
            if (_currentTarget.Value == null)
                return;

            _activeInteractable = _currentTarget.Value;
            _activeInteractable.Interact(true);
        }

        private void OnInteractionEnd()
        {
            if (_activeInteractable == null)
                return;

            _activeInteractable.Interact(false);
            _activeInteractable = null;

            // Clearing here means the next Tick calls OnHoverEnter again if the mouse is still
            // over the same object.
            ChangeTarget(null);
        }

        public void Dispose()
        {
            // Runs first so the current target gets its hover exit before the property is
            // disposed.
            ChangeTarget(null);
            _currentTarget.Dispose();
            _disposables.Dispose();
        }
    }
}
