/*
 * Drives the menu scene through scripted pointer input and frame waits using Run and Frames, then
 * checks the resulting scene mode, raycast target, camera yaw, object positions, music and saved
 * settings. Tests read the mode from the root state provider and can force it through the
 * controller, which lets one test start in any mode and check what follows from it.
 */
using Core.Providers.PlayerSettings;
using Core.Providers.SceneState;
using Core.Systems.SceneSystem;
using Example;
using StubHost;
using UIScene.RaycastSystem;
using UIScene.Views;
using UnityEngine;
using UnityEngine.SceneManagement;
using VContainer;
using Xunit;

namespace Tests
{
    public class MenuTests : GameTest
    {
        private const string Lever = "mouse 960 353";

        /// <summary>
        /// SetMode goes through the controller directly, so a test can reach a mode without
        /// performing the input that normally triggers it.
        /// </summary>
        private static SceneMode Mode => Root<ISceneStateProvider>().CurrentMode.Value;
        private static void SetMode(SceneMode mode) => Root<ISceneStateController>().SetMode(mode);
        /// <summary>
        /// DeltaAngle from 0 maps the euler yaw into -180..180, so a small left turn reads negative
        /// instead of near 360; for example 345 becomes -15.
        /// </summary>
        private static float CameraYaw => Mathf.DeltaAngle(0, Scenes.Menu.cinemachineCamera.transform.rotation.eulerAngles.y);
        private static Vector3 At(string name) => GameObject.Find(name).transform.localPosition;

        [Fact]
        public void MenuStartsInNoneWithTheFirstTrackFadingIn()
        {
            Assert.Equal(SceneMode.None, Mode);
            Frames(60);
            Assert.InRange(Playing("MainMenuMusic1").volume, 0.01f, 0.1f);
        }

        [Fact]
        public void PointerOverAnInteractableHoversItAndTheButtonHoldsIt()
        {
            var raycast = Scenes.Menu.Container.Resolve<IRaycastService>();
            Run("mouse 100 900");
            Assert.Null(raycast.CurrentTarget.Value);
            Run(Lever);
            Assert.Same(Scenes.Menu.startMainSliderView, raycast.CurrentTarget.Value);
            // The pointer leaves the lever while the button is held, yet the target stays the
            // slider, so a held press keeps the hover until release.
            Run("press " + Lmb, "mouse 100 900", "look 0 1 2");
            Assert.Same(Scenes.Menu.startMainSliderView, raycast.CurrentTarget.Value);
            Assert.True(At("LeverHandle").y > -2f);
            Run("release " + Lmb);
            Assert.Null(raycast.CurrentTarget.Value);
        }

        [Fact]
        public void TheLeverGivesFirstAtHalfLocksThenLoadsTheWorldAtTheEnd()
        {
            // Dragging far enough reaches First. The second drag leaves the handle exactly where
            // it was, which shows it is locked until the mode is forced to Second.
            Run(Lever, "press " + Lmb, "look 0 1 4", "wait 30");
            Assert.Equal(SceneMode.First, Mode);
            var lockedAt = At("LeverHandle");
            Run("look 0 1 10", "wait 30");
            Assert.Equal(lockedAt, At("LeverHandle"));

            SetMode(SceneMode.Second);
            Run("look 0 1 10", "wait 40");
            Assert.Equal("TestMap", SceneManager.GetActiveScene().name);
            Assert.Equal(SceneMode.Third, Mode);
        }

        [Fact]
        public void TheCameraTiltsWithThePointerAndTurnsAtTheEdgeOutsideNone()
        {
            // In None the yaw settles in a small range near the centre and a larger one at the
            // edge, and the mode does not change.
            Run("mouse 1440 540", "wait 120");
            Assert.InRange(CameraYaw, 3.7f, 3.8f);
            Run("mouse 1910 540", "wait 120");
            Assert.InRange(CameraYaw, 14f, 16f);
            Assert.Equal(SceneMode.None, Mode);

            SetMode(SceneMode.First);
            // In First, holding the pointer at the edge for 300 frames turns the camera to about
            // 165 degrees and sets Second. The magnitude is checked, so either turn direction
            // passes.
            Run("mouse 960 540", "mouse 1910 540", "wait 300");
            Assert.Equal(SceneMode.Second, Mode);
            Assert.InRange(Mathf.Abs(CameraYaw), 164f, 166f);

            // Repeating the same input from First does not give Second again; the yaw ends in the
            // edge-tilt range.
            SetMode(SceneMode.First);
            Run("mouse 960 540", "mouse 1910 540", "wait 300");
            Assert.Equal(SceneMode.First, Mode);
            Assert.InRange(CameraYaw, 14f, 16f);
        }

        [Fact]
        public void HintsAndLightFollowTheMode()
        {
            var hint1 = GameObject.Find("Hint: pull the lever");
            var hint2 = GameObject.Find("Hint: look around");
            var hint3 = GameObject.Find("Hint: pull it all the way");
            // The first Light returned is the one whose spot angle is checked throughout.
            var light = Object.FindObjectsByType<Light>(FindObjectsSortMode.None)[0];
            Frames();
            Assert.Equal((true, false, false, 30f), (hint1.activeSelf, hint2.activeSelf, hint3.activeSelf, light.spotAngle));
            SetMode(SceneMode.First);
            Assert.Equal((false, true, false, 170f), (hint1.activeSelf, hint2.activeSelf, hint3.activeSelf, light.spotAngle));
            SetMode(SceneMode.Second);
            Assert.Equal((false, false, true), (hint1.activeSelf, hint2.activeSelf, hint3.activeSelf));
            SetMode(SceneMode.None);
            // Going back to None does not restore the 30 degree spot angle.
            Assert.Equal((false, 170f), (hint1.activeSelf, light.spotAngle));

            // Reloading the menu while in Third builds a new light, which starts at 170 rather
            // than 30.
            SetMode(SceneMode.Third);
            Root<ISceneService>().LoadScene(Scenes.MenuScene);
            Frames(2);
            Assert.Equal(170f, Object.FindObjectsByType<Light>(FindObjectsSortMode.None)[0].spotAngle);
        }

        [Fact]
        public void MusicFollowsTheModeAndAReturnFromTheWorldGivesSecond()
        {
            Frames(60);
            var first = Playing("MainMenuMusic1");
            SetMode(SceneMode.First);
            Frames(60);
            Assert.Equal(0f, first.volume);
            Assert.Equal(1f, Playing("MainMenuMusic2").volume);
            SetMode(SceneMode.Third);
            // Once in Third, Playing no longer finds the second track.
            Assert.Null(Playing("MainMenuMusic2"));

            // Entering the world and then reloading the menu puts the scene in Second with the
            // second track playing.
            Run("click StartButton");
            Root<ISceneService>().LoadScene(Scenes.MenuScene);
            Frames(60);
            Assert.Equal(SceneMode.Second, Mode);
            Assert.NotNull(Playing("MainMenuMusic2"));
        }

        [Fact]
        public void SettingsSlidersSaveVolumeAndSensitivityAndSetTheMixer()
        {
            Run("mouse 679 559", "press " + Lmb, "look 0 -3 8", "release " + Lmb);
            Run("mouse 820 484", "press " + Lmb, "look 0 3 8", "release " + Lmb);
            Frames();
            // The mixer value is read before Restart. The final assert expects decibels equal to
            // 20·log10(volume); for example 0.48 gives about -6.4.
            Playing("MainMenuMusic1").outputAudioMixerGroup.audioMixer.GetFloat("MasterVolume", out var db);

            // Settings are read only after the restart, so the asserted values must have been
            // persisted.
            Restart();
            var volume = Root<IPlayerSettingsProvider>().MasterVolume.Value;
            Assert.InRange(volume, 0.47f, 0.49f);
            Assert.InRange(Root<IPlayerSettingsProvider>().MouseSensitivity.Value, 0.91f, 0.93f);
            Assert.Equal(Mathf.Log10(volume) * 20f, db, 3);
        }

        [Fact]
        public void TheRightSliderMovesWhileDragged()
        {
            Frames();
            var start = At("RightSlider").y;
            Run("mouse 1241 446", "press " + Lmb, "look 0 3 10", "release " + Lmb, "wait 60");
            Assert.InRange(At("RightSlider").y - start, 0.39f, 0.41f);
        }

        [Fact]
        public void TheQuitDoorBehindTheCameraQuits()
        {
            SetMode(SceneMode.First);
            // After the edge turn, the pointer returns to the centre and the press lands on
            // whatever the camera now faces, which must request quit.
            Run("mouse 960 540", "mouse 1910 540", "wait 300", "mouse 960 540", "wait 120", "press " + Lmb);
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void TheStartButtonLoadsTheWorld()
        {
            Run("click StartButton");
            // The assertion follows the click directly, so the world load has completed by the
            // time Run returns.
            Assert.Equal("TestMap", SceneManager.GetActiveScene().name);
        }
    }
}
