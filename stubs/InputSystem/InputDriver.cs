// Host-facing part of the Input System stand-in (not Unity's API): the host drives controls by path.
using UnityEngine;
using UnityEngine.InputSystem;

namespace StubHost
{
    // Changes reach the enabled actions at once.
    public static class InputDriver
    {
        // "<Keyboard>/space", "<Mouse>/leftButton", ...; case-insensitive.
        public static void Press(string path) => InputControls.SetButton(path, true);

        public static void Release(string path) => InputControls.SetButton(path, false);

        // The mouse delta for the current frame; the pointer position stays.
        public static void SetMouseDelta(Vector2 delta) => InputControls.SetDelta(delta);

        // Sets the pointer position, and the delta to new minus old position.
        public static void MovePointer(Vector2 position) => InputControls.MovePointer(position);

        // The frame runner calls this after each frame: the mouse delta returns to zero.
        internal static void EndFrame() => InputControls.EndFrame();

        // All controls back to default (which cancels actions in progress), pointer at zero,
        // pending rebindings dropped.
        public static void Reset() => InputControls.Reset();
    }
}
