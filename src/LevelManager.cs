/*
 * Holds the current level and the special tunnel and tile level numbers behind a static reference.
 */
using Facebook.Unity;
using UnityEngine;

public class LevelManager : MonoBehaviour
{
    public static LevelManager manager;

    public static bool timeZero;

    public int currentLevel;
    public int tunnel;
    public int tile;

    void Start()
    {
        manager = this;
    }
}
