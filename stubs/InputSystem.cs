// Stand-in for Unity's Input System (UnityEngine.InputSystem): a mouse and a keyboard that the host presses,
// releases and scrolls; "this frame" flags and the scroll last one frame.
namespace UnityEngine.InputSystem
{
    public class ButtonControl
    {
        public bool isPressed { get; private set; }
        public bool wasPressedThisFrame { get; private set; }
        public bool wasReleasedThisFrame { get; private set; }
        public void Press() => isPressed = wasPressedThisFrame = true;
        public void Release() { isPressed = false; wasReleasedThisFrame = true; }
        internal void EndFrame() => wasPressedThisFrame = wasReleasedThisFrame = false;
    }

    public class Mouse
    {
        public static Mouse current { get; internal set; } = new Mouse();
        public ButtonControl leftButton = new ButtonControl();
        internal Vector2 scroll;
        public void Scroll(Vector2 delta) => scroll = delta;
        internal void EndFrame() { leftButton.EndFrame(); scroll = Vector2.zero; }
    }

    public class Keyboard
    {
        public static Keyboard current { get; internal set; } = new Keyboard();
        public ButtonControl escapeKey = new ButtonControl();
    }

    public class InputAction
    {
        readonly string binding;
        public InputAction(string name = null, string binding = null) => this.binding = binding;
        /// <summary>
        /// This stub returns the mouse scroll even though the action was never enabled, whereas in
        /// Unity a disabled InputAction's ReadValue gives the default value.
        /// </summary>
        public T ReadValue<T>() where T : struct => binding == "<Mouse>/scroll" ? (T)(object)Mouse.current.scroll : default;
    }
}
