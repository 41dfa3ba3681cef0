/*
 * Picks points on the surface under a spawn collider and places the player and pickups there. Both
 * spawns go through TryGetBestSpawnPosition, which casts random rays down through the collider's
 * bounds and scores each hit by its distance from the centre and from a point to avoid. That
 * search also prefers points clear of the trail reported by the trail service. SpawnPlayer can
 * reuse the last chosen player position instead of searching again, and SpawnPickUp registers each
 * new pickup as the active one.
 */
using GameScene.LocalProviders.PickUpState;
using GameScene.LocalProviders.PlayerState;
using GameScene.TrailSystem;
using GameScene.Views;
using UnityEngine;
using VContainer;
using VContainer.Unity;

namespace GameScene.SpawnSystem
{
    public class SpawnService : ISpawnService, IInitializable, System.IDisposable
    {
        /// <summary>
        /// Decides which ring of the area earns the scoring bonus; the first is used for the
        /// player, the other two for pickups.
        /// </summary>
        private enum SpawnStrategy
        {
            PlayerNearCenter,
            PickUpTowardsEdges,
            PickUpTowardsCenter
        }

        private readonly IPlayerStateController _playerStateController;
        private readonly IPlayerStateProvider _playerStateProvider;
        private readonly IPickUpStateController _pickUpStateController;
        private readonly ITrailService _trailService;
        private readonly PlayerView _playerView;
        private readonly SpawnView _spawnView;
        private readonly PickUpView _pickUpPrefab;
        private readonly IObjectResolver _objectResolver;

        /// <summary>
        /// Last chosen player spawn point, reused when SpawnPlayer is called without generating a
        /// new one; it stays Vector3.zero until a search succeeds.
        /// </summary>
        private Vector3 _currentPlayerSpawnPos;
        /// <summary>
        /// Number of random rays tried per search; rays that hit nothing are skipped, so fewer
        /// candidates may be scored.
        /// </summary>
        private const int CandidateCount = 40;

        [Inject]
        public SpawnService(
            IPlayerStateController playerStateController,
            IPlayerStateProvider playerStateProvider,
            IPickUpStateController pickUpStateController,
            ITrailService trailService,
            PlayerView playerView,
            SpawnView spawnView,
            PickUpView pickUpPrefab,
            IObjectResolver objectResolver)
        {
            _playerStateController = playerStateController;
            _playerStateProvider = playerStateProvider;
            _pickUpStateController = pickUpStateController;
            _trailService = trailService;
            _playerView = playerView;
            _spawnView = spawnView;
            _pickUpPrefab = pickUpPrefab;
            _objectResolver = objectResolver;
        }

        public void Initialize()
        {
            _playerStateController.SetActivePlayer(_playerView);
        }

        public PickUpView SpawnPickUp()
        {
            // The pickup is kept away from the player's position; with no active player, the area
            // centre is used instead.
            Vector3 currentPlayerPos = _playerStateProvider.ActivePlayer.Value != null
                ? _playerStateProvider.ActivePlayer.Value.transform.position
                : _spawnView.collider.bounds.center;

            // Roughly even chance of biasing the pickup toward the centre or toward the edges.
            SpawnStrategy strategy = Random.value > 0.5f
                ? SpawnStrategy.PickUpTowardsCenter
                : SpawnStrategy.PickUpTowardsEdges;

            // Returns null when no ray hit anything, so callers must handle a missing pickup.
            if (!TryGetBestSpawnPosition(currentPlayerPos, strategy, out Vector3 bestPosition))
            {
                return null;
            }

            // Instantiated through the resolver so the new pickup gets its dependencies injected.
            PickUpView pickUpInstance = _objectResolver.Instantiate(_pickUpPrefab, bestPosition, Quaternion.identity);
            _pickUpStateController.SetActivePickUp(pickUpInstance);

            return pickUpInstance;
        }

        public void SpawnPlayer(bool generateNewPosition)
        {
            // With false, or after a successful search, the player goes to the stored position; on
            // a failed search it is left where it is.
            if (generateNewPosition)
            {
                Vector3 spawnAreaCenter = _spawnView.collider.bounds.center;
                // The centre is also the point to avoid, so candidates within 15% of the radius
                // from it take the -1000 penalty while the bonus rewards the inner 30%; the best
                // scores fall between those two distances.
                if (TryGetBestSpawnPosition(spawnAreaCenter, SpawnStrategy.PlayerNearCenter, out Vector3 bestPosition))
                {
                    _currentPlayerSpawnPos = bestPosition;
                }
                else
                {
                    Debug.LogWarning("Не удалось найти платформу для спавна игрока.");
                    return;
                }
            }

            TeleportPlayer(_currentPlayerSpawnPos);
        }

        private void TeleportPlayer(Vector3 position)
        {
            var characterController = _playerView.GetComponent<CharacterController>();
            // The CharacterController is switched off around the move so it does not override the
            // direct transform write, then switched back on.
            if (characterController is not null) characterController.enabled = false;

            _playerView.transform.position = position;
            // Resets the follow target's world rotation, which clears any camera pitch applied to
            // it.
            _playerView.cameraFollowTarget.rotation = Quaternion.identity;

            if (characterController is not null) characterController.enabled = true;
        }

        private bool TryGetBestSpawnPosition(Vector3 pointToAvoid, SpawnStrategy strategy, out Vector3 bestPosition)
        {
            bestPosition = Vector3.zero;

            // Without a spawn collider there is nothing to sample, so the search fails with
            // bestPosition at zero.
            if (_spawnView?.collider is null) return false;

            var bounds = _spawnView.collider.bounds;
            Vector3 center = bounds.center;
            // The horizontal radius is the length of the XZ extents: for example, extents of 30 by
            // 40 give 50, so minSafeDistance is 7.5 and maxSafeDistance is 20.
            float maxRadius = new Vector2(bounds.extents.x, bounds.extents.z).magnitude;

            float minSafeDistance = maxRadius * 0.15f;
            float maxSafeDistance = maxRadius * 0.4f;

            // Scores start at float.MinValue, so the first candidate in each group always wins its
            // comparison.
            float bestUnblockedScore = float.MinValue;
            float fallbackBestScore = float.MinValue;

            Vector3? bestUnblockedPosition = null;
            Vector3? fallbackBestPosition = null;

            for (int i = 0; i < CandidateCount; i++)
            {
                float randomX = Random.Range(bounds.min.x, bounds.max.x);
                float randomZ = Random.Range(bounds.min.z, bounds.max.z);

                Vector3 rayStart = new Vector3(randomX, bounds.max.y, randomZ);

                // Each ray starts at the top of the bounds and reaches 10 units below the bottom;
                // a miss discards the candidate.
                if (!Physics.Raycast(rayStart, Vector3.down, out RaycastHit hit, bounds.size.y + 10f)) continue;

                // Lifts the point 1.2 units above the surface that was hit.
                Vector3 spawnPoint = hit.point + (Vector3.up * 1.2f);

                float distanceToPointToAvoid = Vector3.Distance(spawnPoint, pointToAvoid);

                float distanceToCenter = Vector3.Distance(spawnPoint, center);

                // Distance from the centre as a fraction of the radius, clamped to 0..1; the
                // strategy bonuses compare against this value.
                float distanceRatio = Mathf.Clamp01(distanceToCenter / maxRadius);

                // Noise spans only 10, while bonus totals differ by at least 20, so a candidate
                // with more bonus points always beats one with fewer; noise only breaks ties.
                float randomNoise = Random.Range(0f, 10f);
                float score = randomNoise;

                // A point closer than minSafeDistance to the point to avoid takes -1000, far below
                // any bonus, so it wins only when every candidate in its group is penalised.
                if (distanceToPointToAvoid < minSafeDistance) score -= 1000f;

                switch(strategy)
                {
                    case SpawnStrategy.PlayerNearCenter:
                        if (distanceRatio < 0.3f) score += 50f;
                        break;

                    case SpawnStrategy.PickUpTowardsEdges:
                        // With a radius of 50, the edge bonus applies beyond 30 units from the
                        // centre, plus 20 more when the point is over 20 units from the player.
                        if (distanceRatio > 0.6f) score += 50f;
                        if (distanceToPointToAvoid > maxSafeDistance) score += 20f;
                        break;

                    case SpawnStrategy.PickUpTowardsCenter:
                        if (distanceRatio < 0.5f) score += 50f;
                        if (distanceToPointToAvoid > maxSafeDistance) score += 20f;
                        break;
                }

                // A candidate within 1 unit of any trail segment goes to the fallback group; a
                // fallback is used only when no candidate is clear of the trail.
                if (!_trailService.IsPointInsideTrail(spawnPoint, 1.0f))
                {
                    if (score > bestUnblockedScore)
                    {
                        bestUnblockedScore = score;
                        bestUnblockedPosition = spawnPoint;
                    }
                }
                else if (fallbackBestPosition == null || score > fallbackBestScore)
                {
                    fallbackBestScore = score;
                    fallbackBestPosition = spawnPoint;
                }
            }

            if (bestUnblockedPosition != null)
            {
                bestPosition = bestUnblockedPosition.Value;
                return true;
            }

            // Both groups are empty only when no ray hit anything.
            if (fallbackBestPosition == null) return false;

            bestPosition = fallbackBestPosition.Value;
            return true;
        }

        public void Dispose()
        {

        }
    }
}
