using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A set of mineable wall blocks that share their size, materials and effects. The order of walls
/// is the order the save keeps their standing flags in; when empty it is filled from the child
/// blocks in hierarchy order.
/// </summary>
public class MineWallNetwork : MonoBehaviour
{
    public List<MineWall> walls = new List<MineWall>();

    /// <summary>
    /// Edge of one block in tens of world units; a worker stands WallSize * 10 / 2 + 1.5 from the
    /// block's centre while mining.
    /// </summary>
    public float WallSize = 1f;

    public Material normalMaterial;
    public Material highlightMaterial;
    public Material crackMaterial;

    public GameObject miningParticle;
    public GameObject wallRemovedParticle;

    void Awake()
    {
        if (walls.Count == 0)
        {
            walls.AddRange(GetComponentsInChildren<MineWall>(true));
        }

        foreach (MineWall wall in walls)
        {
            if (wall != null)
            {
                wall.network = this;
            }
        }
    }
}
