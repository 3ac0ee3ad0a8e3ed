/*
 * At Start, tints the background with the tile color picked by the enum and the dot with a
 * contrasting shade: LightDots on a LightBackground tile, the light background color on any other.
 */
using UnityEngine;

public class ColorAssignment : MonoBehaviour
{
    public ListManager.TileColor color = default;
    [SerializeField] private GameObject background;
    [SerializeField] private GameObject dot;

    void Start()
    {
        background.GetComponent<SpriteRenderer>().color = ColorTemplate.EnumToTileColor(color);
        if(color == ListManager.TileColor.LightBackground)
         dot.GetComponent<SpriteRenderer>().color = ColorTemplate.EnumToTileColor(ListManager.TileColor.LightDots);
        else
        dot.GetComponent<SpriteRenderer>().color = ColorTemplate.EnumToTileColor(ListManager.TileColor.LightBackground);


    }
}
