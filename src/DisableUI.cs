/*
 * The hide-UI key toggles every canvas and graphic raycaster under this object and hides the
 * cursor along with them. While the UI is hidden, every registered resource popup particle system
 * is stopped and cleared each frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DisableUI : MonoBehaviour 
{
	GameObject toDisable;
	public bool UIDisabled{
		get;
		private set;
	}

	public static DisableUI instance;
	private HashSet<ParticleSystem> resourcePopups = new HashSet<ParticleSystem>();

	Canvas[] canvases;
	GraphicRaycaster[] casters;

	void Awake()
	{
		if(instance == null)
		{
			instance = this;
		}
		else
		{
			Destroy(this);
		}
	}

	void OnDestroy()
	{
		if(instance == this)
		{
			instance = null;
		}
	}

	// Use this for initialization
	void Start () {
		UIDisabled = false;

		toDisable = gameObject;

		// Passing true also collects inactive children. The lists are cached once, so canvases
		// added later are not toggled.
		canvases = toDisable.GetComponentsInChildren<Canvas>(true);
		casters = toDisable.GetComponentsInChildren<GraphicRaycaster>(true);
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown((KeyCode)Options.instance.hideUIKey))
		{
			UIDisabled = !UIDisabled;

			for(int i = 0; i < canvases.Length; i++)
			{
				canvases[i].enabled = !canvases[i].enabled;
			}
			for(int i = 0; i < casters.Length; i++)
			{
				casters[i].enabled = !casters[i].enabled;
			}
			Cursor.visible = !UIDisabled;
		}

		if(UIDisabled == true)
		{
			bool found;
			// Destroyed systems compare equal to null. Removing one ends the foreach, because the
			// set cannot change during enumeration, and the scan restarts until a full pass finds
			// none.
			do
			{
				found = false;
				foreach(ParticleSystem ps in resourcePopups)
				{
					if(ps == null)
					{
						resourcePopups.Remove(ps);
						found = true;
						break;
					}
					ps.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
				}
			}while(found);
		}
	}

	public void AddPopup(ParticleSystem popUp)
	{
		resourcePopups.Add(popUp);
	}
}
