using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One mineable block of a MineWallNetwork. Its pieces are the objects with the colliders and
/// renderers a worker clicks and cracks; when empty it is filled from the child objects.
/// </summary>
public class MineWall : MonoBehaviour
{
    public MineWallNetwork network;
    public List<GameObject> walls = new List<GameObject>();

    public Vector3 position
    {
        get { return transform.position; }
    }

    void Awake()
    {
        if (network == null)
        {
            network = GetComponentInParent<MineWallNetwork>();
        }

        if (walls.Count == 0)
        {
            foreach (Transform child in transform)
            {
                walls.Add(child.gameObject);
            }
        }
    }

    /// <summary>
    /// Takes the block out of the world: the A* nodes under it become walkable and the block is
    /// switched off. The block stays in its network's list, so saved flags keep their places.
    /// </summary>
    public void Remove()
    {
        float half = (network != null ? network.WallSize : 1f) * 10f / 2f;
        Vector3 center = position;

        foreach (AStarNode node in AStarMapGenerator.Nodes)
        {
            if (node != null && Mathf.Abs(node.landPosition.x - center.x) <= half && Mathf.Abs(node.landPosition.z - center.z) <= half)
            {
                node.walkable = true;
            }
        }

        gameObject.SetActive(false);
    }
}
