using System;
using UniRx;

namespace GameScene.PickUpSystem
{
    public interface IPuckUpService
    {
        /// <summary>
        /// Fires after the touched pickup is destroyed and the active pickup is cleared.
        /// </summary>
        IObservable<Unit> OnPickedUp { get; }
    }
}
