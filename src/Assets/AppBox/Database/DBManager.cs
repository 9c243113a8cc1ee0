/*
 * Persists game data rows in PlayerPrefs as GZip-compressed JSON, with a per-table id list that
 * records which rows exist. Init sets the key prefix and loads every table's id list. Rows are
 * then read lazily by GetTable or eagerly by Load, and kept in an in-memory cache. Sava registers
 * a row's id, caches the row and writes it; Remove deletes stored rows and their ids. Every key is
 * built by GetKey from the channel and account prefix, so SetChannelAndAccount must run before
 * anything is loaded or saved.
 */
using System;
using System.Text;
using UnityEngine;
using System.Collections.Generic;

public static class DBManager
{
    /// <summary>
    /// Gates every log line in this class; no logging happens while it is false.
    /// </summary>
    static bool isDebug = false;
    /// <summary>
    /// Prefix for every key GetKey builds; only SetChannelAndAccount sets it.
    /// </summary>
    static string tempKey = "";
    static string mainKey = "DEBUG";
    static string tableMapKey = "TABLEMAPKEY";
    static string tableIdMapKey = "TABLEIDMAPKEY";
    /// <summary>
    /// Per-table list of stored row ids plus the auto-id counter, keyed by table name; each entry
    /// is persisted under its own TABLEIDMAPKEY key.
    /// </summary>
    static Dictionary<string, SList> tableIdMap = new Dictionary<string, SList>();
    /// <summary>
    /// Cache of rows already loaded or added, keyed by table name and then row id; only its rows
    /// are persisted, one by one through SaveTable.
    /// </summary>
    static Dictionary<string, Dictionary<int, BaseTable>> tableMap = new Dictionary<string, Dictionary<int, BaseTable>>();
    static int totalTime = 0;
    public static bool isOpenEditorWindow = false;
    public static string channelId { get; private set; }
    public static string accountId { get; private set; }

    public static void Init()
    {
        SetChannelAndAccount("evdero", "evdero");
        LoadAllSList();
    }

    /// <summary>
    /// Both values are upper-cased, so "ab" and "AB" reach the same saved data. Example: ("a", "b")
    /// gives tempKey "DEBUG_A_B".
    /// </summary>
    public static void SetChannelAndAccount(string channel, string account)
    {
        channel = channel.ToUpper();
        channelId = channel;
        account = account.ToUpper();
        accountId = account;
        tempKey = "DEBUG_" + channelId + "_" + accountId;
        if (isDebug) Debug.Log("当前游戏使用的数据键:" + tempKey);
    }

    static void LoadAllSList()
    {
        // An SList is created for each TableName member even when nothing is stored yet, and that
        // entry is what later lets AddRelationId accept rows of that table.
        foreach (TableName tableName in Enum.GetValues(typeof(TableName)))
        {
            string funcName = tableName.ToString();
            if (!tableIdMap.ContainsKey(funcName))
            {
                tableIdMap[funcName] = new SList();
                tableIdMap[funcName].funcName = funcName;
            }
            string json = PlayerPrefs.GetString(GetKey(tableIdMapKey, funcName));
            if (isDebug) Debug.Log("加载数据关联列表 " + funcName + " 完成");
            if (isDebug) Debug.Log(json);
            // An empty string means no id list was ever saved for this table, so the fresh empty
            // SList is kept.
            if (!string.IsNullOrEmpty(json))
            {
                json = ZipHelper.GZipDecompressString(json);
                // FromJsonOverwrite fills the existing SList in place, so the funcName set above
                // is replaced by the saved value.
                JsonUtility.FromJsonOverwrite(json, tableIdMap[funcName]);
            }
        }

    }
    public static SList GetSList(TableName tableName)
    {
        return GetSList(tableName.ToString());
    }
    /// <summary>
    /// Returns null for a name that LoadAllSList did not register.
    /// </summary>
    static SList GetSList(string funcName)
    {
        SList list = null;
        tableIdMap.TryGetValue(funcName, out list);
        return list;
    }


    //单行表 id为1
    public static T GetTable<T>(TableName tableName) where T : BaseTable, new()
    {
        return GetTable<T>(tableName, 1);
    }
    public static T GetTable<T>(TableName tableName, int id) where T : BaseTable, new()
    {
       return GetTable<T>(tableName.ToString(), id);
    }
    /// <summary>
    /// Serves the cached row when there is one. Otherwise Load reads it from PlayerPrefs, which
    /// yields null when the id is not in the table's id list. The cast throws if the cached row is
    /// not a T.
    /// </summary>
    static T GetTable<T>(string funcName, int id) where T : BaseTable, new()
    {
        if (tableMap.ContainsKey(funcName)
            && tableMap[funcName].ContainsKey(id))
        {
            return (T)tableMap[funcName][id];
        }
        else
        {
            return Load<T>(funcName, id);
        }
    }



    public static List<T> GetTableList<T>(TableName tableName) where T : BaseTable, new()
    {
        return GetTableList<T>(tableName.ToString());
    }

    /// <summary>
    /// Walks the id list in its stored order and skips ids whose row cannot be loaded. The result
    /// can therefore be shorter than the list, and it is empty for an unknown or empty table.
    /// </summary>
    public static List<T> GetTableList<T>(string funcName) where T : BaseTable, new()
    {
        List<T> list = new List<T>();
        if (tableIdMap.ContainsKey(funcName)
            && tableIdMap[funcName].list != null
            && tableIdMap[funcName].list.Count > 0)
        {
            tableIdMap[funcName].list.ForEach((id) =>
            {
                T t = GetTable<T>(funcName, id);
                if (t != null)
                {
                    list.Add(t);
                }
            });
        }
        return list;
    }


    public static T Load<T>(TableName tableName, int id) where T : BaseTable, new()
    {

        return Load<T>(tableName.ToString(), id);
    }
    /// <summary>
    /// Always builds a new T from storage, even when the id is already cached. In that case
    /// AddTable keeps the cached instance, and the object returned here is not cached.
    /// </summary>
    static T Load<T>(string funcName, int id) where T : BaseTable, new()
    {
        T t = default(T);
        if (tableIdMap.ContainsKey(funcName)
            && tableIdMap[funcName].list != null
            && tableIdMap[funcName].list.Contains(id))
        {
            t = new T();
            // Key layout is prefix_TABLEMAPKEY_name_id, the same key SaveTable writes and
            // DeleteTableData removes.
            string json = PlayerPrefs.GetString(GetKey(tableMapKey, funcName, id + ""));
            if (isDebug) Debug.Log(string.Format("加载表 {0} : {1} 完成", funcName, t.id));
            if (isDebug) Debug.Log(json);
            json = ZipHelper.GZipDecompressString(json);
            JsonUtility.FromJsonOverwrite(json, t);
            AddTable(t);
        }

        return t;
    }

    public static string GetString(TableName tableName)
    {
        return GetString(tableName, 1);
    }
    public static string GetString(TableName tableName, int id)
    {
        return GetString(tableName.ToString(), id);
    }

    /// <summary>
    /// Returns the stored value still compressed, exactly as GZipCompressString wrote it, or null
    /// when the id is not listed.
    /// </summary>
    public static string GetString(string funcName, int id)
    {
        string json = null;
        if (tableIdMap.ContainsKey(funcName)
            && tableIdMap[funcName].list != null
            && tableIdMap[funcName].list.Contains(id))
        {
            json = PlayerPrefs.GetString(GetKey(tableMapKey, funcName, id + ""));
        }

        return json;
    }
    
    public static bool Load<T>(TableName tableName) where T : BaseTable, new()
    {
        return Load<T>(tableName.ToString());
    }
    /// <summary>
    /// Returns true whenever the table has ids to load, even if some rows come back null.
    /// </summary>
    static bool Load<T>(string funcName) where T : BaseTable, new()
    {
        if (tableIdMap.ContainsKey(funcName) 
            && tableIdMap[funcName].list != null 
            && tableIdMap[funcName].list.Count > 0)
        {

            tableIdMap[funcName].list.ForEach((id) =>
            {
                Load<T>(funcName, id);
            });
            return true;
        }
        return false;
    }

    public static void Load()
    {
        
    }

    /// <summary>
    /// Order matters: AddRelationId assigns a fresh id to a row whose id is 0 before AddTable and
    /// SaveTable use that id as a key. SaveTable writes the row even when it was already registered
    /// or cached.
    /// </summary>
    public static void Sava<T>(T t) where T : BaseTable, new()
    {
        AddRelationId(t);
        AddTable(t);
        SaveTable(t);
    }

    public static void Save(TableName tableName)
    {
        Save(tableName.ToString());
    }
    /// <summary>
    /// Rewrites every cached row of the table; rows never loaded into the cache are left as stored.
    /// </summary>
    static void Save(string funcName)
    {
        if (tableMap.ContainsKey(funcName))
        {
            foreach (KeyValuePair<int, BaseTable> item in tableMap[funcName])
            {
                Sava(item.Value);
            }
        }
    }
    public static void Save()
    {
        foreach (KeyValuePair<string, Dictionary<int, BaseTable>> item in tableMap)
        {
            foreach (KeyValuePair<int, BaseTable> v in item.Value)
            {
                Sava(v.Value);
            }
        }
    }
    /// <summary>
    /// Writes the whole id list and countId as one compressed JSON value, replacing the previous
    /// one.
    /// </summary>
    static void SavaSList(SList list)
    {
        if (list == null) return;
        string funcName = list.funcName;
        string json = JsonUtility.ToJson(list);
        if (isDebug) Debug.Log("数据关联列表 " + funcName + " 更新完成");
        if (isDebug) Debug.Log(json);
        json = ZipHelper.GZipCompressString(json);
        PlayerPrefs.SetString(GetKey(tableIdMapKey, funcName), json);
    }

    static void SaveTable<T>(T t) where T : BaseTable, new()
    {
        if (t == null) return;
        // The key uses the runtime type name, so Load finds the row again only when that name
        // equals the TableName member used to read it.
        string funcName = t.GetType().ToString();
        string json = JsonUtility.ToJson(t);
        if (isDebug) Debug.Log(string.Format("表 {0} : {1} 数据存储完成",funcName, t.id));
        if (isDebug) Debug.Log(json);
        json = ZipHelper.GZipCompressString(json);
        PlayerPrefs.SetString(GetKey(tableMapKey, funcName, t.id + ""), json);

    }

    public static bool Add<T>(T t) where T : BaseTable
    {
        if (AddRelationId(t) && AddTable(t)) return true;
        return false;
    }
    /// <summary>
    /// Works only for tables registered by LoadAllSList; for any other name it returns false and
    /// leaves id 0 as it is. Example: countId 5 with id 0 gives id 6, adds 6 to the list and raises
    /// countId to 6. A row with id 9 that is not yet listed is added, and countId stays at 5. An id
    /// that is already listed returns false and nothing is written.
    /// </summary>
    static bool AddRelationId<T>(T t) where T : BaseTable
    {
        string funcName = t.GetType().ToString();
        if (tableIdMap.ContainsKey(funcName)
            && tableIdMap[funcName].list != null)
        {
            bool change = false;
            if (t.id == 0)
            {
                t.id = tableIdMap[funcName].countId + 1;
                change = true;
            }
            if (!tableIdMap[funcName].list.Contains(t.id))
            {
                tableIdMap[funcName].list.Add(t.id);
                if (change)
                {
                    tableIdMap[funcName].countId++;
                }
                SavaSList(tableIdMap[funcName]);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns false and keeps the existing entry when the id is already cached.
    /// </summary>
    static bool AddTable<T>(T t) where T : BaseTable
    {
        string funcName = t.GetType().ToString();
        if (!tableMap.ContainsKey(funcName))
        {
            tableMap.Add(funcName, new Dictionary<int, BaseTable>());
        }
        if (!tableMap[funcName].ContainsKey(t.id))
        {
            tableMap[funcName].Add(t.id, t);
            return true;
        }
        return false;
    }

    public static bool Remove(TableName tableName)
    {
        return Remove(tableName.ToString());
    }
    /// <summary>
    /// Deletes stored data for every listed id and saves the now empty list. It then deletes data
    /// for every cached id too, which covers rows that were cached without ever being listed.
    /// countId is not reset, so later auto ids continue from it. An unknown or empty table returns
    /// false and nothing is touched.
    /// </summary>
    static bool Remove(string funcName)
    {
        if (tableIdMap.ContainsKey(funcName)
            && tableIdMap[funcName].list != null
            && tableIdMap[funcName].list.Count > 0)
        {
            tableIdMap[funcName].list.ForEach(id => DeleteTableData(funcName, id));
            tableIdMap[funcName].list.Clear();
            SavaSList(tableIdMap[funcName]);
            if (tableMap.ContainsKey(funcName) && tableMap[funcName] != null)
            {
                foreach (KeyValuePair<int, BaseTable> item in tableMap[funcName])
                {
                    DeleteTableData(funcName, item.Key);
                }
                tableMap[funcName].Clear();
            }
            GC.Collect();
            return true;
        }
        return false;
    }
    /// <summary>
    /// The stored row is deleted whether or not it was cached: RemoveTable deletes it when cached,
    /// and the direct DeleteTableData call covers the uncached case.
    /// </summary>
    public static bool Remove<T>(T t) where T : BaseTable
    {
        if (RemoveRelationId(t))
        {
            if (!RemoveTable(t)) DeleteTableData(t.GetType().ToString(), t.id);
            return true;
        }
        return false;

    }
    static bool RemoveRelationId<T>(T t) where T : BaseTable
    {
        string funcName = t.GetType().ToString();
        if (tableIdMap.ContainsKey(funcName)
            && tableIdMap[funcName].list != null)
        {
            bool remove = tableIdMap[funcName].list.Remove(t.id);
            if (remove)
            {
                SavaSList(tableIdMap[funcName]);
            }
            return remove;
        }
        return false;
    }

    static bool RemoveTable<T>(T t) where T : BaseTable
    {
        string funcName = t.GetType().ToString();
        if (tableMap.ContainsKey(funcName))
        {
          bool remove =  tableMap[funcName].Remove(t.id);
            if (remove)
            {
                DeleteTableData(funcName, t.id);
            }
            return remove;
        }
        return false;
    }


    static void DeleteTableData(string funcName,int id)
    {
        PlayerPrefs.DeleteKey(GetKey(tableMapKey, funcName, id+""));
        if (isDebug) Debug.Log(string.Format("表 {0} : {1} 删除完成", funcName, id));
    }

    /// <summary>
    /// DeleteAll wipes every PlayerPrefs key, including the game time and entries this class did
    /// not write. The id lists are not reloaded here, so AddRelationId refuses every row until they
    /// are loaded again.
    /// </summary>
    public static void Clear()
    {
        PlayerPrefs.DeleteAll();
        tableIdMap.Clear();
        tableMap.Clear();
        GC.Collect();
    }

    /// <summary>
    /// Appends each non-null argument after an underscore, in order. Example: with tempKey
    /// "DEBUG_A_B", GetKey("TABLEMAPKEY", "X", "3") gives "DEBUG_A_B_TABLEMAPKEY_X_3".
    /// </summary>
    public static string GetKey(string arg0 = null, string arg1 = null, string arg2 = null, string arg3 = null)
    {
        string key = tempKey;
        if (arg0 != null)
        {
            key += "_" + arg0;
        }
        if (arg1 != null)
        {
            key += "_" + arg1;
        }
        if (arg2 != null)
        {
            key += "_" + arg2;
        }
        if (arg3 != null)
        {
            key += "_" + arg3;
        }
        return key;
    }
    /// <summary>
    /// Uses the fixed key "gametime" without the channel and account prefix, so the value is shared
    /// across accounts; it is 0 when unset.
    /// </summary>
    public static int GetGameTime()
    {
        return PlayerPrefs.GetInt("gametime");
    }

    public static void SetGameTime(int time)
    {
        totalTime = time;
        PlayerPrefs.SetInt("gametime", totalTime);
    }
}

/// <summary>
/// Persisted id list of one table; countId is the last id that AddRelationId assigned
/// automatically.
/// </summary>
[Serializable]
public class SList
{
    public string funcName;
    public int countId;
    public List<int> list = new List<int>();
}

/// <summary>
/// Base for every stored row; id is the row's key inside its table, and 0 means AddRelationId has
/// not assigned one yet.
/// </summary>
[Serializable]
public class BaseTable
{
    public int id;
    public bool anti;
}
