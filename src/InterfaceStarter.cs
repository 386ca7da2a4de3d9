/*
 * On Awake, finds the sibling Interface and makes it run Initialize again.
 */
using UnityEngine;

public class InterfaceStarter : MonoBehaviour
{
    void Awake()
    {
        Interface ui = GetComponent<Interface>();
        if(ui != null)
        {
            ui.initialized = false;
            ui.Initialize();
        }
    }
    
}
