/*
 * At Start, gives every listed Image an alpha hit-test threshold, ignoring fainter pixels.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageTransparency : MonoBehaviour {
	public float Threshold = 0.1f;
	public Image[] Images;
	void Start(){
		if(Images != null){
			foreach(Image i in Images){
				i.alphaHitTestMinimumThreshold = Threshold;
			}
		}
	}
}
