/*
 * A debug GUI button arms a flag; IsOk reports true once per press and clears the flag as it does.
 */
using UnityEngine;

public class TestEventCondition : EventConditionBase
{
    private bool Testi;

    public override bool IsOk()
    {
        if (Testi){
            Testi = false;
            return true;
        }
        return Testi;

    }

    void OnGUI(){
if (GUILayout.Button ("I am a button")) {
    Debug.Log("Pressed");
			Testi = true;
		}

    }
}
