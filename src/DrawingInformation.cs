/*
 * Saves and loads a map's per-node drawing data as XML. CreateDrawingInformation ensures the
 * folder exists under Application.dataPath and then writes mapName.xml there, replacing any
 * existing file. GetDrawingInformation reads a TextAsset of that name through Resources.Load and
 * deserializes it back into a DrawingInformation.
 */
using UnityEngine;
using System.Xml.Serialization;
using System;
using System.IO;
using System.Text;
using System.Xml;

public class DrawingInformation
{
    public string mapName = "";
    /// <summary>
    /// A byte array, which XmlSerializer writes as base64 text.
    /// </summary>
    public byte[] manuallyChangedNodes;

    /// <summary>
    /// The XmlIgnore attributes keep these paths out of the XML; as static fields they would not be
    /// serialized anyway.
    /// </summary>
    [XmlIgnore]
    public static string pathToData = "/Resources/AstarMapDrawingInformation/";
    [XmlIgnore]
    public static string shortPathToData = "AstarMapDrawingInformation/";
    [XmlIgnore]
    public static string assetPathToData = "Assets/Resources/AstarMapDrawingInformation/";

    public static void CreateDrawingInformation(DrawingInformation data)
    {
        CheckIfMainFoldersExists();
        CreateXML(data.mapName + ".xml", data, typeof(DrawingInformation));
    }

    /// <summary>
    /// Loads through Resources, so the name carries no extension and the file must sit under a
    /// Resources folder. It returns null with a warning when the asset is missing or empty.
    /// </summary>
    public static DrawingInformation GetDrawingInformation(string name)
    {
        TextAsset txt = (TextAsset)Resources.Load(shortPathToData + name);
        if(txt == null || txt.bytes.Length == 0)
        {
            Debug.LogWarning("No drawing information by this name ( " + name + " ) was found.");
            return null;
        }
        return (DrawingInformation)DeserializeObject(txt.text, typeof(DrawingInformation));
    }


    /// <summary>
    /// Re-encodes the text as UTF-8 bytes and reads it with DTD processing prohibited and no
    /// resolver, so a document that declares a DTD throws instead of loading.
    /// </summary>
    private static object DeserializeObject(string pXmlizedString, Type type)
    {
        XmlSerializer xs = new XmlSerializer(type);
        MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(pXmlizedString));
        XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
        XmlReaderSettings settings = new XmlReaderSettings();
        settings.DtdProcessing = DtdProcessing.Prohibit;
        settings.XmlResolver = null;
        return xs.Deserialize(XmlReader.Create(memoryStream, settings));
    }

    private static byte[] StringToUTF8ByteArray(string pXmlString)
    {
        System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
        return encoding.GetBytes(pXmlString);
    }

    public static void CheckIfMainFoldersExists()
    {
        if (!Directory.Exists(Application.dataPath + pathToData))
        {
            Directory.CreateDirectory(Application.dataPath + pathToData);
        }
        return;
    }


    /// <summary>
    /// An existing file is deleted and recreated, so each save replaces the previous content rather
    /// than appending.
    /// </summary>
    public static void CreateXML(string name, object data, Type type)
    {
        StreamWriter writer;
        FileInfo t = new FileInfo(Application.dataPath + pathToData + name);
        if (!t.Exists)
        {
            writer = t.CreateText();
        }
        else
        {
            t.Delete();
            writer = t.CreateText();
        }
        writer.Write(SerializeObject(data, type));
        writer.Close();
    }

    /// <summary>
    /// Serializes into memory as UTF-8 and decodes those bytes back into a string for the file
    /// writer.
    /// </summary>
    private static string SerializeObject(object pObject, Type type)
    {
        MemoryStream memoryStream = new MemoryStream();
        XmlSerializer xs = new XmlSerializer(type);
        XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
        xs.Serialize(xmlTextWriter, pObject);
        memoryStream = (MemoryStream)xmlTextWriter.BaseStream;

        return UTF8ByteArrayToString(memoryStream.ToArray());
    }

    private static string UTF8ByteArrayToString(byte[] characters)
    {
        System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
        return encoding.GetString(characters);
    }
}
