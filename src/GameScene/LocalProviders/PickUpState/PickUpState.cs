using System;
using GameScene.Views;
using UniRx;

namespace GameScene.LocalProviders.PickUpState
{
    /// <summary>
    /// Holds the one pickup that can be collected; null between a collection and the next spawn.
    /// </summary>
    public class PickUpState : IPickUpStateProvider, IPickUpStateController, IDisposable
    {
        private readonly ReactiveProperty<PickUpView> _activePickUp = new();

        public IReadOnlyReactiveProperty<PickUpView> ActivePickUp => _activePickUp;

        public void SetActivePickUp(PickUpView pickUp)
        {
            _activePickUp.Value = pickUp;
        }

        public void Dispose()
        {
            _activePickUp.Dispose();
        }
    }
}
