using System.Collections.Generic;
using Core.Systems.SceneSystem;
using UnityEngine;
using VContainer;

namespace Global.Views.Scene
{
    /// <summary>
    /// Holds the player prefab and the spawn points for this scene, and spawns from Start.
    /// </summary>
    public class SceneView : MonoBehaviour 
    {
        [SerializeField] private GameObject playerPrefab;
    
        public List<SpawnPointView> spawnPoints;

        private ISceneService _sceneService;

        [Inject]
        public void Construct(ISceneService sceneService)
        {
            _sceneService = sceneService;
        }

        private void Start()
        {
            SpawnPlayer();
        }

        /// <summary>
        /// Currently has no body, so Start spawns nothing.
        /// </summary>
        private void SpawnPlayer()
        {
        }
    }
}
