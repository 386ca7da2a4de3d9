/*
 * Field holder for a boss skill's saved state: cooldown timers, cast waits, pull timing, and the
 * unit groups, units and positions involved. The private fields keep their initial values because
 * nothing outside this class can set them.
 */
using System.Collections.Generic;
using UnityEngine;

public class SavedPreplacedBossSkill : MonoBehaviour
{
    private int skillIndex = 0;
    public float skill1CdTimer;
    public float skill2CdTimer;
    public float waitForCast;
    public bool usingSkill;
    public bool firstTime;
    public float pullTime;
    private bool casting;
    public float godFirstWait;
    private bool firstCast = true;
    private bool firstWeak = true;
    private float hpNow;
    private float startT;
    private int phase;
    
    public List<UnitGroup> inRange = new List<UnitGroup>();
    public List<UnitGroup> hunters = new List<UnitGroup>();
    public List<Unit> toPull = new List<Unit>();
    public List<Vector3> positions = new List<Vector3>();
}
