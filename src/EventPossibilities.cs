/*
 * Action flags, each a separate power of two, so several combine in one value.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.Audio;
using Random = UnityEngine.Random;

[Flags]
public enum EventPossibilities
{
    Move = 0x0001,
    Attack = 0x0002,
    RangedAttack = 0x0004,
    Mine = 0x0008,
    Build = 0x0010,
    Fishing = 0x0020
}
