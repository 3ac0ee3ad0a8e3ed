/*
 * Component that only holds a reference to a game manager object.
 */
using UnityEngine;

public class LevelChangeJson : MonoBehaviour
{
    public GameObject gameManager;
}
