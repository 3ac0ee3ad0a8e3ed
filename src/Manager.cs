/*
 * Publishes its instance through a static field in Start and defines the item kinds.
 */
using UnityEngine;

public class Manager : MonoBehaviour
{
    public static Manager manager;

    public enum ItemType
    {
        Tile,
        Obstacle,
        Source,
        Target,
        Star,
        Gem,
    }

    private void Start()
    {
        manager = this;
    }
}
