/*
 * Runs the game from a text script: Scenes.Start builds and loads the menu, then each line from
 * the file named by the first argument, or from standard input, goes through Run. Run splits a
 * line on spaces and acts on its first word. Input commands go through InputDriver and then step
 * the engine one frame so the game reacts to them. "wait" only steps frames, "seed" sets Unity's
 * random state, and "print" writes the one-line snapshot built by Describe. Reading stops at the
 * end of input or once Engine.QuitRequested is set.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Core.Providers.GameState;
using Core.Providers.PlayerSettings;
using Core.Providers.SceneState;
using GameScene.LocalProviders.PickUpState;
using GameScene.LocalProviders.PlayerState;
using GameScene.TimeLoopSystem;
using StubHost;
using UnityEngine;
using UnityEngine.SceneManagement;
using VContainer;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// Starts the game as the engine would and plays it from a script of commands, one a line, from a
    /// file named on the command line or from standard input.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            using var input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            Scenes.Start();
            string line;
            // QuitRequested is checked before each read, so a quit raised mid-script stops the
            // remaining lines from running.
            while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
            {
                Run(line, Console.Out);
            }
        }

        public static void Run(string line, TextWriter output)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines whose first word begins with # are skipped, so a script can
            // carry comments.
            if (words.Length == 0 || words[0].StartsWith("#")) return;
            // Parses word i with the invariant culture, so "0.5" reads the same under any locale.
            // A missing word gives the fallback: "mouse 100" moves to (100, 0). A word that is not
            // a number throws FormatException, which nothing here catches.
            float Number(int i, float fallback = 0) =>
                words.Length > i ? float.Parse(words[i], CultureInfo.InvariantCulture) : fallback;

            switch (words[0])
            {
                case "wait":
                    // The cast truncates, so "wait 2.9" runs 2 frames, and a bare "wait" runs 1.
                    Frames((int)Number(1, 1));
                    break;
                case "mouse":
                    InputDriver.MovePointer(new Vector2(Number(1), Number(2)));
                    Frames(1);
                    break;
                case "look":
                    // "look dx dy n" sets the mouse delta to (dx, dy) before each of n frames,
                    // with n defaulting to 1. "look 5 0 3" gives three frames of 5 units each.
                    for (var i = 0; i < (int)Number(3, 1); i++)
                    {
                        InputDriver.SetMouseDelta(new Vector2(Number(1), Number(2)));
                        Frames(1);
                    }
                    break;
                case "press":
                    // Needs a second word; a bare "press" throws IndexOutOfRangeException. The
                    // same holds for release and click.
                    InputDriver.Press(words[1]);
                    Frames(1);
                    break;
                case "release":
                    InputDriver.Release(words[1]);
                    Frames(1);
                    break;
                case "click":
                    Click(words[1]);
                    Frames(1);
                    break;
                case "seed":
                    // A missing value seeds with 0.
                    UnityEngine.Random.InitState((int)Number(1));
                    break;
                case "print":
                    output.WriteLine(Describe());
                    break;
                default:
                    output.WriteLine($"unknown command: {line}");
                    break;
            }
        }

        private static void Frames(int count)
        {
            // Stops early once a quit is requested, so fewer than count frames may run.
            for (var i = 0; i < count && !Engine.QuitRequested; i++) Engine.RunFrame();
        }

        /// <summary>Calls the OnClick of the scripts on the named object, as a UI button's event would.</summary>
        private static void Click(string name)
        {
            // GameObject.Find returns null when nothing has this name, and the next line then
            // throws. Scripts with no public instance OnClick are passed over by the ?. operator,
            // and only an OnClick with no parameters can be invoked with null arguments.
            var target = GameObject.Find(name);
            foreach (var script in target.GetComponentsInChildren<MonoBehaviour>())
                script.GetType().GetMethod("OnClick", BindingFlags.Instance | BindingFlags.Public)?.Invoke(script, null);
        }

        public static string Describe()
        {
            var root = Scenes.Root.Container;
            var settings = root.Resolve<IPlayerSettingsProvider>();
            // The root scope's state is always printed, whichever scene is loaded.
            var text = $"scene={SceneManager.GetActiveScene().name} mode={root.Resolve<ISceneStateProvider>().CurrentMode.Value} " +
                       $"game={root.Resolve<IGameStateProvider>().CurrentMode.Value}";
            // Unity's bool conversion is false for a null or destroyed object, so only a live game
            // scene scope adds the world fields.
            if (Scenes.World)
            {
                var world = Scenes.World.Container;
                var player = world.Resolve<IPlayerStateProvider>().ActivePlayer.Value;
                var pickUp = world.Resolve<IPickUpStateProvider>().ActivePickUp.Value;
                // Counts every loaded GameObject whose name begins with "Ghost_".
                var ghosts = Object.FindObjectsByType<GameObject>(FindObjectsSortMode.None).Count(g => g.name.StartsWith("Ghost_"));
                // DeltaAngle(0, y) maps the arrow's 0..360 yaw into -180..180, so a yaw of 350
                // prints as -10.00.
                text += $" player={player.transform.position} yaw={F(player.transform.rotation.eulerAngles.y)} " +
                        $"\"{Scenes.World.canvasView.loopsCounter.text}\" \"{Scenes.World.canvasView.thingsCounter.text}\" " +
                        $"compass={F(Mathf.DeltaAngle(0, Scenes.World.compasView.arrow.localRotation.eulerAngles.y))} " +
                        $"pickup={(pickUp ? pickUp.transform.position.ToString() : "none")} ghosts={ghosts} " +
                        $"time={F(world.Resolve<ITimeLoopService>().TimeRemaining.Value)}";
            }
            else if (Scenes.Menu)
            {
                text += $" camera-yaw={F(Scenes.Menu.cinemachineCamera.transform.rotation.eulerAngles.y)}";
            }
            return text + $" volume={F(settings.MasterVolume.Value)} sensitivity={F(settings.MouseSensitivity.Value)}";
        }

        /// <summary>
        /// Two decimals, invariant culture: 0.8f prints "0.80", and -10f prints "-10.00".
        /// </summary>
        private static string F(float value) => value.ToString("0.00", CultureInfo.InvariantCulture);
    }
}
