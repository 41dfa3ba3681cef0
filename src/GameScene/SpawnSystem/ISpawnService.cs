using GameScene.Views;

namespace GameScene.SpawnSystem
{
    public interface ISpawnService
    {
        /// <summary>
        /// Returns null, and leaves the active pickup unchanged, when no spawn point is found.
        /// </summary>
        PickUpView SpawnPickUp();

        void SpawnPlayer(bool generateNewPosition);
    }
}
