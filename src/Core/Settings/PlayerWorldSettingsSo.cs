/*
 * Editor asset holding the default player settings that PlayerSettingsService passes as the
 * fallback when no saved settings exist.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Core.Settings
{
    [CreateAssetMenu(fileName = "PlayerWorldSettings", menuName = "Settings/Player World Settings")]
    public class PlayerWorldSettingsSo : ScriptableObject
    {
        public PlayerSettingsData playerSettings;
    }
}
