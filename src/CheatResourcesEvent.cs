/*
 * Grants the first player 300 each of DNA, food and minerals; food is added with the Worker unit
 * type.
 */
using UnityEngine;

public class CheatResourcesEvent : EventBase
{
    public override void FireEvent()
    {
        GameData.players[0].AddDna(300);
        GameData.players[0].AddFood(300, UnitTypes.Worker);
        GameData.players[0].AddMinerals(300);
    }
}
