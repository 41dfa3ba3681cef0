/*
 * Counts elapsed time for one loop against a limit, publishes elapsed and remaining time as
 * reactive values, and fires OnTimeExpired once when the limit is reached. StartLoop resets and
 * starts the count, and Tick advances it only while running.
 */
using Core.Settings;
using UniRx;
using UnityEngine;
using VContainer.Unity;

namespace GameScene.TimeLoopSystem
{
    public class TimeLoopService : ITimeLoopService, ITickable, System.IDisposable
    {
        private readonly ReactiveProperty<float> _currentLoopTime = new(0);
        private readonly ReactiveProperty<float> _timeRemaining = new(0);

        private readonly Subject<Unit> _onTimeExpired = new();

        private bool _isRunning;
        private float _timeLimit;

        public IReadOnlyReactiveProperty<float> CurrentLoopTime => _currentLoopTime;
        public IReadOnlyReactiveProperty<float> TimeRemaining => _timeRemaining;
        public System.IObservable<Unit> OnTimeExpired => _onTimeExpired;

        /// <summary>
        /// Calling this again restarts from zero with the new limit.
        /// </summary>
        public void StartLoop(float timeLimit)
        {
            _timeLimit = timeLimit;
            _currentLoopTime.Value = 0f;
            _timeRemaining.Value = timeLimit;
            _isRunning = true;
        }

        /// <summary>
        /// Pauses the count; values stay as they are until StartLoop.
        /// </summary>
        public void StopLoop()
        {
            _isRunning = false;
        }

        public void Tick()
        {
            if (!_isRunning) return;

            _currentLoopTime.Value += Time.deltaTime;
            _timeRemaining.Value = _timeLimit - _currentLoopTime.Value;

            // With a 60 s limit, the first frame that passes 60 clamps remaining time to 0, stops
            // the loop and fires once; subscribers see 0 before the event.
            if (_timeRemaining.Value <= 0f)
            {
                _isRunning = false;
                _timeRemaining.Value = 0f;
                _onTimeExpired.OnNext(Unit.Default); 
            }
        }

        public void Dispose()
        {
            _currentLoopTime.Dispose();
            _timeRemaining.Dispose();
            _onTimeExpired.Dispose();
        }
    }
}
