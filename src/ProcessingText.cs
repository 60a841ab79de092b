/*
 * Animates a localized label with trailing dots. Start caches both strings, and then every
 * interval seconds the mesh shows the text followed by dotsCount copies of the dot string.
 */
using UnityEngine;

public class ProcessingText : MonoBehaviour {

    public tk2dTextMesh             textMesh;
    public LocalizedTextData        localizedTextData;
    public LocalizedTextData        localizedDotData;
    public int                      dotsAmount;
    public float                    interval = 0.5f;
    private int                     dotsCount;

    private string                  text;
    private string                  dot;

    private void Start() {
        text = localizedTextData.GetText();
        dot = localizedDotData.GetText();
        textMesh.maxChars = text.Length + dotsAmount + 3;
        textMesh.SetText( text, false );

        InvokeRepeating( "UpdateTextRepeating", interval, interval );
    }

    private void UpdateTextRepeating() {
        string current = string.Empty;

        // With dotsAmount 3, the count runs 1, 2, 3, 0, 1 and so on.
        if ( dotsCount >= dotsAmount ) {
            dotsCount = 0;
        } else {
            dotsCount++;
        }

        for( int i = 0; i < dotsCount; i++ ) {
            current += this.dot;
        }

        this.textMesh.SetText(this.text + current, false);
    }
}
