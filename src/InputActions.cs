using UnityEngine.InputSystem;

/// <summary>
/// The project's input actions, in the shape Unity generates from the actions asset.
/// </summary>
public class InputActions
{
    public PlayerActions Player { get; } = new PlayerActions();

    public class PlayerActions
    {
        public InputAction MouseWheel { get; } = new InputAction("MouseWheel", "<Mouse>/scroll");
    }
}
