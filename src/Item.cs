/*
 * Data-only component describing an item: its type, grid cell, side flags, source and target
 * indexes and gem index, which Car reads when a gem is picked up.
 */
using UnityEngine;

public class Item : MonoBehaviour
{
    public Manager.ItemType itemType;
    public bool negativeColor;
    public bool hasSource;
    public bool hasTarget;
    public int sourceIndex;
    public int targetIndex;
    public int gemIndex;
    public int row;
    public int column;
    public bool top;
    public bool right;
    public bool bottom;
    public bool left;
    public bool addedByUser;
}
