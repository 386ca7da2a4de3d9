/*
 * A MonoBehaviour that declares no members, so attaching it adds no behaviour.
 */
using UnityEngine;

public class TimeToNextUpdateGUI : MonoBehaviour {
	
}
