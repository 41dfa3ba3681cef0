/*
 * Editor asset that groups menu music, gameplay music and common gameplay clips assigned in the
 * inspector. A clip left unassigned stays null, and AudioService.Play returns null for it without
 * playing anything.
 */
using UnityEngine;

namespace Core.Settings
{
    [CreateAssetMenu(fileName = "SoundLibrary", menuName = "Settings/Sound Library")]
    public class SoundLibrarySo : ScriptableObject
    {
        [Header("Music")]
        public AudioClip mainMenuMusic1;
        public AudioClip mainMenuMusic2;
        public AudioClip gameplayMusic;

        [Header("Common Gameplay")]
        public AudioClip playerFootstep;
        public AudioClip playerFootstep2;
        public AudioClip sliderSwitch;
    }
}
