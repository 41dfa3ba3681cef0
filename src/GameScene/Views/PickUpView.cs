using System;
using UniRx;
using UnityEngine;

namespace GameScene.Views
{
    /// <summary>
    /// The pickup prefab's component: reports a Player-tagged collider entering its trigger.
    /// </summary>
    public class PickUpView : MonoBehaviour
    {
        private readonly Subject<Unit> _onPlayerEntered = new();

        public IObservable<Unit> OnPlayerEntered => _onPlayerEntered;

        private void OnTriggerEnter(Collider other)
        {
            if (!other.CompareTag("Player")) return;

            _onPlayerEntered.OnNext(Unit.Default);
        }

        private void OnDestroy()
        {
            _onPlayerEntered.Dispose();
        }
    }
}
