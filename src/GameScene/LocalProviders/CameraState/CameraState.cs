using System;
using GameScene.Views;
using UniRx;

namespace GameScene.LocalProviders.CameraState
{
    /// <summary>
    /// Holds the game camera; null until CameraView registers itself in its Start.
    /// </summary>
    public class CameraState : ICameraStateProvider, ICameraStateController, IDisposable
    {
        private readonly ReactiveProperty<CameraView> _activeCamera = new();

        public IReadOnlyReactiveProperty<CameraView> ActiveCamera => _activeCamera;

        public void SetActiveCamera(CameraView camera)
        {
            _activeCamera.Value = camera;
        }

        public void Dispose()
        {
            _activeCamera.Dispose();
        }
    }
}
