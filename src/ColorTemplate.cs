/*
 * Static palette that maps ListManager.Color and ListManager.TileColor values to fixed, fully
 * opaque Color32 values. EnumToColor covers seven line colors and EnumToTileColor three tile
 * shades, both read from the private and public fields below.
 */
using UnityEngine;
public class ColorTemplate
{
    private static Color32 Blue = new Color32(31, 81, 131, 255);
    private static Color32 Red = new Color32(234, 61, 33, 255);
    private static Color32 Yellow = new Color32(247, 142, 21, 255);
    private static Color32 LightBlue = new Color32(160, 65, 254, 255);
    private static Color32 Green = new Color32(91, 193, 31, 255);
    private static Color32 Pink = new Color32(255, 34, 119, 255);
    private static Color32 Sun = new Color32(224, 204, 14, 255);

    /// <summary>
    /// These four public colors can also be read directly; Disabled is not returned by either
    /// mapping.
    /// </summary>
    public static Color32 Disabled = new Color32(215, 201, 171, 255);
    public static Color32 LightBackground = new Color32(228, 221, 200, 255);
    public static Color32 DarkBackground = new Color32(51, 51, 51, 255);
    public static Color32 LightDots = new Color32(186, 173, 151, 255);


    public static Color32 EnumToColor(ListManager.Color color)
    {
        switch (color) {
            case ListManager.Color.Blue: return ColorTemplate.Blue;
            case ListManager.Color.Red: return ColorTemplate.Red;
            case ListManager.Color.Yellow: return ColorTemplate.Yellow;
            case ListManager.Color.LightBlue: return ColorTemplate.LightBlue;
            case ListManager.Color.Green: return ColorTemplate.Green;
            case ListManager.Color.Pink: return ColorTemplate.Pink;
            case ListManager.Color.Sun: return ColorTemplate.Sun;
            // Any enum value not listed here falls back to black.
            default: return Color.black;
        }
    }

    public static Color32 EnumToTileColor(ListManager.TileColor color)
    {
        switch (color)
        {
            case ListManager.TileColor.LightBackground: return ColorTemplate.LightBackground;
            case ListManager.TileColor.DarkBackground: return ColorTemplate.DarkBackground;
            case ListManager.TileColor.LightDots: return ColorTemplate.LightDots;
            // As with line colors, any tile value not listed returns black.
            default: return Color.black;
        }
    }
}
