/*
 * Links a window's header object to the HeaderUi that colours it.
 */
using UnityEngine;

public class HeaderEntity : MonoBehaviour
{
    public HeaderUi headerUi;
}
