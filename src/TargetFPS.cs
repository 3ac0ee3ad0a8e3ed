/*
 * Sets vSyncCount to 1 in Awake, which ties the frame rate to the display refresh.
 */
using UnityEngine;

public class TargetFPS : MonoBehaviour
{
    void Awake()
    {
        QualitySettings.vSyncCount = 1;
    }
}
