using UnityEngine;

/// <summary>
/// Colours the header's renderer for a selected or an unselected window.
/// </summary>
public class HeaderUi : MonoBehaviour
{
    public Color selectedColor = new Color(0.2f, 0.5f, 1f, 1f);
    public Color defaultColor = new Color(0.8f, 0.8f, 0.8f, 1f);

    public void SetHeaderColor(bool isSelected)
    {
        GetComponent<MeshRenderer>().material.color = isSelected ? selectedColor : defaultColor;
    }
}
