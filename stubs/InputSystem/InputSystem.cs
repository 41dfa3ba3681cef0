// Stand-in for Unity's Input System (not the Input System itself): only the members this project calls.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Unity's InputActionType also has PassThrough; this stub has only Value and Button.
    /// </summary>
    public enum InputActionType
    {
        Value,
        Button
    }

    // One binding row, as Unity keeps them: a plain binding, a composite's head, or a part of the
    // composite that precedes it.
    internal sealed class InputBindingEntry
    {
        public string path;
        public string overridePath;
        public string composite;
        public string part;

        public string effectivePath => overridePath ?? path;
    }

    public sealed class InputAction
    {
        public struct CallbackContext
        {
            private readonly object _value;

            internal CallbackContext(object value)
            {
                _value = value;
            }

            public TValue ReadValue<TValue>() where TValue : struct
            {
                return _value == null ? default : (TValue)_value;
            }
        }

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        internal readonly List<InputBindingEntry> bindings = new();
        internal readonly InputActionMap map;
        internal readonly InputActionType type;

        private bool _inProgress;
        // Set when a control is already actuated as the action starts listening (a held button on
        // Enable, the control that completed a rebinding): the action ignores input until its value
        // is back at default.
        private bool _holdOff;
        private bool _dead;
        private object _value;

        /// <summary>
        /// Internal here, so actions come only from AddAction, whereas Unity's InputAction has a
        /// public constructor.
        /// </summary>
        internal InputAction(InputActionMap map, string name, InputActionType type)
        {
            this.map = map;
            this.name = name;
            this.type = type;
        }

        public string name { get; }
        public bool enabled { get; private set; }

        public void Enable()
        {
            if (enabled || _dead) return;
            enabled = true;
            _inProgress = false;
            _value = ReadCurrent();
            if (IsDefault(_value))
            {
                _holdOff = false;
                return;
            }

            // Unity's initial state check on enable is for Value actions only; a held button waits
            // for its release.
            if (type == InputActionType.Button)
            {
                _holdOff = true;
                return;
            }

            Update();
        }

        public void Disable()
        {
            if (!enabled) return;
            enabled = false;
            if (_inProgress)
            {
                _inProgress = false;
                Fire(canceled, DefaultLike(_value));
            }
        }

        internal void Kill()
        {
            Disable();
            _dead = true;
        }

        internal void HoldOff() => _holdOff = true;

        // Called whenever a control or a binding changed.
        internal void Update()
        {
            if (_dead) return;
            var value = ReadCurrent();
            if (_holdOff)
            {
                if (!IsDefault(value)) return;
                _holdOff = false;
            }

            if (!enabled) return;

            if (IsDefault(value))
            {
                _value = value;
                if (_inProgress)
                {
                    _inProgress = false;
                    Fire(canceled, DefaultLike(value));
                }
                return;
            }

            if (!_inProgress)
            {
                _inProgress = true;
                _value = value;
                Fire(started, value);
                // A started handler may have disabled the action.
                if (enabled && _inProgress) Fire(performed, value);
                return;
            }

            if (!Same(value, _value))
            {
                _value = value;
                if (type != InputActionType.Button) Fire(performed, value);
            }
        }

        // With several bindings the most actuated one wins, as in Unity's conflict resolution.
        private object ReadCurrent()
        {
            object best = null;
            var bestMagnitude = -1f;
            for (var i = 0; i < bindings.Count; i++)
            {
                var binding = bindings[i];
                if (binding.part != null) continue;
                // Every composite is read as an up/down/left/right 2D vector, whatever its name,
                // whereas Unity reads each composite type by its own rules.
                var value = binding.composite != null
                    ? ReadComposite(i)
                    : InputControls.Read(binding.effectivePath);
                var magnitude = Magnitude(value);
                if (magnitude > bestMagnitude)
                {
                    best = value;
                    bestMagnitude = magnitude;
                }
            }
            return best;
        }

        // 2D vector composite in its default digital-normalized mode.
        private object ReadComposite(int head)
        {
            float up = 0, down = 0, left = 0, right = 0;
            for (var i = head + 1; i < bindings.Count && bindings[i].part != null; i++)
            {
                var amount = Magnitude(InputControls.Read(bindings[i].effectivePath));
                switch (bindings[i].part.ToLowerInvariant())
                {
                    case "up": up = Math.Max(up, amount); break;
                    case "down": down = Math.Max(down, amount); break;
                    case "left": left = Math.Max(left, amount); break;
                    case "right": right = Math.Max(right, amount); break;
                }
            }

            var vector = new Vector2(right - left, up - down);
            return vector == Vector2.zero ? Vector2.zero : vector.normalized;
        }

        private void Fire(Action<CallbackContext> handler, object value) =>
            handler?.Invoke(new CallbackContext(value));

        private static float Magnitude(object value) => value switch
        {
            Vector2 vector => vector.magnitude,
            float number => Math.Abs(number),
            _ => 0f
        };

        private static bool IsDefault(object value) => Magnitude(value) == 0f;

        private static object DefaultLike(object value) => value switch
        {
            Vector2 => Vector2.zero,
            float => 0f,
            _ => null
        };

        private static bool Same(object a, object b)
        {
            if (a is Vector2 va && b is Vector2 vb) return va == vb;
            if (a is float fa && b is float fb) return fa == fb;
            return Equals(a, b);
        }
    }

    public sealed class InputActionMap
    {
        private readonly List<InputAction> _actions = new();

        /// <summary>
        /// Internal here, so maps come only from AddActionMap, whereas Unity's InputActionMap has a
        /// public constructor.
        /// </summary>
        internal InputActionMap(string name)
        {
            this.name = name;
        }

        public string name { get; }
        public IReadOnlyList<InputAction> actions => _actions;

        public void Enable()
        {
            foreach (var action in _actions.ToArray()) action.Enable();
        }

        public void Disable()
        {
            foreach (var action in _actions.ToArray()) action.Disable();
        }

        public InputAction FindAction(string actionName) =>
            _actions.Find(a => string.Equals(a.name, actionName, StringComparison.OrdinalIgnoreCase));

        internal InputAction Add(string actionName, InputActionType type)
        {
            var action = new InputAction(this, actionName, type);
            _actions.Add(action);
            InputControls.Register(action);
            return action;
        }
    }

    public sealed class InputActionAsset
    {
        private readonly List<InputActionMap> _maps = new();

        public void Enable()
        {
            foreach (var map in _maps.ToArray()) map.Enable();
        }

        public void Disable()
        {
            foreach (var map in _maps.ToArray()) map.Disable();
        }

        // "Action" (first map that has it) or "Map/Action", case-insensitive; null when not found.
        public InputAction FindAction(string actionNameOrPath)
        {
            // Unity's FindAction also accepts an action ID in braces and takes an optional
            // throwIfNotFound flag; this stub matches names only and returns null on a miss.
            if (string.IsNullOrEmpty(actionNameOrPath)) return null;
            var slash = actionNameOrPath.IndexOf('/');
            if (slash >= 0)
            {
                var mapName = actionNameOrPath.Substring(0, slash);
                var map = _maps.Find(m => string.Equals(m.name, mapName, StringComparison.OrdinalIgnoreCase));
                return map?.FindAction(actionNameOrPath.Substring(slash + 1));
            }

            foreach (var map in _maps)
            {
                var action = map.FindAction(actionNameOrPath);
                if (action != null) return action;
            }
            return null;
        }

        // Stands in for UnityEngine.Object.Destroy(asset) (this asset is not a UnityEngine.Object
        // here): disables its actions, which then no longer receive input.
        public void Destroy()
        {
            foreach (var action in AllActions())
            {
                action.Kill();
                InputControls.Unregister(action);
            }
        }

        internal InputActionMap Add(string mapName)
        {
            var map = new InputActionMap(mapName);
            _maps.Add(map);
            return map;
        }

        internal List<InputAction> AllActions()
        {
            var all = new List<InputAction>();
            foreach (var map in _maps) all.AddRange(map.actions);
            return all;
        }

        internal void Reevaluate()
        {
            foreach (var action in AllActions()) action.Update();
        }
    }

    // Building an asset in code, as the generated PlayerInputActions does.
    public static class InputActionSetupExtensions
    {
        /// <summary>
        /// Duplicate map names are accepted here, and FindAction then finds the first one; Unity
        /// refuses a second map with a name already in the asset.
        /// </summary>
        public static InputActionMap AddActionMap(this InputActionAsset asset, string name) => asset.Add(name);

        public static InputAction AddAction(this InputActionMap map, string name,
            InputActionType type = InputActionType.Value, string binding = null)
        {
            // Duplicate action names are accepted here, whereas Unity's AddAction rejects a name
            // already used in the map.
            var action = map.Add(name, type);
            if (binding != null) action.bindings.Add(new InputBindingEntry { path = binding });
            return action;
        }

        public static CompositeSyntax AddCompositeBinding(this InputAction action, string composite)
        {
            action.bindings.Add(new InputBindingEntry { composite = composite });
            return new CompositeSyntax(action);
        }

        public struct CompositeSyntax
        {
            private readonly InputAction _action;

            internal CompositeSyntax(InputAction action)
            {
                _action = action;
            }

            public CompositeSyntax With(string name, string binding)
            {
                _action.bindings.Add(new InputBindingEntry { part = name, path = binding });
                return this;
            }
        }
    }
}
