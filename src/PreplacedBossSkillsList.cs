/*
 * Registers a static instance and holds the preplaced boss skill components; Start does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class PreplacedBossSkillsList : MonoBehaviour
{
    public List<BossSkills> placedBossSkills = new List<BossSkills>();

    public static PreplacedBossSkillsList instance;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
    }
}
