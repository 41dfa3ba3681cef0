/*
 * Wraps the generated PlayerInputActions in reactive values and subjects for movement, look,
 * sprint, jump, click and Escape. It also switches which action maps are enabled whenever the game
 * mode changes. Initialize first applies saved binding overrides, then wires each action callback
 * to its stream, then subscribes to the game mode, which applies the current mode at once. Rebinds
 * made through StartRebind, and resets, are saved as JSON overrides under a fixed key.
 */
using System;
using Core.Providers.GameState;
using Core.Systems.SaveSystem;
using UniRx;
using UnityEngine;
using UnityEngine.InputSystem;
using VContainer.Unity;

namespace Core.Systems.InputSystem
{
    public class InputService : IInputService, IInitializable, IDisposable
    {
        private const string BindingsSaveKey = "InputBindings_v1";

        private readonly PlayerInputActions _playerInputActions;
        private readonly ISaveService _saveSystem;
        private readonly IGameStateProvider _gameState;

        /// <summary>
        /// The rebind in progress, if any; a new rebind cancels it first.
        /// </summary>
        private InputActionRebindingExtensions.RebindingOperation _rebindOperation;

        private readonly CompositeDisposable _disposables = new();

        private readonly Subject<Unit> _onEsc = new();
        private readonly ReactiveProperty<Vector2> _move = new();
        private readonly ReactiveProperty<Vector2> _gameLook = new();
        private readonly ReactiveProperty<Vector2> _menuLook = new();
        private readonly ReactiveProperty<bool> _isSprinting = new();

        private readonly Subject<Unit> _onJumpStarted = new();
        private readonly Subject<Unit> _onJumpEnded = new();
        private readonly Subject<Unit> _onLmbEnded = new();
        private readonly Subject<Unit> _onLmbStarted = new();

        /// <summary>
        /// Each getter adds its stream to _disposables, so Dispose completes the streams that
        /// subscribers received.
        /// </summary>
        public IObservable<Unit> OnEsc => _onEsc.AddTo(_disposables);
        public IReadOnlyReactiveProperty<Vector2> Move => _move.AddTo(_disposables);
        public IReadOnlyReactiveProperty<Vector2> GameLook => _gameLook.AddTo(_disposables);
        public IReadOnlyReactiveProperty<Vector2> MenuLook => _menuLook.AddTo(_disposables);
        public IReadOnlyReactiveProperty<bool> IsSprinting => _isSprinting.AddTo(_disposables);

        public IObservable<Unit> OnJumpStarted => _onJumpStarted.AddTo(_disposables);
        public IObservable<Unit> OnJumpEnded => _onJumpEnded.AddTo(_disposables);
        public IObservable<Unit> OnLmbEnded => _onLmbEnded.AddTo(_disposables);
        public IObservable<Unit> OnLmbStarted => _onLmbStarted.AddTo(_disposables);

        public InputService(ISaveService saveSystem, IGameStateProvider gameState)
        {
            _saveSystem = saveSystem;
            _gameState = gameState;
            _playerInputActions = new PlayerInputActions();
        }

        public void Initialize()
        {
            LoadBindings();

            _playerInputActions.Special.Esc.performed += _ => _onEsc.OnNext(Unit.Default);
            // Performed gives each new stick or key value, and canceled zeroes it, so movement
            // stops on release instead of keeping the last value.
            _playerInputActions.Gameplay.Move.performed += ctx => _move.Value = ctx.ReadValue<Vector2>();
            _playerInputActions.Gameplay.Move.canceled += _ => _move.Value = Vector2.zero;

            _playerInputActions.Gameplay.GameLook.performed += ctx => _gameLook.Value = ctx.ReadValue<Vector2>();
            _playerInputActions.Gameplay.GameLook.canceled += _ => _gameLook.Value = Vector2.zero;
            // Jump and LMB report press and release as separate streams, while sprint is kept as a
            // flag that is true only while held.
            _playerInputActions.Gameplay.Jump.started += _ => _onJumpStarted.OnNext(Unit.Default);
            _playerInputActions.Gameplay.Jump.canceled += _ => _onJumpEnded.OnNext(Unit.Default);
            _playerInputActions.Gameplay.Sprint.started += _ => _isSprinting.Value = true;
            _playerInputActions.Gameplay.Sprint.canceled += _ => _isSprinting.Value = false;

            _playerInputActions.Menu.SystemLook.performed += ctx => _menuLook.Value = ctx.ReadValue<Vector2>();
            _playerInputActions.Menu.SystemLook.canceled += _ => _menuLook.Value = Vector2.zero;
            _playerInputActions.Menu.LMB.started += _ => _onLmbStarted.OnNext(Unit.Default);
            _playerInputActions.Menu.LMB.canceled += _ => _onLmbEnded.OnNext(Unit.Default);

            // Subscribing sends the current mode at once; GameState starts at EveryThing, so every
            // map is on until another mode is set.
            _gameState.CurrentMode
                .Subscribe(HandleGameStateChanged)
                .AddTo(_disposables);
        }

        private void HandleGameStateChanged(GameMode mode)
        {
            // Every map is turned off first and then Special is turned on, so Escape works in each
            // mode, None included.
            _playerInputActions.Disable();
            _playerInputActions.Special.Enable();

            switch (mode)
            {
                case GameMode.Play:
                    _playerInputActions.Gameplay.Enable();
                    break;
                case GameMode.Ui:
                    _playerInputActions.Menu.Enable();
                    break;
                case GameMode.EveryThing:
                    _playerInputActions.Enable();
                    break;
                case GameMode.None:
                    break;
                default:
                    // Any value outside the four modes throws.
                    throw new ArgumentOutOfRangeException(nameof(mode), mode, null);
            }
        }

        /// <summary>
        /// With no pointer device, Pointer.current is null and the position reads as zero.
        /// </summary>
        public Vector2 MousePosition =>
            Pointer.current?.position.ReadValue() ?? Vector2.zero;

        public void StartRebind(string actionName, Action<string> onComplete)
        {
            // An unknown action name does nothing, and onComplete is never called.
            var action = _playerInputActions.asset.FindAction(actionName);
            if (action == null) return;

            // A rebind still waiting is canceled, which gives its action back its state.
            _rebindOperation?.Cancel();

            // The action is disabled while rebinding so the key being captured does not also
            // trigger it, and enabled again after only if its game mode had it enabled.
            var wasEnabled = action.enabled;
            action.Disable();

            // Mouse controls cannot be bound; the operation waits for the next input that is not
            // from the mouse.
            _rebindOperation = action.PerformInteractiveRebinding()
                .WithControlsExcluding("Mouse")
                .OnComplete(operation =>
                {
                    if (wasEnabled) action.Enable();
                    operation.Dispose();

                    // Overrides are saved only on completion; a canceled rebind leaves the saved
                    // bindings untouched.
                    SaveBindings();

                    // The caller gets the display text of the new binding.
                    onComplete?.Invoke(action.GetBindingDisplayString());
                })
                .OnCancel(operation =>
                {
                    if (wasEnabled) action.Enable();
                    operation.Dispose();
                })
                .Start();
        }

        public void ResetBindings()
        {
            // Removes every override so the asset defaults apply again, then saves the now empty
            // override set.
            _playerInputActions.asset.RemoveAllBindingOverrides();
            SaveBindings();
        }

        private void SaveBindings()
        {
            var json = _playerInputActions.asset.SaveBindingOverridesAsJson();
            _saveSystem.Save(BindingsSaveKey, json);
        }

        private void LoadBindings()
        {
            // When nothing is saved, the result is an empty string, which leaves the default
            // bindings in place.
            var json = _saveSystem.Load<string>(BindingsSaveKey, string.Empty);
            if (!string.IsNullOrEmpty(json))
            {
                _playerInputActions.asset.LoadBindingOverridesFromJson(json);
            }
        }

        public void Dispose()
        {
            _playerInputActions?.Dispose();
            _rebindOperation?.Dispose();
            _disposables?.Dispose();
        }
    }
}
