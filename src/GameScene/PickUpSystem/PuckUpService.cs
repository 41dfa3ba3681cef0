using System;
using GameScene.LocalProviders.PickUpState;
using GameScene.Views;
using UniRx;
using VContainer;
using VContainer.Unity;
using Object = UnityEngine.Object;

namespace GameScene.PickUpSystem
{
    /// <summary>
    /// Watches only the active pickup: touching it destroys it, clears the active pickup and
    /// raises OnPickedUp. A pickup that stops being active untouched is destroyed.
    /// </summary>
    public class PuckUpService : IPuckUpService, IInitializable, IDisposable
    {
        private readonly IPickUpStateProvider _pickUpStateProvider;
        private readonly IPickUpStateController _pickUpStateController;

        private readonly CompositeDisposable _disposables = new();
        private readonly Subject<Unit> _onPickedUp = new();

        private PickUpView _currentPickUp;
        private IDisposable _pickUpSubscription;

        public IObservable<Unit> OnPickedUp => _onPickedUp;

        [Inject]
        public PuckUpService(IPickUpStateProvider pickUpStateProvider,
            IPickUpStateController pickUpStateController)
        {
            _pickUpStateProvider = pickUpStateProvider;
            _pickUpStateController = pickUpStateController;
        }

        public void Initialize()
        {
            _pickUpStateProvider.ActivePickUp
                .Subscribe(HandleActivePickUpChanged)
                .AddTo(_disposables);
        }

        private void HandleActivePickUpChanged(PickUpView pickUp)
        {
            _pickUpSubscription?.Dispose();
            _pickUpSubscription = null;

            // The previous pickup was never touched (a collected one is already cleared), so it is
            // removed from the map.
            if (_currentPickUp != null && _currentPickUp != pickUp)
            {
                Object.Destroy(_currentPickUp.gameObject);
            }

            _currentPickUp = pickUp;
            if (pickUp == null) return;

            _pickUpSubscription = pickUp.OnPlayerEntered.Subscribe(_ => Collect(pickUp));
        }

        private void Collect(PickUpView pickUp)
        {
            _pickUpSubscription?.Dispose();
            _pickUpSubscription = null;
            _currentPickUp = null;

            Object.Destroy(pickUp.gameObject);
            // Cleared before notifying, so a pickup spawned by a listener becomes the new active
            // one.
            _pickUpStateController.SetActivePickUp(null);
            _onPickedUp.OnNext(Unit.Default);
        }

        public void Dispose()
        {
            _pickUpSubscription?.Dispose();
            _disposables.Dispose();
            _onPickedUp.Dispose();
        }
    }
}
