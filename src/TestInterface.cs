using UnityEngine;

public class TestInterface : MonoBehaviour
{
    public Interface gui;

    InterfaceObject background;
    InterfaceObject foreground;

    public float percentage;

    // Start is called before the first frame update
    void Start()
    {
        // Replaces any Interface set in the inspector with the one on this object.
        gui = GetComponent<Interface>();
    }

    public void Update()
    {
    }

    public void Function()
    {
        Debug.Log("pressed");
    }
}
