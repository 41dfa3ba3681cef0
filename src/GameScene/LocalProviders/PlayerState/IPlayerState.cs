/*
 * Read and write sides of the active player; PlayerState implements both, and
 * PlayerMovementService reads the provider.
 */
using GameScene.Views;
using UniRx;

namespace GameScene.LocalProviders.PlayerState
{
    public interface IPlayerStateProvider
    {
        IReadOnlyReactiveProperty<PlayerView> ActivePlayer { get; }
    }

    public interface IPlayerStateController
    {
        void SetActivePlayer(PlayerView player);
    }
}
