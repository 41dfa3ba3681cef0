// Stand-in for Unity's Input System rebinding (not the Input System itself): only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine.InputSystem
{
    public static class InputActionRebindingExtensions
    {
        public static RebindingOperation PerformInteractiveRebinding(this InputAction action) =>
            new RebindingOperation(action);

        // Readable names of the effective plain (non-composite) bindings: "K", "Space", "Left
        // Shift"; several bindings are joined with " | ".
        public static string GetBindingDisplayString(this InputAction action) =>
            string.Join(" | ", action.bindings
                .Where(b => b.part == null && b.composite == null)
                .Select(b => ControlDisplayName(b.effectivePath)));

        // Only overridden bindings are listed, each by "Map/Action", its index among the action's
        // bindings, and the override path.
        public static string SaveBindingOverridesAsJson(this InputActionAsset asset)
        {
            var list = new OverrideList();
            foreach (var action in asset.AllActions())
            {
                for (var i = 0; i < action.bindings.Count; i++)
                {
                    var overridePath = action.bindings[i].overridePath;
                    if (overridePath == null) continue;
                    list.bindings.Add(new OverrideEntry
                    {
                        action = action.map.name + "/" + action.name,
                        index = i,
                        path = overridePath
                    });
                }
            }
            return JsonSerializer.Serialize(list);
        }

        // Replaces the existing overrides with those in the JSON; entries that match no binding are
        // skipped.
        public static void LoadBindingOverridesFromJson(this InputActionAsset asset, string json)
        {
            ClearOverrides(asset);
            if (!string.IsNullOrWhiteSpace(json))
            {
                var list = JsonSerializer.Deserialize<OverrideList>(json);
                foreach (var entry in list?.bindings ?? new List<OverrideEntry>())
                {
                    var action = asset.FindAction(entry.action);
                    if (action == null || entry.index < 0 || entry.index >= action.bindings.Count) continue;
                    var binding = action.bindings[entry.index];
                    if (binding.composite != null) continue;
                    binding.overridePath = entry.path;
                }
            }
            asset.Reevaluate();
        }

        public static void RemoveAllBindingOverrides(this InputActionAsset asset)
        {
            ClearOverrides(asset);
            asset.Reevaluate();
        }

        private static void ClearOverrides(InputActionAsset asset)
        {
            foreach (var action in asset.AllActions())
            {
                foreach (var binding in action.bindings) binding.overridePath = null;
            }
        }

        // "<Keyboard>/leftShift" -> "Left Shift", "<Keyboard>/k" -> "K".
        private static string ControlDisplayName(string path)
        {
            var control = path == null ? string.Empty : path.Substring(path.LastIndexOf('/') + 1);
            var text = new StringBuilder();
            for (var i = 0; i < control.Length; i++)
            {
                var c = control[i];
                var wordStart = i == 0 || (char.IsUpper(c) && char.IsLower(control[i - 1]));
                if (wordStart && i > 0) text.Append(' ');
                text.Append(wordStart ? char.ToUpperInvariant(c) : c);
            }
            return text.ToString();
        }

        internal sealed class OverrideList
        {
            public List<OverrideEntry> bindings { get; set; } = new();
        }

        internal sealed class OverrideEntry
        {
            public string action { get; set; }
            public int index { get; set; }
            public string path { get; set; }
        }

        // Completes on the next control actuated whose path contains none of the excluded words,
        // overriding the action's first non-composite binding with that control's path.
        public sealed class RebindingOperation : IDisposable
        {
            private readonly InputAction _action;
            private readonly List<string> _excluded = new();
            private Action<RebindingOperation> _onComplete;
            private Action<RebindingOperation> _onCancel;
            private bool _started;
            private bool _finished;

            internal RebindingOperation(InputAction action)
            {
                _action = action;
            }

            public RebindingOperation WithControlsExcluding(string path)
            {
                if (!string.IsNullOrEmpty(path)) _excluded.Add(path);
                return this;
            }

            public RebindingOperation OnComplete(Action<RebindingOperation> callback)
            {
                _onComplete = callback;
                return this;
            }

            public RebindingOperation OnCancel(Action<RebindingOperation> callback)
            {
                _onCancel = callback;
                return this;
            }

            public RebindingOperation Start()
            {
                if (_started || _finished) return this;
                _started = true;
                InputControls.AddRebind(this);
                return this;
            }

            public void Dispose()
            {
                _finished = true;
                InputControls.RemoveRebind(this);
            }

            // Only a started rebinding that has not finished is canceled; it binds nothing.
            public void Cancel()
            {
                if (!_started || _finished) return;
                Dispose();
                _onCancel?.Invoke(this);
            }

            internal bool Accepts(string path) =>
                !_excluded.Any(word => path.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0);

            internal void Complete(string path)
            {
                Dispose();

                _action.bindings.Find(b => b.composite == null).overridePath = path;
                // The control that completed the rebinding stays held; the action waits for its
                // release.
                _action.HoldOff();

                _onComplete?.Invoke(this);
            }
        }
    }
}
