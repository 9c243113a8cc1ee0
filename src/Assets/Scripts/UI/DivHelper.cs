/*
 * An editor-only debug key handler. F11 calls NetController.SetDisable for the current role,
 * number and letter keys load map resources into the DivTable, and Space advances through
 * DataManager.NextMap. Loading a map decompresses a gzip JSON text resource, overwrites DivTable
 * record 1 with it, saves the record and broadcasts DivTableChange. isOk comes from
 * Utility.IsEditor in Start, so outside the editor Update does nothing.
 */
using UnityEngine;

public class DivHelper : MonoBehaviour
{
    int level1 = 1;
    string maptag = "b";
    int level2 = 101;
    int level3 = 501;
    int level4 = 1001;

    int currentSysId = 2001;
    int currentLevet = 0;
    bool isOk = false;

    // Start is called before the first frame update
    void Start()
    {
        isOk = Utility.IsEditor();
    }

    // Update is called once per frame
    void Update()
    {
        if (isOk && Input.GetKeyDown(KeyCode.F11))
        {
            NetController.SetDisable(DataManager.userData.GetRoleId(), null);
        }

        if (!isOk)
        {
            return;
        }
        // Each key below sets level1 or maptag and then calls the parameterless Load, which reads
        // the resource named by currentSysId.
        if (Input.GetKeyDown(KeyCode.F1))
        {
            // 加载对应的副本
            level1 = 1;
            Load();
            return;
        }
        
        if (Input.GetKeyDown(KeyCode.F2))
        {
            // 加载对应的副本
            level1 = 2;
            Load();
            return;
        }

        if (Input.GetKeyDown(KeyCode.F3))
        {
            // 加载对应的副本
            level1 = 3;
            Load();
            return;
        }

        if (Input.GetKeyDown(KeyCode.F4))
        {
            // 加载对应的副本
            level1 = 4;
            Load();
            return;
        }

        if (Input.GetKeyDown(KeyCode.F5))
        {
            // 加载对应的副本
            level1 = 5;
            Load();
            return;
        }

        if (Input.GetKeyDown(KeyCode.A))
        {
            // 加载对应的副本
            this.maptag = "a";
            Load();
            return;
        }

        if (Input.GetKeyDown(KeyCode.B))
        {
            // 加载对应的副本
            this.maptag = "b";
            Load();
            return;
        }
        
        if (Input.GetKeyDown(KeyCode.C))
        {
            // 加载对应的副本
            this.maptag = "c";
            Load();
            return;
        }

        if (Input.GetKeyDown(KeyCode.F))
        {
            // 加载对应的副本
            this.maptag = "f";
            Load();
            return;
        }        

        if (Input.GetKeyDown(KeyCode.G))
        {
            // 加载对应的副本
            this.maptag = "g";
            Load();
            return;
        }          

        if (Input.GetKeyDown(KeyCode.Space))
        {
            DataManager.NextMap();
            return;
        }
    }

    void Load()
    {
        // Each call loads Map_{currentSysId} and then advances it, so the first press loads
        // Map_2001 and the next loads Map_2002; once a resource is missing, it restarts at 2001.
        TextAsset textAsset = Pooler.GetResource<TextAsset>(string.Format("Map_{0}", this.currentSysId));
        if (textAsset == null)
        {
            // 加载回初始量
            this.currentSysId = 2001;
            Load();
            return;
        }
        this.currentSysId += 1;
        DivTable divTable = DBManager.GetTable<DivTable>(TableName.DivTable, 1);
        // FromJsonOverwrite fills the existing record in place, so fields absent from the JSON
        // keep their previous values.
        JsonUtility.FromJsonOverwrite(ZipHelper.GZipDecompressString(textAsset.text), divTable);
        DBManager.Sava<DivTable>(divTable);
        EventCenter.Broadcast<DivTable>(GameEvent.DivTableChange, divTable);
    }
    
    void Load(int sysId)
    {
        // This overload builds the name from maptag and level1, for example Map_b_1, and stores
        // sysId as currentSysId only after the resource is found.
        TextAsset textAsset = Pooler.GetResource<TextAsset>(string.Format("Map_{0}_{1}", this.maptag, this.level1));
        if (textAsset == null)
        {
            // 加载回初始量
            this.currentSysId = this.currentLevet;
            Load(this.currentSysId);
            return;
        }
        this.currentSysId = sysId;
        DivTable divTable = DBManager.GetTable<DivTable>(TableName.DivTable, 1);
        JsonUtility.FromJsonOverwrite(ZipHelper.GZipDecompressString(textAsset.text), divTable);
        DBManager.Sava<DivTable>(divTable);
        EventCenter.Broadcast<DivTable>(GameEvent.DivTableChange, divTable);
    }
}
