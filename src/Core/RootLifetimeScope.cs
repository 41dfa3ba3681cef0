/*
 * Holds the three settings assets as plain instances and the core services as container-made
 * singletons. The object is kept across scene loads. Example's Scenes fills the three fields
 * before instantiating it.
 */
using Core.Providers.GameState;
using Core.Providers.PlayerSettings;
using Core.Providers.ProgressState;
using Core.Providers.SceneState;
using Core.Settings;
using Core.Systems.AudioSystem;
using Core.Systems.InputSystem;
using Core.Systems.SaveSystem;
using Core.Systems.SceneSystem;
using Core.VContainer;
using VContainer;
using VContainer.Unity;

namespace Core
{
    /// <summary>
    /// The parent of both scene scopes: the settings assets and the core services, kept across scene
    /// loads.
    /// </summary>
    public class RootLifetimeScope : LifetimeScope
    {
        public WorldSettingsSo worldSettings;
        public SoundLibrarySo soundLibrary;
        public PlayerWorldSettingsSo playerWorldSettings;

        protected override void Awake()
        {
            // Marked before base.Awake builds the container, so the scope is set to outlive the
            // menu scene before any service is made.
            DontDestroyOnLoad(gameObject);
            base.Awake();
        }

        protected override void Configure(IContainerBuilder builder)
        {
            builder.BindInstance(worldSettings);
            builder.BindInstance(soundLibrary);
            builder.BindInstance(playerWorldSettings);

            // Each Bind registers the service under its interfaces as well as its own type.
            builder.Bind<SaveService>();
            builder.Bind<SceneService>();
            builder.Bind<GameState>();
            builder.Bind<SceneState>();
            builder.Bind<PlayerSettingsService>();
            builder.Bind<ProgressState>();
            builder.Bind<InputService>();
            builder.Bind<AudioService>();
        }
    }
}
