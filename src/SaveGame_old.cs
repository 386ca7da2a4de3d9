/*
 * Declares an empty class with no fields, methods or behaviour.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;

using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using ProtoBuf;

public class SaveGame_old
{
}
