namespace Core.Systems.SceneSystem
{
    public interface ISceneService
    {
        /// <summary>
        /// The entrance id, if any, is kept for the scene that loads.
        /// </summary>
        string EntranceId { get; }
        void LoadScene(string sceneName, string entranceId = null);
    }
}
