/*
 * Holds the current GameMode as one reactive value that starts at EveryThing. SetMode logs each
 * new mode and pushes it to subscribers such as InputService, and Dispose ends the stream.
 */
using System;
using UniRx;
using UnityEngine;

namespace Core.Providers.GameState
{
    public class GameState : IGameStateController, IGameStateProvider, IDisposable
    {
        private readonly ReactiveProperty<GameMode> _currentMode = new(GameMode.EveryThing);
        
        public IReadOnlyReactiveProperty<GameMode> CurrentMode => _currentMode;

        public void SetMode(GameMode mode)
        {
            _currentMode.Value = mode;
            Debug.Log("GameMode set to: " + mode);
        }

        public void Dispose()
        {
            _currentMode.Dispose();
        }
    }
}
