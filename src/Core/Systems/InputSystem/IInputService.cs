/*
 * Held inputs such as movement, both look deltas and sprint are reactive properties, while jump
 * and left-button edges are Unit streams. Gameplay and menu look are separate streams.
 * MousePosition is read directly, StartRebind hands its result string to onComplete, and
 * ResetBindings takes no arguments.
 */
using System;
using UniRx;
using UnityEngine;

namespace Core.Systems.InputSystem
{
    /// <summary>
    /// Input as streams; which of them fire follows the current game mode.
    /// </summary>
    public interface IInputService
    {
        IObservable<Unit> OnEsc { get; }
        IReadOnlyReactiveProperty<Vector2> Move { get; }
        IReadOnlyReactiveProperty<Vector2> GameLook { get; }
        IReadOnlyReactiveProperty<Vector2> MenuLook { get; }
        IReadOnlyReactiveProperty<bool> IsSprinting { get; }
        IObservable<Unit> OnJumpStarted { get; }
        IObservable<Unit> OnJumpEnded { get; }
        IObservable<Unit> OnLmbStarted { get; }
        IObservable<Unit> OnLmbEnded { get; }
        Vector2 MousePosition { get; }
        void StartRebind(string actionName, Action<string> onComplete);
        void ResetBindings();
    }
}
