using UnityEngine;

/// <summary>
/// Sets the cursor's image. isDefaultCursor is its own state: setting an image does not change it.
/// </summary>
public class CursorController : MonoBehaviour
{
    public bool isDefaultCursor = true;
    public Texture2D[] cursorImages;

    public void SetCursorImage(int index)
    {
        Cursor.SetCursor(cursorImages[index], Vector2.zero, CursorMode.Auto);
    }
}
