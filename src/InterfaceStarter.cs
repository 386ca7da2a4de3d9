using UnityEngine;

public class InterfaceStarter : MonoBehaviour
{
    void Awake()
    {
        // Resets the flag so Initialize runs in full even if the component was already marked as
        // initialized.
        Interface m = GetComponent<Interface>();
        if(m != null)
        {
            m.initialized = false;
            m.Initialize();
        }
    }
    
}
