using System;
using UniRx;
using UnityEngine;

namespace GameScene.Views
{
    /// <summary>
    /// The pickup prefab's component: reports the first Player-tagged collider entering its trigger
    /// and ignores every later one.
    /// </summary>
    public class PickUpView : MonoBehaviour
    {
        private readonly Subject<Unit> _onPlayerEntered = new();
        private bool _touched;

        public IObservable<Unit> OnPlayerEntered => _onPlayerEntered;

        private void OnTriggerEnter(Collider other)
        {
            if (_touched || !other.CompareTag("Player")) return;

            _touched = true;
            _onPlayerEntered.OnNext(Unit.Default);
        }

        private void OnDestroy()
        {
            _onPlayerEntered.Dispose();
        }
    }
}
