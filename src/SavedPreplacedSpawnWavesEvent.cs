/*
 * Saved spawn-wave event. units starts as an empty array, so loading can iterate it even when
 * nothing was spawned.
 */
using UnityEngine;

public class SavedPreplacedSpawnWavesEvent : MonoBehaviour
{
    public int triggered;
    public SavedPreplacedSpawnerUnit[] units = new SavedPreplacedSpawnerUnit[0];

    public class SavedPreplacedSpawnerUnit
    {
        public float health;
        public Vector3 position;
        public int type;
    }
}
