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
        /// Spawns at the point whose id is the entrance the scene was loaded with, or at the first
        /// point when none matches.
        /// </summary>
        private void SpawnPlayer()
        {
            var point = spawnPoints.Find(p => p.id == _sceneService.EntranceId) ?? spawnPoints[0];
            Instantiate(playerPrefab, point.transform.position, point.transform.rotation);
        }
    }
}
