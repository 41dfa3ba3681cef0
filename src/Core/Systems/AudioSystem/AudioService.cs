/*
 * Plays clips through a pool of AudioSource channels parented under one persistent root object,
 * routing each clip to an AudioMixer group chosen by AudioGroup. Initialize loads the mixer from
 * Resources, resolves the groups, creates 15 channels, ties the mixer's MasterVolume parameter to
 * the player setting, and turns PlaySfxEvent messages from MessageBroker into Play calls. Play
 * takes the first channel that is not playing, or adds a new one, configures it and returns it as
 * the caller's handle. Fades run per channel on an update stream driven by unscaled time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Providers.PlayerSettings;
using UniRx;
using UnityEngine;
using UnityEngine.Audio;
using VContainer.Unity;
using Object = UnityEngine.Object;

namespace Core.Systems.AudioSystem
{
    public class AudioService : IAudioService, IInitializable, IDisposable
    {
        private readonly IPlayerSettingsProvider _settings;

        private AudioMixer _mixer;
        private GameObject _audioRoot;
        /// <summary>
        /// Holds the volume and message subscriptions so that Dispose can end them together.
        /// </summary>
        private readonly CompositeDisposable _disposables = new();
        
        private readonly Dictionary<AudioGroup, AudioMixerGroup> _mixerGroups = new();
        /// <summary>
        /// The pool only grows: channels are added when none is free and never removed.
        /// </summary>
        private readonly List<AudioChannel> _pool = new();
        
        public AudioService(IPlayerSettingsProvider settings)
        {
            _settings = settings;
        }

        public void Initialize()
        {
            _mixer = Resources.Load<AudioMixer>("AudioSettings/GameAudioMixer");

            // Without the mixer, no groups, root or channels are set up and the method stops here.
            if (!_mixer)
            {
                Debug.LogError("AudioService: Не найден GameAudioMixer!");
                return;
            }

            // Each group takes the first mixer group matching its name, or else the first group
            // matching "Master".
            _mixerGroups[AudioGroup.Sfx] = 
                _mixer.FindMatchingGroups("SFX").FirstOrDefault()
                ?? _mixer.FindMatchingGroups("Master")[0];
            
            _mixerGroups[AudioGroup.Music] = 
                _mixer.FindMatchingGroups("Music").FirstOrDefault()
                ?? _mixer.FindMatchingGroups("Master")[0];
            
            _mixerGroups[AudioGroup.UI] = 
                _mixer.FindMatchingGroups("UI").FirstOrDefault()
                ?? _mixer.FindMatchingGroups("Master")[0];

            _audioRoot = new GameObject("[AudioService_Root]");
            // Keeps the root and its channels alive across scene loads.
            Object.DontDestroyOnLoad(_audioRoot);
            
            // 15 channels are made up front; more are added only when all of them are busy.
            for (int i = 0; i < 15; i++)
            {
                CreateNewChannel();
            }


            // The volume subscription starts one frame after Initialize. Subscribing to a
            // ReactiveProperty sends its current value, so the saved volume is applied then and
            // again on every later change.
            Observable
                .NextFrame()
                .Subscribe(_ =>
                {
                    _settings.MasterVolume
                        .Subscribe(vol => SetMixerVolume("MasterVolume", vol))
                        .AddTo(_disposables);
                })
                .AddTo(_disposables);
            

            MessageBroker.Default
                .Receive<PlaySfxEvent>()
                .Subscribe(evt =>
                {
                    // Options built here play at normal pitch with loop off; spatial blend is full
                    // 3D only when a position is given.
                    Play(evt.clip, new AudioOptions
                    {
                        group = AudioGroup.Sfx,
                        volume = evt.volume,
                        pitch = 1f,
                        spatialBlend = evt.position.HasValue ? 1.0f : 0.0f
                    }, evt.position);
                })
                .AddTo(_disposables);
        }

        public IAudioHandle Play(AudioClip clip, AudioOptions options, Vector3? position = null)
        {
            // A null or destroyed clip plays nothing and returns null.
            if (!clip) return null;

            var channel = GetFreeChannel();
            // The group must be Sfx, Music or UI, the only keys filled in Initialize.
            var mixerGroup = _mixerGroups[options.group];
            
            channel.ConfigureAndPlay(clip, options, mixerGroup, position);
            
            // The handle is the pooled channel itself, so once its sound ends a later Play may
            // reuse the channel for another clip, and the old handle then controls that one.
            return channel;
        }

        public void StopAll(AudioGroup group)
        {
            // The query is evaluated lazily as the loop runs, and each matching channel stops at
            // once with no fade.
            var activeChannels = _pool.Where(c => c.Group == group && c.IsPlaying);
            foreach (var channel in activeChannels)
            {
                channel.Stop(0f);
            }
        }
        
        private AudioChannel GetFreeChannel()
        {
            // A channel counts as free when its AudioSource is not playing, which includes
            // channels that finished a one-shot; looping channels stay busy until stopped.
            foreach (var channel in _pool.Where(channel => !channel.IsPlaying))
            {
                return channel;
            }
            return CreateNewChannel();
        }

        private AudioChannel CreateNewChannel()
        {
            // The number in the name is the pool size before adding, so names run 0, 1, 2 in
            // creation order.
            var go = new GameObject($"AudioChannel_{_pool.Count}");
            go.transform.SetParent(_audioRoot.transform);
            
            var source = go.AddComponent<AudioSource>();
            // Channels start silent, and sound begins only from ConfigureAndPlay.
            source.playOnAwake = false;
            
            var channel = new AudioChannel(source, go.transform);
            _pool.Add(channel);
            
            return channel;
        }

        private void SetMixerVolume(string parameterName, float volume)
        {
            Debug.Log($"[AudioService] SetMixerVolume: {parameterName} to {volume}");
            // Linear volume becomes decibels as 20·log10(v) after clamping to 0.0001–1: 1 gives 0
            // dB, 0.5 gives about -6 dB, and 0 becomes 0.0001, giving -80 dB.
            float dbVolume = Mathf.Log10(Mathf.Clamp(volume, 0.0001f, 1f)) * 20f;
            _mixer.SetFloat(parameterName, dbVolume);
        }

        public void Dispose()
        {
            // Ends the subscriptions, stops each channel's fade, then destroys the root together
            // with every channel object under it.
            _disposables.Dispose();

            foreach (var channel in _pool)
            {
                channel.Dispose();
            }
            
            if (_audioRoot) Object.Destroy(_audioRoot);
        }

        /// <summary>
        /// Pooled AudioSource wrapper that is also the IAudioHandle given to callers; at most one
        /// fade runs per channel, held in _fadeDisposable.
        /// </summary>
        private class AudioChannel : IAudioHandle, IDisposable
        {
            private AudioSource Source { get; }     
            private Transform Transform { get; }
            /// <summary>
            /// Group is set on each play and lets StopAll pick channels by group.
            /// </summary>
            public AudioGroup Group { get; set; }
            public bool IsPlaying => Source.isPlaying;

            private IDisposable _fadeDisposable;

            public AudioChannel(AudioSource source, Transform transform)
            {
                Source = source;
                Transform = transform;
            }

            public void ConfigureAndPlay(AudioClip clip, AudioOptions options, AudioMixerGroup mixerGroup, Vector3? position)
            {
                // A fade left over from the previous use is stopped so it cannot overwrite the new
                // volume.
                _fadeDisposable?.Dispose();

                Source.clip = clip;
                Source.outputAudioMixerGroup = mixerGroup;
                Source.loop = options.loop;
                Source.pitch = options.pitch;
                Source.spatialBlend = options.spatialBlend;
                Group = options.group;

                // With a position, the source sits there in world space with a 3D range of 1 to 20
                // and logarithmic rolloff; without one, it goes back to the root's origin.
                if (position.HasValue)
                {
                    Transform.position = position.Value;
                    Source.minDistance = 1f;
                    Source.maxDistance = 20f;
                    Source.rolloffMode = AudioRolloffMode.Logarithmic;
                }
                else
                {
                    Transform.localPosition = Vector3.zero;
                }

                // With a fade-in, the source starts at volume 0 and rises to the requested volume;
                // for example, volume 0.8 over 2 seconds is 0.4 after 1 second.
                if (options.fadeInDuration > 0f)
                {
                    Source.volume = 0f;
                    Source.Play();
                    DoFade(0f, options.volume, options.fadeInDuration);
                }
                else
                {
                    Source.volume = options.volume;
                    Source.Play();
                }
            }

            public void Stop(float fadeOutDuration = 0f)
            {
                // A zero or negative duration, or a channel already silent, stops at once and
                // cancels any fade.
                if (fadeOutDuration <= 0f || !IsPlaying)
                {
                    _fadeDisposable?.Dispose();
                    Source.Stop();
                    return;
                }

                // Fades from the current volume down to 0 and only then stops the source.
                DoFade(Source.volume, 0f, fadeOutDuration, onComplete: () => Source.Stop());
            }

            public void SetVolume(float targetVolume, float fadeDuration = 0f)
            {
                // An instant set cancels any running fade so the fade cannot move the volume
                // afterwards.
                if (fadeDuration <= 0f)
                {
                    _fadeDisposable?.Dispose();
                    Source.volume = targetVolume;
                }
                else
                {
                    DoFade(Source.volume, targetVolume, fadeDuration);
                }
            }


            private void DoFade(float startVolume, float endVolume, float duration, Action onComplete = null)
            {
                // Starting a fade replaces any fade already running.
                _fadeDisposable?.Dispose();
                
                var time = 0f;
                
                _fadeDisposable = Observable.EveryUpdate()
                    .Subscribe(_ =>
                    {
                        // Unscaled time keeps fades moving while Time.timeScale is 0.
                        time += Time.unscaledDeltaTime;
                        // Lerp clamps its factor to 0–1, so the volume never passes endVolume.
                        Source.volume = Mathf.Lerp(startVolume, endVolume, time / duration);
                        
                        if (!(time >= duration)) return;
                        // Snaps to the exact end value, runs the callback and then ends its own
                        // subscription.
                        Source.volume = endVolume;
                        onComplete?.Invoke();
                        _fadeDisposable?.Dispose();
                    });
            }

            public void Dispose()
            {
                // Only the fade is ended here; the AudioSource object goes with the root in
                // AudioService.Dispose.
                _fadeDisposable?.Dispose();
            }
        }
    }
}
