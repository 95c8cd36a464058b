using UnityEngine;

/// <summary>
/// Shows the buttons of a selected window, or the default ones.
/// </summary>
public class ControlWindowUi : MonoBehaviour
{
    public GameObject selectedButtons;
    public GameObject defaultButtons;

    public void SetSelectedButtons()
    {
        selectedButtons.SetActive(true);
        defaultButtons.SetActive(false);
    }

    public void SetDefaultButtons()
    {
        selectedButtons.SetActive(false);
        defaultButtons.SetActive(true);
    }
}
