/*
 * Builds in code the assets and scenes the game expects. Start creates the settings assets with
 * silent clips, clones the root scope from a prefab carrying them, registers a builder for the
 * menu scene and for the world settings' scene name, loads the menu, and runs one frame. Each
 * builder creates its scene's objects, hands them to that scene's lifetime scope, and sets Menu or
 * World while clearing the other. Program uses those two properties to tell which scene is live.
 * The small helpers create named objects, box colliders and labelled text.
 */
using Core;
using Core.Settings;
using GameScene;
using GameScene.CompasSystem;
using GameScene.Views;
using MainMenuScene.MainMenu;
using StubHost;
using TMPro;
using UIScene;
using UIScene.Views;
using Unity.Cinemachine;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The host's part: what Unity would load from the project's assets and scene files, in their
    /// plainest form.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// GameService loads the same name when all loops are done, so finishing the game runs
        /// BuildMenu again.
        /// </summary>
        public const string MenuScene = "MainMenu";

        /// <summary>
        /// Set once by Start; the clone it holds persists across scene loads through
        /// RootLifetimeScope.Awake.
        /// </summary>
        public static RootLifetimeScope Root { get; private set; }
        /// <summary>
        /// At most one of Menu and World is non-null, because each builder clears the other.
        /// </summary>
        public static MainMenuLifetimeScope Menu { get; private set; }
        public static GameLifetimeScope World { get; private set; }

        /// <summary>Creates the root scope kept across scenes, registers both scenes and loads the menu.</summary>
        public static void Start()
        {
            var world = ScriptableObject.CreateInstance<WorldSettingsSo>();
            world.trailMaterial = new Material(Shader.Find("Unlit/Color"));
            world.ghostPrefab = Engine.Prefab("Ghost");
            var sounds = ScriptableObject.CreateInstance<SoundLibrarySo>();
            sounds.mainMenuMusic1 = Clip("MainMenuMusic1", 60);
            sounds.mainMenuMusic2 = Clip("MainMenuMusic2", 60);
            sounds.gameplayMusic = Clip("GameplayMusic", 60);
            sounds.playerFootstep = Clip("Footstep", 0.3f);
            sounds.playerFootstep2 = Clip("Footstep2", 0.3f);
            sounds.sliderSwitch = Clip("SliderSwitch", 0.2f);
            var player = ScriptableObject.CreateInstance<PlayerWorldSettingsSo>();
            // These starting values are what print shows as volume=0.80 sensitivity=0.60 until
            // they are changed.
            player.playerSettings = new PlayerSettingsData { masterVolume = 0.8f, mouseSensitivity = 0.6f };

            // The fields are filled on the prefab before it is instantiated, so the clone carries
            // them when its Awake builds the container.
            var rootPrefab = Engine.Prefab("RootLifetimeScope");
            var root = rootPrefab.AddComponent<RootLifetimeScope>();
            root.worldSettings = world;
            root.soundLibrary = sounds;
            root.playerWorldSettings = player;
            Root = Object.Instantiate(root);

            Engine.RegisterScene(MenuScene, BuildMenu);
            Engine.RegisterScene(world.sceneName, BuildWorld);
            // The frame that follows gives the load its turn, so the menu is in place before the
            // first script line.
            UnityEngine.SceneManagement.SceneManager.LoadScene(MenuScene);
            Engine.RunFrame();
        }

        /// <summary>A blank placeholder clip of the given length.</summary>
        private static AudioClip Clip(string name, float seconds) =>
            AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

        /// <summary>
        /// With a parent, position is local because SetParent keeps the local transform; without
        /// one it is a world position.
        /// </summary>
        private static GameObject Make(string name, Vector3 position, Transform parent = null)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = position;
            return go;
        }

        private static BoxCollider Box(GameObject go, Vector3 size)
        {
            var box = go.AddComponent<BoxCollider>();
            box.size = size;
            return box;
        }

        /// <summary>
        /// Adds a box of the given size first and returns the added component, not the collider.
        /// </summary>
        private static T WithBox<T>(GameObject go, Vector3 size) where T : Component
        {
            Box(go, size);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// The label's text is the object's own name.
        /// </summary>
        private static GameObject Text(string name, Vector3 position)
        {
            var go = Make(name, position);
            go.AddComponent<TextMeshProUGUI>().text = name;
            return go;
        }

        /// <summary>
        /// The menu room: camera at the origin looking down +z, the lever ahead, the settings sliders
        /// to its left, the right slider and start button to its right, the quit door behind. On a
        /// 1920x1080 screen the volume slider is at (679, 446), sensitivity (820, 446), the lever
        /// (960, 353), the right slider (1241, 446), the start button (1241, 727).
        /// </summary>
        private static void BuildMenu()
        {
            // The real camera is a child of the Cinemachine rig, and both sit at the origin facing
            // +z.
            var rig = Make("CM Camera", Vector3.zero);
            var cinemachine = rig.AddComponent<CinemachineCamera>();
            var camera = Make("Main Camera", Vector3.zero, rig.transform).AddComponent<Camera>();

            // The handle starts at LeverStart, local y -2, and can travel to LeverEnd, local y +2,
            // about the lever root at z=10.
            var leverRoot = Make("Lever", new Vector3(0, 0, 10));
            var start = Make("LeverStart", new Vector3(0, -2, 0), leverRoot.transform);
            var end = Make("LeverEnd", new Vector3(0, 2, 0), leverRoot.transform);
            var lever = WithBox<MainSliderView>(Make("LeverHandle", new Vector3(0, -2, 0), leverRoot.transform), Vector3.one);
            Engine.SetField(lever, "startPoint", start.transform);
            Engine.SetField(lever, "endPoint", end.transform);

            // The sliders are offset inside this group, so they sit at world (-3,-3,10) and
            // (-1.5,-3,10).
            var settings = Make("Settings", new Vector3(0, -3, 10));
            var volume = WithBox<SettingsSliderView>(Make("VolumeSlider", new Vector3(-3, 0, 0), settings.transform), Vector3.one);
            var sensitivity = WithBox<SettingsSliderView>(Make("SensitivitySlider", new Vector3(-1.5f, 0, 0), settings.transform), Vector3.one);
            var spot = Make("Spot Light", new Vector3(0, 5, 5));
            var light = spot.AddComponent<Light>();
            light.type = LightType.Spot;
            var lightView = spot.AddComponent<MainLightView>();
            lightView.spotLight = light;
            var settingsView = settings.AddComponent<MainMenuSettingsView>();
            Engine.SetField(settingsView, "volumeSlider", volume);
            Engine.SetField(settingsView, "sensitivitySlider", sensitivity);
            Engine.SetField(settingsView, "mainLightView", lightView);

            // Each hint view gets its own text object as textPrefab; all three are placed at
            // (0,4,10).
            var text1 = Make("TextView1", new Vector3(0, 4, 10)).AddComponent<TextView1>();
            Engine.SetField(text1, "textPrefab", Text("Hint: pull the lever", new Vector3(0, 4, 10)));
            var text2 = Make("TextView2", new Vector3(0, 4, 10)).AddComponent<TextView2>();
            Engine.SetField(text2, "textPrefab", Text("Hint: look around", new Vector3(0, 4, 10)));
            var text3 = Make("TextView3", new Vector3(0, 4, 10)).AddComponent<TextView3>();
            Engine.SetField(text3, "textPrefab", Text("Hint: pull it all the way", new Vector3(0, 4, 10)));

            var rightSlider = WithBox<RightSliderView>(Make("RightSlider", new Vector3(3, -3, 10)), Vector3.one);
            var startButton = WithBox<StartButton>(Make("StartButton", new Vector3(3, 2, 10)), Vector3.one);
            // The quit door is a thin 2x4x0.2 box behind the camera, reached by looking around.
            WithBox<QuitDoorView>(Make("QuitDoor", new Vector3(0, 0, -10)), new Vector3(2, 4, 0.2f));

            var scope = Make("MainMenuLifetimeScope", Vector3.zero).AddComponent<MainMenuLifetimeScope>();
            scope.startMainSliderView = lever;
            scope.mainMenuSettingsView = settingsView;
            scope.camera = camera;
            scope.cinemachineCamera = cinemachine;
            scope.textView1 = text1;
            scope.textView2 = text2;
            scope.textView3 = text3;
            // These two objects are not scope fields, so they are injected through the scope's
            // auto-inject list.
            scope.autoInjectGameObjects.Add(rightSlider.gameObject);
            scope.autoInjectGameObjects.Add(startButton.gameObject);
            Menu = scope;
            World = null;
        }

        /// <summary>
        /// The test map: three platforms, a spawn area over them, the player and pickup prefabs, the
        /// follow camera, the compass and the counters.
        /// </summary>
        private static void BuildWorld()
        {
            // Ground and platforms are 1 unit thick. The ground spans -20..20 with its top at y=0.
            // The east platform spans x 22..38 at the same height, leaving a 2-unit gap. The north
            // platform spans z 22..38 with its top at y=2.
            Box(Make("Ground", new Vector3(0, -0.5f, 0)), new Vector3(40, 1, 40));
            Box(Make("Platform East", new Vector3(30, -0.5f, 0)), new Vector3(16, 1, 16));
            Box(Make("Platform North", new Vector3(0, 1.5f, 30)), new Vector3(16, 1, 16));

            var spawnArea = Make("SpawnArea", new Vector3(0, 5, 0));
            // The trigger box is centred at y=5 with size 40x10x40, covering the ground area from
            // y 0 to 10.
            var spawnView = WithBox<SpawnView>(spawnArea, new Vector3(40, 10, 40));
            spawnView.collider = spawnArea.GetComponent<BoxCollider>();
            spawnView.collider.isTrigger = true;

            // The "Player" tag and the follow target 0.6 above the origin are set on the prefab
            // before the scope uses it.
            var player = Engine.Prefab("Player");
            player.tag = "Player";
            var controller = player.AddComponent<CharacterController>();
            var playerView = player.AddComponent<PlayerView>();
            var followTarget = new GameObject("CameraFollowTarget");
            followTarget.transform.SetParent(player.transform, false);
            followTarget.transform.localPosition = new Vector3(0, 0.6f, 0);
            playerView.controller = controller;
            playerView.cameraFollowTarget = followTarget.transform;

            var pickUp = Engine.Prefab("Pivo");
            // The pickup's collider is a trigger, so it is entered rather than blocking the
            // player.
            pickUp.AddComponent<BoxCollider>().isTrigger = true;
            var pickUpView = pickUp.AddComponent<PickUpView>();

            var compas = Make("Compass", Vector3.zero).AddComponent<CompasView>();
            compas.arrow = Make("Arrow", Vector3.zero, compas.transform).transform;

            var cameraGo = Make("Game Camera", Vector3.zero);
            var cameraView = cameraGo.AddComponent<CameraView>();
            cameraView.camera = cameraGo.AddComponent<CinemachineCamera>();
            Make("Main Camera", Vector3.zero, cameraGo.transform).AddComponent<Camera>();

            // Program's print reads the text of these two counters.
            var canvas = Make("Canvas", Vector3.zero).AddComponent<CanvasView>();
            canvas.loopsCounter = Make("LoopsCounter", Vector3.zero, canvas.transform).AddComponent<TextMeshProUGUI>();
            canvas.thingsCounter = Make("ThingsCounter", Vector3.zero, canvas.transform).AddComponent<TextMeshProUGUI>();

            var scope = Make("GameLifetimeScope", Vector3.zero).AddComponent<GameLifetimeScope>();
            scope.playerView = playerView;
            scope.compasView = compas;
            scope.spawnView = spawnView;
            scope.cameraView = cameraView;
            scope.pickUpPrefab = pickUpView;
            scope.canvasView = canvas;
            World = scope;
            Menu = null;
        }
    }
}
