/*
 * Per-play settings for AudioService: mixer group, loop, volume, pitch, 3D blend and fade-in
 * length.
 */
using UnityEngine.Audio;

namespace Core.Systems.AudioSystem
{
    /// <summary>
    /// As a struct, a plain new AudioOptions() leaves volume and pitch at 0, so Default or Music is
    /// the usual starting point.
    /// </summary>
    public struct AudioOptions
    {
        public AudioGroup group;
        public bool loop;
        public float volume;
        public float pitch;
        public float spatialBlend;
        public float fadeInDuration;

        /// <summary>
        /// Default is a one-shot 2D SFX at full volume and normal pitch with no fade.
        /// </summary>
        public static AudioOptions Default => new()
        {
            group = AudioGroup.Sfx, loop = false, volume = 1f, pitch = 1f, spatialBlend = 0f, fadeInDuration = 0f
        };

        /// <summary>
        /// Music has the same values but uses the Music group with looping on.
        /// </summary>
        public static AudioOptions Music => new()
        {
            group = AudioGroup.Music, loop = true, volume = 1f, pitch = 1f, spatialBlend = 0f, fadeInDuration = 0f
        };
    }
}
