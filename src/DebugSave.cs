/*
 * A cheat helper that does nothing unless cheats is set.
 */
using UnityEngine;

public class DebugSave : MonoBehaviour
{
    public bool cheats;

    private void Awake()
    {
    }

    private void Update()
    {
        if (this.cheats)
        {
            if (Input.GetKeyDown(KeyCode.U))
            {
                // Pressing U sets player 0's food and minerals to 9999, replacing the current
                // amounts instead of adding to them.
                GameData.players[0].food = 9999;
                GameData.players[0].minerals = 9999;
            }
            if (Input.GetKeyDown(KeyCode.Y))
            {
                // Pressing Y logs one line per unit in each of player 1's unit groups, in the form
                // "g: GroupName u: UnitName".
                foreach (UnitGroup unitGroup in GameData.players[1].GetUnitGroupsInReference())
                {
                    foreach (Unit unit in unitGroup.Units)
                    {
                        Debug.Log(string.Concat(new string[]
                        {
                            "g: ",
                            unitGroup.name,
                            " u: ",
                            unit.name
                        }));
                    }
                }
            }
            return;
        }
    }
}
