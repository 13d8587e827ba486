// Stand-in for Unity's Input System, keyboard only: actions, bindings and interactive rebinding; not Unity itself.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button, PassThrough }

    public struct InputBinding
    {
        public string name;
        public string path;
        public string overridePath;
        public bool isPartOfComposite;
        internal int composite;
        public string effectivePath => overridePath ?? path;
    }

    public class InputAction
    {
        internal static readonly List<InputAction> enabledActions = new List<InputAction>();
        readonly List<InputBinding> bindingList = new List<InputBinding>();
        Vector2 value;

        public string name { get; }
        public InputActionType type { get; }
        public bool enabled => enabledActions.Contains(this);
        public IReadOnlyList<InputBinding> bindings => bindingList;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null)
        {
            this.name = name;
            this.type = type;
            if (binding != null) AddBinding(binding);
        }

        public struct CallbackContext
        {
            public InputAction action { get; internal set; }
            public TValue ReadValue<TValue>() where TValue : struct => action.ReadValue<TValue>();
        }

        public BindingSyntax AddBinding(string path)
        {
            bindingList.Add(new InputBinding { path = path });
            return new BindingSyntax();
        }

        public CompositeSyntax AddCompositeBinding(string composite)
        {
            bindingList.Add(new InputBinding { name = composite, path = composite });
            return new CompositeSyntax { action = this, composite = bindingList.Count };
        }

        public struct BindingSyntax { }

        public struct CompositeSyntax
        {
            internal InputAction action;
            internal int composite;

            public CompositeSyntax With(string name, string binding)
            {
                action.bindingList.Add(new InputBinding { name = name, path = binding, isPartOfComposite = true, composite = composite });
                return this;
            }
        }

        internal void SetOverride(int index, string path)
        {
            InputBinding b = bindingList[index];
            b.overridePath = path;
            bindingList[index] = b;
        }

        public void Enable()
        {
            if (enabled) return;
            value = Read();
            enabledActions.Add(this);
        }

        public void Disable() => enabledActions.Remove(this);

        public TValue ReadValue<TValue>() where TValue : struct => (TValue)(object)(typeof(TValue) == typeof(float) ? (object)value.x : value);

        /// <summary>The value from the held keys: a button is 1 while pressed; a 2D vector the strongest of its composites.</summary>
        Vector2 Read()
        {
            Vector2 result = Vector2.zero;
            foreach (InputBinding b in bindingList.Where(b => !b.isPartOfComposite && b.path != "2DVector"))
                if (Held(b)) result = new Vector2(1, 0);
            foreach (var parts in bindingList.Where(b => b.isPartOfComposite).GroupBy(b => b.composite))
            {
                Vector2 v = Vector2.zero;
                foreach (InputBinding b in parts.Where(Held))
                    v += b.name == "Up" ? Vector2.up : b.name == "Down" ? Vector2.down : b.name == "Left" ? Vector2.left : Vector2.right;
                if (v.magnitude > result.magnitude) result = v.normalized;
            }
            return result;
        }

        static bool Held(InputBinding b) => InputControlPath.Key(b.effectivePath) is KeyCode k && Input.GetKey(k);

        /// <summary>A button is performed on press and canceled on release; a value on each change, canceled back at zero.</summary>
        internal void Update()
        {
            Vector2 next = Read();
            if (next == value) return;
            value = next;
            var context = new CallbackContext { action = this };
            if (next == Vector2.zero) canceled?.Invoke(context);
            else performed?.Invoke(context);
        }
    }

    public class InputActionReference : ScriptableObject
    {
        public InputAction action { get; private set; }
        public static InputActionReference Create(InputAction action) => new InputActionReference { action = action, name = action.name };
    }

    public static class InputActionRebindingExtensions
    {
        public static RebindingOperation PerformInteractiveRebinding(this InputAction action, int bindingIndex = -1)
            => new RebindingOperation { action = action };

        /// <summary>On a later frame, gives the action's first binding the next key pressed, then calls OnComplete.</summary>
        public class RebindingOperation : IDisposable
        {
            internal static readonly List<RebindingOperation> running = new List<RebindingOperation>();
            internal InputAction action;
            Action<RebindingOperation> onComplete;

            public RebindingOperation OnMatchWaitForAnother(float seconds) => this;

            public RebindingOperation OnComplete(Action<RebindingOperation> callback)
            {
                onComplete = callback;
                return this;
            }

            public RebindingOperation Start()
            {
                running.Add(this);
                return this;
            }

            public void Dispose() => running.Remove(this);

            internal void Update()
            {
                KeyCode pressed = Input.held.Except(Input.previous).FirstOrDefault();
                if (pressed == KeyCode.None) return;
                int index = action.bindings.ToList().FindIndex(b => !b.isPartOfComposite);
                action.SetOverride(index < 0 ? 0 : index, InputControlPath.Path(pressed));
                running.Remove(this);
                onComplete?.Invoke(this);
            }
        }
    }

    public static class InputControlPath
    {
        public enum HumanReadableStringOptions { None = 0, OmitDevice = 2 }

        internal static KeyCode? Key(string path)
            => path != null && path.StartsWith("<Keyboard>/") && Enum.TryParse(path.Substring(11), true, out KeyCode k) ? k : null;

        internal static string Path(KeyCode key) => "<Keyboard>/" + char.ToLowerInvariant(key.ToString()[0]) + key.ToString().Substring(1);

        public static string ToHumanReadableString(string path, HumanReadableStringOptions options = HumanReadableStringOptions.None)
        {
            string control = path.Substring(path.IndexOf('/') + 1);
            string readable = char.ToUpperInvariant(control[0]) + control.Substring(1);
            return options == HumanReadableStringOptions.OmitDevice ? readable : "Keyboard/" + readable;
        }
    }

    /// <summary>Runs once a frame, before the scripts: rebinding first, then the enabled actions.</summary>
    static class InputSystem
    {
        internal static void Update()
        {
            foreach (var op in InputActionRebindingExtensions.RebindingOperation.running.ToList()) op.Update();
            foreach (InputAction action in InputAction.enabledActions.ToList()) action.Update();
        }

        internal static void Reset()
        {
            InputAction.enabledActions.Clear();
            InputActionRebindingExtensions.RebindingOperation.running.Clear();
        }
    }
}

namespace UnityEngine.InputSystem.UI
{
    /// <summary>Stand-in: names the namespace that scripts use.</summary>
    public class InputSystemUIInputModule { }
}
