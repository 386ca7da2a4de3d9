/*
 * Shows one on-screen name label for each enabled entry in the ItemNames list. Update watches that
 * list's count, and when the count changes, Refresh waits one frame, destroys every child label
 * and builds new ones from NamePrefab. Each new label is bound to its entry through ItemNameLink.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class CanvasItemNameManager : MonoBehaviour {
    /// <summary>
    /// Set by the first instance to wake; later instances leave it unchanged.
    /// </summary>
    public static CanvasItemNameManager Instance;

    public GameObject NamePrefab;

    [HideInInspector]
    public Camera cam;

    private List<ItemNameLink> linkList = new List<ItemNameLink>();

    private int prevCount;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }
    
	void Update () {

        if (prevCount != ItemNames.Instance.itemNames.Count)
        {
            Refresh();
        }
        prevCount = ItemNames.Instance.itemNames.Count;
    }

    void Start()
    {
        cam = Camera.main;
    }

    public void Refresh()
    {
        // Each call starts its own coroutine, so several calls in one frame each rebuild the
        // labels.
        StartCoroutine(OneFrameDelay());
    }

    public IEnumerator OneFrameDelay()
    {
        yield return null;
        DestroyAllChildren();
        CreateNewChildren();
    }

    void DestroyAllChildren()
    {
        // Walks backwards from the last child; Destroy takes effect at the end of the frame.
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            Destroy(transform.GetChild(i).gameObject);
        }
        linkList.Clear();
    }

    void CreateNewChildren()
    {
        foreach (var it in ItemNames.Instance.itemNames)
        {
            if (it.enabled)
            {
                GameObject newChild = Instantiate(NamePrefab);
                newChild.transform.SetParent(transform);

                ItemNameLink newLink = newChild.GetComponent<ItemNameLink>();
                newLink.Link(it);
                linkList.Add(newLink);

                newLink.NameText.text = it.item.itemName;
            }
        }
    }
}
