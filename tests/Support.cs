/*
 * Base for the game tests. The constructor resets the engine, points saves at a new folder under
 * the temp path, fixes the random seed and starts the scenes, and Dispose resets again and deletes
 * that folder. Helpers resolve services from the root or world container, step frames, feed
 * command lines to the program and find a playing audio source by its clip name. Because the
 * engine and scenes are reached through static members, the assembly attribute makes tests run one
 * at a time.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using StubHost;
using UnityEngine;
using VContainer;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test starts the game as the example does, with its saves in a folder of its own.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected const string Lmb = "<Mouse>/leftButton";
        /// <summary>
        /// A new GUID per instance gives each test its own save folder, so tests never read each
        /// other's saves.
        /// </summary>
        private readonly string _dataPath = Path.Combine(Path.GetTempPath(), "stub-game-tests", Guid.NewGuid().ToString("N"));

        protected GameTest()
        {
            Engine.Reset();
            Engine.DataPath = _dataPath;
            // Seeding with 1 gives every test the same random sequence.
            UnityEngine.Random.InitState(1);
            Scenes.Start();
        }

        /// <summary>Everything dropped and started again, saves kept, as a restarted program.</summary>
        protected void Restart()
        {
            // DataPath is left as it was, so saves written before the restart are read again.
            Engine.Reset();
            Scenes.Start();
        }

        protected static T Root<T>() => Scenes.Root.Container.Resolve<T>();
        protected static T World<T>() => Scenes.World.Container.Resolve<T>();

        protected static void Frames(int count = 1)
        {
            for (var i = 0; i < count; i++) Engine.RunFrame();
        }

        protected static void Run(params string[] lines)
        {
            // Output is discarded; tests check results through scene state instead.
            foreach (var line in lines) Program.Run(line, TextWriter.Null);
        }

        protected static AudioSource Playing(string clip) =>
            Object.FindObjectsByType<AudioSource>(FindObjectsSortMode.None).FirstOrDefault(s => s.isPlaying && s.clip.name == clip);

        public void Dispose()
        {
            Engine.Reset();
            if (Directory.Exists(_dataPath)) Directory.Delete(_dataPath, true);
        }
    }
}
