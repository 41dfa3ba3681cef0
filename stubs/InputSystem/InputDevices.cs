// Stand-in for Unity's Input System devices (not the Input System itself): Pointer, Mouse and the control state behind them.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem.Controls
{
    public sealed class Vector2Control
    {
        private readonly Func<Vector2> _read;

        internal Vector2Control(Func<Vector2> read)
        {
            _read = read;
        }

        public Vector2 ReadValue() => _read();
    }
}

namespace UnityEngine.InputSystem
{
    public class Pointer
    {
        internal Pointer()
        {
            position = new Vector2Control(() => InputControls.pointerPosition);
        }

        // The one mouse is the current pointer.
        public static Pointer current => Mouse.current;

        public Vector2Control position { get; }
    }

    public class Mouse : Pointer
    {
        internal Mouse()
        {
        }

        /// <summary>
        /// Never null here, unlike Unity, where Mouse.current is null when no mouse is present.
        /// </summary>
        public static new Mouse current { get; } = new Mouse();

        // Moves the pointer without any delta.
        public void WarpCursorPosition(Vector2 position) => InputControls.Warp(position);
    }

    // The state of every control, the live actions and the pending rebindings. Controls are named
    // by path, "<Device>/control", compared case-insensitively; keys and buttons hold 1 (pressed)
    // or 0, "<Mouse>/delta" and "<Mouse>/position" hold a Vector2.
    internal static class InputControls
    {
        internal const string DeltaPath = "<Mouse>/delta";
        internal const string PositionPath = "<Mouse>/position";

        private static readonly Dictionary<string, float> Buttons = new();
        private static readonly List<InputAction> LiveActions = new();
        private static readonly List<InputActionRebindingExtensions.RebindingOperation> Rebinds = new();

        internal static Vector2 pointerPosition = Vector2.zero;
        internal static Vector2 mouseDelta = Vector2.zero;

        internal static string Key(string path) => path?.Trim().ToLowerInvariant() ?? string.Empty;

        internal static object Read(string path)
        {
            var key = Key(path);
            if (key == Key(DeltaPath)) return mouseDelta;
            if (key == Key(PositionPath)) return pointerPosition;
            return Buttons.TryGetValue(key, out var value) ? value : 0f;
        }

        internal static void Register(InputAction action) => LiveActions.Add(action);
        internal static void Unregister(InputAction action) => LiveActions.Remove(action);

        internal static void AddRebind(InputActionRebindingExtensions.RebindingOperation operation)
        {
            if (!Rebinds.Contains(operation)) Rebinds.Add(operation);
        }

        internal static void RemoveRebind(InputActionRebindingExtensions.RebindingOperation operation) =>
            Rebinds.Remove(operation);

        internal static void SetButton(string path, bool pressed)
        {
            var key = Key(path);

            // Buttons hold only 1 or 0 here, while Unity's button controls can also carry partial
            // analog values, as on gamepad triggers.
            var value = pressed ? 1f : 0f;
            if ((Buttons.TryGetValue(key, out var old) ? old : 0f) == value) return;
            if (pressed) Buttons[key] = value;
            else Buttons.Remove(key);

            if (pressed) Actuated(path.Trim());
            UpdateActions();
        }

        internal static void SetDelta(Vector2 delta)
        {
            if (delta == mouseDelta) return;
            mouseDelta = delta;
            if (delta != Vector2.zero) Actuated(DeltaPath);
            UpdateActions();
        }

        internal static void MovePointer(Vector2 position)
        {
            var delta = position - pointerPosition;
            var moved = position != pointerPosition;
            pointerPosition = position;
            mouseDelta = delta;
            if (moved)
            {
                Actuated(DeltaPath);
                Actuated(PositionPath);
            }
            UpdateActions();
        }

        internal static void Warp(Vector2 position)
        {
            pointerPosition = position;
            UpdateActions();
        }

        internal static void EndFrame()
        {
            if (mouseDelta == Vector2.zero) return;
            mouseDelta = Vector2.zero;
            UpdateActions();
        }

        internal static void Reset()
        {
            Buttons.Clear();
            Rebinds.Clear();
            pointerPosition = Vector2.zero;
            mouseDelta = Vector2.zero;
            UpdateActions();
        }

        // A pending rebinding takes the control first, so the action it rebinds does not also fire.
        private static void Actuated(string path)
        {
            foreach (var operation in Rebinds.ToArray())
            {
                if (operation.Accepts(path)) operation.Complete(path);
            }
        }

        private static void UpdateActions()
        {
            foreach (var action in LiveActions.ToArray()) action.Update();
        }
    }
}
