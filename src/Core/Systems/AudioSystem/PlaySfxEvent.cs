/*
 * Message published on MessageBroker.Default that AudioService turns into an SFX play: 3D at the
 * position if one is given, otherwise 2D.
 */
using UnityEngine;

namespace Core.Systems.AudioSystem
{
    public struct PlaySfxEvent
    {
        public AudioClip clip;
        public Vector3? position; 
        public float volume;

        /// <summary>
        /// Volume defaults to 1, and a null position keeps the sound 2D.
        /// </summary>
        public PlaySfxEvent(AudioClip clip, float volume = 1f, Vector3? position = null)
        {
            this.clip = clip;
            this.volume = volume;
            this.position = position;
        }
    }
}
