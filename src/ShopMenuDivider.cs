/*
 * Holds a shop menu divider's background and title, and sets the title text on request.
 */
using UnityEngine;

public class ShopMenuDivider : MonoBehaviour {

    public tk2dBaseSprite   background;
    public tk2dTextMesh     titleText;

    public void UpdateNameText( string name ) {
        titleText.SetText( name, true );
    }
}
