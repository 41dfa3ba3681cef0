/*
 * Configures the game scene's VContainer scope: Configure passes the inspector-assigned views and
 * a fixed set of service and state types to project helper extensions on the builder, from which
 * the container resolves them and injects them into each other.
 */
using Core.VContainer;
using GameScene.CompasSystem;
using GameScene.GameSystem;
using GameScene.LocalProviders.CameraState;
using GameScene.LocalProviders.PickUpState;
using GameScene.LocalProviders.PlayerState;
using GameScene.PickUpSystem;
using GameScene.PlayerSystem;
using GameScene.SpawnSystem;
using GameScene.TimeLoopSystem;
using GameScene.TrailSystem;
using GameScene.Views;
using VContainer;
using VContainer.Unity;

namespace GameScene
{
    /// <summary>
    /// Configure reads the public view fields as they stand when the scope builds, so each one
    /// needs its scene object or prefab assigned in the inspector beforehand.
    /// </summary>
    public class GameLifetimeScope : LifetimeScope
    {
        public PlayerView playerView;
        public CompasView compasView;
        public SpawnView spawnView;
        public CameraView cameraView;
        public PickUpView pickUpPrefab;
        public CanvasView canvasView;
        
        protected override void Configure(IContainerBuilder builder)
        {
            
            // playerView goes through a prefab-specific helper, unlike the other views.
            builder.BindPrefab(playerView);
            builder.BindInstance(compasView);
            builder.BindInstance(pickUpPrefab);

            builder.BindComponent(spawnView);
            builder.BindComponent(cameraView);
            builder.BindComponent(canvasView);
            
            builder.Bind<PlayerMovementService>();
            builder.Bind<PlayerCameraService>();
            builder.Bind<PuckUpService>();
            builder.Bind<SpawnService>();
            builder.Bind<TrailService>();
            builder.Bind<TimeLoopService>();
            builder.Bind<CompasService>();
            builder.Bind<GameService>();
            
            builder.Bind<CameraState>();
            builder.Bind<PlayerState>();
            builder.Bind<PickUpState>();
        }
    }
}
