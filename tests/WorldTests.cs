/*
 * Tests of the world scene. They drive it through command lines and direct frame steps, then read
 * the results from world services, canvas texts and scene objects. Enter sets the loop count and
 * loop length on the root settings, then clicks start and waits. Collect teleports the player onto
 * the current pickup. The tests cover movement, looking and the camera, pickups and the compass,
 * loop endings and timeouts, ghosts and their trails, and the final return to the menu.
 */
using System.Linq;
using Core.Settings;
using Example;
using GameScene.LocalProviders.PickUpState;
using GameScene.LocalProviders.PlayerState;
using GameScene.TimeLoopSystem;
using GameScene.Views;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class WorldTests : GameTest
    {
        /// <summary>
        /// These properties resolve state again on every read, so they reflect the latest frame.
        /// </summary>
        private static PlayerView Player => World<IPlayerStateProvider>().ActivePlayer.Value;
        private static PickUpView PickUp => World<IPickUpStateProvider>().ActivePickUp.Value;
        private static float Remaining => World<ITimeLoopService>().TimeRemaining.Value;
        private static string Loops => Scenes.World.canvasView.loopsCounter.text;
        private static string Pivo => Scenes.World.canvasView.thingsCounter.text;
        /// <summary>
        /// Vertex count of the procedural trail mesh, used below to count recorded segments.
        /// </summary>
        private static int TrailVertices => GameObject.Find("Trail_Procedural_View").GetComponent<MeshFilter>().sharedMesh.vertexCount;

        /// <summary>
        /// Distance on the ground plane with height ignored, e.g. (0,5,0) to (3,0,4) gives 5.
        /// </summary>
        private static float Flat(Vector3 a, Vector3 b) => Vector2.Distance(new Vector2(a.x, a.z), new Vector2(b.x, b.z));

        private static void Enter(int loopsCount = 5, float loopTime = 20f)
        {
            // Set before the click so the values are already in place when the world starts.
            Root<WorldSettingsSo>().loopsCount = loopsCount;
            Root<WorldSettingsSo>().loopTime = loopTime;
            Run("click StartButton", "wait 30");
        }

        private static void Collect(int count = 1)
        {
            for (var i = 0; i < count; i++)
            {
                // PickUp is read again on each pass because a touch moves the pickup to a new
                // spot. The two frames give the touch time to register.
                Player.transform.position = PickUp.transform.position;
                Frames(2);
            }
        }

        [Fact]
        public void TheWorldStartsWithCountersPlayerPickupTimerAndMusic()
        {
            Enter();
            Assert.Equal(("Loops: 0/5", "Pivo: 0/3"), (Loops, Pivo));
            Assert.True(Player.controller.isGrounded);
            Assert.InRange(Flat(Player.transform.position, Vector3.zero), 0f, 9f);
            Assert.Single(Object.FindObjectsByType<PickUpView>(FindObjectsSortMode.None));
            // The timer has run down a little from the 20 second loop during the 30 frame wait.
            Assert.InRange(Remaining, 19f, 19.6f);
            Assert.NotNull(Playing("GameplayMusic"));
        }

        [Fact]
        public void WalkingFollowsTheFacingAndAHeldJumpGoesHigherThanATap()
        {
            Enter();
            Run("look 9 0 5");
            Assert.InRange(Player.transform.rotation.eulerAngles.y, 89f, 91f);
            var start = Player.transform.position;
            Run("press <Keyboard>/w", "wait 30", "release <Keyboard>/w", "wait 30");
            Assert.True(Player.transform.position.x - start.x > 2f);
            Assert.InRange(Player.transform.position.z - start.z, -0.1f, 0.1f);

            // Steps 120 frames after the input and tracks the highest y. It then checks that the
            // player has landed back at the starting height to three decimals.
            float Peak(params string[] input)
            {
                var ground = Player.transform.position.y;
                var peak = ground;
                Run(input);
                for (var i = 0; i < 120; i++)
                {
                    Frames();
                    peak = Mathf.Max(peak, Player.transform.position.y);
                }
                Assert.Equal(ground, Player.transform.position.y, 3);
                return peak - ground;
            }

            // Space stays held for the whole measurement and gives about 3 units. A press and
            // release in one call gives only about 1.
            Assert.InRange(Peak("press <Keyboard>/space"), 2.8f, 3.2f);
            Run("release <Keyboard>/space");
            Assert.InRange(Peak("press <Keyboard>/space", "release <Keyboard>/space"), 0.8f, 1.3f);
        }

        [Fact]
        public void MouseDeltaTurnsTheYawAndThePitchStopsAtItsLimit()
        {
            Enter();
            // The large downward delta would overshoot, so the pitch must clamp at 89 degrees.
            Run("look -9 0 5", "look 0 -1000 5");
            Assert.InRange(Mathf.DeltaAngle(0, Player.transform.rotation.eulerAngles.y), -91f, -89f);
            Assert.Equal(89f, Player.cameraFollowTarget.localRotation.eulerAngles.x, 2);
        }

        [Fact]
        public void TheGameCameraSitsOnThePlayersFollowTarget()
        {
            Enter();
            Run("press <Keyboard>/w", "look 5 -3 20");
            var camera = Scenes.World.cameraView.transform;
            Assert.Equal(Player.cameraFollowTarget.position, camera.position);
            Assert.Equal(Player.cameraFollowTarget.rotation, camera.rotation);
        }

        [Fact]
        public void TouchingThePickupCountsItAndSpawnsTheNextElsewhere()
        {
            Enter();
            var first = PickUp.transform.position;
            Collect();
            Assert.Equal("Pivo: 1/3", Pivo);
            Assert.NotEqual(first, PickUp.transform.position);
            Assert.Single(Object.FindObjectsByType<PickUpView>(FindObjectsSortMode.None));
        }

        [Fact]
        public void TheCompassPointsAtThePickupRelativeToTheCamera()
        {
            Enter();
            Run("look 9 0 5");
            // Puts the pickup 5 units along -z while the player faces +x. In camera terms that is
            // 90 degrees to the side.
            PickUp.transform.position = Player.transform.position + new Vector3(0, 0, -5);
            Frames(2);
            Assert.Equal(90f, Scenes.World.compasView.arrow.localRotation.eulerAngles.y, 1);
        }

        [Fact]
        public void AFinishedLoopLeavesAGhostAndMovesTheSpawn()
        {
            Enter();
            var spawn = Player.transform.position;
            Collect(3);
            Assert.Equal(("Loops: 1/5", "Pivo: 0/3"), (Loops, Pivo));
            Assert.NotNull(GameObject.Find("Ghost_0"));
            Assert.True(Flat(spawn, Player.transform.position) > 0.5f);
            // A value near 20 shows the timer restarted with the new loop.
            Assert.InRange(Remaining, 19.9f, 20f);
        }

        [Fact]
        public void ATimeOutRetriesTheLoopFromTheSameSpawnWithoutAGhost()
        {
            Enter(loopTime: 2f);
            var spawn = Player.transform.position;
            Collect();
            // With a 2 second loop, the 90 waited frames run past the end of the loop. The timeout
            // returns the player to the spawn, clears both counters and leaves no ghost.
            Run("press <Keyboard>/w", "wait 30", "release <Keyboard>/w", "wait 60");
            Assert.True(Flat(spawn, Player.transform.position) < 0.01f);
            Assert.Equal(("Loops: 0/5", "Pivo: 0/3"), (Loops, Pivo));
            Assert.Null(GameObject.Find("Ghost_0"));
        }

        [Fact]
        public void TouchingASolidGhostTrailAfterTheInvincibleTimeRetries()
        {
            Enter();
            var path = Player.transform.position;
            Run("press <Keyboard>/w", "wait 20", "release <Keyboard>/w");
            // Midpoint of the walked path, where the ghost's trail lies in the next loop.
            path = (path + Player.transform.position) / 2f;
            Collect(3);
            var spawn = Player.transform.position;

            // Waits out the invincible time before the player steps onto the trail.
            Run("wait 60");
            Player.transform.position = path;
            Frames(2);
            // About a second has passed with no reset yet. After the next 30 frames the timer is
            // back near 20 and the player is at the spawn, while the loop count stays at 1.
            Assert.InRange(Remaining, 18.8f, 19.2f);
            Run("wait 30");
            Assert.InRange(Remaining, 19.9f, 20f);
            Assert.True(Flat(spawn, Player.transform.position) < 0.2f);
            Assert.Equal("Loops: 1/5", Loops);
        }

        [Fact]
        public void TheLastLoopLoadsTheMenu()
        {
            Enter(loopsCount: 1);
            Collect(3);
            Assert.Equal(Scenes.MenuScene, SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void TheRunIsRecordedInSegmentsAndAGhostLaysThemInTime()
        {
            Enter();
            var start = Player.transform.position;
            Run("press <Keyboard>/w", "wait 30", "release <Keyboard>/w", "wait 30");
            var walked = Flat(start, Player.transform.position);
            // The trail has 4 base vertices plus 4 per segment, and segments are 0.5 to 0.7 units
            // long. Walking 7 units therefore allows 9 to 14 segments.
            Assert.InRange((TrailVertices - 4) / 4, walked / 0.7f - 1, walked / 0.5f);

            Collect(3);
            var ghost = GameObject.Find("Ghost_0").transform;
            Run("wait 10");
            // The ghost starts near where the recorded run began. As it replays, it moves away
            // from that point and its trail gains vertices.
            var early = TrailVertices;
            Assert.True(Flat(ghost.position, start) < 3f);
            Run("wait 60");
            Assert.True(TrailVertices > early);
            Assert.True(Flat(ghost.position, start) > 3f);
        }
    }
}
