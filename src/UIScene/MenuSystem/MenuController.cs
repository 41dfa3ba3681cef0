/*
 * Drives the main menu music from the scene mode. Initialize subscribes HandlePhaseModeChange to
 * the mode, so the handler also runs at once for the current mode, and then steps a leftover Third
 * mode back to Second. The first track plays in None; First silences it and brings in the second
 * track; Second starts the second track only if none exists yet; Third stops it. The two handles
 * persist between calls, so each case builds on what earlier modes started.
 */
using System;
using Core.Providers.SceneState;
using Core.Settings;
using Core.Systems.AudioSystem;
using UniRx;
using UnityEngine;
using VContainer;
using VContainer.Unity;

namespace UIScene.MenuSystem
{
    public class MenuController : IInitializable, IDisposable
    {
        private readonly SoundLibrarySo _soundLibrary;
        private readonly IAudioService _audioService;
        private readonly ISceneStateProvider _sceneStateProvider;
        private readonly ISceneStateController _sceneStateController;

        private IAudioHandle _firstHandle;
        private IAudioHandle _secondHandle;
        
        private readonly CompositeDisposable _disposables = new();

        [Inject]
        public MenuController(
            SoundLibrarySo soundLibrary,
            IAudioService audioService,
            ISceneStateProvider sceneStateProvider,
            ISceneStateController sceneStateController
        )
        {
            _soundLibrary = soundLibrary;
            _audioService = audioService;
            _sceneStateProvider = sceneStateProvider;
            _sceneStateController = sceneStateController;
        }

        public void Initialize()
        {
            _sceneStateProvider.CurrentMode.Subscribe(HandlePhaseModeChange).AddTo(_disposables);

            // Runs after subscribing, so setting Second here goes through the handler and starts
            // the second track if no handle exists yet.
            if (_sceneStateProvider.CurrentMode.Value == SceneMode.Third)
            {
                _sceneStateController.SetMode(SceneMode.Second);
            }
            
            Debug.Log("MenuController initialized");
        }

        private void HandlePhaseModeChange(SceneMode newMode)
        {
            switch (newMode)
            {
                case SceneMode.None:
                    var music1Options = new AudioOptions()
                    {
                        loop = true,
                        volume = 0.2f,
                        pitch = 1f,
                        spatialBlend = 0f,
                        fadeInDuration = 4f
                    };
                    _firstHandle = _audioService.Play(_soundLibrary.mainMenuMusic1, music1Options);
                    break;
                
                case SceneMode.First:
                    // Null-conditional because First can arrive without None ever having started
                    // the first track.
                    _firstHandle?.SetVolume(0f, 0.3f);
                    
                     // Every entry into First plays a new second track and overwrites the stored
                     // handle.
                     _secondHandle = _audioService.Play(_soundLibrary.mainMenuMusic2, AudioOptions.Music);
                    // Volume is set to 0 first, so the following call toward 1 with 0.5 starts
                    // from silence.
                    _secondHandle.SetVolume(0);
                    _secondHandle.SetVolume(1,0.5f);
                    break;
                
                case SceneMode.Second:
                    // The guard stops a second track already started by First from being doubled
                    // when the mode moves on to Second.
                    if(_secondHandle == null)
                    {
                        _secondHandle  = _audioService.Play(_soundLibrary.mainMenuMusic2, AudioOptions.Music);
                        _secondHandle.SetVolume(0);
                        _secondHandle.SetVolume(1,0.5f);
                    }
                    break;
                case SceneMode.Third:
                    _secondHandle?.Stop(0f);
                    break;
                case SceneMode.Fourth:
                    break;
                default:
                    // Any mode outside the five handled cases throws from inside the subscription.
                    throw new ArgumentOutOfRangeException(nameof(newMode), newMode, null);
            }
        }

        public void Dispose()
        {
            _disposables.Dispose();
        }
    }
}
