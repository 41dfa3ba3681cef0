using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Global.Views;
using Global.Views.Scene;
using StubHost;
using UnityEngine;
using UnityEngine.SceneManagement;
using VContainer.Unity;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class GlobalViewTests : GameTest
    {
        private static T Injected<T>(string name, Vector3 position) where T : Component
        {
            var go = new GameObject(name);
            go.transform.position = position;
            new GameObject("Scope").AddComponent<LifetimeScope>().autoInjectGameObjects.Add(go);
            return go.AddComponent<T>();
        }

        [Fact]
        public void APortalsEntranceDecidesWhereTheNextScenesPlayerStands()
        {
            var hero = Engine.Prefab("Hero");
            ScenePortalView portal = null;
            Engine.RegisterScene("Hall", () =>
            {
                portal = Injected<ScenePortalView>("Portal", Vector3.zero);
                Engine.SetField(portal, "targetSceneName", "Room");
                Engine.SetField(portal, "entranceId", "b");
            });
            Engine.RegisterScene("Room", () =>
            {
                var view = Injected<SceneView>("SceneView", Vector3.zero);
                Engine.SetField(view, "playerPrefab", hero);
                view.spawnPoints = new List<SpawnPointView>
                {
                    Injected<SpawnPointView>("A", new Vector3(1, 0, 0)),
                    Injected<SpawnPointView>("B", new Vector3(5, 0, 5))
                };
                view.spawnPoints[0].id = "a";
                view.spawnPoints[1].id = "b";
            });
            SceneManager.LoadScene("Hall");
            Frames();
            portal.Interact();
            Frames(2);

            var players = Object.FindObjectsByType<GameObject>(FindObjectsSortMode.None).Where(g => g.name == "Hero(Clone)").ToList();
            Assert.Equal("Room", SceneManager.GetActiveScene().name);
            Assert.Single(players);
            Assert.Equal(new Vector3(5, 0, 5), players[0].transform.position);
        }

        [Fact]
        public void ATrailSegmentLogsThePlayerEnteringOnlyWhileActive()
        {
            TrailSegmentView segment = null;
            CharacterController player = null;
            Engine.RegisterScene("Trail", () =>
            {
                segment = Injected<BoxCollider>("Segment", Vector3.zero).gameObject.AddComponent<TrailSegmentView>();
                player = new GameObject("Runner") { tag = "Player" }.AddComponent<CharacterController>();
                player.transform.position = new Vector3(10, 0, 0);
            });
            SceneManager.LoadScene("Trail");
            Frames();
            segment.SetColliderActive(true);
            var log = new StringWriter();
            var console = Console.Out;
            Console.SetOut(log);
            try
            {
                player.transform.position = Vector3.zero;
                Frames();
                player.transform.position = new Vector3(10, 0, 0);
                Frames();
                segment.SetSegmentActive(true);
                player.transform.position = Vector3.zero;
                Frames();
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Equal(new[] { "Runner" }, log.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
        }
    }
}
