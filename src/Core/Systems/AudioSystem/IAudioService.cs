/*
 * A clip plays in one of three groups with options and an optional position, and the returned
 * handle stops it or fades its volume. StopAll silences a whole group at once.
 */
using UnityEngine;

namespace Core.Systems.AudioSystem
{
    public enum AudioGroup
    {
        Sfx,
        Music,
        UI
    }

    public interface IAudioService
    {
        /// <summary>
        /// Returns null for a null clip.
        /// </summary>
        IAudioHandle Play(AudioClip clip, AudioOptions options, Vector3? position = null);
        void StopAll(AudioGroup group);
    }

    public interface IAudioHandle
    {
        void Stop(float fadeOutDuration = 0f);
        void SetVolume(float targetVolume, float fadeDuration = 0f);
    }
}
