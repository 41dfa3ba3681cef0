/*
 * Holds the current SceneMode as a reactive value starting at None. SetMode logs the mode and then
 * pushes it to subscribers, and Dispose ends the stream.
 */
using System;
using UniRx;
using UnityEngine;

namespace Core.Providers.SceneState
{
    public class SceneState : ISceneStateController, ISceneStateProvider, IDisposable
    {
        private readonly ReactiveProperty<SceneMode> _currentMode = new(SceneMode.None);
        
        public IReadOnlyReactiveProperty<SceneMode> CurrentMode => _currentMode;

        public void SetMode(SceneMode mode)
        {
            Debug.Log(mode);
            _currentMode.Value = mode;
        }

        public void Dispose()
        {
            _currentMode.Dispose();
        }
    }
}
