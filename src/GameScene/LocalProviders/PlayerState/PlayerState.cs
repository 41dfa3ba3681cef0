using System;
using GameScene.Views;
using UniRx;

namespace GameScene.LocalProviders.PlayerState
{
    /// <summary>
    /// Holds the player that services and views act on; null until SpawnService sets it.
    /// </summary>
    public class PlayerState : IPlayerStateProvider, IPlayerStateController, IDisposable
    {
        private readonly ReactiveProperty<PlayerView> _activePlayer = new();

        public IReadOnlyReactiveProperty<PlayerView> ActivePlayer => _activePlayer;

        public void SetActivePlayer(PlayerView player)
        {
            _activePlayer.Value = player;
        }

        public void Dispose()
        {
            _activePlayer.Dispose();
        }
    }
}
