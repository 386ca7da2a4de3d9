/*
 * Restores preplaced scene objects from a save during Start, pairing list and saved entries by
 * index. An object saved as destroyed is destroyed; otherwise its active state comes from the
 * save. Null entries and indices past the saved array are untouched.
 */
using System.Collections.Generic;
using UnityEngine;

public class PreplacedGameobjectsList : MonoBehaviour
{
    public List<GameObject> placedGameobjects = new List<GameObject>();

    public static PreplacedGameobjectsList instance;
    [HideInInspector]
    public SavedPreplacedGameObject[] loadedGameobjects;

    void Awake()
    {
        instance = this;
    }
    
    private void Start()
    {
        if (PermanentInfo.instance != null)
        {
            if (PermanentInfo.instance.loadedFromSave)
            {
                loadedGameobjects = SaveMenu.instance.preplacedGameObjects;
                for (int i = 0; i < placedGameobjects.Count; i++)
                {
                    GameObject gameobject = placedGameobjects[i];
                    if (gameobject != null)
                    {
                        if (i <= loadedGameobjects.Length - 1)
                        {
                            // destroyed is checked first, so a destroyed object's active flag is
                            // never read.
                            if (loadedGameobjects[i].destroyed)
                            {
                                Destroy(gameobject);
                            }
                            else
                                gameobject.SetActive(loadedGameobjects[i].active);
                        }
                    }
                }
            }
        }
    }
}
