using System;
using Core.Settings;
using Core.Systems.AudioSystem;
using Core.Systems.SceneSystem;
using GameScene.PickUpSystem;
using GameScene.SpawnSystem;
using GameScene.TimeLoopSystem;
using GameScene.TrailSystem;
using GameScene.Views;
using UniRx;
using VContainer;
using VContainer.Unity;

namespace GameScene.GameSystem
{
    /// <summary>
    /// Runs the loops: collecting pickUpsForLoop pickups finishes a loop, running out of time or
    /// touching a trail retries it, and loopsCount finished loops return to the menu.
    /// </summary>
    public class GameService : IPostInitializable, IDisposable
    {
        private const string MenuSceneName = "MainMenu";

        private readonly ISpawnService _spawnService;
        private readonly ITrailService _trailService;
        private readonly ITimeLoopService _timeLoopService;
        private readonly IPuckUpService _puckUpService;
        private readonly IAudioService _audioService;
        private readonly ISceneService _sceneService;
        private readonly CanvasView _canvasView;
        private readonly WorldSettingsSo _settings;
        private readonly SoundLibrarySo _soundLibrary;

        private readonly CompositeDisposable _disposables = new();

        private IAudioHandle _musicHandle;
        private int _loops;
        private int _pickUps;

        [Inject]
        public GameService(
            ISpawnService spawnService,
            ITrailService trailService,
            ITimeLoopService timeLoopService,
            IPuckUpService puckUpService,
            IAudioService audioService,
            ISceneService sceneService,
            CanvasView canvasView,
            WorldSettingsSo settings,
            SoundLibrarySo soundLibrary)
        {
            _spawnService = spawnService;
            _trailService = trailService;
            _timeLoopService = timeLoopService;
            _puckUpService = puckUpService;
            _audioService = audioService;
            _sceneService = sceneService;
            _canvasView = canvasView;
            _settings = settings;
            _soundLibrary = soundLibrary;
        }

        /// <summary>
        /// Runs after every Initialize, so SpawnService has already set the active player.
        /// </summary>
        public void PostInitialize()
        {
            _canvasView.SetLoopsCounter(_loops, _settings.loopsCount);
            _canvasView.SetThingsCounter(_pickUps, _settings.pickUpsForLoop);

            _musicHandle = _audioService.Play(_soundLibrary.gameplayMusic, AudioOptions.Music);

            _puckUpService.OnPickedUp.Subscribe(_ => HandlePickedUp()).AddTo(_disposables);
            _timeLoopService.OnTimeExpired.Subscribe(_ => RetryLoop()).AddTo(_disposables);
            _trailService.OnPlayerCollision.Subscribe(_ => RetryLoop()).AddTo(_disposables);

            BeginLoop(true, false);
        }

        /// <summary>
        /// The player is moved before ResetLoop, so the new run's trail starts at the spawn point
        /// rather than joining the old position to it.
        /// </summary>
        private void BeginLoop(bool newSpawnPoint, bool saveGhost)
        {
            _spawnService.SpawnPlayer(newSpawnPoint);
            _trailService.ResetLoop(saveGhost);
            _trailService.SetTrailActive(true);

            _pickUps = 0;
            _canvasView.SetThingsCounter(_pickUps, _settings.pickUpsForLoop);

            _timeLoopService.StartLoop(_settings.loopTime);
            // A pickup left from a failed attempt is replaced, and PuckUpService destroys it.
            _spawnService.SpawnPickUp();
        }

        /// <summary>
        /// A failed attempt drops its run and starts again from the same spawn point.
        /// </summary>
        private void RetryLoop()
        {
            BeginLoop(false, false);
        }

        private void HandlePickedUp()
        {
            _pickUps++;
            _canvasView.SetThingsCounter(_pickUps, _settings.pickUpsForLoop);

            if (_pickUps < _settings.pickUpsForLoop)
            {
                _spawnService.SpawnPickUp();
                return;
            }

            _loops++;
            _canvasView.SetLoopsCounter(_loops, _settings.loopsCount);

            if (_loops < _settings.loopsCount)
            {
                BeginLoop(true, true);
                return;
            }

            _timeLoopService.StopLoop();
            _trailService.SetTrailActive(false);
            _sceneService.LoadScene(MenuSceneName);
        }

        public void Dispose()
        {
            _disposables.Dispose();
            // Play returns null for a missing clip.
            _musicHandle?.Stop();
        }
    }
}
