/*
 * Records the player's path as a trail of segments, replays earlier runs as ghosts that lay their
 * trails again over loop time, and reports when the player touches an active segment. Each frame,
 * ghost segments whose timestamp has passed are added first. A new player segment is then stored
 * once the player has moved segmentSpacing from the last point, and collisions are checked. Every
 * segment goes into both the collision list and the procedural mesh view. Timestamps come from the
 * time loop service, so ghosts replay from the start only if loop time starts over when ResetLoop
 * is called.
 */
using System.Collections.Generic;
using System.Linq;
using GameScene.LocalProviders.PlayerState;
using GameScene.TimeLoopSystem;
using GameScene.Views;
using Core.Settings;
using UniRx;
using UnityEngine;
using VContainer;
using VContainer.Unity;

namespace GameScene.TrailSystem
{
    public class TrailService : ITrailService, IInitializable, System.IDisposable, ITickable
    {
        public System.IObservable<Unit> OnPlayerCollision => _onPlayerCollision;

        private readonly IPlayerStateProvider _playerStateProvider;
        private readonly ITimeLoopService _timeLoopService;
        private readonly WorldSettingsSo _settings;
        private readonly CompositeDisposable _disposables = new();
        private readonly Subject<Unit> _onPlayerCollision = new();
        
        private readonly List<GhostRun> _ghostRuns = new();
        /// <summary>
        /// Segments of the live run, which ResetLoop turns into a ghost's array; 1000 is only an
        /// initial capacity.
        /// </summary>
        private readonly List<RecordedSegment> _currentRun = new(1000);

        /// <summary>
        /// A segment in the collision list; it can hit the player only once loop time reaches
        /// activationTime.
        /// </summary>
        private struct ActiveSegment
        {
            public Vector3 start;
            public Vector3 end;
            public float activationTime;
        }
        
        /// <summary>
        /// Holds both player and ghost segments; it is cleared on every ResetLoop and refilled as
        /// time passes.
        /// </summary>
        private readonly List<ActiveSegment> _activeCollisions = new(3000);

        private PlayerView _playerView;
        private TrailProceduralView _trailView;
        /// <summary>
        /// Set through SetTrailActive; while false, nothing is recorded, replayed or checked.
        /// </summary>
        private bool _active;
        
        private Vector3 _lastPosition;
        /// <summary>
        /// Recording needs a starting point. This becomes true once a player position is taken,
        /// either when the active player changes while the trail is active or in ResetLoop.
        /// </summary>
        private bool _isFirstPointSet;
        private readonly float _sqrCollisionRadius;
        /// <summary>
        /// Lets the collision event fire once per contact instead of on every frame of it.
        /// </summary>
        private bool _isCollidingWithTrailLastFrame;

        [Inject]
        public TrailService(IPlayerStateProvider playerStateProvider, ITimeLoopService timeLoopService,
            WorldSettingsSo settings)
        {
            _playerStateProvider = playerStateProvider;
            _timeLoopService = timeLoopService;
            _settings = settings;
            
            // Player and trail touch when the horizontal gap to the segment is within half the
            // trail width plus the player radius. For example, 0.4 / 2 + 0.5 = 0.7 is stored
            // squared as 0.49, so each check needs no square root.
            float combinedCollisionRadius = (_settings.trailWidth / 2f) + _settings.playerRadius;
            _sqrCollisionRadius = combinedCollisionRadius * combinedCollisionRadius;
        }

        public void Initialize()
        {
            CreateTrailView();
            
            _playerStateProvider.ActivePlayer
                .Subscribe(player =>
                {
                    _playerView = player;
                    if (_playerView is not null && _active)
                    {
                        _lastPosition = _playerView.transform.position;
                        _isFirstPointSet = true;
                    }
                })
                .AddTo(_disposables);
        }

        public void Tick()
        {
            UpdateTrailLogic();
        }

        private void CreateTrailView()
        {
            // The view lives on a new scene object created here.
            var trailGo = new GameObject("Trail_Procedural_View");
            _trailView = trailGo.AddComponent<TrailProceduralView>();
            
            _trailView.Initialize(_settings.trailMaterial); 
        }

        public void SetTrailActive(bool active)
        {
            _active = active;
        }

        public void ResetLoop(bool saveGhost = true)
        {
            if (_currentRun.Count > 0)
            {
                // With saveGhost false, the run is dropped; otherwise it becomes a new ghost with
                // its own model, named by its index.
                if (saveGhost)
                {
                    var ghost = Object.Instantiate(_settings.ghostPrefab);
                    ghost.name = $"Ghost_{_ghostRuns.Count}";
                    
                    _ghostRuns.Add(new GhostRun
                    {
                        segments = _currentRun.ToArray(),
                        currentIndex = 0,
                        ghostModel = ghost
                    });
                }
                
                _currentRun.Clear();
            }

            // Every ghost, old and new, rewinds to its first segment and is shown again at that
            // segment's start.
            foreach (var ghost in _ghostRuns)
            {
                ghost.currentIndex = 0;
                ghost.ghostModel.SetActive(true);
                if (ghost.segments.Length > 0)
                {
                    ghost.ghostModel.transform.position = ghost.segments[0].start;
                }
            }

            // Trails are rebuilt from scratch: ghost segments reappear as loop time passes, and
            // the player's trail restarts from the current position.
            _activeCollisions.Clear();
            _trailView.ClearMesh();
            _isCollidingWithTrailLastFrame = false;

            if (_playerView is not null)
            {
                _lastPosition = _playerView.transform.position;
                _isFirstPointSet = true;
            }
        }

        private void UpdateTrailLogic()
        {
            if (!_active) return;

            // Loop time serves as the timestamp for both recording and replay.
            float currentTime = _timeLoopService.CurrentLoopTime.Value;

            for (int i = 0; i < _ghostRuns.Count; i++)
            {
                var ghost = _ghostRuns[i];

                // Adds every segment due by now, so a long frame can add several at once; the
                // ghost's list index is its trail id in the view.
                while (ghost.currentIndex < ghost.segments.Length && 
                       ghost.segments[ghost.currentIndex].timestamp <= currentTime)
                {
                    var seg = ghost.segments[ghost.currentIndex];
                    SpawnSegmentOnMap(i, seg.start, seg.end, seg.timestamp);
                    ghost.currentIndex++;
                }

                // Runs after the loop above, so the ghost moves along the first segment not yet
                // laid.
                UpdateGhostPositionAndRotation(ghost, currentTime);
            }

            if (_playerView is not null && _isFirstPointSet)
            {
                Vector3 playerPos = _playerView.transform.position;
                float currentSqrDist = (_lastPosition - playerPos).sqrMagnitude;
                // Compared squared: for example, a spacing of 0.5 needs a squared move of 0.25.
                float sqrTrailSpacing = _settings.segmentSpacing * _settings.segmentSpacing;

                if (currentSqrDist >= sqrTrailSpacing)
                {
                    _currentRun.Add(new RecordedSegment
                    {
                        start = _lastPosition,
                        end = playerPos,
                        timestamp = currentTime
                    });
                    // Id -1 marks the player's own trail, which gets the activation delay.
                    SpawnSegmentOnMap(-1, _lastPosition, playerPos, currentTime);
                    _lastPosition = playerPos;
                }
                
                // Checked every frame, even when no new segment was added.
                CheckCollisions(playerPos, currentTime);
            }
        }

        private void UpdateGhostPositionAndRotation(GhostRun ghost, float currentTime)
        {
            // A ghost that has laid all its segments stays hidden until the next ResetLoop.
            if (ghost.currentIndex >= ghost.segments.Length)
            {
                if (ghost.ghostModel.activeSelf)
                {
                    ghost.ghostModel.SetActive(false);
                }
                return;
            }

            var currentSeg = ghost.segments[ghost.currentIndex];

            // The ghost crosses this segment between the previous timestamp and this one: 2.0 to
            // 2.5 s at loop time 2.25 gives a factor of 0.5, the midpoint. The first segment
            // starts from time 0.
            float prevTimestamp = ghost.currentIndex == 0 ? 0f : ghost.segments[ghost.currentIndex - 1].timestamp;
            float lerpFactor = Mathf.InverseLerp(prevTimestamp, currentSeg.timestamp, currentTime);

            Vector3 targetPos = Vector3.Lerp(currentSeg.start, currentSeg.end, lerpFactor);
            ghost.ghostModel.transform.position = targetPos;

            Vector3 lookDir = currentSeg.end - currentSeg.start;
            // Flattened so the ghost stays upright; a vertical or zero-length segment leaves the
            // rotation unchanged, since LookRotation needs a non-zero direction.
            lookDir.y = 0; 
            if (lookDir != Vector3.zero)
            {
                ghost.ghostModel.transform.rotation = Quaternion.LookRotation(lookDir);
            }
        }

        private void SpawnSegmentOnMap(int trailId, Vector3 start, Vector3 end, float timestamp)
        {
            // The newest player segment ends at the player's position, so without a delay it would
            // collide at distance zero at once; ghost segments are live immediately.
            float delay = trailId == -1 ? _settings.activationDelay : 0f;
            
            _activeCollisions.Add(new ActiveSegment
            {
                start = start,
                end = end,
                activationTime = timestamp + delay,
            });

            _trailView.AddSegment(trailId, start, end, _settings.trailWidth, _settings.trailHeight, Color.white);
        }

        private void CheckCollisions(Vector3 playerPosition, float currentTime)
        {
            // No collisions during the first invincibleTime seconds of the loop; the last-frame
            // flag keeps its value meanwhile.
            if (_timeLoopService.CurrentLoopTime.Value < _settings.invincibleTime)
            {
                return; 
            }
            
            bool isCollidingNow = false;

            for (int i = 0; i < _activeCollisions.Count; i++)
            {
                var seg = _activeCollisions[i];
                
                // Player segments still inside their delay are skipped.
                if (currentTime < seg.activationTime) continue;

                float trailHalfHeight = _settings.trailHeight / 2f;
                float trailMinY = Mathf.Min(seg.start.y, seg.end.y) - trailHalfHeight;
                float trailMaxY = Mathf.Max(seg.start.y, seg.end.y) + trailHalfHeight;

                float playerHalfHeight = _settings.playerHeight / 2f;
                float playerMinY = playerPosition.y - playerHalfHeight;
                float playerMaxY = playerPosition.y + playerHalfHeight;

                // A segment's height band is its end heights widened by half the trail height;
                // segments whose band misses the player's band are skipped before the distance
                // test.
                if (trailMinY > playerMaxY || trailMaxY < playerMinY) continue;

                if (SqrDistancePointToSegment2D(seg.start, seg.end, playerPosition) <= _sqrCollisionRadius)
                {
                    isCollidingNow = true;
                    break;
                }
            }

            // Fires only on the frame contact begins, and again only after a frame without
            // contact.
            if (isCollidingNow)
            {
                if (!_isCollidingWithTrailLastFrame)
                {
                    _isCollidingWithTrailLastFrame = true; 
                    _onPlayerCollision.OnNext(Unit.Default);
                }
            }
            else
            {
                _isCollidingWithTrailLastFrame = false;
            }
        }

        /// <summary>
        /// Works in the XZ plane, and callers handle height. Segment (0,0)-(4,0) with point (2,3)
        /// gives t = 0.5, closest point (2,0) and a result of 9; point (6,1) clamps t to 1, giving
        /// closest point (4,0) and 5.
        /// </summary>
        private float SqrDistancePointToSegment2D(Vector3 start, Vector3 end, Vector3 p)
        {
            Vector2 start2D = new Vector2(start.x, start.z);
            Vector2 end2D = new Vector2(end.x, end.z);
            Vector2 p2D = new Vector2(p.x, p.z);

            Vector2 segDiff = end2D - start2D;
            Vector2 pDiff = p2D - start2D;
            
            float sqrLen = Vector2.Dot(segDiff, segDiff);
            
            // A zero-length segment is treated as a single point.
            if (sqrLen <= 0.0f) return (p2D - start2D).sqrMagnitude;

            float t = Mathf.Clamp01(Vector2.Dot(pDiff, segDiff) / sqrLen);
            
            Vector2 closestPoint = start2D + t * segDiff;
            return (p2D - closestPoint).sqrMagnitude;
        }
        
        
        /// <summary>
        /// Tests a point against every stored segment, including ones still waiting to activate;
        /// the height band is also widened by checkRadius.
        /// </summary>
        public bool IsPointInsideTrail(Vector3 point, float checkRadius)
        {
            if (_activeCollisions.Count == 0) return false;

            float sqrCheckRadius = checkRadius * checkRadius;

            for (int i = 0; i < _activeCollisions.Count; i++)
            {
                var seg = _activeCollisions[i];

                float trailHalfHeight = _settings.trailHeight / 2f;
                float trailMinY = Mathf.Min(seg.start.y, seg.end.y) - trailHalfHeight;
                float trailMaxY = Mathf.Max(seg.start.y, seg.end.y) + trailHalfHeight;

                if (point.y < trailMinY - checkRadius || point.y > trailMaxY + checkRadius) continue;

                if (SqrDistancePointToSegment2D(seg.start, seg.end, point) <= sqrCheckRadius)
                {
                    return true;
                }
            }

            return false;
        }
        
        public void Dispose()
        {
            _disposables.Dispose();

            // A Unity object's bool check skips models that are already destroyed.
            foreach (var ghost in _ghostRuns.Where(ghost => ghost.ghostModel))
            {
                Object.Destroy(ghost.ghostModel);
            }
        }
        
        /// <summary>
        /// A class rather than a struct, so changes to currentIndex made through list elements
        /// persist.
        /// </summary>
        private class GhostRun
        {
            public RecordedSegment[] segments; 
            public int currentIndex; 
            public GameObject ghostModel;  
        }

        /// <summary>
        /// The timestamp is the loop time when the player reached end.
        /// </summary>
        private struct RecordedSegment
        {
            public Vector3 start;
            public Vector3 end;
            public float timestamp;
        }
    }
}
