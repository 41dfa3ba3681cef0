/*
 * LoadScene stores the entrance id before asking SceneManager to load, so it is set by the time
 * the new scene starts. A call without an id resets it to null.
 */
using UnityEngine.SceneManagement;

namespace Core.Systems.SceneSystem
{
    public class SceneService : ISceneService
    {
        public string EntranceId { get; private set; }

        public void LoadScene(string sceneName, string entranceId = null)
        {
            EntranceId = entranceId;
            SceneManager.LoadScene(sceneName);
        }
    }
}
