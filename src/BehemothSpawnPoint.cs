/*
 * Tracks whether one spawn slot is occupied and keeps a marker object's active state in step with
 * that flag.
 */
using UnityEngine;

public class BehemothSpawnPoint : MonoBehaviour
{
    [SerializeField]
    private bool filled = true;
    public bool Filled {
        get { return filled; }
        set { filled = value; spawnVisible.SetActive(value); }
    }
    [SerializeField]
    private GameObject spawnVisible;

    void Start()
    {
        spawnVisible.SetActive(Filled);
    }
}
