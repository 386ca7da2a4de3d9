/*
 * Serializable pair of a speaker's name and its interface image.
 */
using UnityEngine;

    [System.Serializable]
    public struct SpeakerGUIObject
{
    public string name;
    public InterfaceObject image;
}
