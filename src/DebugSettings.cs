/*
 * Holds one inspector flag for skipping the start cutscene.
 */
using UnityEngine;

public class DebugSettings : MonoBehaviour
{
    public bool SkipStartCutscene;
}
