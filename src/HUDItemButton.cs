/*
 * Unequips slot Index when Click is called twice within DoubleClickInterval seconds.
 */
using UnityEngine;

public class HUDItemButton : MonoBehaviour 
{
	public int Index;
	public float DoubleClickInterval = 0.500f;
	public void Click()
	{
		if( Time.time - prevClickTime < DoubleClickInterval )
		{
			HUDManager.Instance.UnequipSlot( Index );
		}

		prevClickTime = Time.time;
	}



	private float prevClickTime;
}
