/*
 * Contract for a timed loop: StartLoop takes the limit, loop time and remaining time are reactive
 * floats, and expiry raises an event.
 */
using System;
using UniRx;

namespace GameScene.TimeLoopSystem
{
    public interface ITimeLoopService
    {
        IReadOnlyReactiveProperty<float> CurrentLoopTime { get; }
        IReadOnlyReactiveProperty<float> TimeRemaining { get; }
        IObservable<Unit> OnTimeExpired { get; }

        void StartLoop(float timeLimit);

        void StopLoop();
    }
}
