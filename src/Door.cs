/*
 * Door toggles open and closed on each selection, with Gear_rotate as the open flag. A selection
 * plays the opposite animation and spawns dust at spawningPoint. The animationEnd flag blocks new
 * selections until the AnimationHandler runs animationEnded through the End callback passed with
 * each PlayAnimation, so clicks during an animation are ignored. Deselect calls OnDeselected only
 * when the door is selected.
 */
using UnityEngine;

public class Door : HiveObject
{	
	/// <summary>
	/// Starts true so the first selection is accepted, is cleared when an animation starts, and is
	/// set again only by animationEnded.
	/// </summary>
	private bool animationEnd = true; 
	public Transform spawningPoint;
	private GameObject Gear;
	private GameObject door;
	private Transform DoorDust;
	private bool soundEffectOn = false;
	/// <summary>
	/// True means the door is open, so the next selection plays Close.
	/// </summary>
	public bool Gear_rotate;
	
	public AnimationHandler animationHandler;
	//This boolean is for making sure door's always going correct way around
	public bool DoorPositionBottom;

	public override void Start ()
	{
		base.Start();
		//Checks if the door is in correct position
		if(DoorPositionBottom) {
			//Plays closing animation
			animationHandler.PlayAnimation(AnimationTypes.Close, AnimationStates.Once, new AnimationClipClass.End(animationEnded));
			// Marks the door as closed, so the first selection plays the Open animation.
			Gear_rotate = false;
		}
	}

	public override void Deselect()
	{
		if (Selected)
		{
			OnDeselected();
		}
	}


	
	public override void Select()
	{
		if (!Selected)
		{
			if (animationEnd)
			{
				// Cleared before the animation is requested, so if the handler never calls the End
				// callback the door stays locked against selection.
				animationEnd = false;
				OnSelected();
					//Rotating Gear
					Debug.Log("Rotating gear");
					if (Gear_rotate){
						Gear_rotate = false;
						animationHandler.PlayAnimation(AnimationTypes.Close, AnimationStates.Once, new AnimationClipClass.End(animationEnded));
						DoorDust = Instantiate(UnitSelection.Instance.doorDust);
						DoorDust.transform.position = spawningPoint.position;
						// Each dust instance destroys itself after 10 seconds, so repeated toggles
						// do not pile up objects.
						Destroy(DoorDust.gameObject, 10);

						DoorDust = Instantiate(UnitSelection.Instance.doorDust);
						DoorDust.transform.position = spawningPoint.position;
						Destroy(DoorDust.gameObject, 10);
																		
					} else if (!Gear_rotate){
						Gear = GameObject.Find("hallway01_gears01");
						door = GameObject.Find("hallway01_door01");
						Gear_rotate = true;
						animationHandler.PlayAnimation(AnimationTypes.Open, AnimationStates.Once, new AnimationClipClass.End(animationEnded));
						DoorDust = Instantiate(UnitSelection.Instance.doorDust);
						DoorDust.transform.position = spawningPoint.position;
						Destroy(DoorDust.gameObject, 10);

						DoorDust = Instantiate(UnitSelection.Instance.doorDust);
						DoorDust.transform.position = spawningPoint.position;
						// In the opening pair the second dust instance is turned 180 degrees about
						// x; in the closing pair both keep their default orientation.
						DoorDust.transform.Rotate(180,0,0);
						Destroy(DoorDust.gameObject, 10);

											
					}
			}
		}
	}
	
	/// <summary>
	/// Passed as the End callback to every PlayAnimation call in this class; it is what lets Select
	/// run again.
	/// </summary>
	public void animationEnded()
	{
		animationEnd = true;
	}
}
