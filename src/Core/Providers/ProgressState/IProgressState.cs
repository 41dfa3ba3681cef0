/*
 * Progress is split into a read side, which gets or observes an int by key, and a write side,
 * which sets, adds to and saves it. StateEntry pairs one key with one int value.
 */
using System;

namespace Core.Providers.ProgressState
{
    public interface IProgressStateProvider
    {
        int GetState(string key);
        IObservable<int> ObserveState(string key);
    }

    public interface IProgressStateController
    {
        void SetState(string key, int value);
        void AddState(string key, int amount);
        void SaveProgress();
    }

    [Serializable]
    public class StateEntry
    {
        public string key;
        public int value;
    }
}
