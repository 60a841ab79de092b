/*
 * Holds the tier buttons and the tk2d layout that contains them.
 */
using UnityEngine;

public class TierButtonGroup : MonoBehaviour
{
    public TierButton[]         tierButtons;
    public tk2dUILayout         layout;
}
