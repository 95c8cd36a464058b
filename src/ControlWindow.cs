/*
 * Holds the ControlWindowUi that switches a window's two button sets.
 */
using UnityEngine;

public class ControlWindow : MonoBehaviour
{
    public ControlWindowUi controlWindowUi;
}
