using System.Collections.Generic;
using System.Linq;
using Core.Providers.GameState;
using Core.Providers.PlayerSettings;
using Core.Providers.ProgressState;
using Core.Settings;
using Core.Systems.AudioSystem;
using Core.Systems.InputSystem;
using Core.Systems.SaveSystem;
using StubHost;
using UniRx;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class CoreTests : GameTest
    {
        [Fact]
        public void SavesSurviveARestartAndUnknownKeysGiveTheDefault()
        {
            Root<ISaveService>().Save("text", "{\"a\":1}");
            Root<ISaveService>().Save("data", new PlayerSettingsData { masterVolume = 0.25f });
            Restart();
            Assert.Equal("{\"a\":1}", Root<ISaveService>().Load("text", ""));
            Assert.Equal(0.25f, Root<ISaveService>().Load<PlayerSettingsData>("data", null).masterVolume);
            Assert.Equal(7, Root<ISaveService>().Load("missing", 7));
        }

        [Fact]
        public void PlayerSettingsStartFromTheAssetAndComeBackSaved()
        {
            Assert.Equal((0.8f, 0.6f), (Root<IPlayerSettingsProvider>().MasterVolume.Value, Root<IPlayerSettingsProvider>().MouseSensitivity.Value));
            Root<IPlayerSettingsController>().SetVolume(0.3f);
            Root<IPlayerSettingsController>().SetSensitivity(0.9f);
            Restart();
            Assert.Equal(0.3f, Root<IPlayerSettingsProvider>().MasterVolume.Value);
            Assert.Equal(0.9f, Root<IPlayerSettingsProvider>().MouseSensitivity.Value);
        }

        [Fact]
        public void ProgressCountersAreObservedAndReloadedOnlyOnceSaved()
        {
            var progress = Root<IProgressStateController>();
            progress.SetState("coins", 2);
            var seen = new List<int>();
            Root<IProgressStateProvider>().ObserveState("coins").Subscribe(seen.Add);
            progress.AddState("coins", 3);
            progress.SaveProgress();
            progress.AddState("coins", 10);
            Assert.Equal(new[] { 2, 5, 15 }, seen);
            Assert.Equal(0, Root<IProgressStateProvider>().GetState("unknown"));

            Restart();
            Assert.Equal(5, Root<IProgressStateProvider>().GetState("coins"));
        }

        private static int Jumps(string key)
        {
            var jumps = 0;
            using (Root<IInputService>().OnJumpStarted.Subscribe(_ => jumps++))
            {
                InputDriver.Press(key);
                InputDriver.Release(key);
            }
            return jumps;
        }

        [Fact]
        public void ARebindingIsSavedReloadedAndReset()
        {
            string shown = null;
            Root<IInputService>().StartRebind("Jump", s => shown = s);
            InputDriver.Press("<Mouse>/rightButton");
            Assert.Null(shown);
            InputDriver.Press("<Keyboard>/k");
            InputDriver.Release("<Keyboard>/k");
            Assert.Equal("K", shown);

            Restart();
            Assert.Equal((1, 0), (Jumps("<Keyboard>/k"), Jumps("<Keyboard>/space")));

            Root<IInputService>().ResetBindings();
            Restart();
            Assert.Equal((0, 1), (Jumps("<Keyboard>/k"), Jumps("<Keyboard>/space")));
        }

        [Fact]
        public void ARebindingReplacesOneStillWaitingAndLeavesItsActionAsTheGameModeHadIt()
        {
            var input = Root<IInputService>();
            input.StartRebind("Jump", null);
            input.StartRebind("Sprint", null);
            InputDriver.Press("<Keyboard>/k");
            InputDriver.Release("<Keyboard>/k");
            Assert.Equal((0, 1), (Jumps("<Keyboard>/k"), Jumps("<Keyboard>/space")));

            Root<IGameStateController>().SetMode(GameMode.Ui);
            input.StartRebind("Jump", null);
            InputDriver.Press("<Keyboard>/j");
            InputDriver.Release("<Keyboard>/j");
            Assert.Equal(0, Jumps("<Keyboard>/j"));
        }

        [Fact]
        public void GameModeDecidesWhichInputMapsAreLive()
        {
            var input = Root<IInputService>();
            var clicks = 0;
            input.OnLmbStarted.Subscribe(_ => clicks++);
            Root<IGameStateController>().SetMode(GameMode.Ui);
            InputDriver.Press("<Keyboard>/w");
            InputDriver.Press(Lmb);
            Assert.Equal(Vector2.zero, input.Move.Value);
            Assert.Equal(1, clicks);

            InputDriver.Release(Lmb);
            Root<IGameStateController>().SetMode(GameMode.Play);
            InputDriver.Press(Lmb);
            Assert.Equal(1, clicks);
            Assert.Equal(new Vector2(0, 1), input.Move.Value);
        }

        [Fact]
        public void AudioPlaysFadesStopsGrowsItsPoolAndSetsTheMixer()
        {
            var audio = Root<IAudioService>();
            var clip = AudioClip.Create("Long", 44100 * 100, 1, 44100, false);
            var options = AudioOptions.Music;
            options.fadeInDuration = 1f;
            var handle = audio.Play(clip, options);
            Frames(30);
            var source = Playing("Long");
            Assert.InRange(source.volume, 0.4f, 0.6f);
            handle.SetVolume(0.2f);
            Assert.Equal(0.2f, source.volume);

            audio.StopAll(AudioGroup.Music);
            Assert.Null(Playing("Long"));
            Assert.Null(audio.Play(null, AudioOptions.Default));

            MessageBroker.Default.Publish(new PlaySfxEvent(clip, 0.7f));
            var sfx = Playing("Long");
            Assert.Equal((0.7f, 1f), (sfx.volume, sfx.pitch));

            for (var i = 0; i < 15; i++) audio.Play(clip, AudioOptions.Default);
            Assert.NotNull(GameObject.Find("AudioChannel_15"));

            Root<IPlayerSettingsController>().SetVolume(0.5f);
            source.outputAudioMixerGroup.audioMixer.GetFloat("MasterVolume", out var db);
            Assert.InRange(db, -6.1f, -5.9f);
        }
    }
}
