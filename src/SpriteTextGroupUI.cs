using UnityEngine;

/// <summary>
/// Holds references to a sprite, a title and an amount text; it sets no values itself.
/// </summary>
public class SpriteTextGroupUI : MonoBehaviour {
    public string AMOUNTFORMAT;

    public tk2dBaseSprite sprite;
    public tk2dTextMesh titleText;
    public tk2dTextMesh amountText;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

}
