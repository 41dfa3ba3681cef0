/*
 * Splits camera access: providers read the active CameraView reactively, controllers replace it;
 * CameraState implements both.
 */
using GameScene.Views;
using UniRx;

namespace GameScene.LocalProviders.CameraState
{
    public interface ICameraStateProvider
    {
        IReadOnlyReactiveProperty<CameraView> ActiveCamera { get; }
    }

    public interface ICameraStateController
    {
        void SetActiveCamera(CameraView camera);
    }
}
