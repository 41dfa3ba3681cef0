using System;
using Core.Systems.SceneSystem;
using UnityEngine;
using VContainer;

namespace Global.Views.Scene
{
    /// <summary>
    /// Sends the player to targetSceneName when Interact is called.
    /// </summary>
    [Serializable]
    public class ScenePortalView : MonoBehaviour
    {
        [Header("Destination")]
        [SerializeField] private string targetSceneName;
        /// <summary>
        /// Passed on with the destination, so the loaded scene spawns the player at this entrance.
        /// </summary>
        [SerializeField] private string entranceId;

        private ISceneService _sceneLoader;

        [Inject]
        public void Construct(ISceneService sceneLoader)
        {
            _sceneLoader = sceneLoader;
        }

        public void Interact()
        {
            _sceneLoader.LoadScene(targetSceneName, entranceId);
        }
    }
}
