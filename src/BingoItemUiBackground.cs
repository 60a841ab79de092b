/*
 * Holds references to a bingo tile's background sprite, icon and popup button.
 */
using UnityEngine;

public class BingoItemUiBackground : MonoBehaviour {
    public tk2dSprite bgSprite;
    public tk2dSprite bgIcon;
    public MiniPopupButton miniPopupButton;
}
