/*
 * Mission outcomes; declared without a modifier, so internal to its assembly.
 */
using System.Xml.Serialization;
using UnityEngine;

enum MissionState
{
    Completed,
    Failed
}
