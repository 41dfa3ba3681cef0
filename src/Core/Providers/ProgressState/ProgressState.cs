/*
 * Keeps named integer progress counters as reactive values in a dictionary. They are loaded from
 * the save service in Initialize and written back only when SaveProgress is called. Reading an
 * unknown key gives 0 without adding it, while observing a key creates it at 0, so later sets
 * reach the subscriber.
 */
using System;
using System.Collections.Generic;
using Core.Systems.SaveSystem;
using UniRx;
using UnityEngine;
using VContainer.Unity;

namespace Core.Providers.ProgressState
{
    public class ProgressState : IProgressStateProvider, IProgressStateController, IInitializable, IDisposable
    {
        private const string ProgressSaveKey = "GameProgress_v1";
        private readonly ISaveService _saveSystem;
        
        private readonly Dictionary<string, ReactiveProperty<int>> _runtimeStates = new();

        public ProgressState(ISaveService saveSystem)
        {
            _saveSystem = saveSystem;
        }

        public void Initialize()
        {
            LoadProgress();
        }
        

        public int GetState(string key)
        {
            // A missing key reads as 0 and is not added to the dictionary.
            return _runtimeStates.TryGetValue(key, out var state) ? state.Value : 0;
        }

        public IObservable<int> ObserveState(string key)
        {
            // Creating the entry here means a later SetState updates this same property and so
            // notifies the subscriber; a ReactiveProperty also emits its current value on
            // subscribe.
            if (!_runtimeStates.ContainsKey(key))
            {
                _runtimeStates[key] = new ReactiveProperty<int>(0);
            }
            return _runtimeStates[key].AsObservable();
        }

        public void SetState(string key, int value)
        {
            if (!_runtimeStates.ContainsKey(key))
            {
                // No one can be subscribed to a key that did not exist, because ObserveState
                // creates the key first, so setting the initial value is enough.
                _runtimeStates[key] = new ReactiveProperty<int>(value);
                return;
            }
            _runtimeStates[key].Value = value;
        }

        public void AddState(string key, int amount)
        {
            // Example: for a key never set, AddState(key, 3) reads 0 and stores 3; a second call
            // reads 3 and stores 6.
            var currentValue = GetState(key);
            SetState(key, currentValue + amount);
        }
        
        public void SaveProgress()
        {
            var dataToSave = new ProgressData();
            
            // Every key is written, including keys created only by ObserveState with value 0.
            foreach (var kvp in _runtimeStates)
            {
                dataToSave.states.Add(new StateEntry { key = kvp.Key, value = kvp.Value.Value });
            }
            
            _saveSystem.Save(ProgressSaveKey, dataToSave);
        }

        private void LoadProgress()
        {
            var loadedData = _saveSystem.Load(ProgressSaveKey, new ProgressData());
            
            foreach (var entry in loadedData.states)
            {
                // If the saved list holds a key twice, the later entry replaces the earlier one.
                _runtimeStates[entry.key] = new ReactiveProperty<int>(entry.value);
            }
        }

        public void Dispose()
        {
            foreach (var prop in _runtimeStates.Values)
            {
                prop.Dispose();
            }
            // After clearing, GetState returns 0 for every key.
            _runtimeStates.Clear();
        }
    }
}
