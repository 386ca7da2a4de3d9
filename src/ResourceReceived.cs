using UnityEngine;

public class ResourceReceived : MonoBehaviour {

    // Use this for initialization
    void Start () {
        // Registers this popup's particle system so DisableUI can manage it when the UI is hidden.
        DisableUI.instance.AddPopup(gameObject.GetComponent<ParticleSystem>());
    }
}
