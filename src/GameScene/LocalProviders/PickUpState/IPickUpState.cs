/*
 * Read and write sides of the active pickup; PickUpState implements both, and PuckUpService
 * subscribes through the provider.
 */
using GameScene.Views;
using UniRx;

namespace GameScene.LocalProviders.PickUpState
{
    public interface IPickUpStateProvider
    {
        IReadOnlyReactiveProperty<PickUpView> ActivePickUp { get; }
    }

    public interface IPickUpStateController
    {
        void SetActivePickUp(PickUpView pickUp);
    }
}
