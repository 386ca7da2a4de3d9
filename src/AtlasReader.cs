/*
 * Stores atlas definitions as XML files under Application.dataPath plus /Resources/Atlas/Data/. It
 * also keeps an index file, AtlasList.xml, that holds an AtlasData with parallel lists of atlas
 * names and types. CreateAtlas makes sure the folders exist, appends ".xml" to the name, registers
 * the atlas in the index and then writes the atlas file. GetAtlas and GetAtlasList read the files
 * back with XmlSerializer. All file writes go through CreateXML, which replaces any existing file.
 */
using UnityEngine;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using System.Collections.Generic;
using UnityEngine.UI;

public class AtlasReader
{
    public const string pathToAtlas = "/Resources/Atlas/";
    public const string pathToAtlasImages = "/Resources/Atlas/Images/";
    public const string pathToAtlasData = "/Resources/Atlas/Data/";
    public const string atlasData = "AtlasList.xml";

    /// <summary>
    /// With except set, returns every atlas whose type differs from type; when type is Every, both
    /// modes return all names.
    /// </summary>
    public static List<string> GetEveryAtlas(bool withOutTypes = false, AtlasType type = AtlasType.SpriteAtlas, bool except = false)
    {
        List<string> tempAtlasList = new List<string>();
        if (!except)
            tempAtlasList = GetAtlasList().GetAtlasListByType(type);
        else
            tempAtlasList = GetAtlasList().GetAtlasListExceptByType(type);

        if (withOutTypes)
        {
            for (int i = 0; i < tempAtlasList.Count; i++)
            {
                // Keeps only the text before the first ".xml", so "ui.xml" becomes "ui"; names
                // without it stay unchanged.
                string[] parts = tempAtlasList[i].Split(new string[] { ".xml" }, System.StringSplitOptions.None);
                if (parts.Length > 1)
                {
                    tempAtlasList[i] = parts[0];
                }
            }
        }
        return tempAtlasList;
    }
    public static void CheckIfMainFoldersExists()
    {
        if (!Directory.Exists(Application.dataPath + AtlasReader.pathToAtlas))
            Directory.CreateDirectory(Application.dataPath + AtlasReader.pathToAtlas);

        if (!Directory.Exists(Application.dataPath + AtlasReader.pathToAtlasData))
            Directory.CreateDirectory(Application.dataPath + AtlasReader.pathToAtlasData);

        if (!Directory.Exists(Application.dataPath + AtlasReader.pathToAtlasImages))
            Directory.CreateDirectory(Application.dataPath + AtlasReader.pathToAtlasImages);
    }
    public static string GetFileType(string path)
    {
        // Returns the extension including its dot: "img/a.png" gives ".png"; with no dot it logs
        // an error and returns the whole path.
        int lastDotIndex = path.LastIndexOf('.');
        if (lastDotIndex == -1)
        {
            Debug.LogError("No filetype for " + path);
            return path;
        }
        return path.Substring(lastDotIndex);
    }
    public static string GetFileNameWithoutType(string path)
    {
        int lastDotIndex = path.LastIndexOf('.');
        if (lastDotIndex == -1)
        {
            Debug.LogWarning("No filetype for " + path);
            return path;
        }
        return path.Substring(0, lastDotIndex);
    }
    public static void AddAtlasToList(string name, AtlasType type = AtlasType.SpriteAtlas)
    {
        AtlasData dataList = GetAtlasList();
        // Names are compared exactly, so a duplicate is skipped without writing the index; callers
        // must add the ".xml" suffix themselves, as CreateAtlas does.
        if (!dataList.CheckIfAtlasExists(name))
        {
            dataList.AddAtlasToList(name, type);
            SaveAtlasList(dataList);
        }
    }
    public static void RemoveAtlasFromList(string name)
    {
        AtlasData dataList = GetAtlasList();
        // Adds the suffix so the lookup matches names stored by CreateAtlas.
        if (!name.Contains(".xml"))
        {
            name += ".xml";
        }
        if (dataList.CheckIfAtlasExists(name))
        {
            dataList.RemoveAtlasFromList(name);
            SaveAtlasList(dataList);
        }
    }
    public static AtlasData GetAtlasList()
    {
        // A missing index yields an empty AtlasData rather than an error; this literal path equals
        // pathToAtlasData plus atlasData.
        if (!File.Exists(Application.dataPath + "/Resources/Atlas/Data/AtlasList.xml"))
        {
            return new AtlasData();
        }
        return (AtlasData)DeserializeObject(LoadXML(atlasData), typeof(AtlasData));
    }
    public static void SaveAtlasList(AtlasData data)
    {
        CreateXML(atlasData, data, typeof(AtlasData));
    }
    public static void CreateAtlas(Atlas data)
    {
        CheckIfMainFoldersExists();
        if (!data.name.Contains(".xml"))
        {
            data.name += ".xml";
        }
        // Registers the atlas before writing its file.
        AddAtlasToList(data.name, data.type);
        CreateXML(data.name, data, typeof(Atlas));
    }
    public static Atlas GetAtlas(string name)
    {
        CheckIfMainFoldersExists();
        if (!name.Contains(".xml"))
        {
            name += ".xml";
        }
        // Returns null after logging when the file is absent, so callers must check the result.
        if (!File.Exists(Application.dataPath + pathToAtlasData + name))
        {
            Debug.LogError("No atlas by this name ( " + name + " ) was found.");
            return null;
        }
        return (Atlas)DeserializeObject(LoadXML(name), typeof(Atlas));
    }
    public static void CreateXML(string name, object data, System.Type type)
    {
        StreamWriter writer;
        FileInfo t = new FileInfo(Application.dataPath + pathToAtlasData + name);
        if (!t.Exists)
        {
            writer = t.CreateText();
        }
        else
        {
            // Deleting and recreating the file makes sure none of the old, possibly longer content
            // is left behind.
            t.Delete();
            writer = t.CreateText();
        }
        writer.Write(SerializeObject(data, type));
        writer.Close();
    }
    public static string LoadXML(string name)
    {
        StreamReader r = File.OpenText(Application.dataPath + pathToAtlasData + name);
        string _info = r.ReadToEnd();
        r.Close();
        return _info;
    }
    private static string UTF8ByteArrayToString(byte[] characters)
    {
        UTF8Encoding encoding = new UTF8Encoding();
        return encoding.GetString(characters);
    }
    private static byte[] StringToUTF8ByteArray(string pXmlString)
    {
        UTF8Encoding encoding = new UTF8Encoding();
        return encoding.GetBytes(pXmlString);
    }
    /// <summary>
    /// Serializes into memory through a UTF-8 XmlTextWriter, then turns the buffered bytes back
    /// into a string.
    /// </summary>
    static string SerializeObject(object pObject, System.Type type)
    {
        MemoryStream memoryStream = new MemoryStream();
        XmlSerializer xs = new XmlSerializer(type);
        XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
        xs.Serialize(xmlTextWriter, pObject);
        return UTF8ByteArrayToString(((MemoryStream)xmlTextWriter.BaseStream).ToArray());
    }
    static object DeserializeObject(string pXmlizedString, System.Type type)
    {
        XmlSerializer xs = new XmlSerializer(type);
        MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(pXmlizedString));
        XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
        // Deserializes from the byte stream built from the string.
        return xs.Deserialize(memoryStream);
    }

    public static Texture2D ImportTexture(string path, bool force, bool readable = true, bool singleAtlas = false)
    {
        return null;
    }
    public static Texture2D ImportTexture(Texture tex, bool force, bool readable = true, bool singleAtlas = false)
    {
        return null;
    }
    public static Texture2D ImportTexture(string path, float maxSize)
    {
        return null;
    }

    static bool MakeTextureReadable(string path, bool force, bool readable = true, float maxSize = 0, bool singleAtlas = false)
    {
        return true;
    }
    /// <summary>
    /// Picks the power of two from 32 to 4096 (eight values) that is closest to size: 100 gives
    /// 128. Because the comparison is strict, a tie keeps the smaller value, so 96 gives 64.
    /// </summary>
    static int Round(float size)
    {
        float i = 32;
        float difference = Mathf.Infinity;
        float newSize = 0;
        for (int a = 0; a < 8; a++)
        {
            float value = Mathf.Abs(size - i);
            if (value < difference)
            {
                difference = value;
                newSize = i;
            }
            i = i * 2;
        }
        return (int)newSize;
    }
}

/// <summary>
/// Entry i of atlasListType is the type of entry i of atlasList; every method adds or removes from
/// both together to keep them aligned.
/// </summary>
public class AtlasData
{
    public List<string> atlasList = new List<string>();
    public List<AtlasType> atlasListType = new List<AtlasType>();

    public List<string> GetAtlasListByType(AtlasType type = AtlasType.SpriteAtlas)
    {
        // Filters copies, so the stored lists are never changed.
        List<string> names = new List<string>(atlasList);
        List<AtlasType> types = new List<AtlasType>(atlasListType);
        if (type == AtlasType.Every)
        {
            return names;
        }
        for (int i = 0; i < types.Count; i++)
        {
            if (types[i] != type)
            {
                names.RemoveAt(i);
                types.RemoveAt(i);
                // Stepping back re-checks the entry that shifted into slot i: with types
                // [SpriteAtlas, SingleAtlas, SpriteAtlas] and filter SpriteAtlas, index 1 is
                // removed and the third entry is still checked.
                i--;
            }
        }
        return names;
    }
    public List<string> GetAtlasListExceptByType(AtlasType type)
    {
        List<string> names = new List<string>(atlasList);
        List<AtlasType> types = new List<AtlasType>(atlasListType);
        if (type == AtlasType.Every)
        {
            return names;
        }
        for (int i = 0; i < types.Count; i++)
        {
            if (types[i] == type)
            {
                names.RemoveAt(i);
                types.RemoveAt(i);
                i--;
            }
        }
        return names;
    }
    public bool CheckIfAtlasExists(string name)
    {
        return atlasList.Contains(name);
    }
    public void AddAtlasToList(string name, AtlasType type = AtlasType.SpriteAtlas)
    {
        atlasList.Add(name);
        atlasListType.Add(type);
    }
    public void RemoveAtlasFromList(string name)
    {
        // The name must be present, since index -1 would throw; AtlasReader.RemoveAtlasFromList
        // checks this first.
        int index = atlasList.FindIndex(m => m == name);
        Debug.Log(index);
        atlasList.RemoveAt(index);
        atlasListType.RemoveAt(index);
    }
}
