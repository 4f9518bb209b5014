/*
 * Saves and loads game state as JSON text files under a folder in Unity's persistent data path,
 * one file per save type. Each CSaveFile subclass names its own file. GetLoadOperation hands out
 * one cached SaveLoadOperation per type: its Load reads the file once and keeps the result in Data
 * for later callers, ReLoad rereads it, and Save writes Data back. The manager's own Save writes
 * any save object directly. All methods are coroutines, but they do their file work synchronously
 * before finishing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public abstract class CSaveFile
{ 
    public abstract string GetFileName();
}

public class CSaveManager : MonoBehaviour
{
    public class SaveLoadOperationBase
    {

    }

    public class SaveLoadOperation<T> : SaveLoadOperationBase
        where T : CSaveFile, new()
    {
        CSaveManager saveManager;
        public T Data;

        public SaveLoadOperation(CSaveManager saveMgr)
        {
            saveManager = saveMgr;
        }

        /// <summary>
        /// Builds a throwaway T only because GetFileName is an instance method; ReLoad and Save do
        /// the same to find the path.
        /// </summary>
        public bool FileExist()
        {
            T file = new T();
            var fileName = file.GetFileName();
            var path = Path.Combine(SaveFolder, fileName);
            return File.Exists(path);
        }

        public IEnumerator Load()
        {
            // Skips reading once Data is set, so after the first successful load every caller of
            // the cached operation shares one in-memory object until ReLoad replaces it.
            if(Data != null)
            {
                yield break;
            }
            yield return saveManager.StartCoroutine(ReLoad());
        }

        public IEnumerator ReLoad()
        {
            T newData = new T();
            var fileName = newData.GetFileName();
            var path = Path.Combine(SaveFolder, fileName);
            // With no file on disk Data is left unchanged, which is null on a first load, so
            // callers must handle a missing save.
            if (FileExist())
            {
                string content = File.ReadAllText(path);
                Data = (T)JsonUtility.FromJson(content, typeof(T));
            }
            yield break;
        }

        public IEnumerator Save()
        {
            if (!Directory.Exists(SaveFolder))
            {
                Directory.CreateDirectory(SaveFolder);
            }

            // JsonUtility writes public fields, and items in the nested lists are written only
            // because their classes carry Serializable.
            string s = JsonUtility.ToJson(Data);

            T newData = new T();
            var fileName = newData.GetFileName();
            var path = Path.Combine(SaveFolder, fileName);
            // CreateText replaces any existing file with the new content.
            using (StreamWriter outputFile = File.CreateText(path))
            {
                outputFile.WriteLine(s);
            }
            yield break;
        }
    }

    /// <summary>
    /// Keyed by save type, so each type gets exactly one operation and one shared Data for the life
    /// of this manager.
    /// </summary>
    private Dictionary<Type, SaveLoadOperationBase> allCachedSave = new Dictionary<Type, SaveLoadOperationBase>();

    static string _saveFolder = string.Empty;
    public static string SaveFolder
    {
        get
        {
            // Computed on first use and cached for the rest of the run.
            if (string.IsNullOrEmpty(_saveFolder))
            {
                _saveFolder = Path.Combine(Application.persistentDataPath, "sv");
            }
            return _saveFolder;
        }
    }

    public IEnumerator Save(CSaveFile savefile)
    {
        if (!Directory.Exists(SaveFolder))
        {
            Directory.CreateDirectory(SaveFolder);
        }

        string s = JsonUtility.ToJson(savefile);

        var fileName = savefile.GetFileName();
        var path = Path.Combine(SaveFolder, fileName);
        using (StreamWriter outputFile = File.CreateText(path))
        {
            outputFile.WriteLine(s);
        }
        yield break;
    }

    public static void DeleteAll()
    {
        // Throws if the folder does not exist, and Directory.Delete without recursion also needs
        // the folder to be free of subfolders.
        string[] files = Directory.GetFiles(SaveFolder);
        for (int i = 0; i < files.Length; i++)
        {
            File.Delete(files[i]);
        }
        Directory.Delete(SaveFolder);
    }

    public SaveLoadOperation<T> GetLoadOperation<T>()
        where T : CSaveFile, new()
    {
        // Example: two calls for Inventory_SaveFile return the same operation, so a Load by one
        // caller makes Data visible to the other.
        if (allCachedSave.ContainsKey(typeof(T)))
        {
            return (SaveLoadOperation<T>)allCachedSave[typeof(T)];
        }
        SaveLoadOperation<T> operation = new SaveLoadOperation<T>(this);
        allCachedSave[typeof(T)] = operation;
        return operation;
    }

    #region Team Setting
    /// <summary>
    /// Each save class pairs lists of Serializable records with a constant file name returned by
    /// GetFileName; changing a constant points loading at a different file and leaves the old one
    /// unread.
    /// </summary>
    public class TeamFormation_SaveFile : CSaveFile
    {
        [Serializable]
        public class UnitFormationInfo
        {
            public string UnitInvId;
            public List<string> WeaponInvIds = new List<string>();
        }

        [Serializable]
        public class TeamFormationInfo
        {
            public string TeamName;
            public List<UnitFormationInfo> Units = new List<UnitFormationInfo>();
        }

        public List<TeamFormationInfo> Teams = new List<TeamFormationInfo>();
        public override string GetFileName()
        {
            return FileName;
        }

        public const string FileName = "s3f0001";
    }
    #endregion

    #region Inventory
    public class Inventory_SaveFile : CSaveFile
    {
        [Serializable]
        public class Item
        {
            public string InvId;
            public string Type;
            public string ItemId;
            public int Quantity;
        }

        public int g_Id = 0;
        public List<Item> Items = new List<Item>();
        public override string GetFileName()
        {
            return FileName;
        }

        public const string FileName = "s3f0002";
    }
    #endregion

    #region Unit Inventory
    public class UnitInventory_SaveFile : CSaveFile
    {
        [Serializable]
        public class Unit
        {
            public string InvId;
            public string UnitId;
            public int TotalExp;
            public List<string> WeaponInvIds = new List<string>();
        }

        public List<Unit> Units = new List<Unit>();
        public override string GetFileName()
        {
            return FileName;
        }

        public const string FileName = "s3f0003";
    }
    #endregion

    #region Weapon Inventory
    public class WeaponInventory_SaveFile : CSaveFile
    {
        [Serializable]
        public class Weapon
        {
            public string InvId;
            public string ActionId;
        }

        public List<Weapon> Weapons = new List<Weapon>();
        public override string GetFileName()
        {
            return FileName;
        }

        public const string FileName = "s3f0004";
    }
    #endregion

    #region Forge Inventory
    public class Forge_SaveFile : CSaveFile
    {
        [Serializable]
        public class ForgeRequest
        {
            public string ForgeRequestId;
            public string ForgeType;
            public string RecipeId;
            public string TimeStart; // HACK: python對c#之間 時間格式有很麻煩的問題
            public string TimeNeed;
            public bool Redeemed;
        }

        /// <summary>
        /// This default applies only when the stored JSON lacks the field; FromJson overwrites it
        /// with any saved value.
        /// </summary>
        public int MaxForgeRequest = 6;
        public int g_Id = 0;
        public int ForgeExp = 0;
        public List<ForgeRequest> Request = new List<ForgeRequest>();
        public List<ForgeRequest> History = new List<ForgeRequest>();
        public override string GetFileName()
        {
            return FileName;
        }

        public const string FileName = "s3f0005";

        
    }
    #endregion
}
