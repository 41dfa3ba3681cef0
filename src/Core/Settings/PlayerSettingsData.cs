/*
 * Serializable player settings record, with both values defaulting to 0.5.
 */
using System;
using UnityEngine;

namespace Core.Settings
{
    [Serializable]
    public class PlayerSettingsData
    {
        /// <summary>
        /// In AudioService a master volume of 0.5 maps to about -6 dB.
        /// </summary>
        public float mouseSensitivity = 0.5f;
        public float masterVolume = 0.5f;
    }
}
