using UnityEngine;
 
public class DestroyObjectOnTime : MonoBehaviour
{
    public float time = 5.0f;
    private float destroyObjectOnTime;

    // Use this for initialization
    void Start()
    {
        // The deadline is fixed at Start. A time of zero or less destroys the object on its first
        // Update.
        destroyObjectOnTime = Time.time + time;   
    }
     
    // Update is called once per frame
    void Update()
    {
        if (destroyObjectOnTime <= Time.time)
        {
            Destroy(gameObject);
        }
    }
}
