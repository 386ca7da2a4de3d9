/*
 * Reads and writes the game's save files under Application.persistentDataPath: permanent progress
 * and a current game for each difficulty, plus named saves in a Saves subfolder. Awake builds one
 * compiled ProtoBuf model that every ProtoBuf load and save uses, so those methods need Awake to
 * have run first. Each writer copies a non-empty existing file to .bak, recreates and serializes
 * the file, copies the backup back if serialization throws, and then deletes the .bak. The Normal
 * permanent loader also accepts an older BinaryFormatter file, whose types are resolved through
 * the nested binder. The difficulty loaders report an empty file as failure and a missing file as
 * success with a null result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using ProtoBuf;
using UnityEngine;
using SaveDataStructures;

//	This class is for loading and saving the game
public class WIPSaveGame : MonoBehaviour
{
    /// <summary>
    /// Resolves the type names read from the legacy binary save so that only the kinds of type
    /// listed in IsPermittedType are created; any other name throws SerializationException, which
    /// LoadPermanent catches and reports as a failed load.
    /// </summary>
    public sealed class VersionDeserializationBinder : SerializationBinder
    {
        /// <summary>
        /// BinaryFormatter calls this for each serialized type name; when either the assembly name
        /// or the type name is null or empty, it returns null without any check.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (!string.IsNullOrEmpty(assemblyName) && !string.IsNullOrEmpty(typeName))
            {
                // A file that names the item class SaveItemStats is read as PItemStats, whatever
                // assembly name comes with it.
                if (typeName == "SaveItemStats")
                {
                    return typeof(PItemStats);
                }

                // The bare type name is looked up first in the assembly that holds this class;
                // only when that fails is the assembly-qualified form tried through Type.GetType.
                Type typeToDeserialize = System.Reflection.Assembly.GetExecutingAssembly().GetType(typeName);
                if (typeToDeserialize == null)
                {
                    typeToDeserialize = Type.GetType(
                    String.Format("{0}, {1}", typeName, assemblyName));
                }

                // A name that resolves to nothing and a resolved type that IsPermittedType rejects
                // fail in the same way, so the whole read stops at the first such object.
                if (typeToDeserialize == null || !IsPermittedType(typeToDeserialize))
                {
                    throw new SerializationException("Unexpected type in save file: " + typeName);
                }

                return typeToDeserialize;
            }

            return null;
        }

        /// <summary>
        /// Decides recursively. Arrays are judged by their element type. A generic type needs every
        /// type argument permitted and is accepted outright when it is a core-library
        /// System.Collections.Generic type. Otherwise the type must come from this class's assembly
        /// or be a primitive, enum, string, decimal, DateTime or TimeSpan.
        /// </summary>
        private static bool IsPermittedType(Type type)
        {
            if (type.IsArray)
            {
                // Example: PItemStats[] is judged as PItemStats, and int[][] recurses twice down
                // to int.
                return IsPermittedType(type.GetElementType());
            }
            if (type.IsGenericType)
            {
                foreach (Type arg in type.GetGenericArguments())
                {
                    if (!IsPermittedType(arg))
                    {
                        return false;
                    }
                }
                // Example: List<PItemStats> passes because PItemStats comes from this assembly,
                // and Dictionary<string, int> passes through both of its arguments.
                if (type.Assembly == typeof(object).Assembly && type.Namespace == "System.Collections.Generic")
                {
                    return true;
                }
            }
            // Generic types from this assembly reach this check once their arguments have passed;
            // a generic from elsewhere that is not a System.Collections.Generic type, such as
            // Nullable<int>, falls to the final check and is rejected.
            if (type.Assembly == System.Reflection.Assembly.GetExecutingAssembly())
            {
                return true;
            }
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(TimeSpan);
        }
    }


    /// <summary>
    /// The compiled ProtoBuf model, built once in Awake. Every load and save except the legacy
    /// binary path goes through it, so calling any of them before Awake meets a null model.
    /// </summary>
    ProtoBuf.Meta.TypeModel model;

    /// <summary>
    /// Rebuilt on each access as the persistent data folder plus a trailing separator, so a file
    /// name can be appended directly, as in savePath + "hive.dat".
    /// </summary>
    public static string savePath
    {
        get
        {
            return
                Application.persistentDataPath
                + System.IO.Path.DirectorySeparatorChar;
        }
    }

    public PGameSave save;

    public const int SAVE_VERSION = 1;
    /// <summary>
    /// Every writer here copies this into permanentSaveFileVersion before serializing; the legacy
    /// reader in LoadPermanent treats any version above 1 as having tagged sections after the level
    /// name.
    /// </summary>
    public const int PERMANENT_SAVE_VERSION = 5;

    public bool loadComplete = false;

    /// <summary>
    /// Awake sets this to the component whose Awake ran last; it stays null until one has run.
    /// </summary>
    public static WIPSaveGame Instance;

    //	Initialize savegame
    private void Awake()
    {
        Instance = this;
        Debug.Log("WIPSaveGame: Instance assigned");

        var tempModel = ProtoBuf.Meta.RuntimeTypeModel.Create();
        // AutoAddMissingTypes lets the model take in types it meets that are not registered below;
        // AllowParseableTypes lets types that expose Parse and ToString be stored as strings.
        tempModel.AutoAddMissingTypes = true;
        tempModel.AllowParseableTypes = true;
        // Passing true applies the default handling to each type, which takes its member layout
        // from its contract attributes.
        tempModel.Add(typeof(PVector2), true);
        tempModel.Add(typeof(PVector3), true);
        tempModel.Add(typeof(PQuaternion), true);
        tempModel.Add(typeof(PTransform), true);
        tempModel.Add(typeof(PGameObject), true);
        tempModel.Add(typeof(PGameSave), true);
        tempModel.Add(typeof(PUnit), true);
        tempModel.Add(typeof(PBuilding), true);
        tempModel.Add(typeof(PResources), true);
        tempModel.Add(typeof(PItemStats), true);
        tempModel.Add(typeof(PPermanentSave), true);
        tempModel.Add(typeof(PSave), true);
        tempModel.Add(typeof(PGroupStats), true);
        tempModel.Add(typeof(PDestroyed), true);
        tempModel.Add(typeof(PPosition), true);

        // Only the compiled result is kept in the field, so any change to the model's
        // configuration must come before this line.
        model = tempModel.Compile();
    }

    public DisableScripts GetDisableScripts()
    {
        // Returns the DisableScripts component on this same GameObject, or null when it has none.
        return GetComponent<DisableScripts>();
    }

    //	Load game
    public bool LoadPermanent(out PPermanentSave result, int difficulty)
    {
        // An empty file returns false at once. A missing file, or a difficulty that matches none
        // of the four branches, returns true with result null. Only the Normal legacy path can set
        // error, and then result stays null. Exceptions from the ProtoBuf reads are not caught
        // here and reach the caller.
        result = null;
        bool error = false;
        PPermanentSave ps = null;
        if (difficulty == (int)MainMenuSub.Difficulty.Normal)
        {
            // The ProtoBuf file takes priority: save1.sav is read only when hive.dat is absent.
            if (File.Exists(savePath + "hive.dat"))
            {
                Debug.Log("Save file found, version 3+");
                if (new FileInfo(savePath + "hive.dat").Length == 0)
                {
                    Debug.LogError("Save file exists but is empty!");
                    return false;
                }

                using (var fs = File.OpenRead(savePath + "hive.dat"))
                {
                    ps = model.Deserialize(fs, null, typeof(PPermanentSave)) as PPermanentSave;
                }
            }
            else if (File.Exists(savePath + "save1.sav"))
            {
                //LOAD PERMANENT INFO
                Debug.Log("Save file found, version 1-2");
                if (new FileInfo(savePath + "save1.sav").Length == 0)
                {
                    Debug.LogError("Save file exists but is empty!");
                    return false;
                }

                // Legacy layout, read object by object: an int version, the last unlocked level
                // string and, for versions above 1, a run of string tags, each followed by its
                // data, ending at "end" or at the end of the stream.
                using (var fs = File.OpenRead(savePath + "save1.sav"))
                {
                    var bf = new BinaryFormatter();
                    // The binder limits which types the formatter may create during the read; a
                    // rejected type surfaces as the SerializationException caught below.
                    bf.Binder = new VersionDeserializationBinder();
                    // ps is created before reading, so any field the file lacks keeps what a new
                    // PPermanentSave holds; for example, a version 1 file fills only the version
                    // and the level.
                    ps = new PPermanentSave();
                    try
                    {
                        ps.permanentSaveFileVersion = (int)bf.Deserialize(fs);
                        ps.lastUnlockedLevel = (string)bf.Deserialize(fs);
                        if (ps.permanentSaveFileVersion > 1)
                        {
                            // Tags may come in any order; each branch consumes exactly the objects
                            // that belong to its tag, so the stream stays aligned on the next tag.
                            while (fs.Position < fs.Length)
                            {
                                string ident = (string)bf.Deserialize(fs);
                                if (ident == null || ident == default)
                                {
                                    // A null tag marks the load as failed and stops the loop;
                                    // because error is set, result is left null at the end.
                                    Debug.LogError("Load failed, pos: " + fs.Position);
                                    error = true;
                                    break;
                                }
                                else if (ident == "end")
                                {
                                    // Reading stops at this tag even when bytes remain in the
                                    // stream.
                                    Debug.Log("End reached");
                                    break;
                                }
                                else if (ident == "inventory")
                                {
                                    // The inventory section is an int count n followed by n
                                    // PItemStats objects; null entries are logged and dropped, so
                                    // a count of 3 with one null entry yields a two-item
                                    // inventory.
                                    int invCount = (int)bf.Deserialize(fs);
                                    List<PItemStats> items = new List<PItemStats>();
                                    for (int i = 0; i < invCount; i++)
                                    {
                                        PItemStats loadedItem = (PItemStats)bf.Deserialize(fs);
                                        if (loadedItem != null && !loadedItem.Equals(null))
                                        {
                                            items.Add(loadedItem);
                                            Debug.Log("Item loaded " + loadedItem.prefabPath);
                                        }
                                        else
                                        {
                                            Debug.LogError("Found null inventory item in loaded save!");
                                        }
                                    }
                                    // Each inventory tag replaces ps.inventory, so when the tag
                                    // appears twice only the last list is kept.
                                    ps.inventory = items.ToArray();
                                    Debug.Log("inventory loaded");
                                }
                                else if (ident == "stats")
                                {
                                    // The stats section is three ints in a fixed order: attack
                                    // level, defence level, then DNA amount.
                                    ps.currentAttackLvl = (int)bf.Deserialize(fs);
                                    ps.currentDefenseLvl = (int)bf.Deserialize(fs);
                                    ps.dnaAmount = (int)bf.Deserialize(fs);
                                }
                            }
                        }
                    }
                    catch (SerializationException ex)
                    {
                        // Either caught failure discards the partly filled data and marks the load
                        // as failed; exceptions of other types are not caught here.
                        Debug.LogError("Loading save failed: " + ex.Message);
                        ps = null;
                        error = true;
                    }
                    catch (System.Security.SecurityException sx)
                    {
                        Debug.LogError("Cannot read file: permission denied" + sx.Message);
                        ps = null;
                        error = true;
                    }
                }
            }
        }
        else if (difficulty == (int)MainMenuSub.Difficulty.Hard)
        {
            // Hard, Insane and Sandbox have only the ProtoBuf file, each under its own name, so
            // progress on each difficulty is kept apart and there is no older format to fall back
            // to.
            if (File.Exists(savePath + "hiveH.dat"))
            {
                Debug.Log("Save file found, version 3+");
                if (new FileInfo(savePath + "hiveH.dat").Length == 0)
                {
                    Debug.LogError("Save file exists but is empty!");
                    return false;
                }

                using (var fs = File.OpenRead(savePath + "hiveH.dat"))
                {
                    ps = model.Deserialize(fs, null, typeof(PPermanentSave)) as PPermanentSave;
                }
            }
        }
        else if (difficulty == (int)MainMenuSub.Difficulty.Insane)
        {
            if (File.Exists(savePath + "hiveI.dat"))
            {
                Debug.Log("Save file found, version 3+");
                if (new FileInfo(savePath + "hiveI.dat").Length == 0)
                {
                    Debug.LogError("Save file exists but is empty!");
                    return false;
                }

                using (var fs = File.OpenRead(savePath + "hiveI.dat"))
                {
                    ps = model.Deserialize(fs, null, typeof(PPermanentSave)) as PPermanentSave;
                }
            }
        }
        else if (difficulty == (int)MainMenuSub.Difficulty.Sandbox)
        {
            if (File.Exists(savePath + "hiveS.dat"))
            {
                Debug.Log("Save file found, version 3+");
                if (new FileInfo(savePath + "hiveS.dat").Length == 0)
                {
                    Debug.LogError("Save file exists but is empty!");
                    return false;
                }

                using (var fs = File.OpenRead(savePath + "hiveS.dat"))
                {
                    ps = model.Deserialize(fs, null, typeof(PPermanentSave)) as PPermanentSave;
                }
            }
        }
        Debug.Log("LoadPermanent complete, error = " + error);
        if (!error)
        {
            // result is assigned only on success, so a failed legacy read leaves the caller with
            // null and false.
            result = ps;
        }

        return !error;
    }

    /// <summary>
    /// Writes ps to the permanent file for the difficulty through a backup. Null input is only
    /// logged. A difficulty that matches none of the four branches writes nothing, though the
    /// version field is still set.
    /// </summary>
    public void SavePermanent(PPermanentSave ps, int difficulty)
    {
        Debug.Log("SAVING!!!! " + (ps != null ? ps.lastUnlockedLevel : null));

        if (ps == null)
        {
            Debug.LogError("SavePermanent: input is null!");
            return;
        }
        // The version is written onto the caller's own object, so ps keeps it after the call.
        ps.permanentSaveFileVersion = PERMANENT_SAVE_VERSION;
        bool saved = false;
        bool backup = false;

        if (difficulty == (int)MainMenuSub.Difficulty.Normal)
        {
            // Only a non-empty file is backed up; a .bak from an interrupted run is overwritten.
            if (File.Exists(savePath + "hive.dat") && new FileInfo(savePath + "hive.dat").Length > 0)
            {
                File.Copy(savePath + "hive.dat", savePath + "hive.dat.bak", true);
                backup = true;
                Debug.Log("Created backup file..");
            }

            // FileMode.Create truncates an existing file, which is why the backup is taken first;
            // if Serialize throws, a partly written file remains until the steps below deal with
            // it.
            using (var fs = new FileStream(savePath + "hive.dat", FileMode.Create))
            {
                try
                {
                    model.Serialize(fs, ps);
                    saved = true;
                }
                catch (System.Exception e)
                {
                    Debug.LogError("Saving permanent info failed! " + e.StackTrace);
                }
            }
            // These steps run after the using block has closed the stream, so the file is no
            // longer held open when it is overwritten or deleted. If the save succeeded, the .bak
            // is deleted. If it failed with a backup, the old contents are restored and then the
            // .bak is deleted. If it failed without a backup, the partial file is removed, so a
            // later load finds no file.
            if (!saved && backup)
            {
                Debug.LogError("Restoring backup file");
                File.Copy(savePath + "hive.dat.bak", savePath + "hive.dat", true);
                Debug.Log("Backup restored");
            }
            if (backup)
            {
                File.Delete(savePath + "hive.dat.bak");
            }
            if (!saved && !backup && File.Exists(savePath + "hive.dat"))
            {
                File.Delete(savePath + "hive.dat");
            }

            Debug.Log("Permanent info save complete!");
        }
        else if (difficulty == (int)MainMenuSub.Difficulty.Hard)
        {
            // The Hard, Insane and Sandbox branches repeat the Normal sequence on hiveH.dat,
            // hiveI.dat and hiveS.dat, each with its own .bak.
            if (File.Exists(savePath + "hiveH.dat") && new FileInfo(savePath + "hiveH.dat").Length > 0)
            {
                File.Copy(savePath + "hiveH.dat", savePath + "hiveH.dat.bak", true);
                backup = true;
                Debug.Log("Created backup file..");
            }

            using (var fs = new FileStream(savePath + "hiveH.dat", FileMode.Create))
            {
                try
                {
                    model.Serialize(fs, ps);
                    saved = true;
                }
                catch (System.Exception e)
                {
                    Debug.LogError("Saving permanent info failed! " + e.StackTrace);
                }
            }

            if (!saved && backup)
            {
                Debug.LogError("Restoring backup file");
                File.Copy(savePath + "hiveH.dat.bak", savePath + "hiveH.dat", true);
                Debug.Log("Backup restored");
            }
            if (backup)
            {
                File.Delete(savePath + "hiveH.dat.bak");
            }
            if (!saved && !backup && File.Exists(savePath + "hiveH.dat"))
            {
                File.Delete(savePath + "hiveH.dat");
            }

            Debug.Log("Permanent info save complete!");
        }
        else if (difficulty == (int)MainMenuSub.Difficulty.Insane)
        {
            if (File.Exists(savePath + "hiveI.dat") && new FileInfo(savePath + "hiveI.dat").Length > 0)
            {
                File.Copy(savePath + "hiveI.dat", savePath + "hiveI.dat.bak", true);
                backup = true;
                Debug.Log("Created backup file..");
            }

            using (var fs = new FileStream(savePath + "hiveI.dat", FileMode.Create))
            {
                try
                {
                    model.Serialize(fs, ps);
                    saved = true;
                }
                catch (System.Exception e)
                {
                    Debug.LogError("Saving permanent info failed! " + e.StackTrace);
                }
            }

            if (!saved && backup)
            {
                Debug.LogError("Restoring backup file");
                File.Copy(savePath + "hiveI.dat.bak", savePath + "hiveI.dat", true);
                Debug.Log("Backup restored");
            }
            if (backup)
            {
                File.Delete(savePath + "hiveI.dat.bak");
            }
            if (!saved && !backup && File.Exists(savePath + "hiveI.dat"))
            {
                File.Delete(savePath + "hiveI.dat");
            }

            Debug.Log("Permanent info save complete!");
        }
        else if (difficulty == (int)MainMenuSub.Difficulty.Sandbox)
        {
            if (File.Exists(savePath + "hiveS.dat") && new FileInfo(savePath + "hiveS.dat").Length > 0)
            {
                File.Copy(savePath + "hiveS.dat", savePath + "hiveS.dat.bak", true);
                backup = true;
                Debug.Log("Created backup file..");
            }

            using (var fs = new FileStream(savePath + "hiveS.dat", FileMode.Create))
            {
                try
                {
                    model.Serialize(fs, ps);
                    saved = true;
                }
                catch (System.Exception e)
                {
                    Debug.LogError("Saving permanent info failed! " + e.StackTrace);
                }
            }

            if (!saved && backup)
            {
                Debug.LogError("Restoring backup file");
                File.Copy(savePath + "hiveS.dat.bak", savePath + "hiveS.dat", true);
                Debug.Log("Backup restored");
            }
            if (backup)
            {
                File.Delete(savePath + "hiveS.dat.bak");
            }
            if (!saved && !backup && File.Exists(savePath + "hiveS.dat"))
            {
                File.Delete(savePath + "hiveS.dat");
            }

            Debug.Log("Permanent info save complete!");
        }
    }

    /// <summary>
    /// Saves the current game to hiveSave.dat, hiveSaveH.dat, hiveSaveI.dat or hiveSaveS.dat,
    /// chosen by difficulty, with the same backup, write, restore and cleanup steps as
    /// SavePermanent. These files are separate from the permanent ones, so saving a game leaves
    /// progress files untouched.
    /// </summary>
    public void SaveGame(PSave ps, int difficulty)
    {
        Debug.Log("SAVING!!!! " + (ps != null ? ps.currentLevel.ToString() : null));

        if (ps == null)
        {
            Debug.LogError("SavePermanent: input is null!");
            return;
        }
        // PSave is stamped with PERMANENT_SAVE_VERSION as well, on the caller's own object.
        ps.permanentSaveFileVersion = PERMANENT_SAVE_VERSION;
        bool saved = false;
        bool backup = false;

        if (difficulty == (int)MainMenuSub.Difficulty.Normal)
        {
            if (File.Exists(savePath + "hiveSave.dat") && new FileInfo(savePath + "hiveSave.dat").Length > 0)
            {
                File.Copy(savePath + "hiveSave.dat", savePath + "hiveSave.dat.bak", true);
                backup = true;
                Debug.Log("Created backup file..");
            }

            // The file is truncated before serializing; the backup taken above is what lets the
            // previous game be restored if Serialize throws.
            using (var fs = new FileStream(savePath + "hiveSave.dat", FileMode.Create))
            {
                try
                {
                    model.Serialize(fs, ps);
                    saved = true;
                }
                catch (System.Exception e)
                {
                    Debug.LogError("Saving permanent info failed! " + e.StackTrace);
                }
            }
            // Restore, cleanup and removal of a partial file follow the same rules as in
            // SavePermanent.
            if (!saved && backup)
            {
                Debug.LogError("Restoring backup file");
                File.Copy(savePath + "hiveSave.dat.bak", savePath + "hiveSave.dat", true);
                Debug.Log("Backup restored");
            }
            if (backup)
            {
                File.Delete(savePath + "hiveSave.dat.bak");
            }
            if (!saved && !backup && File.Exists(savePath + "hiveSave.dat"))
            {
                File.Delete(savePath + "hiveSave.dat");
            }

            Debug.Log("Permanent info save complete!");
        }
        else if (difficulty == (int)MainMenuSub.Difficulty.Hard)
        {
            // The remaining difficulties repeat this sequence, each on its own hiveSave file.
            if (File.Exists(savePath + "hiveSaveH.dat") && new FileInfo(savePath + "hiveSaveH.dat").Length > 0)
            {
                File.Copy(savePath + "hiveSaveH.dat", savePath + "hiveSaveH.dat.bak", true);
                backup = true;
                Debug.Log("Created backup file..");
            }

            using (var fs = new FileStream(savePath + "hiveSaveH.dat", FileMode.Create))
            {
                try
                {
                    model.Serialize(fs, ps);
                    saved = true;
                }
                catch (System.Exception e)
                {
                    Debug.LogError("Saving permanent info failed! " + e.StackTrace);
                }
            }

            if (!saved && backup)
            {
                Debug.LogError("Restoring backup file");
                File.Copy(savePath + "hiveSaveH.dat.bak", savePath + "hiveSaveH.dat", true);
                Debug.Log("Backup restored");
            }
            if (backup)
            {
                File.Delete(savePath + "hiveSaveH.dat.bak");
            }
            if (!saved && !backup && File.Exists(savePath + "hiveSaveH.dat"))
            {
                File.Delete(savePath + "hiveSaveH.dat");
            }

            Debug.Log("Permanent info save complete!");
        }
        else if (difficulty == (int)MainMenuSub.Difficulty.Insane)
        {
            if (File.Exists(savePath + "hiveSaveI.dat") && new FileInfo(savePath + "hiveSaveI.dat").Length > 0)
            {
                File.Copy(savePath + "hiveSaveI.dat", savePath + "hiveSaveI.dat.bak", true);
                backup = true;
                Debug.Log("Created backup file..");
            }

            using (var fs = new FileStream(savePath + "hiveSaveI.dat", FileMode.Create))
            {
                try
                {
                    model.Serialize(fs, ps);
                    saved = true;
                }
                catch (System.Exception e)
                {
                    Debug.LogError("Saving permanent info failed! " + e.StackTrace);
                }
            }

            if (!saved && backup)
            {
                Debug.LogError("Restoring backup file");
                File.Copy(savePath + "hiveSaveI.dat.bak", savePath + "hiveSaveI.dat", true);
                Debug.Log("Backup restored");
            }
            if (backup)
            {
                File.Delete(savePath + "hiveSaveI.dat.bak");
            }
            if (!saved && !backup && File.Exists(savePath + "hiveSaveI.dat"))
            {
                File.Delete(savePath + "hiveSaveI.dat");
            }

            Debug.Log("Permanent info save complete!");
        }
        else if (difficulty == (int)MainMenuSub.Difficulty.Sandbox)
        {
            if (File.Exists(savePath + "hiveSaveS.dat") && new FileInfo(savePath + "hiveSaveS.dat").Length > 0)
            {
                File.Copy(savePath + "hiveSaveS.dat", savePath + "hiveSaveS.dat.bak", true);
                backup = true;
                Debug.Log("Created backup file..");
            }

            using (var fs = new FileStream(savePath + "hiveSaveS.dat", FileMode.Create))
            {
                try
                {
                    model.Serialize(fs, ps);
                    saved = true;
                }
                catch (System.Exception e)
                {
                    Debug.LogError("Saving permanent info failed! " + e.StackTrace);
                }
            }

            if (!saved && backup)
            {
                Debug.LogError("Restoring backup file");
                File.Copy(savePath + "hiveSaveS.dat.bak", savePath + "hiveSaveS.dat", true);
                Debug.Log("Backup restored");
            }
            if (backup)
            {
                File.Delete(savePath + "hiveSaveS.dat.bak");
            }
            if (!saved && !backup && File.Exists(savePath + "hiveSaveS.dat"))
            {
                File.Delete(savePath + "hiveSaveS.dat");
            }

            Debug.Log("Permanent info save complete!");
        }
    }

    public bool LoadGame(out PSave result, int difficulty)
    {
        // Reads the current-game file for the difficulty with the ProtoBuf model. error is never
        // set, so the method returns false only for an empty file. A missing file or an unknown
        // difficulty gives true with a null result, which callers must check.
        result = null;
        bool error = false;
        PSave sgd = null;

        //	Load Save Game file

        if (difficulty == (int)MainMenuSub.Difficulty.Normal)
        {
            if (File.Exists(savePath + "hiveSave.dat"))
            {
                Debug.Log("Save file found, version 3+");
                if (new FileInfo(savePath + "hiveSave.dat").Length == 0)
                {
                    Debug.LogError("Save file exists but is empty!");
                    return false;
                }

                using (var fs = File.OpenRead(savePath + "hiveSave.dat"))
                {
                    // Exceptions thrown by Deserialize are not caught here and reach the caller.
                    sgd = model.Deserialize(fs, null, typeof(PSave)) as PSave;
                }
            }
        }
        else if (difficulty == (int)MainMenuSub.Difficulty.Hard)
        {
            if (File.Exists(savePath + "hiveSaveH.dat"))
            {
                Debug.Log("Save file found, version 3+");
                if (new FileInfo(savePath + "hiveSaveH.dat").Length == 0)
                {
                    Debug.LogError("Save file exists but is empty!");
                    return false;
                }

                using (var fs = File.OpenRead(savePath + "hiveSaveH.dat"))
                {
                    sgd = model.Deserialize(fs, null, typeof(PSave)) as PSave;
                }
            }
        }
        else if (difficulty == (int)MainMenuSub.Difficulty.Insane)
        {
            if (File.Exists(savePath + "hiveSaveI.dat"))
            {
                Debug.Log("Save file found, version 3+");
                if (new FileInfo(savePath + "hiveSaveI.dat").Length == 0)
                {
                    Debug.LogError("Save file exists but is empty!");
                    return false;
                }

                using (var fs = File.OpenRead(savePath + "hiveSaveI.dat"))
                {
                    sgd = model.Deserialize(fs, null, typeof(PSave)) as PSave;
                }
            }
        }
        else if (difficulty == (int)MainMenuSub.Difficulty.Sandbox)
        {
            if (File.Exists(savePath + "hiveSaveS.dat"))
            {
                Debug.Log("Save file found, version 3+");
                if (new FileInfo(savePath + "hiveSaveS.dat").Length == 0)
                {
                    Debug.LogError("Save file exists but is empty!");
                    return false;
                }

                using (var fs = File.OpenRead(savePath + "hiveSaveS.dat"))
                {
                    sgd = model.Deserialize(fs, null, typeof(PSave)) as PSave;
                }
            }
        }
        Debug.Log("LoadPermanent complete, error = " + error);
        if (!error)
        {
            result = sgd;
        }

        return !error;
    }

    //----------------------------------------------------------------------------------------------

    // Quicksaves & named saves

    public string[] LoadSaves()
    {
        // Directory.GetFiles returns full paths, not bare names, for every file in Saves, in no
        // guaranteed order; a missing folder yields an empty array instead.
        string path = savePath + "Saves" + System.IO.Path.DirectorySeparatorChar;
        if (!Directory.Exists(path))
        {
            return new string[] { };
        }
        return Directory.GetFiles(path);
    }

    public void SaveGame(PSave ps, string name, bool quickSave)
    {
        // Writes ps to Saves/<name>.dat with the same backup, write, restore and cleanup steps as
        // the difficulty-based writers, creating the Saves folder on first use.
        Debug.Log("SAVING!!!! " + (ps != null ? ps.currentLevel.ToString() : null));

        if (ps == null)
        {
            Debug.LogError("SavePermanent: input is null!");
            return;
        }
        ps.permanentSaveFileVersion = PERMANENT_SAVE_VERSION;
        bool saved = false;
        bool backup = false;

        string path = savePath + "Saves" + System.IO.Path.DirectorySeparatorChar;
        string filePath = path + name;
        // The .dat suffix is added unless the name already ends with it in any letter case:
        // "Slot1" becomes "Slot1.dat", while "Slot1.DAT" is kept as it is.
        if (!filePath.ToLowerInvariant().EndsWith(".dat")) filePath += ".dat";
        if (!Directory.Exists(path)) Directory.CreateDirectory(path);

        if (File.Exists(filePath) && new FileInfo(filePath).Length > 0)
        {
            // The .bak sits beside the save in the Saves folder until the cleanup below deletes
            // it.
            File.Copy(filePath, filePath + ".bak", true);
            backup = true;
            Debug.Log("Created backup file..");
        }

        using (var fs = new FileStream(filePath, FileMode.Create))
        {
            try
            {
                model.Serialize(fs, ps);
                saved = true;
            }
            catch (System.Exception e)
            {
                Debug.LogError("Saving permanent info failed! " + e.StackTrace);
			}
        }
        if (!saved && backup)
        {
            Debug.LogError("Restoring backup file");
            File.Copy(filePath + ".bak", filePath, true);
            Debug.Log("Backup restored");
        }
        if (backup)
        {
            File.Delete(filePath + ".bak");
        }
        // A failed write with no earlier file leaves nothing behind, so the methods that list the
        // Saves folder do not pick up a partial save from it.
        if (!saved && !backup && File.Exists(filePath))
        {
            File.Delete(filePath);
        }

        Debug.Log("Permanent info save complete!");
    }

    public bool LoadGame(out PSave result, string name)
    {
        // Reads Saves/<name> with name used exactly as given, so it must already include the .dat
        // extension that the saving overload adds, as in "Slot1.dat". Unlike the difficulty
        // overload, a missing file returns false.
        result = null;
		PSave sgd = null;

        //	Load Save Game file

        string path = savePath + "Saves" + System.IO.Path.DirectorySeparatorChar;
        string filePath = path + name;

        if (Directory.Exists(path) && File.Exists(filePath))
        {
            if (new FileInfo(filePath).Length == 0)
            {
                Debug.LogError("Save file exists but is empty!");
                return false;
            }

            using (var fs = File.OpenRead(filePath))
            {
                sgd = model.Deserialize(fs, null, typeof(PSave)) as PSave;
            }
        }

		// A save is accepted only when its saveVersion equals MapVersion.GetMapVersion for its
		// mapNumber; for example, a save recorded as version 2 of a map that now reports 3 is
		// refused, and result stays null.
		if(sgd == null || sgd.saveVersion != MapVersion.GetMapVersion(sgd.mapNumber))
		{
			return false;
		}

        result = sgd;
        return true;
    }

    public bool LoadLatestGame(out PSave result)
    {
        // Deserializes every file in Saves, keeps the one with the largest date and then applies
        // the same map-version check as LoadGame. Only the newest save is checked, so the method
        // returns false when that one fails, even if an older save would pass.
        result = null;
        PSave sgd = null;

        string path = savePath + "Saves" + System.IO.Path.DirectorySeparatorChar;

        if (Directory.Exists(path))
        {
            var info = new DirectoryInfo(path).GetFiles();
            if (info.Length == 0)
            {
                Debug.LogError("No saves");
                return false;
            }

            // Starting at 0 with a strict comparison means a save needs a date above 0 to be
            // chosen, and on equal dates the first file listed wins; dates 100, 250, 250 pick the
            // first 250.
            long newestSave = 0;
            for (int i = 0; i < info.Length; i++)
			{
                // Every file in the folder is read as a PSave, whatever its name or extension.
                using (var fs = info[i].OpenRead())
                {
                    PSave sgdL = model.Deserialize(fs, null, typeof(PSave)) as PSave;
                    if (sgdL != null && sgdL.date > newestSave)
                    {
                        sgd = sgdL;
                        newestSave = sgdL.date;
                    }
                }
            }
        }

        if (sgd == null || sgd.saveVersion != MapVersion.GetMapVersion(sgd.mapNumber))
        {
            return false;
        }

        result = sgd;
        return true;
    }

    public string GetOldestQuickSave()
    {
        // Returns the bare file name, without the folder, of the quicksave with the smallest date.
        // It returns an empty string when the folder is missing or empty or holds fewer than three
        // quicksaves. The bare name fits RemoveSave, which adds the Saves folder itself.
        string result = "";

        string path = savePath + "Saves" + System.IO.Path.DirectorySeparatorChar;

        if (Directory.Exists(path))
        {
            var info = new DirectoryInfo(path).GetFiles();
            if (info.Length == 0)
            {
                Debug.LogError("No saves");
                return result;
            }

            long oldestSave = long.MaxValue;
            int qSaveCount = 0;
            for (int i = 0; i < info.Length; i++)
            {
                FileInfo f = info[i];
                // Quicksaves are recognised only by name: any file whose name contains "quicksave"
                // in any letter case counts, whatever its extension.
                if (f.Name.ToLowerInvariant().Contains("quicksave"))
                {
                    qSaveCount++;
                    using (var fs = f.OpenRead())
                    {
                        PSave sgdL = model.Deserialize(fs, null, typeof(PSave)) as PSave;
                        // Strict less-than keeps the first listed file on equal dates; quicksaves
                        // dated 10, 5 and 7 return the name of the one dated 5.
                        if (sgdL != null && sgdL.date < oldestSave)
                        {
                            result = f.Name;
                            oldestSave = sgdL.date;
                        }
                    }
                }
            }

            // Below three quicksaves no name is offered, even though the oldest was found above,
            // so two quicksaves give an empty string.
            if(qSaveCount < 3)
            {
                result = "";
            }
        }

        return result;
    }

    public void RemoveSave(string name)
    {
        // Deletes Saves/<name> when it exists and does nothing otherwise; name is used as given,
        // so it must include the extension, as the names from GetOldestQuickSave do.
        string path = savePath + "Saves" + System.IO.Path.DirectorySeparatorChar;
        string filePath = path + name;

        if (Directory.Exists(path) && File.Exists(filePath))
        {
            File.Delete(filePath);
        }
    }

}
