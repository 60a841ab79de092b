/*
 * Formats a Color as uppercase hex without a leading '#'. Each channel is converted to a 0–255
 * byte through Color32.
 */
using UnityEngine;

public static class ColorExtensions  {

    public static string ToRGBHex(this Color color) {
        Color32 color32 = color;
        // Alpha is left out. Pure red (1,0,0,x) gives "FF0000".
        return color32.r.ToString("X2") + color32.g.ToString("X2") + color32.b.ToString("X2");
    }

    public static string ToRGBAHex(this Color color) {
        Color32 color32 = color;
        return color32.r.ToString("X2") + color32.g.ToString("X2") + color32.b.ToString("X2") + color32.a.ToString("X2");
    }

}
