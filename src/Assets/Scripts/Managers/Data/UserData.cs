/*
 * Holds one player's client-side game state and answers the rule questions asked by the UI and the
 * battle flow: login and leaderboard data, the current map, hero stats, economy, day events and
 * turn-based combat. Tables arrive only through EventCenter broadcasts wired in RegisterListeners,
 * and each handler replaces a cached field or rebuilds a lookup (tiles, views, heroes, sciences),
 * so most getters assume the matching event has already fired. Map reveal state lives in mapViews
 * and mapRetouchs and grows through OnMapTouchedChange, which announces changed tiles with
 * MapReouchChange. Battle methods change the SoliderInfo_Fight objects inside fightTable directly
 * and report effects as AttackInfo broadcasts, with CheckGameOver setting win and fighting when
 * stacks die. Talents, treasures, sciences and mapTable.dayEventId supply most modifiers, combined
 * as percentage points through CalcAddValue or a damageRate sum.
 */
using System; 
using System.Collections.Generic; 
using UnityEngine; 
using LitJson; 
using System.Text; 

public class UserData : BaseData { 
    #region 缓存数据和逻辑 
    /// <summary>
    /// Heroes keyed by HeroTable.id. It is filled only by OnHerosChange through TryAdd, so the
    /// first table seen for an id stays and the map is never cleared in this class.
    /// </summary>
    private Dictionary<int, HeroTable> heroTableMap = new Dictionary<int, HeroTable>(); 
    /// <summary>
    /// Same heroes keyed by sysId, filled alongside heroTableMap with the same first-one-wins rule;
    /// GetHeroBySysId reads it.
    /// </summary>
    private Dictionary<int, HeroTable> heroTableSysIdMap = new Dictionary<int, HeroTable>(); 
    /// <summary>
    /// Saved runs keyed by the sysId of the hero inside each run's mapTable. GetHeroName and
    /// GetUpdateRankData read customHeroName from these entries.
    /// </summary>
    private Dictionary<int, MapGoOnTable> mapGoOnTableSysIdMap = new Dictionary<int, MapGoOnTable>(); 
    private UserTable userTable; //当前用户数据
    private MapTable mapTable; //当前地图数据
    private FightTable fightTable; //当前战斗数据
    private RebelTable rebelTable; //当前流放者数据
    private DataTable dataTableUser; //移民数据
    private DataTable dataTableGame; //当前数据
    private DataTable dataTableTotal; //统计数据
    private SettingTable settingTable; //设置数据
    private bool isLogining; //是否处于正在登录状态
    private string accessToken; //无限制访问令牌
    private string account; //账号
    private string userId; //玩家id
    private JsonData roleData; //玩家数据
    private JsonData rankData; //排行榜
    private JsonData rankLookData; //查看排行榜英雄
    private int clickNum; //开采次数
    /// <summary>
    /// DoMining succeeds on the click that brings clickNum up to this value and then resets the
    /// counter to 0.
    /// </summary>
    private int needClickNum = 100; //开采所需次数
    /// <summary>
    /// TileInfo by tile id for the current map, rebuilt from scratch in OnMapTableChange so
    /// GetTileById never sees tiles from a previous map.
    /// </summary>
    private Dictionary<int, TileInfo> tiles = new Dictionary<int, TileInfo>(); 
    /// <summary>
    /// Used as a set of tile ids that have become reachable next to explored ground; the value is
    /// always true and only membership is read.
    /// </summary>
    private Dictionary<int, bool> mapRetouchs = new Dictionary<int, bool>(); 
    /// <summary>
    /// Used as a set of tile ids inside the hero's sight. AddViewTile reports whether an id was
    /// new, which decides the flag sent with MapReouchChange.
    /// </summary>
    private Dictionary<int, bool> mapViews = new Dictionary<int, bool>(); 
    /// <summary>
    /// Filled by AddHighKey and cleared by ClearHighDic; GetHighValue only tests whether a property
    /// name is present.
    /// </summary>
    private Dictionary<string,bool> highScoreMap = new Dictionary<string, bool>(); //破纪录
    /// <summary>
    /// Rebuilt on each UserTable change so GetScienceInfo answers from the latest user data.
    /// </summary>
    private Dictionary<ScienceType, ScienceInfo> scienceMap = new Dictionary<ScienceType, ScienceInfo>(); 
    //获取唯一id
    public string GetUserId() { 
        // Reads a persisted id from PlayerPrefs under the key "UID" and creates one only when it
        // is empty, so later calls and later launches return the same value until PlayerPrefs is
        // cleared.
        string uid = PlayerPrefs.GetString("UID"); 
        if (string.IsNullOrEmpty(uid)) { 
            // The seed joins the current time from Utility.GetNowTime() with a random number in
            // 10000..99999 (the int upper bound of Random.Range is exclusive), for example the
            // time followed by "_48213"; it is then hashed with GetMD5_16 and lower-cased before
            // saving.
            uid = Utility.GetNowTime().ToString() + "_" + UnityEngine.Random.Range(10000, 100000); 
            uid = uid.GetMD5_16().ToLower(); 
            PlayerPrefs.SetString("UID", uid); 
        } 
        return uid; 
    } 

    //通知监听
    protected override void RegisterListeners() { 
        // Each AddListener below has a matching RemoveListener in RemoveListeners with the same
        // generic argument and handler, eighteen in both lists; keep the two lists in step when
        // adding or removing an event.
        base.RegisterListeners(); 
        EventCenter.AddListener<TalentType>(GameEvent.MoveToolChange, OnMoveToolChange); 
        EventCenter.AddListener<UserTable>(GameEvent.UserTableChange, OnUserTableChange); 
        EventCenter.AddListener<MapTable>(GameEvent.MapTableChange, OnMapTableChange); 
        EventCenter.AddListener(GameEvent.ViewChange, OnViewChange); 
        EventCenter.AddListener<FightTable>(GameEvent.FightChange, OnFightChange); 
        EventCenter.AddListener<int>(GameEvent.MapTouchedChange, OnMapTouchedChange); 
        EventCenter.AddListener<List<HeroTable>>(GameEvent.HerosChange, OnHerosChange); 
        EventCenter.AddListener<List<MapGoOnTable>>(GameEvent.MapGoOnChange, OnMapGoOnChange);
        EventCenter.AddListener<RebelTable>(GameEvent.RebelChange, OnRebelChange);
        EventCenter.AddListener<DataTable>(GameEvent.DataUserChange, OnDataUserChange);
        EventCenter.AddListener<DataTable>(GameEvent.DataGameChange, OnDataGameChange);
        EventCenter.AddListener<DataTable>(GameEvent.DataTotalChange, OnDataTotalChange);
        EventCenter.AddListener<SettingTable>(GameEvent.SettingTableChange, OnSettingTableChange);
        //无访问限制令牌
        EventCenter.AddListener<JsonData>(GameEvent.tokenChange, OnTokenChange);
        //账号信息
        EventCenter.AddListener<JsonData>(GameEvent.accountChange, AccountChange);
        //角色信息
        EventCenter.AddListener<JsonData>(GameEvent.roleChange, OnRoleChange);
        //排行榜
        EventCenter.AddListener<JsonData>(GameEvent.rankChange, OnRankChange);
        //查看排行榜英雄
        EventCenter.AddListener<JsonData>(GameEvent.rankHeroDataChange, OnRankHeroDataChange); 
    } 

    protected override void RemoveListeners() { 
        // Calls the base first, then detaches the same eighteen handlers that RegisterListeners
        // attached.
        base.RemoveListeners(); 
        EventCenter.RemoveListener<TalentType>(GameEvent.MoveToolChange, OnMoveToolChange); 
        EventCenter.RemoveListener<UserTable>(GameEvent.UserTableChange, OnUserTableChange); 
        EventCenter.RemoveListener<MapTable>(GameEvent.MapTableChange, OnMapTableChange); 
        EventCenter.RemoveListener(GameEvent.ViewChange, OnViewChange); 
        EventCenter.RemoveListener<FightTable>(GameEvent.FightChange, OnFightChange); 
        EventCenter.RemoveListener<int>(GameEvent.MapTouchedChange, OnMapTouchedChange); 
        EventCenter.RemoveListener<List<HeroTable>>(GameEvent.HerosChange, OnHerosChange); 
        EventCenter.RemoveListener<List<MapGoOnTable>>(GameEvent.MapGoOnChange, OnMapGoOnChange);
        EventCenter.RemoveListener<RebelTable>(GameEvent.RebelChange, OnRebelChange);
        EventCenter.RemoveListener<DataTable>(GameEvent.DataUserChange, OnDataUserChange);
        EventCenter.RemoveListener<DataTable>(GameEvent.DataGameChange, OnDataGameChange);
        EventCenter.RemoveListener<DataTable>(GameEvent.DataTotalChange, OnDataTotalChange);
        EventCenter.RemoveListener<SettingTable>(GameEvent.SettingTableChange, OnSettingTableChange);
        //无访问限制令牌
        EventCenter.RemoveListener<JsonData>(GameEvent.tokenChange, OnTokenChange);
        //账号信息
        EventCenter.RemoveListener<JsonData>(GameEvent.accountChange, AccountChange);
        //角色信息
        EventCenter.RemoveListener<JsonData>(GameEvent.roleChange, OnRoleChange);
        //排行榜
        EventCenter.RemoveListener<JsonData>(GameEvent.rankChange, OnRankChange);
        //查看排行榜英雄
        EventCenter.RemoveListener<JsonData>(GameEvent.rankHeroDataChange, OnRankHeroDataChange); 
    } 
    #endregion 


    #region 网络登录
    /// <summary>
    /// 查看排行榜英雄
    /// </summary>
    /// <param name="target"></param>
    private void OnRankHeroDataChange(JsonData target) { 
        // Keeps the raw JSON of a leaderboard hero being viewed; GetRankLookData turns it back
        // into text.
        this.rankLookData = target;
    } 

    /// <summary>
    /// 获取查看排行榜英雄
    /// </summary>
    public string GetRankLookData() {
        // rankLookData starts null, so this throws NullReferenceException if no rankHeroDataChange
        // event has arrived yet.
        return rankLookData.ToString();
    }

    /// <summary>
    /// 初始化登录信息
    /// </summary>
    public void OnNetwork() { 
        // isLogining blocks re-entry while either the local-account fetch or the login request is
        // still in flight.
        if (isLogining) { 
            return; 
        } 
        // With no account saved in PlayerPrefs it first asks NetController for a local account,
        // and LoginAccount runs only when that fetch reports success; with a saved account it goes
        // straight to LoginAccount.
        if (string.IsNullOrEmpty(GetAccount())) { 
            isLogining = true;
            NetController.GetLocalAccount((isOk,data) => { 
                // The flag must be cleared before LoginAccount is called, because LoginAccount
                // returns at once while isLogining is true and the login would never start.
                isLogining = false; 
                if (isOk) { 
                    LoginAccount(); 
                } 
            }); 
        } else { 
            LoginAccount(); 
        } 
    } 

    private void LoginAccount() {
        // Starts a login only when no access token is held. In the code shown the token is set by
        // OnTokenChange when a tokenChange event arrives, not by this callback.
        if (isLogining) {
            return;
        }
        if (string.IsNullOrEmpty(DataManager.userData.GetAccessToken())) {
            isLogining = true;
            account = GetAccount();
            CommonView.BroadcastAsideMsg("登录中...");
            NetController.Init(account, (isOk,data) => { 
                if (isOk) { 
                    CommonView.BroadcastAsideMsg("登录成功!"); 
                } 
                // Cleared on both success and failure so a later OnNetwork or FreshToken call can
                // try again.
                isLogining = false; 
            }); 
        } 
    } 

    public void FreshToken() {
        // Asks for a new token for the stored account under the same isLogining guard that login
        // uses.
        if (isLogining) { 
            return; 
        } 
        // In the editor the token is dropped first, so the refresh request is always sent there;
        // elsewhere it is sent only when no token is held.
        if (Utility.IsEditor()) { 
            ClearAccessToken(); 
        } 
        if (string.IsNullOrEmpty(DataManager.userData.GetAccessToken())) {
            isLogining = true;
            account = GetAccount();
            NetController.FreshToken(account, (isOk, data) => {
                isLogining = false;
            });
        }
    }

    /// <summary>
    /// 同步排行榜
    /// </summary>
    private void OnRankChange(JsonData target) { 
        // Replaces the whole leaderboard snapshot; GetRankData hands out this same JsonData
        // instance, not a copy.
        rankData = target; 
    }

    /// <summary>
    /// 同步角色信息
    /// </summary>
    private void OnRoleChange(JsonData target) { 
        // Role updates are merged into the stored object through MergeData, so fields missing from
        // a message keep their earlier values and the first message becomes the stored object
        // itself.
        roleData = MergeData(roleData, target);
        // Checked after each role message, so a merge that sets isDisable to true opens
        // DisableView over the main view.
        if (IsDisable()) {
            MonoSingleton<UIManager>.Instance.ShowView<DisableView>(BaseView.Main, BaseView.Disable);
        }
    }

    /// <summary>
    /// 无限制访问令牌
    /// </summary>
    private void OnTokenChange(JsonData target) { 
        // Expects a JSON object with an accessToken key; the LitJson indexer is used with no
        // presence check.
        accessToken = target["accessToken"].ToString(); 
    }
    public string GetUpdateRankData() {
        // Builds the leaderboard upload. It returns null before the first role message or when
        // nothing differs, and otherwise a JSON object holding only the fields that beat or differ
        // from the server's stored values.
        if (roleData == null) { 
            return null;
        }
        Dictionary<string, object> data = new Dictionary<string, object>();
        DataTable dataTableUser = GetDataTableUser();
        DataTable dataTableTotal = GetDataTableTotal();

        // Per-run records come from dataTableUser and lifetime totals from dataTableTotal; both
        // must already be set by DataUserChange and DataTotalChange, since these fields are read
        // without a null check.
        int h_power = (int)dataTableUser.maxPower_new;
        int h_checkpoint = (int)dataTableUser.highGate;
        int h_tiles = (int)dataTableUser.probeNum;
        int h_day = (int)dataTableUser.gameDays;
        int h_gold = (int)dataTableUser.getGold;
        int h_diamond = (int)dataTableUser.getDiamond;
        int h_energy = (int)dataTableUser.getEnergy;

        int t_gold = (int)dataTableTotal.getGold;
        int t_diamond = (int)dataTableTotal.getDiamond;
        int t_energy = (int)dataTableTotal.getEnergy;

        int h_time = (int)dataTableUser.gameTime;
        int t_time = (int)dataTableTotal.gameTime;
        int t_times = (int)dataTableTotal.gameNum;

        // Keys match the server's role field names; a key is compared only when roleData contains
        // it, so fields the server does not know are never sent.
        Dictionary<string, int> dic = new Dictionary<string, int>();
        dic.Add("h_power", h_power);
        dic.Add("h_checkpoint", h_checkpoint);
        dic.Add("h_tiles", h_tiles);
        dic.Add("h_day", h_day);
        dic.Add("h_gold", h_gold);
        dic.Add("h_diamond", h_diamond);
        dic.Add("h_energy", h_energy);

        dic.Add("t_gold", t_gold);
        dic.Add("t_diamond", t_diamond);
        dic.Add("t_energy", t_energy);

        dic.Add("h_time", h_time);
        dic.Add("t_time", t_time);
        dic.Add("t_times", t_times);

        // A record is sent only when strictly greater than the stored one, so this loop never
        // lowers a server record. Example: stored h_day 40 and gameDays 42 adds h_day 42; gameDays
        // 40 adds nothing.
        foreach (var item in dic) {
            string key = item.Key;
            int value = item.Value;
            if (ContainKey(roleData, key)) {
                int max = (int)roleData[key];
                if (value > max) {
                    data.AddOrReplace(key, value);
                }
            }
        }
        // Diamond and energy are sent whenever they differ from the server in either direction,
        // unlike the record fields above, and both keys must exist in roleData for the casts.
        int diamond = GetDiamondNum();
        if (diamond != (int)roleData["diamond"]) {
            data.Add("diamond", diamond);
        }
        int energy = GetEnergy();
        if (energy != (int)roleData["energy"]) {
            data.Add("energy", energy);
        }
        //修复无无限存档BUG
        RoleTable roleTable = DataManager.userData.GetRoleTable_New();
        // The saved role table with DB id 2 carries a hero snapshot. Its display name is copied
        // from the MapGoOnTable registered for that hero's sysId, so such an entry is expected for
        // the hero.
        if (roleTable != null) {
            roleTable.name = GetMapGoOnTableBySysId(roleTable.hero.sysId).mapTable.customHeroName;
            DataManager.SolveTeamBug(roleTable.hero);
            int power = GetHeroPower(roleTable.hero);
            int max = (int)roleData["h_power"];
            // The hero snapshot, serialized with Unity's JsonUtility, is attached only when its
            // computed power beats the server's h_power.
            if (power > max) {
                string jsonData = JsonUtility.ToJson(roleTable);
                data.Add("hightHeroData", jsonData);
            }
        }
        // Null tells the caller that no upload is needed.
        if (data.Count == 0) {
            return null;
        }
        return JsonMapper.ToJson(data);
    }
    public JsonData GetRankData() {
        return rankData;
    }

    public int GetPlayerId() {
        // Returns 0 before role data has arrived, so callers can tell an unknown player apart.
        if (roleData != null) {
            return (int)roleData["playerId"];
        }
        return 0;
    }

    public bool IsDisable() {
        // Before role data arrives the player is treated as not disabled.
        if (roleData == null) {
            return false;
        }
        return (bool)roleData["isDisable"];
    }

    public string GetRoleId() {
        if (roleData != null) {
            return roleData["roleId"].ToString();
        }
        return "";
    }

    public string GetPlayerName() {
        if (roleData != null) {
            return roleData["playerName"].ToString();
        }
        return "";
    }
    public bool CanModifyName() {
        // Unlike the getters above, this and GetPlayerIdStr read roleData without a null check, so
        // they need a role message to have arrived first.
        return (int)roleData["modifyNum"] == 0;
    }
    public string GetPlayerIdStr() {
        return roleData["playerId"].ToString();
    }
    public bool IsLogin() {
        // Being logged in means only that a non-empty token is held; ClearAccessToken returns the
        // state to logged out.
        return !string.IsNullOrEmpty(accessToken); 
    }

    public string GetAccessToken() { 
        return accessToken; 
    } 

    public void ClearAccessToken() {  
        accessToken = null; 
    } 

    private void AccountChange(JsonData target) {
        // The account from the server is cached in the field and persisted to PlayerPrefs, where
        // GetAccount reads it back on later launches.
        account = target["account"].ToString();
        PlayerPrefs.SetString("永夜英雄账号", account);
    }

    public string GetAccount() {
        // Returns an empty string when nothing was saved, which OnNetwork treats as having no
        // account yet.
        return PlayerPrefs.GetString("永夜英雄账号");
    }

    public JsonData MergeData(JsonData source, JsonData target) {
        if (source == null) { //当source为空时，直接返回target
            return target; 
        }
        // Walks the top-level keys of target: nested objects are merged recursively into the
        // matching source entry, while arrays and scalars replace it outright. The source instance
        // is changed in place and returned. Example: source {a:1,b:{x:1}} merged with {b:{y:2}}
        // gives {a:1,b:{x:1,y:2}}.
        foreach (var keyValue in target) { 
            if (keyValue.Value.IsObject) { 
                source[keyValue.Key] = MergeData(source[keyValue.Key], keyValue.Value); 
            } else if (keyValue.Value.IsArray) { 
                source[keyValue.Key] = keyValue.Value; 
            } else { 
                source[keyValue.Key] = keyValue.Value; 
            } 
        } 
        return source; 
    }

    public static bool ContainKey(JsonData data, string key) { 
        // Null data gives false quietly, while an array or scalar logs an error and gives false,
        // so callers can test a key before indexing without checking the type themselves.
        if (data == null) { 
            return false;
        } 
        if (data.IsObject) { 
            return data.Contains(key);
        } 
        Debug.LogError("JsonData 不是对象."); 
        return false;
    }
    #endregion

    #region 数据
    /// <summary>
    /// This and the three handlers below swap in the latest table instance; readers such as
    /// AutoFight, ReportData or IsUnLockScience dereference these fields without null checks.
    /// </summary>
    private void OnSettingTableChange(SettingTable table) { 
        this.settingTable = table; 
    }

    private void OnDataUserChange(DataTable dataTable) {
        this.dataTableUser = dataTable;
    }

    private void OnDataGameChange(DataTable dataTable) {
        this.dataTableGame = dataTable;
    }

    private void OnDataTotalChange(DataTable dataTable) {
        this.dataTableTotal = dataTable;
    }
    #endregion

    #region 模型数据 
    private void OnRebelChange(RebelTable table) {
        // The rebel table is also returned by GetEnemyHeroTable for rebel tiles and used by
        // GetRebelNextGate and IsFight.
        rebelTable = table;
    }

    private void OnUserTableChange(UserTable table) { 
        // Besides storing the table, rebuilds scienceMap so science lookups reflect the new data.
        this.userTable = table;
        // Cleared first because Dictionary.Add throws on a repeated key; the same throw happens if
        // one UserTable lists a science sysId twice.
        scienceMap.Clear();
        userTable.sciences.ForEach(info => {
            scienceMap.Add(info.sysId, info);
        });
    } 

    private void OnMapTableChange(MapTable table) { 
        // Resets the per-map caches (tile lookup, reachable set, viewed set) and rebuilds them
        // from the new map, so nothing from a previous map survives.
        this.mapTable = table; 
        this.tiles.Clear(); 
        this.mapRetouchs.Clear(); 
        this.mapViews.Clear();
        bool hasShowView = false;
        for (int i = 0; i < mapTable.tiles.Count; i++) { 
            // tiles is keyed by TileInfo.id; two tiles with the same id in mapTable.tiles would
            // make Add throw.
            this.tiles.Add(mapTable.tiles[i].id, mapTable.tiles[i]);
            // One probed 烽火楼 tile anywhere on the map is enough to reveal the whole map below.
            if (mapTable.tiles[i].g == EvdeRoEvent.烽火楼 && mapTable.tiles[i].probed) {
                hasShowView = true;
            }
        } 
        if (hasShowView) { //开启视野情报
            // Marks each tile of the map as viewed; AddViewTile ignores tiles already present.
            for (int i = 0; i < mapTable.tiles.Count; i++) {
                int tileId = mapTable.tiles[i].id;
                if (hasShowView) {
                    AddViewTile(tileId);
                }
            }
        }
        // Each probed tile is then re-expanded so the reachable set is rebuilt from the explored
        // area.
        OnViewChange();
    } 

    private void OnViewChange() {
        // For each probed tile, marks it viewed and runs the reveal around it as if the hero had
        // just touched it. It also serves directly as the ViewChange handler.
        for (int i = 0; i < mapTable.tiles.Count; i++) {
            int tileId = mapTable.tiles[i].id;
            if (mapTable.tiles[i].probed) {
                AddViewTile(tileId);
                OnMapTouchedChange(tileId);
            }
        }
    }

    private void OnMoveToolChange(TalentType talentType) {
        // When a movement talent changes, tells listeners to redraw each bad-terrain tile (for 探路)
        // or lake tile (for 水上漂) through MapReouchChange with the flag false, meaning no new view
        // was gained.
        for (int i = 0; i < mapTable.tiles.Count; i++) {
            int tileId = mapTable.tiles[i].id;
            if (IsBadTerrain(tileId)) {
                if (talentType == TalentType.探路) {
                    EventCenter.Broadcast(GameEvent.MapReouchChange, tileId, false); 
                }
            } else if (IsSeaTerrain(tileId)) {
                if (talentType == TalentType.水上漂) {
                    EventCenter.Broadcast(GameEvent.MapReouchChange, tileId, false);
                }
            }
        }
    }

    private void OnFightChange(FightTable table) { 
        this.fightTable = table; 
    } 

    private void OnMapTouchedChange(int tileId) { 
        // Reveals around tileId. Tiles within Manhattan distance GetView of the map hero (the
        // centre excluded) join mapViews, and orthogonal neighbours that are not banned terrain
        // join mapRetouchs. Each changed tile is broadcast through MapReouchChange with a flag
        // that is true only when it became newly viewed.
        int tileX = GetTileX(tileId); 
        int tileY = GetTileY(tileId); 
        int view = GetView(mapTable.hero);
        // The loops scan the bounding square; TileInView trims it to a diamond and GetTileId
        // returns -1 off the board. Example with view 1 at (2,2): (2,1), (1,2), (3,2) and (2,3)
        // pass, while corners such as (1,1) fail.
        for (int i = tileY - view; i < tileY + view + 1; i++) { 
            for (int j = tileX - view; j < tileX + view + 1; j++) { 
                int tId = GetTileId(j, i);
                if (tId != -1 && TileInView(tileX, tileY, j, i, view)) {
                    bool isAddView = false;
                    bool isAddViewTile = false;
                    if (AddViewTile(tId)) {
                        isAddView = true;
                        isAddViewTile = true;
                    }
                    // Only the four direct neighbours of tileId become reachable, each only once,
                    // because RetouchTileById guards the Add.
                    if (!BanTerrain(tId) && !RetouchTileById(tId) && IsNear(tileId, tId)) {
                        mapRetouchs.Add(tId, true);
                        isAddView = true;
                        // An entrance that becomes reachable is revealed in turn; the recursion
                        // ends because each tile can enter mapRetouchs at most once.
                        if (DataManager.userData.IsEnter(tId)) {
                            OnMapTouchedChange(tId);
                        }
                    }
                    // Broadcast when either set changed; a tile that was already viewed and
                    // already reachable produces no event.
                    if (isAddView) {
                        EventCenter.Broadcast(GameEvent.MapReouchChange, tId, isAddViewTile);
                    }
                }
            }
        } 
    } 

    private void OnHerosChange(List<HeroTable> heroes) { 
        // Heroes are only ever added: TryAdd keeps the first HeroTable seen per id and per sysId,
        // so a later list with the same ids does not replace them.
        heroes.ForEach(heroTable => { 
            heroTableMap.TryAdd(heroTable.id, heroTable); 
            heroTableSysIdMap.TryAdd(heroTable.sysId, heroTable); 
        }); 
    } 

    private void OnMapGoOnChange(List<MapGoOnTable> tables) {
        tables.ForEach(table => {
            // Keyed by the sysId of the hero stored in each saved map; like the hero maps, the
            // first entry wins and nothing is removed.
            mapGoOnTableSysIdMap.TryAdd(table.mapTable.hero.sysId, table);
        }); 
    }

    private bool AddViewTile(int tileId) {
        // Returns true only when the tile was not viewed before, which OnMapTouchedChange uses to
        // set the broadcast flag.
        if (mapViews.ContainsKey(tileId)) {
            return false;
        }
        mapViews.Add(tileId, true);
        return true;
    }
    #endregion 

    #region 科技
    public ScienceInfo GetScienceInfo(ScienceType sysId) { 
        // Callers treat a null result as the science not being learned, i.e. level 0.
        return scienceMap.GetValue(sysId); 
    }

    public bool IsUseHighMagicComputer() {
        // Gate 30 and above; the same number is the science unlock gate and the first rebel gate.
        return mapTable.gate >= 30;
    }

    /// <summary>
    /// 是否可以摇卡
    /// </summary>
    /// <returns></returns>
    public bool CanDraw() { 
        return mapTable.gate > 0; 
    } 

    /// <summary>
    /// 上报数据
    /// </summary>
    /// <returns></returns>
    public bool ReportData() { 
        // noReportData stores the opt-out, so reporting is allowed when it is false.
        return !settingTable.noReportData; 
    } 

    /// <summary>
    /// 当前英雄的杂兵
    /// </summary>
    public List<SoliderInfo> GetMapHeroSoliders() {
        // Returns the live list from the map hero, not a copy; changes through it change mapTable.
        return mapTable.hero.soliders;
    }

    //是否解锁种族杂兵
    public bool IsUnlockSolider(string race) {
        // A race's soldiers unlock when the hero whose config has that race is in
        // userTable.unlockHeros; an unknown race gives false.
        HeroSysConfig heroSysConfig = DataManager.gameConfig.GetHeroSysConfigByRace(race);
        if (heroSysConfig == null) {
            return false;
        }
        return UnlockHero(heroSysConfig.sysId);
    }

    /// <summary>
    /// 指定等级中未拥有的杂兵配置
    /// </summary>
    /// <param name="level"></param>
    public List<SoliderSysConfig> GetNoneSoliderConfig(int level) {
        // Collects sysIds of the map hero's soldiers whose hire flag is false and returns the
        // level's configs not among them, so a config is included when the hero lacks that soldier
        // or holds it with hire set.
        List<SoliderSysConfig> configList = DataManager.gameConfig.GetSoliderListByLevel(level);
        List<SoliderSysConfig> list = new List<SoliderSysConfig>();
        List<SoliderInfo> soliderInfos = mapTable.hero.soliders;
        Dictionary<int, bool> map = new Dictionary<int, bool>();
        for (int i = 0; i < soliderInfos.Count; i++) {
            if (!soliderInfos[i].hire) {
                map.Add(soliderInfos[i].sysId, true);
            }
        }
        for (int i = 0; i < configList.Count; i++) {
            if (!map.ContainsKey(configList[i].sysId)) {
                list.Add(configList[i]);
            }
        }
        return list;
    }

    public bool IsUnLockScience() { 
        // Compares the recorded highGate in dataTableUser, not the current map's gate, against the
        // unlock gate of 30.
        return dataTableUser.highGate >= UnLockScienceGate(); 
    } 

    public int UnLockScienceGate() {
        return 30;
    }

    /// <summary>
    /// 是否有能升级的科技
    /// </summary>
    /// <returns></returns>
    public bool HasCanUpScience() { 
        // Stops at the first affordable, not-maxed science in config order; an unlearned science
        // is passed as null and counts as level 0.
        List<ScienceSysConfig> configList = DataManager.gameConfig.scienceSysList; 
        for (int i = 0; i < configList.Count; i++) { 
            ScienceInfo info = GetScienceInfo(configList[i].sysId); 
            if (CanUpScience(configList[i], info)) { 
                return true; 
            } 
        } 
        return false; 
    } 

    /// <summary>
    /// 是否可以升级科技
    /// </summary>
    /// <param name="config"></param>
    /// <param name="info"></param>
    /// <returns></returns>
    public bool CanUpScience(ScienceSysConfig config, ScienceInfo info) {
        // A maxed science is never upgradable; otherwise the only requirement is enough energy for
        // the next level.
        if (IsMaxLevelScience(config, info)) {
            return false;
        }
        int cost = CostEnergy(config, info);
        return userTable.energy >= cost;
    }

    /// <summary>
    /// 科技是否满级
    /// </summary>
    /// <param name="config"></param>
    /// <param name="info"></param>
    /// <returns></returns>
    public bool IsMaxLevelScience(ScienceSysConfig config, ScienceInfo info) {
        // maxLevel -1 means no cap. An unlearned science counts as level 0, so a config with
        // maxLevel 0 is already maxed.
        if (config.maxLevel == -1) {
            return false;
        }
        int level = info == null ? 0 : info.level;
        return config.maxLevel <= level;
    }

    /// <summary>
    /// 消耗能源
    /// </summary>
    /// <param name="config"></param>
    /// <param name="info"></param>
    /// <returns></returns>
    public int CostEnergy(ScienceSysConfig config, ScienceInfo info) {
        // Cost grows linearly with the level being bought: price × (current level + 1). Example:
        // price 5 at level 2 costs 15 for level 3, and an unlearned science costs 5.
        int price = config.price;
        int level = info == null ? 0 : info.level;
        level += 1;
        return price * level;
    }

    /// <summary>
    /// 获取科技加成值
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public int GetScienceValue(ScienceType type) {
        //0级不解锁
        ScienceInfo info = GetScienceInfo(type);
        // Value is level × per-level value, e.g. level 3 of a science worth 5 per level gives 15;
        // unlearned gives 0.
        if (info == null) {
            return 0;
        }
        ScienceSysConfig config = DataManager.gameConfig.GetScienceSysConfig(type);
        return info.level * config.value;
    }

    /// <summary>
    /// 获取能源
    /// </summary>
    /// <returns></returns>
    public int GetEnergy() { 
        return userTable.energy;
    }
    #endregion 


    #region 游戏设置
    /// <summary>
    /// 是否自动战斗
    /// </summary>
    /// <returns></returns>
    public bool AutoFight() { 
        // Read straight from settingTable, which must have arrived through SettingTableChange
        // first.
        return settingTable.autoFight; 
    } 

    /// <summary>
    /// 静音
    /// </summary>
    /// <returns></returns>
    public bool MusicMute() { 
        return settingTable.musicMute; 
    } 

    public bool HasMapGoOnBySysId(int sysId) {
        return mapGoOnTableSysIdMap.ContainsKey(sysId);
    }

    public MapGoOnTable GetMapGoOnTableBySysId(int sysId) {
        return mapGoOnTableSysIdMap.GetValue(sysId);
    }

    /// <summary>
    /// 是否开启引导
    /// </summary>
    /// <returns></returns>
    public bool OpenGuide() {
        // In the editor the guide always reports as open, whatever the stored setting says.
        if (Utility.IsEditor()) {
            return true;
        }
        return settingTable.openGuide;
    }

    public int GuideStep() {
        return settingTable.guideStep;
    }

    public bool GetGuide(int step) {
        // A guide step is active only when the guide is open and the step equals the stored
        // guideStep.
        if (!OpenGuide()) {
            return false;
        }
        return step == GuideStep();
    }
    #endregion 


    #region 测试减少难度
    public int GetMapHardOffsetNum() {
        // hardOffsetNum is added to damageRate in CalcDamage when a Camp.棋手1 unit attacks and
        // subtracted when one is hit.
        return mapTable.hardOffsetNum;
    }
    #endregion

    #region 推荐效果
    public bool IsRecommendTalent(TalentType type) {
        // A fixed list of seven talents is recommended; any other talent type returns false.
        if (TalentType.武力 == type) {
            return true;
        }
        if (TalentType.铁壁 == type) {
            return true;
        }
        if (TalentType.深思 == type) {
            return true;
        }
        if (TalentType.万卷 == type) {
            return true;
        }
        if (TalentType.征兵 == type) {
            return true;
        }
        if (TalentType.钱庄 == type) {
            return true;
        }
        if (TalentType.精练 == type) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 是否推荐杂兵升级
    /// </summary>
    /// <param name="sysId"></param>
    /// <returns></returns>
    public bool IsRecommendSoliderUpLevel(int sysId) {
        // Reads the _recommend config flag; its leading underscore also keeps it out of the
        // bool-field scan in GetSoliderSkill.
        return DataManager.gameConfig.GetSoliderConfigBySysId(sysId)._recommend;
    }
    #endregion

    #region 弱点透露
    public bool GetLookExchange() {
        return mapTable.lookExchange;
    }
    #endregion

    #region 领取奖励
    /// <summary>
    /// 领取统计奖励
    /// </summary>
    /// <returns></returns>
    public bool IsGetTotalGold() {
        // True once at least 10000 total gold has been collected on this map.
        return mapTable.totalGoldNum >= 10000;
    }

    /// <summary>
    /// 是否可以观看ad得钻石
    /// </summary>
    /// <returns></returns>
    public bool CanLookDiaAD() {
        // Time since lookDiamondTime, measured with Utility.GetNowTime(false), must exceed
        // GetLookADInterval(); at exactly 60 it still returns false.
        if (Utility.GetNowTime(false) - userTable.lookDiamondTime > GetLookADInterval()) {
            return true;
        }
        return false;
    }
    public int GetLookADInterval() {
        return 60;
    }
    public string GetNextLookADTimeStr() {
        // Shows the remaining wait as hh:mm:ss, treating the difference as seconds. Example: 45
        // elapsed leaves 15, shown "00:00:15".
        long time = Utility.GetNowTime(false) - userTable.lookDiamondTime;
        return GetGameTimeString(GetLookADInterval() - (int)time);
    }
    #endregion

    #region 流放者
    /// <summary>
    /// 下次流放关卡
    /// </summary>
    /// <returns></returns>
    public int GetRebelNextGate() {
        // The first rebel challenge is at gate 30; afterwards each one is 10 gates past the last
        // cleared gate. Example: passGate 40 gives 50.
        if (rebelTable.passGate == 0) {
            return 30;
        }
        return rebelTable.passGate + 10;
    }
    #endregion

    #region 训练场
    /// <summary>
    /// 是否有能升级的兵种 (移动阶段，btnXQ要闪一闪)
    /// </summary>
    /// <returns></returns>
    public bool HasUplevelSolider(out string soliderName) {
        // Among the map hero's soldiers that are not hired, not at max level and affordable with
        // current gold, picks the one with the highest config level and returns its name as
        // colour-tagged text for the prompt.
        int gold = GetGoldNum();
        List<SoliderInfo> soliderInfos = mapTable.hero.soliders;
        SoliderInfo maxInfo = null;
        for (int i = 0; i < soliderInfos.Count; i++) {
            if (!soliderInfos[i].hire && !IsSoliderMaxLevel(soliderInfos[i])) {
                int cost = GetSoliderUpLevelCostGold(mapTable.hero, soliderInfos[i]);
                SoliderSysConfig configI = DataManager.gameConfig.GetSoliderConfigBySysId(soliderInfos[i].sysId);
                if (gold >= cost) {
                    if (maxInfo == null) {
                        maxInfo = soliderInfos[i];
                    } else {
                        var configMax = DataManager.gameConfig.GetSoliderConfigBySysId(maxInfo.sysId);
                        // On equal config levels the later soldier in the list replaces the
                        // earlier one, because the comparison is strict.
                        maxInfo = configMax.level > configI.level ? maxInfo : soliderInfos[i];
                    }
                }
            }
        }
        if (maxInfo != null) {
            //升级某某，红青蓝紫
            SoliderSysConfig soliderSysConfig = DataManager.gameConfig.GetSoliderConfigBySysId(maxInfo.sysId);
            string color = DataManager.gameConfig.GetQualityColor(soliderSysConfig.level);
            // The name is wrapped in [color=#...] markup with the quality colour for its level;
            // soliderName is null when nothing qualifies.
            soliderName = "[color=#" + color + "]" + soliderSysConfig.name + "[/color]";
            return true;
        }
        soliderName = null;
        return false;
    }

    public bool HasUplevelSolider(SoliderInfo info) {
        // Per-soldier variant: always false outside play, otherwise the same hire, level and gold
        // tests as above for one soldier.
        if (!Playing()) { //不是游戏阶段
            return false;
        }
        if (info.hire) { //已经训练
            return false;
        }
        if (IsSoliderMaxLevel(info)) { //已经满级
            return false;
        }
        int gold = GetGoldNum();
        int cost = GetSoliderUpLevelCostGold(mapTable.hero, info);
        return gold >= cost;
    }

    public bool IsSoliderMaxLevel(SoliderInfo info) {
        // Soldier levels cap at GetSoliderMaxLevel(), which returns 10.
        if (info.level >= GetSoliderMaxLevel()) {
            return true;
        }
        return false;
    }
    #endregion
    #region 挑战流放者
    /// <summary>
    /// 流放者战力
    /// </summary>
    /// <returns></returns>
    public long CalcRebelPower() {
        // Rebel power grows as a triangular number of the challenge index: gate 30 gives floor 1
        // and 1 × 200000; gate 40 gives floor 2 and 3 × 200000 = 600000; gate 50 gives floor 3 and
        // 6 × 200000 = 1200000.
        int gate = GetRebelNextGate();
        int floor = (gate - 30) / 10 + 1;
        return ((1 + floor) * floor / 2 * 200000);
    }

    public int GetRebelPower() {
        // Actual power of the rebel's army, computed with the same formula as any hero.
        return GetHeroPower(rebelTable);
    }
    #endregion
    #region 英雄
    //是否当前有效英雄
    public bool RankHero(HeroTable table) {
        return table.type == HeroType.Rank;
    }
    //是否数据英雄
    public bool DataHero(HeroTable table) {
        return table.type == HeroType.Data;
    }
    //是否领取碎片或者流放者
    public bool FailerHero(HeroTable table) {
        return table.type == HeroType.Failer;
    }

    public RoleTable GetRoleTable() {
        // Role snapshots live in the RoleTable DB table under ids 1 and 2; GetUpdateRankData reads
        // id 2.
        return DBManager.GetTable<RoleTable>(TableName.RoleTable, 1);
    }

    public RoleTable GetRoleTable_New() {
        return DBManager.GetTable<RoleTable>(TableName.RoleTable, 2);
    }

    public DataTable GetDataTableGame() {
        return dataTableGame;
    }

    public DataTable GetDataTableUser() {
        return dataTableUser;
    }

    public DataTable GetDataTableTotal() {
        return dataTableTotal;
    }
    #endregion

    #region BigMap
    public void OpenBigMapOrGameOver() {
        // After returning to the map: if the run is over it offers resurrection when
        // mapTable.resurgence is still false, otherwise ends the game and opens the report view;
        // if not over it opens the big map.
        MonoSingleton<AudioManager>.Instance.PlayMapMusic();
        if (BigGameOver()) {
            if (!Resurgence()) {
                //result reenactment
                MonoSingleton<UIManager>.Instance.ShowView<ResurgenceView>(BaseView.Main, BaseView.Resurgence);
            } else {
                //GameOver
                DataManager.ExitGame();
                //提交数据到服务器
                MonoSingleton<UIManager>.Instance.ShowView<ReportDataView, int>(BaseView.Main, BaseView.ReportData, ReportDataView.gameData);
            }
        } else {
            MonoSingleton<UIManager>.Instance.ShowView<BigMapView>(BaseView.Main, BaseView.BigMap);
        }
    }

    /// <summary>
    /// 是否自定义游戏
    /// </summary>
    /// <returns></returns>
    public bool IsCustom() {
        // In the editor, hero sysId 999 forces custom mode.
        if (Utility.IsEditor() && mapTable.hero.sysId == 999) { //测试模式用
            return true;
        }
        return mapTable.custom;
    }
    #endregion 

    #region 游戏开始
    public bool FirstGame() {
        return settingTable.firstGame;
    }
        #endregion 

    #region 游戏状态
    /// <summary>
    /// 战斗速度
    /// </summary>
    /// <returns></returns>
    public int GetFightSpeed() {
        // The stored speed is zero-based, so the multiplier returned is one higher.
        return settingTable.fightSpeed + 1;
    }

    /// <summary>
    /// 游戏是否进行中
    /// </summary>
    /// <returns></returns>
    public bool Playing() {
        return mapTable.playing;
    }

    /// <summary>
    /// 是否复活了
    /// </summary>
    /// <returns></returns>
    public bool Resurgence() {
        return mapTable.resurgence;
    }

    /// <summary>
    /// 获取游戏时间字符串
    /// </summary>
    /// <param name="gameTime"></param>
    /// <returns></returns>
    public string GetGameTimeString(int gameTime) {
        int time = gameTime;
        // Splits seconds into hours, minutes and seconds, each padded to two digits. Example: 3725
        // gives 1, 2, 5 and "01:02:05"; hours above 99 print in full.
        int h = time / 3600;
        int m = time % 3600 / 60;
        int s = time % 60;
        string hh = h >= 10 ? string.Format("{0}", h) : string.Format("0{0}", h);
        string mm = m >= 10 ? string.Format("{0}", m) : string.Format("0{0}", m);
        string ss = s >= 10 ? string.Format("{0}", s) : string.Format("0{0}", s);
        return hh + ":" + mm + ":" + ss;
    }

    public void ClearHighDic() {
        // highScoreMap acts as a set of property names that set a record; clear it before
        // comparing a new run.
        highScoreMap.Clear();
    }

    public void AddHighKey(string property) {
        highScoreMap.TryAdd(property, true);
    }

    public bool GetHighValue(string property) {
        return highScoreMap.ContainsKey(property);
    }
    #endregion 
    #region 复活投降
    /// <summary>
    /// 复活列表
    /// </summary>
    /// <returns></returns>
    public List<Vector2Int> GetResurgenceList() { 
        // Lists (sysId, amount) for each soldier above level 0, the amount being three days of
        // production. Example: production 4 at level 2 makes 8 a day, so 24.
        List<Vector2Int> list = new List<Vector2Int>(); 
        for (int i = 0; i < mapTable.hero.soliders.Count; ++i) { 
            SoliderInfo info = mapTable.hero.soliders[i]; 
            if (info.level > 0) { 
                //这里计算 生产数量 x 3
                int num = GetSoliderDayProduction(mapTable.hero, info); 
                num *= 3; 
                list.Add(new Vector2Int(info.sysId, num)); 
            } 
        } 
        return list; 
    } 

    /// <summary>
    /// 结束游戏
    /// </summary>
    /// <returns></returns>
    public bool BigGameOver() { 
        // Runs below gate 2 are never over; from gate 2 the run ends when no soldier has any units
        // left, which includes an empty soldier list.
        if (mapTable.gate < 2) {
            return false;
        }
        List<SoliderInfo> list = mapTable.hero.soliders; 
        for (int i = 0; i < list.Count; ++i) { 
            if (list[i].num > 0) { 
                return false; 
            } 
        } 
        return true; 
    }

    public bool GameOver(MapGoOnTable goOnTable) {
        // Same rule applied to a saved MapGoOnTable instead of the live map.
        if (goOnTable.mapTable.gate < 2) {
            return false;
        }
        List<SoliderInfo> list = goOnTable.mapTable.hero.soliders;
        for (int i = 0; i < list.Count; ++i) {
            if (list[i].num > 0) {
                return false;
            }
        }
        return true;
    }
    #endregion

    #region 铜钱
    public int GetGoldNum() {
        return mapTable.goldNum;
    }

    public int GetTotalGoldNum() {
        return mapTable.totalGoldNum;
    }

    public int CalcGetTotalGoldNum() {
        // Adds a flat 10000 and caps the total at 999999. Example: 995000 becomes 999999.
        int value = mapTable.totalGoldNum + 10000;
        if (value > 999999) {
            value = 999999;
        }
        return value;
    }
    #endregion

    #region 钻石
    public int GetDiamondNum() {
        // Returns the constant 999999 rather than a stored amount; GetUpdateRankData sends it
        // whenever it differs from the server's diamond field.
        return 999999;
    }
    #endregion

    #region 宝箱
    public bool IsOpenLuckyDraw() {
        // Draws remain while the total number of draws is below the number of boxes.
        return mapTable.totlaLuckyDrawNum < mapTable.boxs.Count;
    }

    public bool IsEnterLuckyDraw() {
        // With luckyDrawNum 0 the next open is free, with 1 it costs, and from 2 on no more
        // entries are allowed.
        return mapTable.luckyDrawNum < 2;
    }

    public bool IsFreeOpenBox() {
        return mapTable.luckyDrawNum == 0;
    }

    public bool IsCostOpenBox() {
        return mapTable.luckyDrawNum == 1;
    }

    public List<int> GetBoxs() {
        return mapTable.boxs;
    }
    #endregion

    #region 流放者
    public RebelTable GetRebelTable() {
        return rebelTable;
    }
    #endregion

    #region 杂兵
    /// <summary>
    /// 得到指定等级杂兵
    /// </summary>
    /// <param name="hero"></param>
    /// <param name="level"></param>
    public SoliderInfo GetSoliderInfoByLevel(HeroTable hero, int level) {
        // First non-hired soldier whose config level matches, or null.
        for (int i = 0; i < hero.soliders.Count; i++) {
            if (!hero.soliders[i].hire && DataManager.gameConfig.GetSoliderConfigBySysId(hero.soliders[i].sysId).level == level) {
                return hero.soliders[i];
            }
        }
        return null;
    }

    #endregion

    #region 神器
    public bool HasTreasureByLevel(HeroTable hero, int level) {
        for (int i = 0; i < hero.treasures.Count; i++) {
            // True if any owned treasure's config level equals the given level.
            if (DataManager.gameConfig.GetTreasureConfigBySysId(hero.treasures[i]).level == level) {
                return true;
            }
        }
        return false;
    }
    #endregion 

    #region hero 
    public bool UnlockHero(int sysId) {
        return userTable.unlockHeros.Contains(sysId);
    }

    public HeroTable GetHeroTable(int id) { 
        return heroTableMap.GetValue(id); 
    }

    /// <summary>
    /// 通过英雄SysId获取英雄
    /// </summary>
    /// <param name="sysId"></param>
    /// <returns></returns>
    public HeroTable GetHeroBySysId(int sysId) {
        return heroTableSysIdMap.GetValue(sysId);
    }

    /// <summary>
    /// 获取所有的英雄
    /// </summary>
    /// <returns></returns>
    public List<HeroTable> GetHeroTables() {
        List<HeroTable> list = new List<HeroTable>();
        // Copies the values into a new list in dictionary enumeration order.
        foreach (var info in heroTableMap) {
            list.Add(info.Value);
        }
        return list;
    }

    /// <summary>
    /// 得到分页英雄
    /// </summary>
    /// <param name="heroes"></param>
    /// <param name="heroTable"></param>
    /// <param name="page"></param>
    /// <returns></returns>
    public HeroTable GetPageHeroTable(List<HeroTable> heroes, HeroTable heroTable, int page = -1) {
        // Returns the neighbour of heroTable in the list, wrapping at either end; page -1 (the
        // default) is the previous entry and +1 the next. Example: 4 heroes, index 0, page -1
        // gives index 3.
        if (heroes == null) {
            return null;
        }
        int heroIndex = heroes.IndexOf(heroTable);
        if (heroIndex == -1) {
            return null;
        }
        // Only one wrap is applied, so page has to stay within ±Count to land inside the list.
        int nextIndex = heroIndex + page;
        if (nextIndex < 0) {
            nextIndex += heroes.Count; 
        }
        if (nextIndex >= heroes.Count) {
            nextIndex -= heroes.Count;
        }
        HeroTable nextHeroTable = heroes[nextIndex];
        // With a single element the wrap lands on the same entry, and null is returned instead.
        if (heroTable.id == nextHeroTable.id) {
            return null;
        }
        return nextHeroTable;
    }

    public SoliderInfo GetPageSoliderInfo(HeroTable hero, SoliderInfo solider, int page = -1) {
        if (hero == null) {
            return null;
        }
        if (solider == null) {
            return null;
        }
        List<SoliderInfo> soliders = hero.soliders;
        // Same wrap-around paging over the hero's soldiers; null for a missing hero, a missing
        // soldier or a soldier not in the list.
        int soliderIndex = soliders.IndexOf(solider);
        if (soliderIndex == -1) {
            return null;
        }
        int nextIndex = soliderIndex + page;
        if (nextIndex < 0) {
            nextIndex += soliders.Count;
        }
        if (nextIndex >= soliders.Count) {
            nextIndex -= soliders.Count;
        }
        SoliderInfo nextSolider = soliders[nextIndex];
        if (solider.id == nextSolider.id) {
            return null;
        }
        return nextSolider;
    }

    public SoliderInfo GetSoliderInfo(HeroTable table, int id) {
        SoliderInfo info = null;
        // Linear search by SoliderInfo.id; null when absent.
        for (int i = 0; i < table.soliders.Count; i++) {
            if (table.soliders[i].id == id) {
                info = table.soliders[i];
                break;
            }
        }
        return info;
    }


    public int GetSoliderNumBySysId(int sysId) {
        int num = 0;
        List<SoliderInfo> soliderInfos = GetMapHeroSoliders();
        for (int i = 0; i < soliderInfos.Count; i++) {
            // Count of the first map-hero soldier with that sysId, 0 when none.
            if (soliderInfos[i].sysId == sysId) {
                return soliderInfos[i].num;
            }
        }
        return num;
    }

    public string GetSoliderTag(SoliderInfo soliderInfo) {
        return GetSoliderTag(soliderInfo.tag);
    }

    /// <summary>
    /// 获取杂兵标记
    /// </summary>
    /// <returns></returns>
    public string GetSoliderTag(int tag) {
        // Tags 1..10 map to a letter: 1 gives "(a)" and 10 gives "(j)". Index 0 is never read
        // because tags of 0 or less return an empty string, and tags must not exceed 10, the last
        // index of the string.
        string world = "0abcdefghij";
        if (tag <= 0) {
            return "";
        }
        return string.Format("({0})", world[tag]);
    }

    public bool HasSoliderBySysId(int sysId) {
        return HasSoliderBySysId(mapTable.hero, sysId);
    }

    public bool HasSoliderBySysId(HeroTable table, int sysId) {
        for (int i = 0; i < table.soliders.Count; i++) {
            if (table.soliders[i].sysId == sysId) {
                return true;
            }
        }
        return false;
    }

    public bool IsSameRace(int sysId) {
        return IsSameRace(mapTable.hero, sysId);
    }

    public bool IsSameRace(HeroTable table, int sysId) {
        // On a custom map no soldier counts as the hero's race.
        if (mapTable.custom) {
            return false;
        }
        SoliderSysConfig config = DataManager.gameConfig.GetSoliderConfigBySysId(sysId);
        HeroSysConfig heroSysConfig = DataManager.gameConfig.GetHeroSysConfigBySysId(table.sysId);
        return config.race == heroSysConfig.race;
    }


    //2 获取杂兵的每天生产量
    public int GetSoliderDayProduction(HeroTable heroTable, SoliderInfo soliderInfo) { 
        var config = DataManager.gameConfig.GetSoliderConfigBySysId(soliderInfo.sysId);
        // Daily production is the config rate times soldier level, so a level 0 soldier produces
        // nothing. Example: rate 3 at level 4 gives 12.
        int production = soliderInfo.level;
        return config.production * production;
    }

    /// <summary>
    /// 每回合增加英雄人数至少为1
    /// </summary>
    /// <param name="heroTable"></param>
    /// <param name="soliderInfo"></param>
    /// <returns></returns>
    public int GetSoliderDayProductionLimitMin(HeroTable heroTable, SoliderInfo soliderInfo) {
        var config = DataManager.gameConfig.GetSoliderConfigBySysId(soliderInfo.sysId);
        int production = soliderInfo.level;
        // Same as above, but level 0 counts as 1, so each soldier adds at least its base rate
        // every round.
        if (production == 0) {
            production = 1;
        }

        return config.production * production;
    }

    public TalentInfo GetTalentInfo(HeroTable heroTable, TalentType targetSysId) { 
        List<TalentInfo> list = heroTable.talents; 
        // Linear search by talent type; null if the hero has not learned it.
        for (int i = 0; i < list.Count; ++i) { 
            if (list[i].sysId == targetSysId) { 
                return list[i]; 
            } 
        } 
        return null;
    }

    public int GetTalentValue(HeroTable heroTable, TalentType targetSysId) { 
        List<TalentInfo> list = heroTable.talents; 
        TalentSysConfig config = DataManager.gameConfig.GetTalentSysConfigBySysId(targetSysId); 
        int value = 0; 
        //eg; sys.level sysConfig.levelEffect 
        TalentInfo talentInfo = GetTalentInfo(heroTable, targetSysId);
        if (talentInfo != null) {
            // levelEffects is indexed by level - 1, so a learned talent needs a level from 1 to
            // the array length. Example: levelEffects [2,4,6] at level 2 gives 4.
            value = config.levelEffects[talentInfo.level - 1];
        }
        return value; 
    } 

    //英雄属性限制加成
    private int LimitHeroProperty(int value) {
        // A base stat never goes below 0 after talents; the treasure bonus is added afterwards and
        // is not clamped.
        if (value < 0) {
            value = 0;
        }
        return value;
    }

    /// <summary>
    /// 英雄增长属性限制加成
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    private int LimitHeroGrowProperty(int value) {
        // Growth values are clamped to 0..5.
        if (value < 0) {
            value = 0;
        } else if (value > 5) {
            value = 5;
        }
        return value;
    }

    /// <summary>
    /// 获取神器属性加成
    /// </summary>
    /// <param name="heroTable"></param>
    /// <param name="key"></param>
    /// <returns></returns>
    private int GetPropertyByTreasures(HeroTable heroTable, string key) {
        int value = 0;
        // Sums the matching effectValues over all owned treasures; effectKeys and effectValues are
        // parallel lists. Example: treasures with attack 2 and attack 3 give 5.
        for (int i = 0; i < heroTable.treasures.Count; i++) {
            TreasureSysConfig config = DataManager.gameConfig.GetTreasureConfigBySysId(heroTable.treasures[i]);
            for (int j = 0; j < config.effectKeys.Count; j++) {
                if (config.effectKeys[j] == key) {
                    value += config.effectValues[j];
                }
            }
        }
        return value;
    }


    //获取英雄武力成长
    public int GetAttackGrow(HeroTable heroTable) { 
        // Attack growth starts at 0 and comes only from the 武力 talent, then is clamped to 0..5.
        int value = 0; //本身属性 
        value += GetTalentValue(heroTable, TalentType.武力); //天赋

        value = LimitHeroGrowProperty(value); //属性限制
        return value; 
    }

    //获取英雄武力
    public int GetAttack(HeroTable heroTable) {
        // Base attack plus the 攻击 talent, floored at 0, then plus treasure attack. Example: base 3
        // with talent -5 gives 0, and a treasure +2 gives 2.
        int value = (int)heroTable.attack; //本身属性
        value += GetTalentValue(heroTable, TalentType.攻击); //天赋
        value = LimitHeroProperty(value);//属性限制
        //收集神器 加成
        value += GetPropertyByTreasures(heroTable, "attack");

        return value; 
    }

    /// <summary>
    /// 获取英雄防御成长
    /// </summary>
    /// <param name="heroTable"></param>
    /// <returns></returns>
    public int GetDefGrow(HeroTable heroTable) { 
        // Same pattern as GetAttackGrow, using the 铁壁 talent.
        int value = 0; 
        value += GetTalentValue(heroTable, TalentType.铁壁); 

        value = LimitHeroGrowProperty(value);
        return value;
    }

    /// <summary>
    /// 获取英雄防御
    /// </summary>
    /// <param name="heroTable"></param>
    /// <returns></returns>
    public int GetDef(HeroTable heroTable) {
        // Same pattern as GetAttack, using the 防御 talent and the "def" treasure key.
        int value = (int)heroTable.def;
        value += GetTalentValue(heroTable, TalentType.防御);
        value = LimitHeroProperty(value);
        value += GetPropertyByTreasures(heroTable, "def");

        return value;
    }

    /// <summary>
    /// Same growth pattern, using the 深思 talent.
    /// </summary>
    public int GetMagicGrow(HeroTable heroTable) {
        int value = 0;
        value += GetTalentValue(heroTable, TalentType.深思);
        value = LimitHeroGrowProperty(value);
        return value;
    }

    public int GetMagic(HeroTable heroTable) {
        // Same pattern with 智力 and "magic"; UseMagic multiplies spell values by this number and
        // GetRound uses it for durations.
        int value = (int)heroTable.magic;
        value += GetTalentValue(heroTable, TalentType.智力);
        value = LimitHeroProperty(value);
        value += GetPropertyByTreasures(heroTable, "magic");

        return value;
    }

    public List<int> GetMagics(HeroTable heroTable, int page) {
        // Pages are 1-based with 25 entries each. The hero's magics list is sorted ascending in
        // place, so later readers see it sorted.
        page--;
        List<int> newMagics = new List<int>();
        int count = 25;
        heroTable.magics.Sort(new Comparison<int>((a, b) => {
            return a - b;
        }));
        for (int i = 0; i < heroTable.magics.Count; i++) {
            newMagics.Add(heroTable.magics[i]);
        }
        // Page 2 of 30 magics starts at 25 with length 5. A page past the end gives a negative
        // length that GetRange rejects, so callers must keep page in range; page 1 of an empty
        // list returns an empty list.
        int length = newMagics.Count - page * count;
        if (length > count) {
            length = count;
        }
        newMagics = newMagics.GetRange(page * count, length);
        return newMagics;
    }

    public List<int> GetTreasures(HeroTable heroTable, int page) {
        page--;
        List<int> newTreasures = new List<int>();
        int count = 25;
        // Treasures are sorted in place by config level, highest first, then by sysId ascending,
        // and paged like GetMagics.
        heroTable.treasures.Sort(new Comparison<int>((a, b) => {
            TreasureSysConfig configA = DataManager.gameConfig.GetTreasureConfigBySysId(a);
            TreasureSysConfig configB = DataManager.gameConfig.GetTreasureConfigBySysId(b);
            if (configB.level == configA.level) {
                return a - b;
            }
            return configB.level - configA.level;
        }));
        for (int i = 0; i < heroTable.treasures.Count; i++) {
            newTreasures.Add(heroTable.treasures[i]);
        }
        int length = newTreasures.Count - page * count;
        if (length > count) {
            length = count;
        }
        newTreasures = newTreasures.GetRange(page * count, length);
        return newTreasures;
    }

    public int GetKnowledgeGrow(HeroTable heroTable) {
        // Knowledge growth starts at 1, unlike the other growth values, so without the 万卷 talent
        // it is 1.
        int value = 1;
        value += GetTalentValue(heroTable, TalentType.万卷);
        value = LimitHeroGrowProperty(value);
        return value;
    }

    public int GetKnowledge(HeroTable heroTable) {
        int value = (int)heroTable.knowledge;
        value += GetTalentValue(heroTable, TalentType.知识);
        value = LimitHeroProperty(value);
        value += GetPropertyByTreasures(heroTable, "knowledge");

        return value;
    }

    /// <summary>
    /// 获取英雄属性最高的值
    /// </summary>
    /// <param name="heroTable"></param>
    /// <returns></returns>
    public int GetHighPropertyGrow(HeroTable heroTable) {
        int attackGrow = GetAttackGrow(heroTable);
        int defGrow = GetDefGrow(heroTable);
        int magicGrow = GetMagicGrow(heroTable);
        int knowledgeGrow = GetKnowledgeGrow(heroTable);
        List<int> list = new List<int>();
        list.Add(attackGrow);
        list.Add(defGrow);
        list.Add(magicGrow);
        list.Add(knowledgeGrow);
        // Sorts descending and returns the largest of the four growth values; GetHeroColor maps it
        // to a colour.
        list.Sort((a, b) => {
            return b - a;
        });
        return list[0];
    }

    public int GetMaxMagicValue(HeroTable heroTable) {
        int knowledge = GetKnowledge(heroTable);
        int maxMagicValue = GetMagicValueByKnowledge(knowledge);
        // Max mana is knowledge × 10 capped at 999. Example: knowledge 12 gives 120, knowledge 105
        // gives 999.
        if (maxMagicValue > 999) {
            maxMagicValue = 999;
        }
        return maxMagicValue;
    }

    public int GetMagicValueByKnowledge(int knowledge) {
        return knowledge * 10;
    }

    public int GetRecoverMagicValue(HeroTable heroTable) {
        // Daily mana regeneration: 1 plus the 冥想 talent plus "magicValue" treasure bonuses.
        return 1 + GetTalentValue(heroTable, TalentType.冥想) + GetPropertyByTreasures(heroTable, "magicValue");
    }

    public int GetHeroEXP(HeroTable heroTable) {
        // Level 1 needs 100. Otherwise level × 185 (174 + 10 + 1) times (level/10 + 1)/2. Example:
        // level 2 gives 370 × 0.6 = 222; level 10 gives 1850 × 1.0 = 1850; level 20 gives 3700 ×
        // 1.5 = 5550.
        if (heroTable.level == 1) {
            return 100;
        }
        int level = heroTable.level;
        float value = (level / 10f + 1) / 2f;
        return (int)((level * 174 + level * 10 + level) * value);
    }

    public int GetMaxMobility(HeroTable heroTable) {
        // Base mobility 3 plus the 骑术 talent and "maxMobility" treasures.
        return 3 + GetTalentValue(heroTable, TalentType.骑术) + GetPropertyByTreasures(heroTable, "maxMobility");
    }

    public int GetMaxMobility() {
        return GetMaxMobility(mapTable.hero);
    }

    /// <summary>
    /// 获取当前行动力
    /// </summary>
    /// <returns></returns>
    public int GetMobility() {
        return (int)mapTable.hero.mobility;
    }

    /// <summary>
    /// 获取英雄视野
    /// </summary>
    /// <param name="heroTable"></param>
    /// <returns></returns>
    public int GetView(HeroTable heroTable) {
        // Sight radius 1 plus the 侦察 talent and "view" treasures; OnMapTouchedChange uses it as
        // the Manhattan reveal radius.
        return 1 + GetTalentValue(heroTable, TalentType.侦察) + GetPropertyByTreasures(heroTable, "view");
    }

    public int GetSoliderUpLevelCostGold(HeroTable heroTable, SoliderInfo soliderInfo) {
        var config = DataManager.gameConfig.GetSoliderConfigBySysId(soliderInfo.sysId);
        int nextLevel = soliderInfo.level + 1;
        // Cost = production × price × next level × config level. Example: production 2, price 10,
        // going to level 3, config level 2 gives 120.
        int gold = config.production * config.price * nextLevel * config.level;
        int value = GetScienceValue(ScienceType.缩减);
        if (value > 0) {
            // The 缩减 science cuts the price by its percent, at least 1 gold once learned. Example:
            // 120 with 5% loses 6 and costs 114; 10 with 5% truncates to 0, is raised to 1, and
            // costs 9.
            int scienceCutGold = gold * value / 100;
            if (scienceCutGold <= 0) {
                scienceCutGold = 1;
            }
            gold -= scienceCutGold;
        }
        return gold;
    }

    public int GetStudyMagicLevel(HeroTable heroTable) {
        int level = GetTalentValue(heroTable, TalentType.道士);
        // Without the 道士 talent the value defaults to 2.
        if (level == 0) {
            level = 2;
        }
        return level;
    }

    /// <summary>
    /// 获取杂兵士气
    /// </summary>
    /// <param name="table"></param>
    /// <param name="info"></param>
    /// <returns></returns>
    public int GetSoliderMorale(HeroTable table, SoliderInfo info) {
        return GetSoliderMorale(table, info.sysId);
    }
    private int GetSoliderMorale(HeroTable table, int sysId) {
        var config = DataManager.gameConfig.GetSoliderConfigBySysId(sysId);
        // Undead soldiers ignore morale and always have 0.
        if (config.undead) {
            return 0;
        }
        int value = 0;
        value += GetTalentValue(table, TalentType.勇气);
        value += GetPropertyByTreasures(table, "morale");
        value += GetTroopsMorale(table);
        // Talent, treasure and troop morale add up, then clamp to -3..3.
        if (value > 3) {
            value = 3;
        }
        if (value < -3) {
            value = -3;
        }

        return value;
    }

    public int GetTroopsMorale(HeroTable table) {
        int value = 0;
        List<SoliderInfo> soliderInfos = table.soliders;
        List <string> races = new List<string>();
        for (int i = 0; i < soliderInfos.Count; i++) {
            // During play a soldier counts if it has units; outside play, if its level is above 0.
            // Each distinct race is counted once.
            if ((Playing() && soliderInfos[i].num > 0) || (!Playing() && soliderInfos[i].level > 0)) {
                var config = DataManager.gameConfig.GetSoliderConfigBySysId(soliderInfos[i].sysId);
                if (!races.Contains(config.race)) {
                    races.Add(config.race);
                }
            }
        }
        // Each race after the first costs one morale, at most 2. Example: one race gives 0, two
        // give -1, four give -2.
        value += races.Count - 1;
        if (value > 2) {
            value = 2;
        }
        return -value;
    }

    /// <summary>
    /// 获取英雄运气
    /// </summary>
    /// <param name="table"></param>
    /// <returns></returns>
    public int GetLucky(HeroTable table) {
        int value = 0;
        value += GetTalentValue(table, TalentType.运气);
        value += GetPropertyByTreasures(table, "lucky");
        value += (int)table.lucky;
        // Talent, treasures and the hero's own daily luck add up and clamp to -3..3.
        if (value > 3) {
            value = 3;
        }
        else if (value < -3) {
            value = -3;
        }

        return value;
    }

    public int GetDayLucky() {
        return (int)mapTable.hero.lucky;
    }

    public string GetDayLuckyDesc() {
        return DataManager.gameConfig.GetLuckDescByValue((int)mapTable.hero.lucky);
    }

    public int GetSoliderMaxHP(HeroTable table, SoliderInfo info) {
        return GetSoliderMaxHP(table, info.sysId);
    }

    /// <summary>
    /// 获取杂兵的最大生命值
    /// </summary>
    /// <param name="table"></param>
    /// <param name="info"></param>
    /// <returns></returns>
    private int GetSoliderMaxHP(HeroTable table, int sysId) {
        // Config max HP only; hero stats do not raise it.
        return DataManager.gameConfig.GetSoliderConfigBySysId(sysId).hp;
    }

    public int GetSoliderAttack(HeroTable table, SoliderInfo info) {
        return GetSoliderAttack(table, info.sysId);
    }

    /// <summary>
    /// 获取杂兵的最大攻击力 (基础 + 额外 = 英雄武力)
    /// </summary>
    /// <param name="table"></param>
    /// <param name="info"></param>
    private int GetSoliderAttack(HeroTable table, int sysId) {
        // Config attack plus the hero's full attack from GetAttack, treasures included.
        return DataManager.gameConfig.GetSoliderConfigBySysId(sysId).attack + GetAttack(table);
    }

    public int GetSoliderDef(HeroTable table, SoliderInfo info) { 
        return GetSoliderDef(table, info.sysId); 
    } 

    /// <summary>
    /// 获取杂兵最大防御力 (基础 + 额外 = 英雄防御)
    /// </summary>
    /// <param name="config"></param>
    /// <param name="info"></param>
    /// <returns></returns>
    private int GetSoliderDef(HeroTable table, int sysId) {
        return DataManager.gameConfig.GetSoliderConfigBySysId(sysId).def + GetDef(table);
    }

    public int GetSoliderDamageMin(HeroTable table, SoliderInfo info) {
        return GetSoliderDamageMin(table, info.sysId);
    }

    /// <summary>
    /// 获取最小攻击伤害
    /// </summary>
    /// <param name="config"></param>
    /// <param name="info"></param>
    /// <returns></returns>
    private int GetSoliderDamageMin(HeroTable table, int sysId) {
        return DataManager.gameConfig.GetSoliderConfigBySysId(sysId).damageMin;
    }

    public int GetSoliderDamageMax(HeroTable table, SoliderInfo info) {
        return GetSoliderDamageMax(table, info.sysId);
    }

    /// <summary>
    /// 获取杂兵最大攻击伤害
    /// </summary>
    /// <param name="config"></param>
    /// <returns></returns>
    private int GetSoliderDamageMax(HeroTable table, int sysId) {
        return DataManager.gameConfig.GetSoliderConfigBySysId(sysId).damageMax;
    }

    /// <summary>
    /// 获取杂兵的战斗力
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    public int GetSoliderPower(int maxHP, int attack, int def, int damageMin, int damageMax) {
        //生命值
        int hpPower = 0 + maxHP;
        //防御力
        int defPower = (maxHP * def) / 100;
        // Power is hp + max(1, hp × def / 100) + average damage + max(1, average × attack / 100).
        // Example: hp 100, def 20, damage 4..6, attack 30 gives 100 + 20 + 5 + 1 = 126.
        if (defPower < 1) {
            defPower = 1;
        }
        int defhpPower = hpPower + defPower;
        //攻击力
        int damage = (damageMin + damageMax) / 2;
        int attackPower = defhpPower + damage;
        int attackPower1 = (damage * attack) / 100;
        if (attackPower1 < 1) {
            attackPower1 = 1;
        }

        // 真实战力
        return attackPower + attackPower1;
    }
    public int GetSoliderMaxLevel() {
        return 10;
    }
    /// <summary>
    /// 获取地图战力
    /// </summary>
    /// <returns></returns>
    public int GetMapPower() {
        return mapTable.totalPower;
    }

    /// <summary>
    /// 获取英雄战力
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    public int GetHeroPower(HeroTable table) {
        int powerValue = 0;
        List<SoliderInfo> soliderInfos = table.soliders;
        int attack = GetAttack(table);
        int def = GetDef(table);
        for (int i = 0; i < soliderInfos.Count; i++) {
            // Only stacks with units count; each adds per-unit power times its unit count, with
            // hero attack and defence added to config values as in GetSoliderAttack and
            // GetSoliderDef.
            if (soliderInfos[i].num > 0) {
                SoliderSysConfig config = DataManager.gameConfig.GetSoliderConfigBySysId(soliderInfos[i].sysId);
                //血量
                int hp = config.hp;
                //攻击力
                int _attack = config.attack + attack;
                //防御力
                int _def = config.def + def;
                //最小伤害
                int damageMin = config.damageMin;
                //最大伤害
                int damageMax = config.damageMax;
                int power = GetSoliderPower(hp, _attack, _def, damageMin, damageMax);
                powerValue += power * soliderInfos[i].num;
            }
        }
        return powerValue;
    }

    public int GetSoliderSpeed(HeroTable table, SoliderInfo info) {
        return GetSoliderSpeed(table, info.sysId);
    }

    /// <summary>
    /// 获取杂兵的速度
    /// </summary>
    /// <param name="table"></param>
    /// <param name="info"></param>
    /// <returns></returns>
    private int GetSoliderSpeed(HeroTable table, int sysId) {
        return DataManager.gameConfig.GetSoliderConfigBySysId(sysId).speed;
    }

    /// <summary>
    /// 获取指定兵种的征兵时间
    /// </summary>
    /// <param name="table"></param>
    /// <returns></returns>
    public int GetSoliderReinforceTime(HeroTable table) {
        // Full recruit period is 7 rounds, shortened by the 征兵 talent.
        return 7 - GetTalentValue(table, TalentType.征兵);
    }

    /// <summary>
    /// 获取征兵时间
    /// </summary>
    public int GetReinforceTime() {
        return GetReinforceTime(mapTable.hero);
    }

    /// <summary>
    /// 获取当前征兵时间
    /// </summary>
    /// <param name="table"></param>
    /// <returns></returns>
    public int GetReinforceTime(HeroTable table) {
        // The hero's running countdown, unlike the full period from GetSoliderReinforceTime.
        return (int)table.reinforceTime;
    }
    #endregion 

    #region tile
    public TileInfo GetTileById(int id) {
        return tiles.GetValue(id);
    }

    /// <summary>
    /// 获取地图名称
    /// </summary>
    /// <returns></returns>
    public string GetMapName() {
        // Specific missions always show the map's own name; otherwise from gate 30 the name
        // becomes the gate number.
        if (DataManager.IsSpecificMissions()) {
            return mapTable.name ?? "";
        }
        int gate = DataManager.GetRoundGate(mapTable);
        if (gate >= 30) {
            return string.Format("第{0}关", gate);
        }
        return mapTable.name ?? "";
    }

    /// <summary>
    /// 获取地图方向
    /// </summary>
    /// <returns></returns>
    public string GetMapDirection() {
        int gate = DataManager.GetRoundGate(mapTable);
        if (DataManager.IsSpecificMissions()) {
            return string.Format("(第{0}关)", gate);
        }
        // Counterpart of GetMapName: the gate number appears here only when it is not already the
        // name.
        if (gate >= 30) {
            return "";
        }
        return string.Format("(第{0}关)", gate);
    }

    /// <summary>
    /// 是否调查过
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool IsProbedTileById(int id) {
        return GetTileById(id).probed; 
    } 

    /// <summary>
    /// 是否来重新看过
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool RetouchTileById(int id) { 
        // A tile is reachable once OnMapTouchedChange has put it in mapRetouchs.
        return mapRetouchs.ContainsKey(id); 
    } 

    /// <summary>
    /// 计算两个tile的距离
    /// </summary>
    /// <param name="tileId1"></param>
    /// <param name="tileId2"></param>
    /// <returns></returns>
    private int CaclTileDistance(int tileId1, int tileId2) {
        int tileX1 = GetTileX(tileId1);
        int tileY1 = GetTileY(tileId1);
        int tileX2 = GetTileX(tileId2);
        int tileY2 = GetTileY(tileId2);
        int x = tileX2 > tileX1 ? (tileX2 - tileX1) : (tileX1 - tileX2);
        int y = tileY2 > tileY1 ? (tileY2 - tileY1) : (tileY1 - tileY2);
        // Manhattan distance. Example: (1,1) to (3,4) gives 2 + 3 = 5.
        return x + y;
    }

    /// <summary>
    /// 判断目标方格是否是相邻格子(上下左右)
    /// </summary>
    /// <param name="tileId1"></param>
    /// <param name="tileId2"></param>
    /// <returns></returns>
    public bool IsNear(int tileId1, int tileId2) {
        int tileX1 = GetTileX(tileId1);
        int tileY1 = GetTileY(tileId1);
        int tileX2 = GetTileX(tileId2);
        int tileY2 = GetTileY(tileId2);
        // Orthogonal neighbours only; diagonals and the same tile give false.
        if (tileX1 == tileX2 && Mathf.Abs(tileY1 - tileY2) == 1) {
            return true;
        }
        if (tileY1 == tileY2 && Mathf.Abs(tileX1 - tileX2) == 1) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 获取指定tileid的相邻tile
    /// </summary>
    /// <param name="tileId"></param>
    /// <param name="dx"></param>
    /// <param name="dy"></param>
    /// <returns></returns>
    public int GetRoundTile(int tileId, int dx, int dy) {
        int x = GetTileX(tileId);
        int y = GetTileY(tileId);
        x += dx;
        y += dy;
        // Going through x and y instead of adding to the id keeps row edges: moving right from the
        // last column returns -1 rather than wrapping to the next row.
        return GetTileId(x, y);
    }

    /// <summary>
    /// 获取当前坐标
    /// </summary>
    /// <param name="tileId"></param>
    /// <returns></returns>
    public int GetTileX(int tileId) {
        // Ids are row-major: x = id mod size and y = id div size. Example: size 5, id 12 gives (2,
        // 2).
        return tileId % mapTable.size;
    }

    /// <summary>
    /// 获取当前坐标
    /// </summary>
    /// <param name="tileId"></param>
    /// <returns></returns>
    public int GetTileY(int tileId) {
        return tileId / mapTable.size;
    }

    /// <summary>
    /// 根据XY获取坐标
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    public int GetTileId(int x, int y) {
        // Returns -1 for any coordinate outside 0..size-1, which callers use to mean off the
        // board.
        if (x < 0) {
            return -1;
        }
        if (y < 0) {
            return -1;
        }
        if (x >= mapTable.size) {
            return -1;
        }
        if (y >= mapTable.size) {
            return -1;
        }
        return x + y * mapTable.size;
    }

    /// <summary>
    /// 当前位置以及四周是否可以看到
    /// </summary>
    /// <param name="cx"></param>
    /// <param name="cy"></param>
    /// <param name="tx"></param>
    /// <param name="ty"></param>
    /// <param name="skip"></param>
    /// <returns></returns>
    public bool TileInView(int cx, int cy, int tx, int ty, int view) {
        // The centre tile itself is excluded.
        if (cx == tx && cy == ty) {
            return false;
        }
        int disX = cx - tx;
        disX = disX > 0 ? disX : disX * -1;
        int disY = cy - ty;
        disY = disY > 0 ? disY : disY * -1;
        // Manhattan diamond test. Example: view 2 from (2,2) accepts (4,2) and (3,3) but rejects
        // (4,3).
        return (disX + disY) <= view;
    }

    /// <summary>
    /// 是否在视野范围内
    /// </summary>
    /// <param name="tileId"></param>
    /// <returns></returns>
    public bool TileInView(int tileId) {
        // Membership test on mapViews; false when absent.
        return mapViews.GetValue(tileId, false);
    }

    /// <summary>
    /// 走坏的地形需要增加消耗
    /// </summary>
    /// <param name="tileId"></param>
    /// <returns></returns>
    public int GetBadTerrainCost() {
        // Bad terrain costs 3 extra mobility minus the 探路 talent, never below 0.
        int value = 3;
        //天赋探路抵消
        value -= GetTalentValue(GetMapHero(), TalentType.探路);
        if (value < 0) {
            value = 0;
        }
        return value;
    }

    /// <summary>
    /// 走水面需要增加消耗
    /// </summary>
    /// <returns></returns>
    public int GetSeaTerrainCost() {
        int value = 3;
        //天赋水上漂抵消
        value -= GetTalentValue(GetMapHero(), TalentType.水上漂);
        if (value < 0) {
            value = 0;
        }
        return value;
    }

    /// <summary>
    /// 疾行可以走海面
    /// </summary>
    /// <returns></returns>
    public bool ProbeSea() {
        // Holding the 水上漂 talent at any level allows crossing lakes.
        return GetTalentInfo(GetMapHero(), TalentType.水上漂) != null;
    }

    /// <summary>
    /// 是否海面地形
    /// </summary>
    /// <param name="tileId"></param>
    /// <returns></returns>
    public bool IsSeaTerrain(int tileId) {
        TileInfo info = GetTileById(tileId);
        if (info == null)
            return false;
        return info.t == Terrain.湖泊;
    }

    public bool IsContract(int tileId) {
        TileInfo info = GetTileById(tileId);
        if (info == null)
            return false;
        // Checks the tile's event id against the range 1001..1006; a missing tile gives false.
        return (int)info.g >= 1001 && (int)info.g <= 1006;
    }

    /// <summary>
    /// 是否坏的地形
    /// </summary>
    /// <param name="tileId"></param>
    /// <returns></returns>
    public bool IsBadTerrain(int tileId) {
        TileInfo info = GetTileById(tileId);
        if (info == null) {
            return false;
        }
        // Relies on the Terrain enum order: each value from 雪地 through 沼泽 inclusive counts as bad.
        if (info.t >= Terrain.雪地 && info.t <= Terrain.沼泽) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 禁止进入的地形
    /// </summary>
    /// <param name="tileId"></param>
    /// <returns></returns>
    public bool BanTerrain(int tileId) {
        TileInfo info = GetTileById(tileId);
        if (info == null) {
            // A tile id with no TileInfo is treated as banned, so ids outside the map never become
            // reachable.
            return true;
        }
        return DataManager.gameConfig.BanTerrain(info.t);
    }

    public string GetTileDesc(int tileId) {
        TileInfo info = GetTileById(tileId);
        // The terrain description is a format string; bad and lake tiles fill its placeholder with
        // the current extra cost.
        string desc = DataManager.gameConfig.GetTerrainSysConfigBySysId(info.t).desc;
        if (IsBadTerrain(tileId)) {
            int cost = GetBadTerrainCost();
            desc = string.Format(desc, cost);
        } else if (IsSeaTerrain(tileId)) {
            int cost = GetSeaTerrainCost();
            desc = string.Format(desc, cost);
        }
        return desc;
    }

    public HeroTable GetMapHero() {
        return mapTable.hero;
    }

    public int GetExp(int exp) {
        // Experience gain uses the 精练 talent percent, plus 100 points on the 经验 day event, through
        // CalcAddValue, capped at 999999. Example: 50 exp with talent 20 gives 60; with the event
        // too it gives 110.
        if (exp == 0) {
            return 0;
        }

        int addValue = GetTalentValue(mapTable.hero, TalentType.精练);
        if (MoreExp()) {
            addValue += 100;
        }
        exp = CalcAddValue(exp, addValue);
        if (exp > 999999) {
            exp = 999999;
        }

        return exp;
    }

    public int CalcAddValue(int value, int addValue) {
        // Applies addValue as percentage points on top of 100%. Example: 50 with +100 gives 100,
        // with -50 gives 25, with -100 or less gives 1. A zero modifier returns value unchanged,
        // while any other result under 1 becomes 1.
        if (addValue == 0) {
            return value;
        }
        addValue = addValue + 100;
        if (addValue <= 0) {
            return 1;
        }
        if (addValue == 100) {
            return value;
        }
        int addCount = (int)(value * addValue / 100d);
        if (addCount < 1) {
            addCount = 1;
        }
        return addCount;
    }

    public int GetGold(int gold) {
        if (gold == 0) {
            return 0;
        }
        int addValue = 0;
        // Only the 铜钱 day event changes gold here, doubling it; capped at 999999.
        if (MoreGold()) {
            addValue += 100;
        }

        gold = CalcAddValue(gold, addValue);
        if (gold > 999999) {
            gold = 999999;
        }
        return gold;
    }

    /// <summary>
    /// 根据天赋得到每天的铜钱
    /// </summary>
    /// <param name="table"></param>
    /// <returns></returns>
    public int GetDayGold(HeroTable table) {
        // Sum of flat daily income: 钱庄 talent, "gold" treasures, 1000 per gold ore, and for each
        // soldier with the income flag, skill 108's value times its unit count.
        int value = 0;
        //天赋得来的铜钱
        value += GetTalentValue(table, TalentType.钱庄);
        value += GetPropertyByTreasures(table, "gold");
        //金矿
        value += GetGoldOre() * 1000;
        //有收入技能的杂兵额外获得铜钱收入
        for (int i = 0; i < table.soliders.Count; i++) {
            if (DataManager.gameConfig.GetSoliderConfigBySysId(table.soliders[i].sysId).income) {
                SkillSysConfig config = DataManager.gameConfig.GetSkillConfigBySysId(108);
                value += config.value * table.soliders[i].num;
            }
        }

        return value;
    }

    public int GetGoldOre() {
        //非游戏阶段
        if (!Playing()) {
            return 0;
        }
        return mapTable.goldOre;
    }

    /// <summary>
    /// 英雄可以学习天赋数
    /// </summary>
    /// <returns></returns>
    public int GetHeroTalentPoint() {
        // A hero with each config talent at level 3 has no points to spend, whatever talentPoint
        // says.
        if (MaxTalents()) {
            return 0;
        }
        return mapTable.hero.talentPoint;
    }

    /// <summary>
    /// 天赋最高级
    /// </summary>
    /// <returns></returns>
    public bool BaseTalentMax() {
        List<TalentSysConfig> list = DataManager.gameConfig.talentSysList; 
        List<TalentInfo> talents = mapTable.hero.talents; 
        // Compares counts only: true once the hero has as many talents as the config defines.
        return list.Count == talents.Count;
    }

    /// <summary>
    /// 天赋是否满级
    /// </summary>
    /// <returns></returns>
    public bool MaxTalents() {
        List<TalentSysConfig> list = DataManager.gameConfig.talentSysList;
        List<TalentInfo> talents = mapTable.hero.talents;
        // Maxed means all config talents are learned and each is at level 3.
        if (list.Count == talents.Count) {
            for (int i = 0; i < talents.Count; i++) {
                if (talents[i].level != 3) {
                    return false;
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// 可以学习的天赋
    /// </summary>
    /// <returns></returns>
    public List<TalentInfo> GetNewTalents() {
        return mapTable.hero.newTalents;
    }

    /// <summary>
    /// 是否可以重置
    /// </summary>
    /// <returns></returns>
    public bool IsResetGetTalent() {
        List<TalentSysConfig> list = DataManager.gameConfig.talentSysList;
        List<TalentInfo> talents = mapTable.hero.talents;
        Dictionary<TalentType, TalentInfo> talentMap = new Dictionary<TalentType, TalentInfo>();
        talents.ForEach(t => {
            talentMap.TryAdd(t.sysId, t);
        });
        List<TalentType> typeList = new List<TalentType>();
        // Counts config talents still below level 3, unlearned ones included; a reset is offered
        // while more than five remain.
        list.ForEach(c => {
            TalentInfo target = talentMap.GetValue(c.sysId);
            if (target == null || target.level < 3) {
                typeList.Add(c.sysId);
            }
        });

        return typeList.Count > 5;
    }

    /// <summary>
    /// 没有学习的天赋
    /// </summary>
    /// <returns></returns>
    public List<TalentSysConfig> GetUnStudyTalent(HeroTable heroTable) {
        List<TalentSysConfig> typeList = new List<TalentSysConfig>();
        List<TalentSysConfig> list = DataManager.gameConfig.talentSysList;
        List<TalentInfo> talents = heroTable.talents;
        Dictionary<TalentType, TalentInfo> talentMap = new Dictionary<TalentType, TalentInfo>();
        talents.ForEach(t => {
            talentMap.TryAdd(t.sysId, t);
        });
        // Config talents the hero has not learned at all, in config order.
        list.ForEach(c => {
            if (!talentMap.ContainsKey(c.sysId)) {
                typeList.Add(c);
            }
        });
        return typeList;
    }

    /// <summary>
    /// 魔法满阶
    /// </summary>
    /// <returns></returns>
    public bool FullMagics() {
        return FullMagics(mapTable.hero);
    }

    /// <summary>
    /// 英雄最大等级
    /// </summary>
    /// <returns></returns>
    public bool IsMaxHeroLevel() {
        // Hero level cap is 99.
        return mapTable.hero.level >= 99;
    }

    /// <summary>
    /// 魔法满阶
    /// </summary>
    /// <param name="heroTable"></param>
    /// <returns></returns>
    public bool FullMagics(HeroTable heroTable) {
        List<MagicSysConfig> list = DataManager.gameConfig.magicSysList;
        List<int> magics = heroTable.magics;
        // Count-based: matching the config magic count means all are learned.
        return magics.Count == list.Count;
    }

    /// <summary>
    /// 得到学习的魔法
    /// </summary>
    /// <param name="heroTable"></param>
    /// <returns></returns>
    public List<MagicSysConfig> GetStudyMagic(HeroTable heroTable, bool repeat, int upLevel = 0) {
        Dictionary<int, MagicSysConfig> magicMap = new Dictionary<int, MagicSysConfig>();
        // Learned magics go into a map; a repeated id in heroTable.magics would make Add throw.
        heroTable.magics.ForEach(sysId => {
            MagicSysConfig config = DataManager.gameConfig.GetMagicSysConfigBySysId(sysId);
            magicMap.Add(sysId, config);
        });
        List<MagicSysConfig> list = DataManager.gameConfig.magicSysList;

        List<MagicSysConfig> newMagics = new List<MagicSysConfig>();
        list.ForEach(c => {
            if (!magicMap.ContainsKey(c.sysId)) {
                newMagics.Add(c);
            }
        });
        List<MagicSysConfig> newTargetMagics = new List<MagicSysConfig>();
        if (newMagics.Count > 0) {
            // Unlearned magics are sorted by sysId and the lowest one becomes the reference magic.
            newMagics.Sort((a, b) => {
                return a.sysId - b.sysId;
            });

            MagicSysConfig target = newMagics[0];
            // With upLevel above 0 the reference moves to the first unlearned magic exactly
            // upLevel levels higher, if one exists; otherwise it stays.
            if (upLevel > 0) {
                //指定升级
                for (int i = 0; i < newMagics.Count; i++) {
                    if (newMagics[i].level == target.level + upLevel) {
                        target = newMagics[i];
                        break;
                    }
                }
            }
            // Without repeat, returns unlearned magics of the reference level; with repeat, every
            // configured magic of that level, learned ones included. When all are learned the
            // result is an empty list.
            if (!repeat) {
                //相同等级
                for (int i = 0; i < newMagics.Count; i++) {
                    if (newMagics[i].level == target.level) {
                        newTargetMagics.Add(newMagics[i]);
                    }
                }
            } else {
                //相同等级
                return DataManager.gameConfig.GetMagicByLevel(target.level);
            }

        }
        return newTargetMagics;
    }

    /// <summary>
    /// 未学习的魔法
    /// </summary>
    /// <returns></returns>
    public int GetUnStudyMagic(HeroTable heroTable) {
        List<int> magics = heroTable.magics;
        List<MagicSysConfig> list = DataManager.gameConfig.magicSysList;
        // All learned: 0 stands for none.
        if (magics.Count == list.Count) {
            return 0;
        }
        //优先获得魔力高的魔法 
        for (int i = 5; i >= 1; --i) {
            List<int> lvs = HasUnStudyMagicByLevel(heroTable, i);
            if (lvs.Count > 0) {
                // Picks uniformly among unlearned magics of the highest level, 5 down to 1, that
                // still has any.
                return lvs[UnityEngine.Random.Range(0, lvs.Count)];
            }
        }
        return 0;
    }

    private List<int> HasUnStudyMagicByLevel(HeroTable heroTable, int lv) {
        List<int> magics = heroTable.magics;
        List<int> list = new List<int>();
        List<MagicSysConfig> levelMagics = DataManager.gameConfig.GetMagicByLevel(lv);
        for (int i = 0; i < levelMagics.Count; i++) {
            // Linear Contains on the learned list for each candidate.
            if (!magics.Contains(levelMagics[i].sysId)) {
                list.Add(levelMagics[i].sysId);
            }
        }
        return list;
    }

    /// <summary>
    /// 神器满了
    /// </summary>
    /// <returns></returns>
    public bool ISFullLowTreasure() {
        Dictionary<int, bool> map = new Dictionary<int, bool>();
        // Treasure ids go into a set; a repeated id in the hero's list would make Add throw.
        mapTable.hero.treasures.ForEach(tId => {
            map.Add(tId, true);
        });
        // Full means each level 1 and level 2 treasure is owned; higher levels do not matter.
        List<TreasureSysConfig> list = DataManager.gameConfig.GetTreasureListByLevel(1);
        for (int i = 0; i < list.Count; i++) {
            if (!map.ContainsKey(list[i].sysId)) {
                return false;
            }
        }
        List<TreasureSysConfig> list2 = DataManager.gameConfig.GetTreasureListByLevel(2);
        for (int i = 0; i < list2.Count; i++) {
            if (!map.ContainsKey(list2[i].sysId)) {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// 得到随机未得到的低级神器
    /// </summary>
    /// <param name="heroTable"></param>
    /// <returns></returns>
    public TreasureSysConfig GetRandomLowTreasure() {
        TreasureSysConfig target = null;
        Dictionary<int, bool> map = new Dictionary<int, bool>();
        mapTable.hero.treasures.ForEach(tId => {
            map.Add(tId, true);
        });
        List<int> list = new List<int>();
        List<TreasureSysConfig> list2 = DataManager.gameConfig.GetTreasureListByLevel(1);
        for (int i = 0; i < list2.Count; i++) {
            if (!map.ContainsKey(list2[i].sysId)) {
                list.Add(list2[i].sysId);
            }
        }
        List<TreasureSysConfig> list3 = DataManager.gameConfig.GetTreasureListByLevel(2);
        for (int i = 0; i < list3.Count; i++) {
            if (!map.ContainsKey(list3[i].sysId)) {
                list.Add(list3[i].sysId);
            }
        }

        // Uniform pick over unowned level 1 and 2 treasures; null once all are owned.
        if (list.Count > 0) {
            int treasureId = list[UnityEngine.Random.Range(0, list.Count)];
            target = DataManager.gameConfig.GetTreasureConfigBySysId(treasureId);
        }
        return target;
    }

    public TreasureSysConfig GetRandomTreasureByLevel(int level) {
        TreasureSysConfig target = null;
        Dictionary<int, bool> map = new Dictionary<int, bool>();
        mapTable.hero.treasures.ForEach(tId => {
            map.Add(tId, true);
        });
        List<int> list = new List<int>();
        // Same as above for one given level.
        List<TreasureSysConfig> list2 = DataManager.gameConfig.GetTreasureListByLevel(level);
        for (int i = 0; i < list2.Count; i++) {
            if (!map.ContainsKey(list2[i].sysId)) {
                list.Add(list2[i].sysId);
            }
        }

        if (list.Count > 0) {
            int treasureId = list[UnityEngine.Random.Range(0, list.Count)];
            target = DataManager.gameConfig.GetTreasureConfigBySysId(treasureId);
        }
        return target;
    }

    /// <summary>
    /// 是否当前宝箱格子
    /// </summary>
    /// <param name="tileId"></param>
    /// <returns></returns>
    public bool IsTreasureBox(int tileId) {
        TileInfo info = GetTileById(tileId);
        if (info == null) {
            return false;
        }
        // The event classification comes from gameConfig; a missing tile gives false in this and
        // the following tile checks.
        return DataManager.gameConfig.IsTreasureBox(info.g);
    }

    /// <summary>
    /// 是否交易格子
    /// </summary>
    /// <param name="tileId"></param>
    /// <returns></returns>
    public bool IsExchange(int tileId) {
        TileInfo info = GetTileById(tileId);
        if (info == null) {
            return false;
        }
        return DataManager.gameConfig.IsExchange(info.g);
    }

    /// <summary>
    /// 是否当前入口格子
    /// </summary>
    /// <param name="tileId"></param>
    /// <returns></returns>
    public bool IsEnter(int tileId) {
        TileInfo info = GetTileById(tileId);
        if (info == null) {
            return false;
        }
        return info.g == EvdeRoEvent.入口;
    }

    /// <summary>
    /// 是否当前轮回门格子
    /// </summary>
    /// <param name="tileId"></param>
    /// <returns></returns>
    public bool IsRebirth(int tileId) {
        TileInfo info = GetTileById(tileId);
        if (info == null) {
            return false;
        }
        return info.g == EvdeRoEvent.轮回门;
    }

    /// <summary>
    /// 是否出口格子
    /// </summary>
    /// <param name="tileId"></param>
    /// <returns></returns>
    public bool IsExit(int tileId) {
        TileInfo info = GetTileById(tileId);
        if (info == null) {
            return false;
        }
        return info.g == EvdeRoEvent.出口;
    }

    /// <summary>
    /// 是否流放者游戏格子
    /// </summary>
    /// <param name="tileId"></param>
    /// <returns></returns>
    public bool IsRebel(int tileId) {
        TileInfo info = GetTileById(tileId);
        if (info == null) {
            return false;
        }
        return info.g == EvdeRoEvent.流放者;
    }

    /// <summary>
    /// 是否流放者
    /// </summary>
    /// <returns></returns>
    public bool IsRebel() {
        // Tests the hero's current tile, mapTable.tileId.
        return IsRebel(mapTable.tileId);
    }

    /// <summary>
    /// 是否铜矿
    /// </summary>
    /// <param name="tileId"></param>
    /// <returns></returns>
    public bool IsCopperMine(int tileId) {
        TileInfo info = GetTileById(tileId);
        if (info == null) {
            return false;
        }
        return info.g == EvdeRoEvent.铜山;
    }

    /// <summary>
    /// 是否开采，很难开采
    /// </summary>
    /// <returns></returns>
    public bool DoMining() {
        // Counts clicks on a copper mine: the 100th click succeeds and resets, earlier ones show
        // the running count. The counter is a single field shared across tiles.
        clickNum++;
        if (clickNum >= needClickNum) {
            ResetClickNum();
            return true;
        }
        CommonView.BroadcastAsideMsg(string.Format("开采了{0}次铜山", clickNum));
        return false;
    }

    public void ResetClickNum() {
        clickNum = 0;
    }

    /// <summary>
    /// 是否当前战斗的格子
    /// </summary>
    /// <param name="tileId"></param>
    /// <returns></returns>
    public bool IsFight(int tileId) {
        //当前流放者关格子
        if (IsRebel(tileId)) {
            // A rebel tile is a fight only while the rebel's gate matches the map gate.
            return rebelTable.gate == mapTable.gate;//不相等就没有流放者
        }
        HeroTable heroTable = GetEnemyHeroTable(tileId);
        if (heroTable == null) {
            return false;
        }
        //增援不显示战斗
        if (heroTable.isReinforce) {
            return false;
        }
        TileInfo info = GetTileById(tileId);
        // Otherwise a fight needs a non-reinforcement enemy on the tile and an event in the city
        // ranges 河流城镇..大都市 or 枭城..邪恶帝国, or the 飞毛腿 event; the ranges rely on EvdeRoEvent order.
        if (info.g >= EvdeRoEvent.河流城镇 && info.g <= EvdeRoEvent.大都市 || (info.g >= EvdeRoEvent.枭城 && info.g <= EvdeRoEvent.邪恶帝国) || info.g == EvdeRoEvent.飞毛腿) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 天气事件名称
    /// </summary>
    /// <returns></returns>
    public string DayEventName() {
        return DataManager.gameConfig.GetDayEventBySysId(mapTable.dayEventId).name;
    }

    /// <summary>
    /// 天气事件描述
    /// </summary>
    /// <returns></returns>
    public string DayEventDesc() {
        return DataManager.gameConfig.GetDayEventBySysId(mapTable.dayEventId).desc;
    }

    /// <summary>
    /// 新的一天获得的属性
    /// </summary>
    /// <returns></returns>
    public string GetDayAddEvent() {
        int value = GetRecoverMagicValue(mapTable.hero);
        int movility = GetMaxMobility();
        string luckText = GetDayLuckyFullDesc();
        // The hex colour arguments fill [color=#...] tags around the mana and mobility gains.
        string baseValue = string.Format("新的一天\n{0}\n[color=#{1}]法力值[/color][color=#{2}]+{3}[/color]\n[color=#{4}]行动力[/color][color=#{5}]+{6}[/color]", luckText, "2FFAE5", "02E702", value, "D9C921", "02E702", movility);
        int dayCoin = GetDayGold(mapTable.hero);
        dayCoin = GetGold(dayCoin);
        // The gold line appears only when the modified daily income is above 0.
        if (dayCoin > 0) {
            baseValue += string.Format("\n[color=#{0}]铜钱[/color][color=#{1}]+{2}[/color]", "D9C921", "FEFE00", dayCoin);//黄色
        }
        baseValue = baseValue + "\n" + DayEventDesc();
        return baseValue;
    }

    /// <summary>
    /// 获取幸运
    /// </summary>
    /// <returns></returns>
    public string GetDayLuckyFullDesc() {
        string desc = GetDayLuckyDesc();
        string color = "FFFFFF";
        string text = "+0";
        // Positive luck shows yellow with a + sign, negative red with its own minus, and zero
        // white as "+0".
        int value = GetDayLucky();
        if (value > 0) {
            color = "FEFE00";
            text = string.Format("+{0}", value);//黄色
        } else if (value < 0) {
            color = "F22425";
            text = string.Format("{0}", value);
        }
        return "[color=#" + color + "]" + desc + " 运气" + text + "[/color]";
    }

    /// <summary>
    /// 获取幸运
    /// </summary>
    /// <returns></returns>
    public string GetDayLuckyFullDescOnlyName() {
        string desc = GetDayLuckyDesc();
        string color = "FFFFFF";
        int value = GetDayLucky();
        if (value > 0) {
            color = "FEFE00";
        } else if (value < 0) {
            color = "F22425";
        }
        return "[color=#" + color + "]" + desc + "[/color]";
    }

    /// <summary>
    /// 获取时间和天气事件
    /// </summary>
    /// <returns></returns>
    public string GetDayEventAndDayLucky() {
        string lucky = GetDayLuckyFullDesc();
        string desc = DayEventDesc();
        // The base day event leaves out the trailing newline.
        if (DataManager.IsBaseDayEventId()) {
            return lucky + "\n" + desc;
        }
        return lucky + "\n" + desc + "\n";
    }

    /// <summary>
    /// 获取 年
    /// </summary>
    /// <returns></returns>
    public int GetYear() {
        // Uses 365-day years: 400 days gives year 1 and day 35.
        return (int)this.mapTable.days / 365;
    }

    /// <summary>
    /// 获取 天
    /// </summary>
    /// <returns></returns>
    public int GetDay() {
        return (int)this.mapTable.days % 365;
    }


    /// <summary>
    /// 大地图杂兵可见
    /// </summary>
    /// <returns></returns>
    public string GetBigMapSoliderDesc(int tileId) {
        StringBuilder desc = new StringBuilder();
        // Needs an enemy on the tile, since heroTable is dereferenced at once; only stacks with
        // units are listed.
        HeroTable heroTable = GetEnemyHeroTable(tileId);
        bool lookNum = LookEnemyNum();
        for (int i = 0; i < heroTable.soliders.Count; i++) {
            SoliderInfo solider = heroTable.soliders[i];
            if (solider.num > 0) {
                SoliderSysConfig config = DataManager.gameConfig.GetSoliderConfigBySysId(solider.sysId);
                string color = DataManager.gameConfig.GetQualityColor(config.level);
                // Unit counts, morale and luck show only with 锦衣卫 level 2 or more; otherwise they
                // read ???.
                if (lookNum) {
                    desc.Append(string.Format("[color=#{0}]{1}[/color][size=30]({2})[/size]\n", color, config.name, solider.num));
                } else {
                    desc.Append("[color=#" + color + "]" + config.name + "[/color](???)\n");
                }

            }
        }
        if (lookNum) {
            int morale = GetTroopsMorale(heroTable);
            string moraleColor = DataManager.gameConfig.GetMoralAndLuckyQualityColor(morale);
            string moraleDesc = DataManager.gameConfig.GetMoralAndLuckyDesc(morale);
            int lucky = GetLucky(heroTable);
            string luckyColor = DataManager.gameConfig.GetMoralAndLuckyQualityColor(lucky);
            string luckyDesc = DataManager.gameConfig.GetMoralAndLuckyDesc(lucky);
            desc.Append("[color=#D9C921]勇气[/color]:[color=#" + moraleColor + "]" + moraleDesc + "[/color]\n");
            desc.Append("[color=#D9C921]运气[/color]:[color=#" + luckyColor + "]" + luckyDesc + "[/color]");
        } else {
            desc.Append("[color=#D9C921]勇气[/color]:[color=#FFFFFF]???[/color]\n");
            desc.Append("[color=#D9C921]运气[/color]:[color=#FFFFFF]???[/color]");
        }
        return desc.ToString();
    }

    /// <summary>
    /// 大战场显示当前战场士兵信息
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    public string GetFightSoliderDesc(SoliderInfo_Fight info) {
        StringBuilder desc = new StringBuilder();
        // Builds the battle tooltip from the stats stored on the battle copy, with speed adjusted
        // by active speed magics, and morale and luck read from the unit's own fields.
        SoliderSysConfig config = DataManager.gameConfig.GetSoliderConfigBySysId(info.sysId);
        string pcolor = "D9C921";//数字
        string color = DataManager.gameConfig.GetQualityColor(config.level);
        string tag = DataManager.userData.GetSoliderTag(info.tag);
        //生命
        int hp = info.hp;
        //攻击
        int attack = GetSoliderAttack(info);
        //防御
        int def = GetSoliderDef(info);
        //最小
        int damageMin = GetSoliderDamageMin(info);
        //最大
        int damageMax = GetSoliderDamageMax(info);
        //速度
        int speed = GetSoliderSpeed(info);

        //士气
        int morale = GetSoliderMorale(info);
        string moraleColor = DataManager.gameConfig.GetMoralAndLuckyQualityColor(morale);
        string moraleDesc = DataManager.gameConfig.GetMoralAndLuckyDesc(morale);

        //运气
        int lucky = GetSoliderLucky(info);
        string luckyColor = DataManager.gameConfig.GetMoralAndLuckyQualityColor(lucky);
        string luckyDesc = DataManager.gameConfig.GetMoralAndLuckyDesc(lucky);

        desc.Append("[color=#" + color + "]" + config.name + "[/color]" + tag + "\n");
        desc.Append("[color=#" + pcolor + "]阵营[/color]:" + config.race + "\n");
        desc.Append("[color=#" + pcolor + "]类型[/color]:" + config.kind + "\n");
        desc.Append($"[color=#{pcolor}]生命[/color]:{hp}\n");
        desc.Append($"[color=#{pcolor}]攻击[/color]:{attack}\n");
        desc.Append($"[color=#{pcolor}]防御[/color]:{def}\n");
        desc.Append($"[color=#{pcolor}]伤害[/color]:{damageMin}~{damageMax}\n");
        desc.Append($"[color=#{pcolor}]速度[/color]:{speed}\n");
        
        desc.Append("[color=#" + pcolor + "]勇气[/color]:[color=#" + moraleColor + "]" + moraleDesc + "[/color]\n");
        desc.Append("[color=#" + pcolor + "]运气[/color]:[color=#" + luckyColor + "]" + luckyDesc + "[/color]");
        return desc.ToString();
    }

    public string GetFightSoliderDesc(HeroTable table, int soliderId) {
        StringBuilder desc = new StringBuilder();
        // Out-of-battle variant: stats are recomputed from config plus the hero, HP shows the full
        // config value, and an empty string is returned when the soldier id is not found.
        SoliderInfo solider = GetSoliderInfo(table, soliderId);
        if (solider != null) {
            SoliderSysConfig config = DataManager.gameConfig.GetSoliderConfigBySysId(solider.sysId);
            string pcolor = "D9C921";
            string color = DataManager.gameConfig.GetQualityColor(config.level);
            string tag = DataManager.userData.GetSoliderTag(solider.tag);
            //生命
            int hp = config.hp;
            //攻击
            int attack = GetSoliderAttack(table, solider);
            //防御
            int def = GetSoliderDef(table, solider);
            //最小
            int damageMin = GetSoliderDamageMin(table, solider);
            //最大
            int damageMax = GetSoliderDamageMax(table, solider);
            //速度
            int speed = GetSoliderSpeed(table, solider);


            //士气
            int morale = GetSoliderMorale(table, solider);
            string moraleColor = DataManager.gameConfig.GetMoralAndLuckyQualityColor(morale);
            string moraleDesc = DataManager.gameConfig.GetMoralAndLuckyDesc(morale);

            //运气
            int lucky = GetLucky(table);
            string luckyColor = DataManager.gameConfig.GetMoralAndLuckyQualityColor(lucky);
            string luckyDesc = DataManager.gameConfig.GetMoralAndLuckyDesc(lucky);

            desc.Append("[color=#" + color + "]" + config.name + "[/color]" + tag + "\n");
            desc.Append("[color=#" + pcolor + "]阵营[/color]:" + config.race + "\n");
            desc.Append("[color=#" + pcolor + "]类型[/color]:" + config.kind + "\n");
            desc.Append($"[color=#{pcolor}]生命[/color]:{hp}\n");
            desc.Append($"[color=#{pcolor}]攻击[/color]:{attack}\n");
            desc.Append($"[color=#{pcolor}]防御[/color]:{def}\n");
            desc.Append($"[color=#{pcolor}]伤害[/color]:{damageMin}~{damageMax}\n");
            desc.Append($"[color=#{pcolor}]速度[/color]:{speed}\n");

            desc.Append("[color=#" + pcolor + "]勇气[/color]:[color=#" + moraleColor + "]" + moraleDesc + "[/color]\n");
            desc.Append("[color=#" + pcolor + "]运气[/color]:[color=#" + luckyColor + "]" + luckyDesc + "[/color]");
        }
        return desc.ToString();
    }



    /// <summary>
    /// 兵种生存技能
    /// </summary>
    /// <param name="sysId"></param>
    /// <returns></returns>
    public string GetSoliderByConfigSysId(int sysId) {
        StringBuilder desc = new StringBuilder();
        // Config-only view: no hero bonuses, with morale and luck shown as a neutral 0.
        SoliderSysConfig config = DataManager.gameConfig.GetSoliderConfigBySysId(sysId);

        string pcolor = "D9C921";//数字
        string color = DataManager.gameConfig.GetQualityColor(config.level);
        //生命
        int hp = config.hp;
        //攻击
        int attack = config.attack;
        //防御
        int def = config.def;
        //最小
        int damageMin = config.damageMin;
        //最大
        int damageMax = config.damageMax;
        //速度
        int speed = config.speed;

        //士气
        int morale = 0;
        string moraleColor = DataManager.gameConfig.GetMoralAndLuckyQualityColor(morale);
        string moraleDesc = DataManager.gameConfig.GetMoralAndLuckyDesc(morale);

        //运气
        int lucky = 0;
        string luckyColor = DataManager.gameConfig.GetMoralAndLuckyQualityColor(lucky);
        string luckyDesc = DataManager.gameConfig.GetMoralAndLuckyDesc(lucky);

        desc.Append("[color=#" + color + "]" + config.name + "[/color]\n");
        desc.Append("[color=#" + pcolor + "]阵营[/color]:" + config.race + "\n");
        desc.Append("[color=#" + pcolor + "]类型[/color]:" + config.kind + "\n");
        desc.Append($"[color=#{pcolor}]生命[/color]:{hp}\n");
        desc.Append($"[color=#{pcolor}]攻击[/color]:{attack}\n");
        desc.Append($"[color=#{pcolor}]防御[/color]:{def}\n");
        desc.Append($"[color=#{pcolor}]伤害[/color]:{damageMin}~{damageMax}\n");
        desc.Append($"[color=#{pcolor}]速度[/color]:{speed}\n");

        desc.Append("[color=#" + pcolor + "]勇气[/color]:[color=#" + moraleColor + "]" + moraleDesc + "[/color]\n");
        desc.Append("[color=#" + pcolor + "]运气[/color]:[color=#" + luckyColor + "]" + luckyDesc + "[/color]");
        return desc.ToString();
    }

    private void GetSoliderSkill(SoliderSysConfig config, StringBuilder sb) {
        // Reflects over the config's public fields: each true bool field whose name does not start
        // with '_' is treated as a skill, and its name and description are appended. A new bool
        // field therefore needs a skill config that GetSkillConfigByProperty can find, or a
        // leading underscore.
        var fields = config.GetType().GetFields();
        foreach (var fi in fields) {
            string key = fi.Name;
            if (key[0] == '_') { //私有属性
                continue;
            }
            if (fi.FieldType.ToString() == "System.Boolean") {
                if ((bool)fi.GetValue(config)) {
                    SkillSysConfig skillSysConfig = DataManager.gameConfig.GetSkillConfigByProperty(key);
                    sb.Append("\n[color=#D9C921]" + skillSysConfig.name + "[/color]:" + skillSysConfig.desc);
                }
            }
        }
    }

    /// <summary>
    /// 获取对方的heroTable
    /// </summary>
    /// <param name="tileId"></param>
    /// <returns></returns>
    public HeroTable GetEnemyHeroTable(int tileId) {
        // Rebel tiles return the rebel table; other enemies are matched by HeroTable.id equal to
        // the tile id.
        if (IsRebel(tileId)) {
            return rebelTable;
        }
        List<HeroTable> heroTables = mapTable.heroes;
        for (int i = 0; i < heroTables.Count; i++) {
            if (heroTables[i].id == tileId) {
                return heroTables[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 如果是英雄英雄名称，如果是流放者名称，如果是杂兵名称
    /// </summary>
    /// <param name="table"></param>
    /// <returns></returns>
    public string GetHeroName(HeroTable table) {
        // Order matters: leaderboard heroes, then player heroes with sysId above 10000 (named from
        // their saved map), then rebels, then the 飞毛腿 plot unit, then sysId 0 stacks named after
        // their first soldier, and finally configured heroes.
        if (table.type == HeroType.Rank) { //玩家查看排行榜
            return table.GetName();
        }
        if (table.sysId > 10000) { //大地图显示的玩家放在go on里面
            return GetMapGoOnTableBySysId(table.sysId).mapTable.customHeroName;
        }
        if (table.type == HeroType.Gate) { 
            return string.Format("流放者[size=48]({0})[/size]", rebelTable.gate);
        }
        if (table.sysId == 0) { 
            if (table.type == HeroType.Plot) { //飞毛腿
                return string.Format("飞毛腿[size=48]({0})[/size]", mapTable.beardLevel);
            }
            return DataManager.gameConfig.GetSoliderConfigBySysId(table.soliders[0].sysId).name;
        }
        return DataManager.gameConfig.GetHeroSysConfigBySysId(table.sysId).name;
    }

    /// <summary>
    /// 获取英雄种族
    /// </summary>
    /// <param name="table"></param>
    /// <returns></returns>
    public string GetHeroRace(HeroTable table) {
        // A sysId above 10000 marks a player-made hero.
        if (table.sysId > 10000) {
            return "自定义";
        }
        return DataManager.gameConfig.GetHeroSysConfigBySysId(table.sysId).race ?? "";
    }

    /// <summary>
    /// 获取当前英雄英雄名称
    /// </summary>
    /// <returns></returns>
    public string GetHeroNameByGame() {
        if (mapTable.custom) {
            return mapTable.customHeroName;
        }
        return DataManager.gameConfig.GetHeroSysConfigBySysId(mapTable.hero.sysId).name ?? "";
    }

    /// <summary>
    /// 获取英雄颜色
    /// </summary>
    /// <param name="table"></param>
    /// <returns></returns>
    public string GetHeroColor(HeroTable table) {
        // Stacks with no hero (sysId 0) take the quality colour of their first soldier's level, or
        // level 1 when empty; heroes are coloured by their best growth value.
        if (table.sysId == 0) {
            if (table.soliders == null || table.soliders.Count == 0) {
                return DataManager.gameConfig.GetQualityColor(1);
            }
            int level = DataManager.gameConfig.GetSoliderConfigBySysId(table.soliders[0].sysId).level;
            return DataManager.gameConfig.GetQualityColor(level);
        } else {
            int grow = GetHighPropertyGrow(table);
            return DataManager.gameConfig.GetPropertyGrowColor(grow);
        }
    }

    /// <summary>
    /// 锦衣卫等级为1查看敌军阵容
    /// </summary>
    /// <returns></returns>
    public bool LookEnemyArray() {
        // 锦衣卫 thresholds: level 1 shows the army's makeup, level 2 the numbers, level 3 morale and
        // luck.
        TalentInfo info = GetTalentInfo(mapTable.hero, TalentType.锦衣卫);
        if (info != null && info.level >= 1) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 锦衣卫等级为2查看敌军总人数
    /// </summary>
    /// <returns></returns>
    public bool LookEnemyNum() {
        TalentInfo info = GetTalentInfo(mapTable.hero, TalentType.锦衣卫);
        if (info != null && info.level >= 2) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 锦衣卫等级为3查看敌军士气和幸运
    /// </summary>
    /// <returns></returns>
    public bool LookEnemyInfo() {
        TalentInfo info = GetTalentInfo(mapTable.hero, TalentType.锦衣卫);
        if (info != null && info.level >= 3) {
            return true;
        }
        return false;
    }


    /// <summary>
    /// 获取地形名称
    /// </summary>
    /// <param name="tileId"></param>
    /// <returns></returns>
    public string GetTerrainText(int tileId) {
        // Shows the terrain name in its colour, plus the extra cost in red when that cost is above
        // 0.
        TerrainSysConfig terrainSysConfig = DataManager.gameConfig.GetTerrainSysConfigBySysId(GetTileById(tileId).t);
        int cost = 0;
        if (IsBadTerrain(tileId)) {
            cost = GetBadTerrainCost();
        } else if (IsSeaTerrain(tileId)) {
            cost = GetSeaTerrainCost();
        }
        if (cost > 0) {
            return string.Format("[color=#{0}]{1}[/color]([color=#{2}]{3}[/color])", terrainSysConfig.color, terrainSysConfig.name, "F22425", cost);
        }
        return "[color=#" + terrainSysConfig.color + "]" + terrainSysConfig.name + "[/color]";
    }

    /// <summary>
    /// 领导者ID
    /// </summary>
    /// <param name="heroTable"></param>
    /// <returns></returns>
    public int GetLeaderSysId(HeroTable heroTable) {
        // The leader is the first soldier, so the list must not be empty.
        return heroTable.soliders[0].sysId;
    }

    /// <summary>
    /// 是否有大魔王在对手阵营
    /// </summary>
    /// <returns></returns>
    public bool IsDaMoWang() {
        // Checks the event on the current fight tile.
        int fightTileId = DataManager.userData.GetFightTileId();
        return DataManager.userData.GetTileById(fightTileId).g == EvdeRoEvent.大魔王;
    }


    public string GetTileGameEventText(int tileId, GameEventSysConfig config) {
        string desc = config.name;
        // City-type events describe the enemy: 大魔王 gets a fixed quality-7 label, a reinforcement
        // shows its first soldier's build text, and others show the leader's name with a count.
        if ((config.sysId >= EvdeRoEvent.河流城镇 && config.sysId <= EvdeRoEvent.大都市) || (config.sysId >= EvdeRoEvent.枭城 && config.sysId <= EvdeRoEvent.邪恶帝国)) {
            if (EvdeRoEvent.大魔王 == config.sysId) {
                return "[color=#" + DataManager.gameConfig.GetQualityColor(7) + "]大魔王[/color]";
            }
            HeroTable hero = GetEnemyHeroTable(tileId);
            if (hero != null) {
                if (!hero.isReinforce) {
                    SoliderSysConfig soliderSysConfig = DataManager.gameConfig.GetSoliderConfigBySysId(GetLeaderSysId(hero));
                    string cc = DataManager.gameConfig.GetQualityColor(soliderSysConfig.level);
                    int num = GetTotalSoliderNum(hero);
                    //这时需要特殊处理
                    if (LookEnemyNum()) {
                        return string.Format("[size=36]{0}[/size]\n[color=#{1}]{2}[/color]", num, cc, soliderSysConfig.name);
                    }
                    // Without 锦衣卫 level 2 the exact count is replaced by gameConfig's descriptive
                    // number text.
                    string numText = DataManager.gameConfig.GetNumberDesc(num);
                    return "[size=36]" + numText + "[/size]\n[color=#" + cc + "]" + soliderSysConfig.name + "[/color]";
                } else {
                    SoliderSysConfig soliderSysConfig = DataManager.gameConfig.GetSoliderConfigBySysId(hero.soliders[0].sysId);
                    string cc = DataManager.gameConfig.GetQualityColor(soliderSysConfig.level);
                    return "[color=#" + cc + "]" + soliderSysConfig.build + "[/color]";
                }
            }
        } else {
            if (config.sysId == EvdeRoEvent.流放者) {
                return "[color=#F22425]流放者[/color]";
            }
            if (config.sysId == EvdeRoEvent.飞毛腿) {
                return "[color=#FEFE00]飞毛腿[/color]";
            }
            // Story events (石碑, 陶片, 岩壁) show the enum name in grey.
            if (IsStory(config.sysId)) {
                return "[color=#666666]" + config.sysId.ToString() + "[/color]";
            }
            return "[color=#D9C921]" + desc + "[/color]";
        }
        // Reached only for a city event tile with no enemy on it.
        return "未知";
    }
    public bool IsStory(EvdeRoEvent gameEvent) { 
        if (gameEvent == EvdeRoEvent.石碑) { 
            return true;
        } 
        if (gameEvent == EvdeRoEvent.陶片) { 
            return true;
        } 
        if (gameEvent == EvdeRoEvent.岩壁) { 
            return true;
        } 
        return false;
    } 
    
    public SoliderInfo GetSoliderInfoBySysId(int sysId) {
        List<SoliderInfo> list = mapTable.hero.soliders;
            for (int i = 0; i < list.Count; ++i) { 
                if (list[i].sysId == sysId) { 
                    return list[i]; 
                } 
            }
        return null;
    }

    public bool IsInsertSolider(int sysId) {
        //不超过10个杂兵
        if (mapTable.hero.soliders.Count < 10) { 
            return true; 
        }
        SoliderInfo soliderInfo = GetSoliderInfoBySysId(sysId);
        return soliderInfo != null;
    }

    public int GetTotalSoliderNum(HeroTable table) {
        int num = 0;
        if (table == null) {
            return num;
        }
        if (table.soliders == null) {
            return num;
        }
        // Sums unit counts; a null table or list gives 0.
        table.soliders.ForEach(s => {
            num += s.num;
        });
        return num;
    }

    /// <summary>
    /// 获取当前税率
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public int GetHireGold(int index) {
        return GetHireGold(mapTable.hero, index);
    }

    /// <summary>
    /// 获取指定位置的税率
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public int GetHireGold(HeroTable table, int index) {
        //交易物品sysId
        int sysId = mapTable.exchange[index];
        // mapTable.exchange holds five sysId slots at 0..4 and their counts at 5..9; an empty slot
        // (0) costs nothing.
        if (sysId == 0) {
            return 0;
        }
        //交易物品数量
        int num = mapTable.exchange[index + 5];

        //得到杂兵基础价格
        int baseGold = DataManager.gameConfig.GetSoliderConfigBySysId(sysId).price;
        //得到基础总价格
        int value = baseGold * num;
        //计算浮动百分比
        int count = 0;
        //乡村抬价
        count -= GetTalentValue(table, TalentType.乡绅);
        //豪华马车抬价
        count -= HasTreasure(table, 3008) ? 20 : 0;

        // count collects percentage points: minus the 乡绅 talent, minus 20 with treasure 3008, plus
        // or minus 50 from the price day events; it is floored at -50, so the price never drops
        // below half.
        if (MoreHighCost()) { //临时增加50%
            count += 50;
        }
        if (MoreLowCost()) {
            count -= 50;
        }

        if (count < -50) {
            count = -50;
        }

        // Example: price 20 × 10 units = 200; 乡绅 worth 10 gives -10 and a price of 180.
        value = CalcAddValue(value, count);
        return value;
    }

    /// <summary>
    /// 是否有雇佣
    /// </summary>
    /// <returns></returns>
    public bool HasHire() {
        // True when any of the five sysId slots is filled.
        for (int i = 0; i < 5; i++) {
            if (mapTable.exchange[i] > 0) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 兵种交易
    /// </summary>
    /// <returns></returns>
    public List<int> GetExchangeData() {
        //0 1 2 3 4 sysId
        //5 6 7 8 9 num
        return mapTable.exchange;
    }
    #endregion 


    #region 魔法
    public string GetMagicDesc(int magicId, int heroMagic) {
        MagicSysConfig magicSysConfig = DataManager.gameConfig.GetMagicSysConfigBySysId(magicId);
        string targetDesc = "";
        int value = magicSysConfig.value;
        bool isHas = false;

        // Joins the kind names with 、 for the header. Damage and recovery kinds scale the base
        // value by the caster's magic and its modifiers; speed magic doubles on the 速能 day.
        for (int i = 0; i < magicSysConfig.kinds.Length; i++) {
            targetDesc += magicSysConfig.kinds[i].ToString();
            if (i != magicSysConfig.kinds.Length - 1) {
                targetDesc += "、";
            }
            if (magicSysConfig.kinds[i] == MagicType.伤害) {
                value *= heroMagic;
                value = GetMagicDamageByDesc(magicId, value);
            } else if (magicSysConfig.kinds[i] == MagicType.恢复) {
                value *= heroMagic;
                value = GetMagicRecover(mapTable.hero, value);
            } else if (magicSysConfig.kinds[i] == MagicType.速度) { //速度增强
                if (MoreSpeed()) {
                    value *= 2;
                }
            }
            if (magicSysConfig.kinds[i] == MagicType.连五) {
                isHas = true;
            }
        }
        string desc;
        if (value != 0) {
            if (isHas) {
                // 连五 text takes five numbers: centre, the two ±1 tiles at half, the two ±2 tiles
                // at an eighth. Example: 80 gives 80, 40, 40, 10, 10, matching UseMagic.
                desc = string.Format(magicSysConfig.desc, string.Format("{0}", value), string.Format("{0}", value / 2), string.Format("{0}", value / 2), string.Format("{0}", value / 8), string.Format("{0}", value / 8));
            } else {
                desc = string.Format(magicSysConfig.desc, string.Format("{0}", value));
            }
        } else {
            // A zero value leaves the description unformatted.
            desc = magicSysConfig.desc;
        }

        int cost = GetMagicCost(magicId);
        desc = string.Format("{0}\n{1}\n(消耗[color=#{2}]{3}[/color]法力值)", targetDesc, desc, "2FFAE5", cost);

        // kinds[1] is read without a length check, so this needs at least two kinds; without a
        // third the element defaults to 伤害.
        MagicType buffKind = magicSysConfig.kinds[1];
        MagicType elementKind = MagicType.伤害;
        if (magicSysConfig.kinds.Length > 2) {
            elementKind = magicSysConfig.kinds[2];
        } else {
            elementKind = MagicType.伤害;
        }

        bool isZeng = false;
        // isZeng records whether today's event boosts this magic's element or buff type; if so the
        // event description is appended in red.
        DayEventSysConfig dayEventSysConfig = DataManager.gameConfig.GetDayEventBySysId(mapTable.dayEventId);
        if (elementKind == MagicType.攻击) {
            if (MoreAttackBuff()) {
                isZeng = true;
            }
        } else if (elementKind == MagicType.防御) {
            if (MoreDefBuff()) {
                isZeng = true;
            }
        } else if (elementKind == MagicType.速度) {
            if (MoreSpeed()) {
                isZeng = true;
            }
        } else if (buffKind == MagicType.伤害) {
            if (elementKind == MagicType.鬼系) {
                if (DoubleDark()) {
                    isZeng = true;
                }
            } else if (elementKind == MagicType.佛系) {
                if (DoubleLight()) {
                    isZeng = true;
                }
            } else if (elementKind == MagicType.火系) {
                if (DoubleFire()) {
                    isZeng = true;
                }
            } else if (elementKind == MagicType.冰系) {
                if (DoubleIce()) {
                    isZeng = true;
                }
            } else if (elementKind == MagicType.雷系) {
                if (DoubleRay()) {
                    isZeng = true;
                }
            }
        }
        if (buffKind == MagicType.增益) {
            if (STABuff()) {
                isZeng = true;
            }
        } else if (buffKind == MagicType.减益) {
            if (STADebuff()) {
                isZeng = true;
            }
        } else if (buffKind == MagicType.恢复) {
            if (DoubleRecover()) {
                isZeng = true;
            }
        }

        if (isZeng) {
            desc = desc + "[color=#F22425]\n(今日加强)\n(" + dayEventSysConfig.desc + ")[/color]";
        }
        return desc;
    }
    #endregion 


    #region 战斗
    //战斗构成要素为：我方战斗数据、敌方战斗数据、AI战斗规则系统数据   
    //每一个兵种都是一个实例，区分我方AI和敌方AI策略规划执行，策略作为人类的一种经验存在。
    //后续扩展方便，先以简单实现为主。
    #region 基础数据
    public bool FightWin() {
        return fightTable.win;
    }

    public bool Fighting() {
        return fightTable.fighting;
    }

    public bool UseMagic() {
        // useMagic1 and useMagic2 record that each side has cast this round; ResetSoliderInfo
        // clears both.
        return !fightTable.useMagic1;
    }

    public bool UseMagicComputer() {
        return !fightTable.useMagic2;
    }
    #endregion 

    /// <summary>
    /// 获取战斗TileId
    /// </summary>
    /// <returns></returns>
    public int GetFightTileId() {
        // The fight takes place on the hero's current tile.
        return mapTable.tileId;
    }

    /// <summary>
    /// 获取战斗回合
    /// </summary>
    public int GetRound() {
        return (int)fightTable.round;
    }

    public Dictionary<int, SoliderInfo_Fight> GetSoliderInfo_FightMap() {
        // Maps stand id to each living unit of both sides; two living units on one stand id would
        // make Add throw.
        Dictionary<int, SoliderInfo_Fight> map = new Dictionary<int, SoliderInfo_Fight>();
        for (int i = 0; i < fightTable.soliders1.Count; i++) {
            SoliderInfo_Fight info = fightTable.soliders1[i];
            if (info.die) { //当有死人
                continue;
            }
            map.Add(info.standId, info);
        }
        for (int i = 0; i < fightTable.soliders2.Count; i++) {
            SoliderInfo_Fight info = fightTable.soliders2[i];
            if (info.die) { //当有死人
                continue;
            }
            map.Add(info.standId, info);
        }
        return map;
    }

    /// <summary>
    /// 根据站位获取士兵，当有人死了的情况下，新一轮需要
    /// </summary>
    public SoliderInfo_Fight GetSoliderInfo_Fight(int tileId) {
        // -1 means no tile and returns at once; dead units are skipped so a stand freed by a death
        // can be reused.
        if (tileId == -1) {
            return null;
        }
        for (int i = 0; i < fightTable.soliders1.Count; i++) {
            if (fightTable.soliders1[i].standId == tileId && !fightTable.soliders1[i].die) {
                return fightTable.soliders1[i];
            }
        }
        for (int i = 0; i < fightTable.soliders2.Count; i++) {
            if (fightTable.soliders2[i].standId == tileId && !fightTable.soliders2[i].die) {
                return fightTable.soliders2[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 获取战场杂兵
    /// </summary>
    private SoliderInfo_Fight UndieSoliderInfo_Fight(int tileId) {
        SoliderInfo_Fight info = GetSoliderInfo_Fight(tileId);
        if (info != null && info.die) {
            info = null;
        }
        return info;
    }

    /// <summary>
    /// 获取杂兵生命值
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    private int GetSoliderMaxHP(SoliderInfo_Fight info) {
        // HP is the per-unit maximum, while hp holds the top unit's current health.
        return info.HP;
    }

    /// <summary>
    /// 获取杂兵的速度
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    private int GetSoliderSpeed(SoliderInfo_Fight info) {
        // Starts from the unit's speed and adds or subtracts each active magic whose third kind is
        // 速度, doubled on the 速能 day; the result is floored at 1.
        int value = info.speed;
        for (int i = 0; i < info.magics.Count; i++) {
            MagicInfo magicInfo = info.magics[i];
            //时间静止
            if (magicInfo.sysId == 407) {
                // Magic 407 makes speed 0 at once, bypassing the floor, so the unit sorts last in
                // GetMoveSoliderInfo_Fight and GetMoveRange gives it no steps.
                return 0;
            }
            MagicSysConfig config = DataManager.gameConfig.GetMagicSysConfigBySysId(magicInfo.sysId);
            int v = config.value;
            if (MoreSpeed()) { //速度加强
                v *= 2;
            }
            if (config.kinds.Length >= 3) {
                if (config.kinds[2] == MagicType.速度) {
                    if (config.kinds[1] == MagicType.增益) {
                        value += v;
                    } else if (config.kinds[1] == MagicType.减益) {
                        value -= v;
                    }
                }
            }
        }
        if (value < 1) {
            value = 1;
        }
        return value;
    }

    /// <summary>
    /// 得到移动的范围
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    private int GetMoveRange(SoliderInfo_Fight info) {
        int value = GetSoliderSpeed(info);
        // The 蜗牛 day limits every unit to one step; Fly also turns flying off on that day.
        if (Snail()) { //禁一移动范围为1
            value = 1;
        }
        return value;
    }

    /// <summary>
    /// 获取杂兵攻击力
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    private int GetSoliderAttack(SoliderInfo_Fight info) {
        return info.attack;
    }

    /// <summary>
    /// 获取杂兵防御力
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    private int GetSoliderDef(SoliderInfo_Fight info) {
        return info.def;
    }

    /// <summary>
    /// 获取杂兵最小伤害
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    private int GetSoliderDamageMin(SoliderInfo_Fight info) {
        return info.damageMin;
    }

    /// <summary>
    /// 获取杂兵最大伤害
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    private int GetSoliderDamageMax(SoliderInfo_Fight info) {
        return info.damageMax;
    }

    /// <summary>
    /// 获取杂兵士气
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    private int GetSoliderMorale(SoliderInfo_Fight info) {
        return info.morale;
    }

    /// <summary>
    /// 获取杂兵运气
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    private int GetSoliderLucky(SoliderInfo_Fight info) {
        return info.lucky;
    }

    #region 战场操作
    /// <summary>
    /// 计算普通攻击，计算魔法修正技能加成
    /// </summary>
    public bool CalcMagicBuff(SoliderInfo_Fight s) {
        // Ages the unit's magics once per turn: each positive round counter drops by one and
        // magics that reach 0 are removed. isCaclMagicBuff makes repeat calls in the same turn
        // return false until ResetSoliderInfo clears it; a negative counter is neither lowered nor
        // removed.
        if (s.isCaclMagicBuff) {
            return false;
        }
        s.isCaclMagicBuff = true;
        // Iterates backwards so RemoveAt does not skip entries.
        for (int j = s.magics.Count - 1; j >= 0; j--) {
            if (s.magics[j].round > 0) {
                s.magics[j].round--;
            }
            if (s.magics[j].round == 0) {
                s.magics.RemoveAt(j);
            }
        }
        return true;
    }

    /// <summary>
    /// 检查魔法是否跳过
    /// </summary>
    /// <param name="info_Fight"></param>
    public bool MagicSkipHandle(SoliderInfo_Fight info_Fight) {
        for (int i = 0; i < info_Fight.magics.Count; i++) {
            // Units under 208 or 308 lose their action.
            if (info_Fight.magics[i].sysId == 208 || info_Fight.magics[i].sysId == 308) { //昏睡 麻痹
                return true;
            }
        }
        return false;
    }

    #region AI新规则的补充
    /// <summary>
    /// 是否获得流放者碎片（玩家胜利获得碎片）
    /// </summary>
    public bool IsShowRebel() {
        // Rebel shards are offered while the next rebel gate is 100 or lower.
        return GetRebelNextGate() <= 100;
    }

    /// <summary>
    /// 战斗无法格挡一定命中的魔法
    /// </summary>
    /// <param name="info_Fight"></param>
    public bool SoliderFightMod(SoliderInfo_Fight info_Fight) {
        for (int i = 0; i < info_Fight.magics.Count; i++) {
            // Magic 406 makes the unit target allies too (isMad in GetBeAttackers), stops it
            // retaliating, and is consumed by its next hit in Attack.
            if (info_Fight.magics[i].sysId == 406) {
                return true;
            }
        }
        return false;
    }
    #endregion

    private void CheckGameOver() {
        //玩家是否已经死亡
        bool isAllDie = true;
        // The player side, soliders1, is checked first, so when both sides are wiped out together
        // the fight counts as lost.
        for (int i = 0; i < fightTable.soliders1.Count; i++) {
            if (!fightTable.soliders1[i].die) {
                isAllDie = false;
                break;
            }
        }
        if (isAllDie) {
            fightTable.win = false;
            fightTable.fighting = false;
            return;
        }
        //敌方是否已经全部死亡 
        bool isAllDie2 = true;
        for (int i = 0; i < fightTable.soliders2.Count; i++) {
            if (!fightTable.soliders2[i].die) {
                isAllDie2 = false;
                break;
            }
        }
        if (isAllDie2) {
            fightTable.win = true;
            fightTable.fighting = false;
        }
    }

    /// <summary>
    /// 重置战场数据，如果死亡状态跳过
    /// </summary>
    public void ResetSoliderInfo() {
        // Start of a round: clears each side's cast flag and the per-turn flags of living units;
        // dead units keep their state.
        fightTable.useMagic1 = false;
        fightTable.soliders1.ForEach(s => {
            if (!s.die) {
                s.handle = false;
                s.moved = false;
                s.attacked = false;
                s.backed = false;
                s.twoMoved = false;
                s.isCaclMagicBuff = false;
                s.attackBefore = false;
            }
        });
        fightTable.useMagic2 = false;
        fightTable.soliders2.ForEach(s => {
            if (!s.die) {
                s.handle = false;
                s.moved = false;
                s.attacked = false;
                s.backed = false;
                s.twoMoved = false;
                s.isCaclMagicBuff = false;
                s.attackBefore = false;
            }
        });
    }

    /// <summary>
    /// 根据士兵速度，得到当前士兵的站位信息，如果速度一样，交换一下
    /// </summary>
    public SoliderInfo_Fight GetMoveSoliderInfo_Fight() {
        List<SoliderInfo_Fight> list = new List<SoliderInfo_Fight>();
        fightTable.soliders1.ForEach(s => {
            if (!s.die && !s.handle) {
                list.Add(s);
            }
        });
        fightTable.soliders2.ForEach(s => {
            if (!s.die && !s.handle) {
                list.Add(s);
            }
        });

        // Faster units act first. Ties inside a camp go by siteId ascending; ties across camps go
        // by fightTable.preMove, where 0 puts the higher Camp value first and any other value the
        // lower.
        list.Sort((a, b) => {
            //速度高的行动，速度相同用，我方
            int speedb = GetSoliderSpeed(b);
            int speeda = GetSoliderSpeed(a);
            if (speedb == speeda) {
                if (a.camp == b.camp) {
                    return a.siteId - b.siteId;
                } else {
                    if (fightTable.preMove == 0) {
                        return b.camp - a.camp;
                    } else {
                        return a.camp - b.camp;
                    }
                }
            } else {
                return speedb - speeda;
            }
        });
        // Null once all living units have handle set, meaning nobody is left to act this round.
        SoliderInfo_Fight info = null;
        if (list.Count > 0) {
            info = list[0];
        }
        return info;
    }

    /// <summary>
    /// 移动杂兵
    /// </summary>
    /// <param name="attacker"></param>
    /// <returns></returns>
    public List<int> GetMoveTiles(SoliderInfo_Fight info) {
        // Returns candidate stands: the current stand and the round's starting stand come first,
        // so a unit can stay or step back, then free tiles within reach.
        Dictionary<int, SoliderInfo_Fight> tileMaps = GetSoliderInfo_FightMap();

        //需要二次移动。获取移动的范围，再调整站位
        SoliderSysConfig config = DataManager.gameConfig.GetSoliderConfigBySysId(info.sysId);
        int tileX = GetTileX(info.preRoundStandId);
        int tileY = GetTileY(info.preRoundStandId);
        List<int> targets = new List<int>();
        targets.Add(info.standId);
        if (info.standId != info.preRoundStandId) {
            targets.Add(info.preRoundStandId);
        }
        // Flyers (as decided by Fly and the day event) may jump to any free tile 0..24.
        if (Fly(config.kind)) {
            //飞行单位可以瞬移到任意空白点
            for (int i = 0; i < 25; i++) {
                if (!tileMaps.ContainsKey(i)) {
                    targets.Add(i);
                }
            }
        } else {
            // Walkers reach free tiles within Manhattan distance GetMoveRange, measured from
            // preRoundStandId rather than the current stand.
            int range = GetMoveRange(info);
            for (int i = tileY - range; i < tileY + range + 1; i++) {
                for (int j = tileX - range; j < tileX + range + 1; j++) {
                    int tId = GetTileId(j, i);
                    if (tId != -1 && !tileMaps.ContainsKey(tId)) {
                        if (TileInView(tileX, tileY, j, i, range)) {
                            targets.Add(tId);
                        }
                    }
                }
            }
        }
        return targets;
    }

    /// <summary>
    /// 是否可以远程攻击
    /// </summary>
    /// <returns></returns>
    public bool IsCanRemote(SoliderSysConfig config, SoliderInfo_Fight soliderInfo) {
        // Ranged attacks are blocked on the 肉搏 day and for non-ranged kinds; kite units may shoot
        // after moving, others only before moving.
        if (Melee()) { //肉搏战强制近战
            return false;
        }
        if (config.kind != SoliderKind.远程) {
            return false;
        }
        if (config.kite) {
            //风筝战术，移动后仍可远程
            return true;
        }
        if (soliderInfo.moved) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 获取可以攻击的目标
    /// </summary>
    /// <param name="soliderInfo"></param>
    /// <returns></returns>
    public List<SoliderInfo_Fight> GetBeAttackers(SoliderInfo_Fight soliderInfo) {
        // Builds the target list for one attack. A ranged unit with no enemy orthogonally next to
        // it may hit any enemy on the field; otherwise only orthogonal neighbours can be targeted.
        Dictionary<int, SoliderInfo_Fight> tileMaps = GetSoliderInfo_FightMap();
        SoliderSysConfig config = DataManager.gameConfig.GetSoliderConfigBySysId(soliderInfo.sysId);
        int tileX = GetTileX(soliderInfo.standId);
        int tileY = GetTileY(soliderInfo.standId);
        List<SoliderInfo_Fight> result = new List<SoliderInfo_Fight>();
        bool meleeOnly = true;
        //士气死忠情况特殊处理(所有格子范围内)
        bool isMad = SoliderFightMod(soliderInfo);
        if (IsCanRemote(config, soliderInfo)) {
            int range = 1;
            meleeOnly = false;
            for (int i = tileY - range; i < tileY + range + 1; i++) {
                for (int j = tileX - range; j < tileX + range + 1; j++) {
                    int tId = GetTileId(j, i);
                    if (tId != -1) {
                        SoliderInfo_Fight info = tileMaps.GetValue(tId);
                        if (info != null) {
                            // Under magic 406 any adjacent unit, allied or not, forces melee and
                            // can be hit; the unit itself is never a target.
                            if (isMad) { //死忠
                                if (!TileInView(tileX, tileY, j, i, range)) {
                                    continue;
                                }
                                meleeOnly = true;
                                break;
                            } else if (info.camp != soliderInfo.camp) {
                                if (TileInView(tileX, tileY, j, i, range)) {
                                    meleeOnly = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            //风筝或无忧战斗情况下不受距离限制
            if (!meleeOnly) {
                //上滑全图扫描
                foreach (var item in tileMaps) {
                    if (isMad) { //死忠
                        if (item.Value.standId != soliderInfo.standId) {
                            result.Add(item.Value);
                        }
                    } else {
                        if (item.Value.camp != soliderInfo.camp) {
                            if (item.Value.standId != soliderInfo.standId) {
                                result.Add(item.Value);
                            }
                        }
                    }
                }
            }
        }

        // Melee targets are the four orthogonal neighbours, because range 1 in TileInView excludes
        // diagonals.
        if (meleeOnly) {
            int range = 1;
            for (int i = tileY - range; i < tileY + range + 1; i++) {
                for (int j = tileX - range; j < tileX + range + 1; j++) {
                    int tId = GetTileId(j, i);
                    if (tId != -1) {
                        SoliderInfo_Fight info = tileMaps.GetValue(tId);
                        if (info != null) {
                            if (isMad) { //死忠
                                if (TileInView(tileX, tileY, j, i, range)) {
                                    result.Add(info);
                                }
                            } else if (info.camp != soliderInfo.camp) {
                                if (TileInView(tileX, tileY, j, i, range)) {
                                    result.Add(info);
                                }
                            }
                        }
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// 攻击前自愈
    /// </summary>
    /// <param name="attacker"></param>
    public void AttackBefore(SoliderInfo_Fight attacker) {
        // Units with the recover flag heal once per turn before attacking, by units × skill 119's
        // value in HP, through the stack-HP pool.
        if (DataManager.gameConfig.GetSoliderConfigBySysId(attacker.sysId).recover && !attacker.attackBefore) {
            //自愈技能检查
            attacker.attackBefore = true;
            SkillSysConfig skillSysConfig = DataManager.gameConfig.GetSkillConfigBySysId(119);
            int add = attacker.num * skillSysConfig.value;
            CalcNumAdnHp(attacker, add);
            EventCenter.Broadcast(GameEvent.FightAttackBeforeInfo, GetAttackInfo(attacker.standId, add, MyStatus.自愈));
        }
    }

    /// <summary>
    /// 攻击
    /// </summary>
    /// <param name="attacker"></param>
    /// <param name="beAttacker"></param>
    /// <returns></returns>
    public void Attack(SoliderInfo_Fight attacker, SoliderInfo_Fight beAttacker, List<SoliderInfo_Fight> beAttackers) {
        // A target not in the list from GetBeAttackers is ignored, and the attacker's turn is then
        // not consumed.
        if (beAttackers.Contains(beAttacker)) {
            // Recording preRoundStandId here fixes where GetMoveTiles measures the unit's next
            // move from.
            attacker.preRoundStandId = attacker.standId;
            SoliderSysConfig configA = DataManager.gameConfig.GetSoliderConfigBySysId(attacker.sysId);
            //真正的攻击
            SoliderSysConfig configB = DataManager.gameConfig.GetSoliderConfigBySysId(beAttacker.sysId);
            // Attacking ends the unit's action and also counts as having moved.
            attacker.handle = true;
            attacker.moved = true;
            attacker.attacked = true;
            EventCenter.Broadcast(GameEvent.FightAttackInfo, GetAttackInfo(attacker.standId, beAttacker.standId, MyStatus.攻击));

            //判断
            bool isNear = IsNear(attacker.standId, beAttacker.standId);

            // A second strike follows only if both survive and the attacker has the matching
            // double flag or day event: melee when adjacent, shooting otherwise.
            TriggerAttack(attacker, beAttacker, beAttackers, isNear);
            //连击
            if (!attacker.die && !beAttacker.die) {
                bool isToAttack = false;
                if (isNear) {
                    if (configA.doubleAttack || DoubleAttack()) {
                        isToAttack = true;
                    }
                } else {
                    if (configA.doubleShoot || DoubleShoot()) {
                        isToAttack = true;
                    }
                }
                if (isToAttack) {
                    EventCenter.Broadcast(GameEvent.FightAttackInfo, GetAttackInfo(attacker.standId, 0, MyStatus.连击等待));
                    EventCenter.Broadcast(GameEvent.FightAttackInfo, GetAttackInfo(attacker.standId, beAttacker.standId, MyStatus.攻击));
                    TriggerAttack(attacker, beAttacker, beAttackers, isNear);
                }
            }
            // The trailing wait status lets listeners pace the animation; its delay comes from the
            // status value in GetAttackInfo.
            EventCenter.Broadcast(GameEvent.FightAttackInfo, GetAttackInfo(attacker.standId, 0, MyStatus.大等待));
        }
    }

    private void TriggerAttack(SoliderInfo_Fight attacker, SoliderInfo_Fight beAttacker, List<SoliderInfo_Fight> beAttackers, bool isNear) {
        // One strike: the main hit, then splash (range-attack units only when not adjacent), cross
        // charge and pierce, then a retaliation that brings the defender's own cross charge and
        // pierce but no splash.
        SoliderSysConfig configA = DataManager.gameConfig.GetSoliderConfigBySysId(attacker.sysId);
        SoliderSysConfig configB = DataManager.gameConfig.GetSoliderConfigBySysId(beAttacker.sysId);
        //真正的攻击
        bool retaliation = Attack(attacker, beAttacker, isNear);
        //范围攻击
        if (!isNear && configA.rangeAttack) {
            RangeAttack(attacker, beAttacker);
        }
        //独角兽十字冲撞
        if (configA.roundAttack) {
            RoundAttack(attacker, beAttacker);
        }
        //地球幔穿墙术
        if (configA.rift) {
            RiftAttack(attacker, beAttacker);
        }

        //反击
        if (retaliation) {
            // backed is set before striking back so the defender cannot retaliate again this
            // round, unless unlimited retaliation clears the flag.
            beAttacker.backed = true;
            EventCenter.Broadcast(GameEvent.FightAttackInfo, GetAttackInfo(attacker.standId, 0, MyStatus.小等待));
            EventCenter.Broadcast(GameEvent.FightAttackInfo, GetAttackInfo(beAttacker.standId, attacker.standId, MyStatus.攻击));
            //反击
            Attack(beAttacker, attacker, isNear);
            //独角兽十字冲撞
            if (configB.roundAttack) {
                RoundAttack(beAttacker, attacker);
            }
            //地球幔穿墙术
            if (configB.rift) {
                RiftAttack(beAttacker, attacker);
            }
        }
    }

    //地球幔 的穿墙被动技能
    private void RiftAttack(SoliderInfo_Fight attacker, SoliderInfo_Fight beAttacker) {
        // Hits the tile directly behind the defender on the attacker's line. Example: attacker
        // (1,2), defender (2,2) gives (3,2); a diagonal line extends diagonally.
        int tileX1 = GetTileX(attacker.standId);
        int tileY1 = GetTileY(attacker.standId);
        int tileX2 = GetTileX(beAttacker.standId);
        int tileY2 = GetTileY(beAttacker.standId);
        int ox = tileX1 - tileX2;
        int oy = tileY1 - tileY2;
        int tileX = tileX2 - ox;
        int tileY = tileY2 - oy;
        int tId = GetTileId(tileX, tileY);
        SoliderInfo_Fight info = UndieSoliderInfo_Fight(tId);
        if (info != null && info.camp != attacker.camp) {
            Attack(attacker, info, true);
        }
    }

    //屑民 黑猪的远程部队、锁敌单位的穿越被动技能
    public bool RiftHasEnemy(int standId, int beStandId, SoliderInfo_Fight attacker) {
        // Same mirrored tile as RiftAttack, returned as a yes or no for the AI.
        int tileX1 = GetTileX(standId);
        int tileY1 = GetTileY(standId);
        int tileX2 = GetTileX(beStandId);
        int tileY2 = GetTileY(beStandId);
        int ox = tileX1 - tileX2;
        int oy = tileY1 - tileY2;
        int tileX = tileX2 - ox;
        int tileY = tileY2 - oy;
        int tId = GetTileId(tileX, tileY);
        SoliderInfo_Fight info = UndieSoliderInfo_Fight(tId);
        if (info != null && info.camp != attacker.camp) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 范围攻击
    /// </summary>
    private void RangeAttack(SoliderInfo_Fight attacker, SoliderInfo_Fight beAttacker) {
        // Splash hits living enemies orthogonally around the target, not the target again.
        int tId1 = GetRoundTile(beAttacker.standId, 0, -1);
        int tId2 = GetRoundTile(beAttacker.standId, 0, 1);
        int tId3 = GetRoundTile(beAttacker.standId, -1, 0);
        int tId4 = GetRoundTile(beAttacker.standId, 1, 0);
        SoliderInfo_Fight info1 = UndieSoliderInfo_Fight(tId1);
        SoliderInfo_Fight info2 = UndieSoliderInfo_Fight(tId2);
        SoliderInfo_Fight info3 = UndieSoliderInfo_Fight(tId3);
        SoliderInfo_Fight info4 = UndieSoliderInfo_Fight(tId4);
        if (info1 != null && info1.camp != attacker.camp) {
            Attack(attacker, info1, false);
        }
        if (info2 != null && info2.camp != attacker.camp) {
            Attack(attacker, info2, false);
        }
        if (info3 != null && info3.camp != attacker.camp) {
            Attack(attacker, info3, false);
        }
        if (info4 != null && info4.camp != attacker.camp) {
            Attack(attacker, info4, false);
        }
        return;
    }

    /// <summary>
    /// 独角兽十字冲撞
    /// </summary>
    /// <param name="attacker"></param>
    /// <param name="beAttacker"></param>
    private void RoundAttack(SoliderInfo_Fight attacker, SoliderInfo_Fight beAttacker) {
        // The charge hits living enemies orthogonally around the attacker, skipping the main
        // target.
        int tId1 = GetRoundTile(attacker.standId, 0, -1);
        int tId2 = GetRoundTile(attacker.standId, 0, 1);
        int tId3 = GetRoundTile(attacker.standId, -1, 0);
        int tId4 = GetRoundTile(attacker.standId, 1, 0);

        if (tId1 != beAttacker.standId) {
            SoliderInfo_Fight info1 = UndieSoliderInfo_Fight(tId1);
            if (info1 != null && info1.camp != attacker.camp) {
                Attack(attacker, info1, false);
            }
        }
        if (tId2 != beAttacker.standId) {
            SoliderInfo_Fight info2 = UndieSoliderInfo_Fight(tId2);
            if (info2 != null && info2.camp != attacker.camp) {
                Attack(attacker, info2, false);
            }
        }
        if (tId3 != beAttacker.standId) {
            SoliderInfo_Fight info3 = UndieSoliderInfo_Fight(tId3);
            if (info3 != null && info3.camp != attacker.camp) {
                Attack(attacker, info3, false);
            }
        }
        if (tId4 != beAttacker.standId) {
            SoliderInfo_Fight info4 = UndieSoliderInfo_Fight(tId4);
            if (info4 != null && info4.camp != attacker.camp) {
                Attack(attacker, info4, false);
            }
        }
        return;
    }

    /// <summary>
    /// 攻击
    /// </summary>
    /// <param name="attacker"></param>
    /// <param name="beAttacker"></param>
    private bool Attack(SoliderInfo_Fight attacker, SoliderInfo_Fight beAttacker, bool isNear) {
        // Resolves one hit and returns whether the defender may retaliate. Order: special outcomes
        // (punch, judge), luck, damage, on-hit effects for the attacker, the status broadcast,
        // debuffs on the defender, death handling, then the retaliation rules.
        SoliderSysConfig configA = DataManager.gameConfig.GetSoliderConfigBySysId(attacker.sysId);
        SoliderSysConfig configB = DataManager.gameConfig.GetSoliderConfigBySysId(beAttacker.sysId);
        // punch kills the whole target stack unless the target has unInjury.
        bool punch = configA.punch;//犬猿之仲无复仇
        if (configB.unInjury) {
            punch = false;
        }
        //技能 审判一半士兵不反击
        bool judge = false;
        // Judge rolls skill 126's chance and halves the target in CalcDamage unless the target has
        // unInjury.
        if (configA.judge && CalcJudge()) {
            if (!configB.unInjury) {
                judge = true;
            }
        }

        //反击
        bool retaliation = true;
        int lucky = GetSoliderLucky(attacker); //幸运
        bool isLucky = CalcLucky(lucky);
        bool isUnLucky = CalcUnLucky(lucky);
        // A dodging defender forces the weak-hit path, the fixed 1 damage in CalcDamage.
        if (configB.dodge) {
            isLucky = false;
            isUnLucky = true;
        }

        int dieNum = 0;
        //远单有距离的攻击不会反击
        bool isMelee = true; //近战
        // Only a ranged attacker hitting from distance is non-melee; adjacent shots count as melee
        // and may be answered.
        if (configA.kind == SoliderKind.远程 && !isNear) {
            isMelee = false;
        }

        int calcDamage = CalcDamage(attacker, beAttacker, isLucky, isUnLucky, isMelee, judge, punch, out dieNum);
        // CalcDamage already returns 0 for unInjury; both values are zeroed again here so the
        // broadcasts show 0.
        if (configB.unInjury) { //无敌特殊处理
            calcDamage = 0;
            dieNum = 0;
        }
        //死了检查
        //--------------------------------------------------
        //复活不灭
        if (beAttacker.die && configB.immortal) {
            // A dead immortal unit comes back as one unit at full health.
            beAttacker.num = 1;
            beAttacker.hp = beAttacker.HP;
            beAttacker.die = false;
            EventCenter.Broadcast(GameEvent.FightAttackInfo, GetAttackInfo(beAttacker.standId, beAttacker.HP, MyStatus.不灭));
        }
        //无限反击
        if (configA.unlimitedRetaliation || MoreBeatBack()) {
            // Unlimited retaliation resets the attacker's flag so it can strike back again.
            attacker.backed = false;
        }
        //--------------------------------------------------
        //攻击方检查
        //必中魔法清除
        for (int j = 0; j < attacker.magics.Count; j++) {
            // Magic 406 is used up by this strike.
            if (attacker.magics[j].sysId == 406) {
                attacker.magics.RemoveAt(j);
                EventCenter.Broadcast(GameEvent.FightAttackInfo, GetAttackInfo(attacker.standId, 0, MyStatus.刷新魔法));
                break;
            }
        }
        if (!judge) {
            if (!configA.punch) {
                // Steal reports up to 10000 of the current gold; gold itself is not changed in
                // this method.
                if (configA.steal) {
                    int v = GetGoldNum();
                    int n = 0;
                    if (v > 10000) {
                        n = 10000;
                    } else {
                        n = v;
                    }
                    EventCenter.Broadcast(GameEvent.FightAttackInfo, GetAttackInfo(attacker.standId, n, MyStatus.盗取));
                } else if (configA.assimilation && !configB.undead && dieNum > 0) {
                    // Assimilation adds the kill count to the attacker, raising totalNum if
                    // needed, unless the target is undead.
                    CalcNum(attacker, dieNum, false);
                    EventCenter.Broadcast(GameEvent.FightAttackInfo, GetAttackInfo(attacker.standId, dieNum, MyStatus.同化));
                } else {
                    //攻击方加血
                    if (isNear && !configB.undead) {
                        // Vampire units, or any unit on the 獠牙 day, heal by the damage dealt
                        // against adjacent non-undead targets, and may grow past their starting
                        // size.
                        if (configA.vampire || Tusks()) {
                            CalcNumAdnHp(attacker, calcDamage, true, false);
                            EventCenter.Broadcast(GameEvent.FightAttackInfo, GetAttackInfo(attacker.standId, calcDamage, MyStatus.吸血));
                        }
                    }
                }
            }
        }

        // One result status is broadcast, in this priority: judge, punch, lucky, dodge, plain
        // damage.
        if (judge) {
            EventCenter.Broadcast(GameEvent.FightAttackInfo, GetAttackInfo(beAttacker.standId, -dieNum, MyStatus.审判, configB.sysId));
        } else if (punch) {
            EventCenter.Broadcast(GameEvent.FightAttackInfo, GetAttackInfo(beAttacker.standId, -dieNum, MyStatus.一拳, configB.sysId));
        } else if (isLucky) {
            EventCenter.Broadcast(GameEvent.FightAttackInfo, GetAttackInfo(beAttacker.standId, -calcDamage, MyStatus.运气));
        } else if (isUnLucky) {
            EventCenter.Broadcast(GameEvent.FightAttackInfo, GetAttackInfo(beAttacker.standId, -calcDamage, MyStatus.闪避));
        } else {
            EventCenter.Broadcast(GameEvent.FightAttackInfo, GetAttackInfo(beAttacker.standId, -calcDamage, MyStatus.伤害));
        }
        //--------------------------------------------------
        //被攻击方检查 debuff
        if (configA.curse) { //诅咒效果
            // At most one debuff kind applies, chosen by the first flag set in this order; each
            // rolls its own skill chance.
            if (CalcSkill(102)) {
                int magicID = 105;
                if (ValidMagic(magicID, beAttacker)) {
                    DeBuffMagic(magicID, 3, MagicType.鬼系, beAttacker, false);
                    TriggerSkill(magicID, beAttacker);
                }
            }
        } else if (configA.dispel) {//驱散
            if (CalcSkill(113)) {
                int magicID = 109;
                if (ValidMagic(magicID, beAttacker)) {
                    HelperMagic(magicID, 3, beAttacker, false);
                    TriggerSkill(magicID, beAttacker);
                }
            }
        } else if (configA.blindness) {//目眩
            if (CalcSkill(122)) {
                int magicID = 208;
                if (ValidMagic(magicID, beAttacker)) {
                    DeBuffMagic(magicID, 6, MagicType.控制, beAttacker, false);
                    TriggerSkill(magicID, beAttacker);
                    // Returning here stops retaliation and keeps the fresh 208 or 308 from being
                    // consumed by the loop at the end of this method.
                    return false;
                }
            }
        } else if (configA.palsy) {//麻痹
            if (CalcSkill(120)) {
                int magicID = 308;
                if (ValidMagic(magicID, beAttacker)) {
                    DeBuffMagic(magicID, 9, MagicType.控制, beAttacker, false);
                    TriggerSkill(magicID, beAttacker);
                    return false;
                }
            }
        } else if (configA.petrifaction) {//石化
            if (CalcSkill(124)) {
                int magicID = 407;
                if (ValidMagic(magicID, beAttacker)) {
                    DeBuffMagic(magicID, 12, MagicType.控制, beAttacker, false);
                    TriggerSkill(magicID, beAttacker);
                }
            }
        }
        //角色死亡检查，地爆死亡检查
        if (beAttacker.die) {
            //地爆死亡
            if (configB.boom) {
                // A boom unit takes its killer with it, so CheckGameOver runs again for the
                // attacker's side.
                attacker.num = 0;
                attacker.hp = 0;
                attacker.die = true;
                //检查游戏结束
                CheckGameOver();
                EventCenter.Broadcast(GameEvent.FightAttackInfo, GetAttackInfo(attacker.standId, -dieNum, MyStatus.风暴, configA.sysId));
            }
            //防止反击后再次执行地爆死亡
            return false;
        }

        //远程攻击不反击
        if (!isMelee) {
            // Shots from distance never provoke retaliation.
            retaliation = false;
        } else {
            //角色不动无需反击
            if (configB.sleep) {
                // sleep targets neither retaliate nor consume the magics checked below.
                return false;
            } else if (Sneak()) { //偷袭无需目标反击
                retaliation = false;
            } else if (beAttacker.backed) {//已经反击过也不需要再反击
                retaliation = false;
            } else if (configA.noRetaliation) {
                retaliation = false;
            }
        }
        //被动魔法影响反击
        for (int j = 0; j < beAttacker.magics.Count; j++) {
            // A paralysed defender (308) loses the paralysis when hit and does not strike back;
            // 406 blocks retaliation without being removed; 208 is removed but retaliation stays
            // as decided above.
            if (beAttacker.magics[j].sysId == 308) {
                beAttacker.magics.RemoveAt(j);
                EventCenter.Broadcast(GameEvent.FightAttackInfo, GetAttackInfo(beAttacker.standId, 0, MyStatus.刷新魔法));
                return false;
            }
            if (beAttacker.magics[j].sysId == 406) {
                return false;
            }
            if (beAttacker.magics[j].sysId == 208) {
                beAttacker.magics.RemoveAt(j);
                EventCenter.Broadcast(GameEvent.FightAttackInfo, GetAttackInfo(beAttacker.standId, 0, MyStatus.刷新魔法));
                break;
            }
        }
        return retaliation;
    }

    //触发技能
    private void TriggerSkill(int magicId, SoliderInfo_Fight info) {
        EventCenter.Broadcast(GameEvent.FightAttackInfo, GetAttackInfo(info.standId, 0, MyStatus.技能等待));
        EventCenter.Broadcast(GameEvent.FightAttackInfo, GetAttackInfo(info.standId, magicId, MyStatus.法术));
    }

    /// <summary>
    /// 得到战斗事件的数据
    /// </summary>
    /// <param name="standId"></param>
    /// <param name="value"></param>
    /// <param name="status"></param>
    /// <returns></returns>
    private AttackInfo GetAttackInfo(int standId, int value, MyStatus status, int value2 = 0) {
        AttackInfo info = new AttackInfo();
        info.standId = standId;
        info.value = value;
        info.value2 = value2;
        info.status = status;
        // Statuses whose enum value is above 99 carry a delay in milliseconds, e.g. a value of
        // 1500 gives time 1.5; smaller values leave time at its default.
        int v = (int)status;
        if (v > 99) {
            info.time = v / 1000f;
        }
        return info;
    }

    /// <summary>
    /// 技能是否有效力
    /// </summary>
    /// <param name="sysId"></param>
    /// <returns></returns>
    private bool CalcSkill(int sysId) {
        SkillSysConfig config = DataManager.gameConfig.GetSkillConfigBySysId(sysId);
        // Random.Range(1, 101) yields 1..100, so the config value is a percent chance: 30 means
        // 30%.
        return UnityEngine.Random.Range(1, 101) <= config.value;
    }

    /// <summary>
    /// 减少杂兵人数
    /// </summary>
    private void CalcNum(SoliderInfo_Fight solider, int num, bool limit = true) {
        // num is a signed change; dropping to 0 or below kills the stack and rechecks the fight
        // result.
        solider.num += num;
        if (solider.num <= 0) {
            solider.num = 0;
            solider.hp = 0;
            solider.die = true;
            //检查游戏结束
            CheckGameOver();
        }
        // With limit the count is capped at totalNum; without it totalNum grows to the new count.
        if (solider.num > solider.totalNum) {
            if (limit) { //不能超过总数的
                solider.num = solider.totalNum;
            } else { //超过限制后需要更新总数
                solider.totalNum = solider.num;
            }
        }
        solider.AddNumHp();
    }

    /// <summary>
    /// 加血杂兵
    /// </summary>
    private int CalcNumAdnHp(SoliderInfo_Fight solider, int hp, bool limit = true, bool isMagic = false) {
        SoliderInfo_Fight tSolider = solider;

        // Treats the stack as one HP pool: (num - 1) full units plus the top unit's hp. A positive
        // hp heals and a negative one damages. Returns units lost, negative when units are gained.
        int total = this.GetSoliderMaxHP(tSolider);//当前杂兵总血量
        // Example: HP 10, num 5, hp 4 gives 44. 15 damage leaves 29, so num 3 and hp 9, returning
        // 2. 24 damage leaves 20: 20/10 + 1 = 3 with remainder 0, adjusted to num 2 and hp 10,
        // returning 3.
        int stackHp = (tSolider.num - 1) * total + tSolider.hp;
        int oldNum = tSolider.num;
        stackHp += hp;
        if (stackHp < 0) {
            stackHp = 0;
        }
        //触发死亡的检查
        if (stackHp == 0) {
            // An emptied pool triggers the death rules chosen by config flag.
            SoliderSysConfig config = DataManager.gameConfig.GetSoliderConfigBySysId(tSolider.sysId);
            // Immortal units hit by non-magic damage stay at 0 units and 1 hp for 0.2 s, then
            // return as one full unit.
            if (config.immortal && !isMagic) { //不能是魔法攻击
                //烈士
                tSolider.num = 0;
                tSolider.hp = 1;
                tSolider.die = false;
                TweenerManager.DelayDo(0.2f, () => {
                    tSolider.num = 1;
                    tSolider.hp = tSolider.HP;
                    tSolider.die = false;
                    EventCenter.Broadcast(GameEvent.FightAttackInfo, GetAttackInfo(tSolider.standId, tSolider.HP, MyStatus.不灭));
                }, false);
            } else if (config.heart) { //同心
                // Heart units survive as one full unit if another stack of the same sysId in
                // soliders2 still has units; the check is deferred with a zero delay.
                tSolider.num = 0;
                tSolider.hp = 1;
                MonoSingleton<TweenerManager>.Instance.DelayDo(0f, delegate() {
                    List<SoliderInfo_Fight> solider2s = this.fightTable.soliders2;
                    bool isAllDie = true;
                    for (int j = 0; j < solider2s.Count; ++j) {
                        if (solider2s[j] != tSolider && solider2s[j].sysId == config.sysId && solider2s[j].num > 0) {
                            isAllDie = false;
                            break;
                        }
                    }
                    if (isAllDie) {
                        tSolider.die = true;
                        tSolider.num = 0;
                        tSolider.hp = 0;
                        CheckGameOver();
                        EventCenter.Broadcast(GameEvent.FightAttackInfo, GetAttackInfo(tSolider.standId, 0, MyStatus.刷新));
                    } else {
                        tSolider.num = 1;
                        tSolider.hp = tSolider.HP;
                        tSolider.die = false;
                        TweenerManager.DelayDo(0.2f, delegate() {
                            EventCenter.Broadcast(GameEvent.FightAttackInfo, GetAttackInfo(tSolider.standId, tSolider.HP, MyStatus.同心));
                        }, false);
                    }
                });
            } else if (config.link2 || config.link3 || config.link4 || config.link5) { //连环
                // Linked units chain by link level: a link2 unit survives while some other living
                // soliders2 stack has link1, link3 needs link2, and so on up to link5.
                tSolider.num = 0;
                tSolider.hp = 1;
                MonoSingleton<TweenerManager>.Instance.DelayDo(0f, delegate() {
                    List<SoliderInfo_Fight> solider2s = this.fightTable.soliders2;
                    bool isAllDie = true;
                    for (int j = 0; j < solider2s.Count; ++j) {
                        if (solider2s[j] != tSolider) {
                            int temp = solider2s[j].sysId;
                            SoliderSysConfig config2 = DataManager.gameConfig.GetSoliderConfigBySysId(temp);
                            if (solider2s[j].num > 0) {
                                if (config.link2 && config2.link1) {
                                    isAllDie = false;
                                    break;
                                }
                                if (config.link3 && config2.link2) {
                                    isAllDie = false;
                                    break;
                                }
                                if (config.link4 && config2.link3) {
                                    isAllDie = false;
                                    break;
                                }
                                if (config.link5 && config2.link4) {
                                    isAllDie = false;
                                    break;
                                }
                            }
                        }
                    }
                    if (isAllDie) {
                        tSolider.die = true;
                        tSolider.num = 0;
                        tSolider.hp = 0;
                        EventCenter.Broadcast(GameEvent.FightAttackInfo, GetAttackInfo(tSolider.standId, 0, MyStatus.刷新));
                        CheckGameOver();
                    } else {
                        tSolider.num = 1;
                        tSolider.hp = tSolider.HP;
                        tSolider.die = false;
                        TweenerManager.DelayDo(0.2f, delegate() {
                            EventCenter.Broadcast(GameEvent.FightAttackInfo, GetAttackInfo(tSolider.standId, tSolider.HP, MyStatus.链接));
                        }, false);
                    }
                });
            } else {//普通杂兵
                // Ordinary units die at once.
                tSolider.num = 0;
                tSolider.hp = 0;
                tSolider.die = true;
            }
            //检查游戏结束
            CheckGameOver();

        } else if (total == 1) {  //当满血人数为1时（黑猪军专用） 
            // With 1 HP per unit the pool equals the unit count.
            tSolider.num = stackHp;
            tSolider.hp = 1;
        } else {
            tSolider.num = stackHp / total + 1;
            int tempHP = stackHp % total;
            tSolider.hp = tempHP;
            if (tempHP == 0) {
                tSolider.num = tSolider.num - 1;
                tSolider.hp = total;
            }

            // Healing above the starting size is capped at totalNum with full hp unless limit is
            // false, in which case totalNum grows.
            if (tSolider.num > tSolider.totalNum) {
                if (limit) { //不能超过总数的
                    tSolider.num = tSolider.totalNum;
                    tSolider.hp = total;
                } else { //超过限制后需要更新总数
                    tSolider.totalNum = tSolider.num;
                }
            }
        }
        int dieNum = oldNum - tSolider.num;
        tSolider.AddNumHp();
        return dieNum;
    }

    /// <summary>
    /// 审判技能
    /// </summary>
    /// <returns></returns>
    private bool CalcJudge() {
        // Skill 126's value is the percent chance for judgement.
        SkillSysConfig skillSysConfig = DataManager.gameConfig.GetSkillConfigBySysId(126);
        return UnityEngine.Random.Range(1, 101) <= skillSysConfig.value;
    }

    /// <summary>
    /// 士气计算
    /// </summary>
    public bool CalcMorale(SoliderInfo_Fight info) {
        // Positive morale may grant one extra action after moving, at morale × 10% chance (morale
        // 2 gives 20%). The 一次 day turns it off, the 两次 day guarantees it, and undead never get
        // it.
        if (info.die) {
            return false;
        }
        if (OneTimes()) {
            return false;
        }
        if (DataManager.gameConfig.GetSoliderConfigBySysId(info.sysId).undead) {
            return false;
        }
        bool result = false;
        // Only after the unit has moved, and only once per round through twoMoved.
        if (!info.twoMoved && info.moved) {
            int value = info.morale;
            if (value > 0) {
                result = (UnityEngine.Random.Range(1, 101) <= value * 10);
            }
            if (TowTimes()) {
                result = true;
            }

            // Clearing handle, moved and attacked lets GetMoveSoliderInfo_Fight pick the unit
            // again.
            if (result) {
                //重置兴奋的状态
                info.handle = false;
                info.moved = false;
                info.attacked = false;
                info.twoMoved = true;
                EventCenter.Broadcast(GameEvent.FightAttackBeforeInfo, GetAttackInfo(info.standId, 1, MyStatus.兴奋));
            }
        }
        return result;
    }

    /// <summary>
    /// 士气计算
    /// </summary>
    public bool CalcUnMorale(SoliderInfo_Fight info) {
        //(1.压制)兴奋移动后为0，靠近0的部队概率进行MP-SP
        //(2.恐惧)压制移动后为-1，会使部队在己方回合僵直一次
        if (TowTimes()) {
            return false;
        }
        bool result = false;
        // Before acting, negative morale may freeze the unit for the round, at -morale × 10%
        // (morale -3 gives 30%); never on the 两次 day.
        if (!info.twoMoved && !info.moved && !info.attacked) {
            int value = info.morale;
            if (value < 0) {
                result = (UnityEngine.Random.Range(1, 101) <= value * -10);
            }

            if (result) {
                // All action flags are set, so GetMoveSoliderInfo_Fight skips the unit until
                // ResetSoliderInfo.
                info.handle = true;
                info.moved = true;
                info.attacked = true;
                info.twoMoved = true;
                EventCenter.Broadcast(GameEvent.FightAttackInfo, GetAttackInfo(info.standId, -1, MyStatus.恐惧));
            }
        }
        return result;
    }

    /// <summary>
    /// 运气
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    private bool CalcLucky(int value) {
        // A lucky hit has a luck × 10 percent chance; the 零暴 day forbids it and the 狙击 day forces
        // it.
        if (DontLucky()) {
            return false;
        }
        if (MustLucky()) {
            return true;
        }
        if (value <= 0) {
            return false;
        }
        return UnityEngine.Random.Range(1, 101) <= value * 10;
    }

    /// <summary>
    /// 闪避
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    private bool CalcUnLucky(int value) {
        // Negative luck gives a -luck × 10 percent chance of a weak hit; never on the 狙击 day.
        if (MustLucky()) { //狙击必运气
            return false;
        }
        if (value >= 0) {
            return false;
        }
        return UnityEngine.Random.Range(1, 101) <= value * -10;
    }

    /// <summary>
    /// 计算攻击力加成，后续级数继续扩展
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public int CalcAttackAdd(int value) {
        // Returns its input unchanged; CalcDamage passes attack through it.
        return value;
    }

    /// <summary>
    /// 计算防御力减少，后续级数继续扩展
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public int CalcDefReduce(int value) {
        // Returns its input unchanged; CalcDamage passes defence through it.
        return value;
    }

    /// <summary>
    /// 计算伤害
    /// </summary>
    /// <param name="attacker"></param>
    /// <param name="beAttacker"></param>
    /// <param name="isLucky"></param>
    /// <param name="isUnLucky"></param>
    /// <param name="isMelee"></param>
    /// <param name="isJudge"></param>
    /// <param name="punch"></param>
    /// <returns></returns>
    private int CalcDamage(SoliderInfo_Fight attacker, SoliderInfo_Fight beAttacker, bool isLucky, bool isUnLucky, bool isMelee, bool isJudge, bool punch, out int dieNum) {
        int damage = 0;
        // Special cases return early; otherwise damage = units × rolled per-unit damage, times
        // bAttack% (attack - defence + 100, clamped to 10..500) and times damageRate% (100 plus
        // modifiers, at least 10).
        SoliderSysConfig configB = DataManager.gameConfig.GetSoliderConfigBySysId(beAttacker.sysId);
        //被动方不死
        if (configB.unInjury) {
            dieNum = 0;
            return 0;
        }
        //犬猿之仲伤害
        if (punch) {
            // Punch kills the whole stack outright: returned damage 0, dieNum the stack size.
            dieNum = beAttacker.num;
            CalcNum(beAttacker, -dieNum);
            return 0;
        }
        //审判伤害一半士兵
        if (isJudge) {
            // Judge removes half the units rounding up (7 gives 4), except for units with a link,
            // immortal, heart or boom flag, which take normal damage instead.
            if (!configB.link1 && !configB.link2 && !configB.link3 && !configB.link4 && !configB.link5 && !configB.immortal && !configB.heart && !configB.boom) {
                dieNum = (beAttacker.num + 1) / 2;
                CalcNum(beAttacker, -dieNum);
                return 0;
            }
        }
        if (isUnLucky) {
            //此值可以扩展
            damage = 1;
            // A weak hit deals exactly 1 HP.
            dieNum = CalcNumAdnHp(beAttacker, -damage);
            return damage;
        }
        SoliderSysConfig configA = DataManager.gameConfig.GetSoliderConfigBySysId(attacker.sysId);
        int attack = GetSoliderAttack(attacker);
        int damageMin = GetSoliderDamageMin(attacker);
        int damageMax = GetSoliderDamageMax(attacker);
        int def = GetSoliderDef(beAttacker);
        int bAttack = CalcAttackAdd(attack) - CalcDefReduce(def) + 100;
        int damageRate = 100;
        // Day events can pin damage to the minimum or maximum; otherwise magics 104 and 105 do so,
        // and each attack-type magic adds its value to damageRate (205 only against dragons).
        if (DamageMin()) {
            damageMax = damageMin;
        } else if (DamageMax()) {
            damageMin = damageMax;
        } else {
            for (int i = 0; i < attacker.magics.Count; i++) {
                MagicSysConfig magicSysConfig = DataManager.gameConfig.GetMagicSysConfigBySysId(attacker.magics[i].sysId);
                if (magicSysConfig.sysId == 104) {
                    damageMin = damageMax;
                } else if (magicSysConfig.sysId == 105) {
                    damageMax = damageMin;
                }
                if (magicSysConfig.kinds.Length >= 3) {
                    if (magicSysConfig.kinds[2] == MagicType.攻击) {
                        if (magicSysConfig.sysId == 205) {//龙鳞术 
                            if (configB.dragon) {
                                damageRate += magicSysConfig.value;
                            }
                        } else {
                            damageRate += magicSysConfig.value;
                        }
                    }
                }
            }
        }

        // Example: damage 2..4 with 10 units rolls 20..40 inclusive.
        if (damageMax == damageMin) {
            damage = damageMin * attacker.num;
        } else {
            int minDamage = damageMin * attacker.num;
            int maxDamage = damageMax * attacker.num;
            damage = UnityEngine.Random.Range(minDamage, maxDamage + 1);
        }

        // Defence debuffs on the target raise damageRate, defence buffs lower it.
        for (int i = 0; i < beAttacker.magics.Count; i++) {
            MagicSysConfig magicSysConfig = DataManager.gameConfig.GetMagicSysConfigBySysId(beAttacker.magics[i].sysId);
            if (magicSysConfig.kinds.Length >= 3) {
                if (magicSysConfig.kinds[2] == MagicType.防御) {
                    if (magicSysConfig.kinds[1] == MagicType.减益) {
                        damageRate += magicSysConfig.value;
                    } else if (magicSysConfig.kinds[1] == MagicType.增益) {
                        damageRate -= magicSysConfig.value;
                    }
                }
            }
        }

        // The 利器 and 坚甲 sciences apply to Camp.棋手2 units as attacker and as defender.
        if (attacker.camp == Camp.棋手2) { //利器
            damageRate += GetScienceValue(ScienceType.利器);
        }
        if (beAttacker.camp == Camp.棋手2) { //坚甲
            damageRate -= GetScienceValue(ScienceType.坚甲);
        }

        //远程需要增加射箭伤害
        if (!isMelee) {
            // Shots from distance add the commanding hero's 箭术 talent and lose the target's shield
            // reduction; adjacent shots by units with retaliationDamageHalve lose 50.
            damageRate = damageRate + GetRemoteAddDamage(attacker);
            damageRate = damageRate - GetShieldRemoteReduceDamage(beAttacker);
        } else {
            if (configA.kind == SoliderKind.远程) {
                if (configA.retaliationDamageHalve) {
                    damageRate = damageRate - 50;
                }
            }
        }
        // Against undead: +50 from the flag or the 驱鬼 day, else -50 on the 黑夜 day.
        if (configB.undead) {
            if (configA.undeadDamageDouble || Spirits()) {
                damageRate += 50;
            } else if (Night()) {
                damageRate -= 50;
            }
        }
        // A lucky hit adds 100 points, doubling the base rate.
        if (isLucky) {
            //生效，此值可以扩展
            damageRate += 100;
        }
        if (Tired()) {
            damageRate -= 50;
        }
        if (Strong()) {
            damageRate += 50;
        }
        if (attacker.camp == Camp.棋手1) {
            damageRate += GetMapHardOffsetNum();
        }
        if (beAttacker.camp == Camp.棋手1) {
            damageRate -= GetMapHardOffsetNum();
        }

        // Long fights escalate: GetRoundDamage gives ×1, ×2, ×3 or ×5, added as (factor - 1) × 100
        // points.
        int valD = GetRoundDamage() - 1;
        damageRate += valD * 100;
        int min = 10;
        int max = 500;
        if (bAttack < min) {
            bAttack = min;
        }
        if (bAttack > max) {
            bAttack = max;
        }
        if (damageRate < 10) {
            damageRate = 10;
        }
        // Example: 30 rolled, attack 12 against defence 5 gives bAttack 107 and 32.1; in round 15
        // the rate is 200, so 64 damage. At least 1 damage always lands.
        double value = damage * bAttack / 100f;
        if (value <= 0) {
            value = 1;
        }
        damage = (int)(value * damageRate / 100);
        if (damage <= 0) {
            damage = 1;
        }
        // The damage is applied through the stack-HP pool, which also yields the kill count.
        dieNum = CalcNumAdnHp(beAttacker, -damage);
        return damage;
    }

    public int GetRoundDamage() {//补充规则
        // Rounds 1–10 give ×1, 11–20 ×2, 21–30 ×3, above 30 ×5.
        if (fightTable.round > 30) {
            return 5;
        } else if (fightTable.round > 20) {
            return 3;
        } else if (fightTable.round > 10) {
            return 2;
        } else {
            return 1;
        }
    }

    /// <summary>
    /// 获取射箭伤害
    /// </summary>
    /// <param name="attacker"></param>
    /// <returns></returns>
    public int GetRemoteAddDamage(SoliderInfo_Fight attacker) {
        HeroTable heroTable = null;
        // Camp.棋手1 attackers use the enemy hero on the current tile, other attackers the map hero.
        if (attacker.camp == Camp.棋手1) {
            heroTable = GetEnemyHeroTable(mapTable.tileId);
        } else {
            heroTable = GetMapHero();
        }
        return GetTalentValue(heroTable, TalentType.箭术);
    }


    /// <summary>
    /// 盾牌减少远程伤害
    /// </summary>
    public int GetShieldRemoteReduceDamage(SoliderInfo_Fight beAttacker) {
        // Shield units cut distance damage by skill 107's value in rate points.
        if (DataManager.gameConfig.GetSoliderConfigBySysId(beAttacker.sysId).shield) {
            return DataManager.gameConfig.GetSkillConfigBySysId(107).value;
        }
        return 0;
    }
    #endregion

    #region 战斗魔法
    /// <summary>
    /// 魔法使用 全体、连五、 十字、 环八、 圈九、单体
    /// </summary>
    /// <param name="magicId"></param>
    public bool ShowMagicUseView(int magicId) {
        // Only shapes from 十字 through 单体 in enum order need a target picker; the others apply at
        // once.
        MagicType magicType = (DataManager.gameConfig.GetMagicSysConfigBySysId(magicId).kinds[0]);
        if (magicType >= MagicType.十字 && magicType <= MagicType.单体) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 是否有特定的神器
    /// </summary>
    /// <param name="hero"></param>
    /// <param name="sysId"></param>
    /// <returns></returns>
    private bool HasTreasure(HeroTable hero, int sysId) {
        for (int i = 0; i < hero.treasures.Count; i++) {
            if (hero.treasures[i] == sysId) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 获取魔法消耗
    /// </summary>
    public int GetMagicCost(int magicId) {
        return GetMagicCost(mapTable.hero, magicId);
    }

    public int GetMagicCost(HeroTable hero, int magicId) {
        // The zero-cost day overrides the rest; the double-cost day doubles before the treasure
        // halving.
        if (ZoreCost()) { //魔法消耗为0
            return 0;
        }
        MagicSysConfig config = DataManager.gameConfig.GetMagicSysConfigBySysId(magicId);
        int cost = config.cost;
        if (DoubleCost()) { //魔法消耗加倍
            cost *= 2;
        }
        MagicType magicType = MagicType.伤害;
        if (config.kinds.Length > 1) {
            magicType = config.kinds[1];
        }
        if (Playing() && magicType == MagicType.增益) {
            if (HasTreasure(hero, 4006)) {//魔法会钥匙
                // Treasure 4006 halves buff costs during play, rounding up: 7 becomes 8, then 4.
                if ((cost % 2) == 1) {
                    cost++;
                }
                cost = cost / 2;
            }
        }

        return cost;
    }

    /// <summary>
    /// 描述上获取魔法伤害
    /// </summary>
    /// <param name="magicId"></param>
    /// <param name="damage"></param>
    /// <returns></returns>
    public int GetMagicDamageByDesc(int magicId, int damage) {
        MagicSysConfig config = DataManager.gameConfig.GetMagicSysConfigBySysId(magicId);
        // The element is kinds[2] when present, otherwise 伤害, which GetMagicDamage leaves
        // unmodified.
        MagicType magicType = MagicType.伤害;
        if (config.kinds.Length > 2) {
            magicType = config.kinds[2];
        }
        return GetMagicDamage(mapTable.hero, magicType, damage);
    }

    /// <summary>
    /// 恢复魔法增强
    /// </summary>
    /// <param name="hp"></param>
    /// <returns></returns>
    public int GetMagicRecover(HeroTable hero, int hp) {
        int addValue = 0;
        // Recovery gains +100% with treasure 3007 and +100% on the 扶伤 day, so 50 becomes 150 with
        // both.
        if (HasTreasure(hero, 3007)) {
            addValue += 100;
        }
        if (DoubleRecover()) {
            addValue += 100;
        }
        return CalcAddValue(hp, addValue);
    }

    /// <summary>
    /// 获取魔法伤害
    /// </summary>
    /// <param name="hero"></param>
    /// <param name="kind"></param>
    /// <param name="damage"></param>
    /// <returns></returns>
    public int GetMagicDamage(HeroTable hero, MagicType kind, int damage) {
        int addValue = 0;
        // Element day events add +100%, and treasures 4007, 4008, 4009 add +50% to fire, ice and
        // thunder. Example: fire 40 with both gives 40 × 250% = 100.
        if (kind == MagicType.火系) {
            if (DoubleFire()) { //伤害翻倍
                addValue += 100;
            }
            if (HasTreasure(hero, 4007)) {//魔法火球
                addValue += 50;
            }
        } else if (kind == MagicType.冰系) {
            if (DoubleIce()) { //伤害翻倍
                addValue += 100;
            }
            if (HasTreasure(hero, 4008)) {//魔法桌技
                addValue += 50;
            }
        } else if (kind == MagicType.雷系) {
            if (DoubleRay()) { //伤害翻倍
                addValue += 100;
            }
            if (HasTreasure(hero, 4009)) {//魔法龙鳞箭
                addValue += 50;
            }
        } else if (kind == MagicType.佛系) {
            if (DoubleLight()) { //伤害翻倍
                addValue += 100;
            }
        } else if (kind == MagicType.鬼系) {
            if (DoubleDark()) { //伤害翻倍
                addValue += 100;
            }
        }
        return CalcAddValue(damage, addValue);
    }

    /// <summary>
    /// 是否可以被对方使用有效地魔术
    /// </summary>
    /// <returns></returns>
    public bool HasTargetByComputerUseAllMagic(int magicId, Camp camp, Dictionary<int, SoliderInfo_Fight> tileMap) {
        // Magic 205 is useless unless some unit on the field is a dragon.
        if (magicId == 205) { //龙鳞术特殊处理，战场没有龙族特性，魔法无效
            //龙族
            bool isHas = false;
            foreach (var item in tileMap) {
                if (DataManager.gameConfig.GetSoliderConfigBySysId(item.Value.sysId).dragon) {
                    isHas = true;
                    break;
                }
            }
            if (!isHas) {//如果战场没有龙特性，返回不用cd
                return false;
            }
        }
        // True if any unit of the given camp could be affected by the magic.
        foreach (var item in tileMap) {
            if (item.Value.camp == camp) {
                if (ValidMagic(magicId, item.Value)) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 获取需要伤害的目标单个造成伤害
    /// </summary>
    /// <returns></returns>
    public int GetTargetByComputerUseSingleMagic_Damage(int magicId, Camp camp, Dictionary<int, SoliderInfo_Fight> tileMap) {
        //所有目标帅选
        List<SoliderInfo_Fight> list = new List<SoliderInfo_Fight>();
        foreach (var item in tileMap) {
            if (item.Value.camp == camp) {
                if (ValidMagic(magicId, item.Value)) {
                    list.Add(item.Value);
                }
            }
        }
        // Targets the valid unit with the largest per-unit max HP × units, not current health.
        list.Sort((a, b) => {
            return (b.HP * b.num) -
                (a.HP * a.num);
        });
        if (list.Count > 0) {
            return list[0].standId;
        }
        return -1;
    }

    /// <summary>
    /// 获取需要伤害的目标单个增加减少
    /// </summary>
    /// <returns></returns>
    public int GetTargetByComputerUseSingleMagic_AddRoReduce(int magicId, Camp camp, Dictionary<int, SoliderInfo_Fight> tileMap) {
        if (magicId == 205) { //龙鳞术特殊处理，战场没有龙族特性，魔法无效
                              //龙族
            bool isHas = false;
            foreach (var item in tileMap) {
                if (DataManager.gameConfig.GetSoliderConfigBySysId(item.Value.sysId).dragon) {
                    isHas = true;
                    break;
                }
            }
            if (!isHas) {//如果战场没有龙特性，返回不用cd
                return -1;
            }
        }
        //所有目标帅选
        List<SoliderInfo_Fight> list = new List<SoliderInfo_Fight>();
        foreach (var item in tileMap) {
            if (item.Value.camp == camp) {
                if (ValidMagic(magicId, item.Value)) {
                    list.Add(item.Value);
                }
            }
        }
        // Random valid target, or -1.
        if (list.Count > 0) {
            return list[UnityEngine.Random.Range(0, list.Count)].standId;
        }
        return -1;
    }

    /// <summary>
    /// 获取需要恢复的目标单个增加减少
    /// </summary>
    /// <returns></returns>
    public int GetTargetByComputerUseSingleMagic_Recover(int magicId, Camp camp, Dictionary<int, SoliderInfo_Fight> tileMap) {
        //所有目标帅选
        List<SoliderInfo_Fight> list = new List<SoliderInfo_Fight>();
        foreach (var item in tileMap) {
            if (item.Value.camp == camp) {
                if (ValidMagic(magicId, item.Value)) {
                    // Only stacks below their starting size; the one missing the most units is
                    // chosen.
                    if (item.Value.totalNum > item.Value.num) {
                        list.Add(item.Value);
                    }
                }
            }
        }
        list.Sort((a, b) => {
            return (b.totalNum - b.num) -
                (a.totalNum - a.num);
        });
        if (list.Count > 0) {
            return list[0].standId;
        }
        return -1;
    }

    /// <summary>
    /// 获取需要伤害的目标多个 连五
    /// </summary>
    /// <returns></returns>
    public int GetTargetByComputerUseMoreMagic_LianWu(int magicId, Camp camp, Dictionary<int, SoliderInfo_Fight> tileMap) {
        int max = 0;
        SoliderInfo_Fight target = null;
        foreach (var item in tileMap) {
            if (item.Value.camp == camp) {
                if (ValidMagic(magicId, item.Value)) {
                    int num = 1;
                    int tId = item.Value.standId;
                    // Counts valid same-camp units on a horizontal line of five centred on each
                    // candidate, ignoring off-board positions; stops at a full 5, and ties keep
                    // the first found in dictionary order.
                    int[] tIds = new int[]{DataManager.userData.GetRoundTile(tId, -1, 0),
                                DataManager.userData.GetRoundTile(tId, 1, 0),
                                DataManager.userData.GetRoundTile(tId, -2, 0),
                                DataManager.userData.GetRoundTile(tId, 2, 0)
                    };
                    for (int j = 0; j < tIds.Length; j++) {
                        int id = tIds[j];
                        if (id != -1 && tileMap.ContainsKey(id) && tileMap[id].camp == camp) {
                            if (ValidMagic(magicId, tileMap[id])) {
                                num++;
                            }
                        }
                    }
                    if (num > max) {
                        max = num;
                        target = item.Value;
                        if (num == 5) {
                            break;
                        }
                    }
                }
            }
        }
        if (max > 0 && target != null) {
            return target.standId;
        }
        return -1;
    }

    /// <summary>
    /// 获取需要伤害的目标多个 十字 环八 圈九 
    /// </summary>
    /// <returns></returns>
    public int GetTargetByComputerUseMoreMagic_Range(int magicId, Camp camp, Dictionary<int, SoliderInfo_Fight> tileMap, MagicType kind) {
        int max = 0;
        int standId = -1;
        // Tries each tile 0..24 as the centre, empty ones included; 十字 and 圈九 count the centre, 环八
        // omits it. Ties keep the lowest tile id, and -1 means nothing valid.
        for (int i = 0; i < 25; i++) {
            int num = 0;
            int tId = i;
            List<int> tIds = new List<int>();
            tIds.Add(DataManager.userData.GetRoundTile(tId, -1, 0));
            tIds.Add(DataManager.userData.GetRoundTile(tId, 1, 0));
            tIds.Add(DataManager.userData.GetRoundTile(tId, 0, -1));
            tIds.Add(DataManager.userData.GetRoundTile(tId, 0, 1));
            //八方环视
            if (kind == MagicType.环八 || kind == MagicType.圈九) {
                tIds.Add(DataManager.userData.GetRoundTile(tId, -1, -1));
                tIds.Add(DataManager.userData.GetRoundTile(tId, -1, 1));
                tIds.Add(DataManager.userData.GetRoundTile(tId, 1, 1));
                tIds.Add(DataManager.userData.GetRoundTile(tId, 1, -1));
            }
            //十字，圈九包含中心
            if (kind == MagicType.十字 || kind == MagicType.圈九) {
                tIds.Add(tId);
            }
            for (int j = 0; j < tIds.Count; j++) {
                int id = tIds[j];
                if (id != -1 && tileMap.ContainsKey(id) && tileMap[id].camp == camp) {
                    if (ValidMagic(magicId, tileMap[id])) {
                        num++;
                    }
                }
            }
            if (num > max) {
                max = num;
                standId = i;
            }
        }
        return standId;
    }


    /// <summary>
    /// 使用魔法
    /// </summary>
    public void UseMagic(int magicId, int tileId) {
        UseMagic(GetMapHero(), magicId, tileId);
    }

    public void UseMagic(HeroTable hero, int magicId, int tileId) {
        // Spell strength is the caster's magic stat: damage and recovery multiply it by the config
        // value, while buffs turn it into a duration through GetRound.
        int magic = GetMagic(hero);
        //根据魔法配置，做出不同的判断
        MagicSysConfig magicConfig = DataManager.gameConfig.GetMagicSysConfigBySysId(magicId);
        MagicType magicType = magicConfig.kinds[0];
        MagicType buffType = MagicType.伤害;
        MagicType elementKind = MagicType.佛系;
        // kinds[0] is the shape, kinds[1] the effect type and kinds[2] the element; missing
        // entries default to 伤害.
        if (magicConfig.kinds.Length > 1) {
            buffType = magicConfig.kinds[1];
        }
        if (magicConfig.kinds.Length > 2) {
            elementKind = magicConfig.kinds[2];
        } else {
            elementKind = MagicType.伤害;
        }
        // Whole-field spells: damage and debuffs hit the other side, buffs and recovery the
        // caster's side, helpers both sides.
        if (magicType == MagicType.全体) {
            // These whole-field branches apply targetSysId as the magic id, which may differ from
            // the magic being cast.
            int target = magicConfig.targetSysId;
            if (buffType == MagicType.伤害) {
                //根据伤害值计算魔法的伤害
                int value = magic * magicConfig.value;
                value = GetMagicDamage(hero, elementKind, value);
                // The damage branch picks soliders1 when the caster is Camp.棋手1; the other
                // branches compare with soliders1[0].camp, which needs soliders1 to be non-empty.
                if (hero.camp == Camp.棋手1) {
                    AllDamageMagic(magicId, -value, elementKind, fightTable.soliders1);
                } else {
                    AllDamageMagic(magicId, -value, elementKind, fightTable.soliders2);
                }
            } else if (buffType == MagicType.增益) {
                if (hero.camp == fightTable.soliders1[0].camp) {
                    AllBuffMagic(target, magic, elementKind, fightTable.soliders1);
                } else {
                    AllBuffMagic(target, magic, elementKind, fightTable.soliders2);
                }
            } else if (buffType == MagicType.减益) {
                if (hero.camp == fightTable.soliders1[0].camp) {
                    AllDeBuffMagic(target, magic, elementKind, fightTable.soliders2);
                } else {
                    AllDeBuffMagic(target, magic, elementKind, fightTable.soliders1);
                }
            } else if (buffType == MagicType.恢复) {
                int value = magic * magicConfig.value;
                value = GetMagicRecover(hero, value);
                if (hero.camp == fightTable.soliders1[0].camp) {
                    AllRecoverMagic(target, value, elementKind, fightTable.soliders1);
                } else {
                    AllRecoverMagic(target, value, elementKind, fightTable.soliders2);
                }
            } else if (buffType == MagicType.辅助) {
                AllHelperMagic(target, magic, fightTable.soliders1);
                AllHelperMagic(target, magic, fightTable.soliders2);
            }
        } else { //连五，环八，圈九，十字，单体
                 //连五
            if (magicType == MagicType.连五) {
                int value = magic * magicConfig.value;
                value = GetMagicDamage(hero, elementKind, value);
                //中心，左1，右1，左2，右2
                int[] tileDamages = new int[] { value, value / 2, value / 2, value / 8, value / 8 };
                // Positions are centre, left 1, right 1, left 2, right 2, matching the damage
                // array; off-board positions and allies are skipped.
                int[] tileIds = new int[] {
                    tileId,
                    DataManager.userData.GetRoundTile(tileId,-1,0),
                    DataManager.userData.GetRoundTile(tileId,1,0) ,
                    DataManager.userData.GetRoundTile(tileId,-2,0) ,
                    DataManager.userData.GetRoundTile(tileId,2,0) ,
                };
                Dictionary<int, SoliderInfo_Fight> tileMaps = DataManager.userData.GetSoliderInfo_FightMap();
                for (int i = 0; i < tileIds.Length; i++) {
                    int id = tileIds[i];
                    if (id != -1 && tileMaps.ContainsKey(id)) {
                        if (tileMaps[id].camp != hero.camp) {
                            DamageMagic(magicId, -tileDamages[i], elementKind, tileMaps[id]);
                        }
                    }
                }
            } else if (magicType == MagicType.十字 || magicType == MagicType.环八 || magicType == MagicType.圈九) {
                // 十字, 环八 and 圈九 deal the full value to each enemy inside the shape.
                int value = magic * magicConfig.value;
                value = GetMagicDamage(hero, elementKind, value);
                List<int> tileIds = new List<int>();
                tileIds.Add(DataManager.userData.GetRoundTile(tileId, -1, 0));
                tileIds.Add(DataManager.userData.GetRoundTile(tileId, 1, 0));
                tileIds.Add(DataManager.userData.GetRoundTile(tileId, 0, -1));
                tileIds.Add(DataManager.userData.GetRoundTile(tileId, 0, 1));
                if (magicType == MagicType.环八 || magicType == MagicType.圈九) {
                    tileIds.Add(DataManager.userData.GetRoundTile(tileId, -1, -1));
                    tileIds.Add(DataManager.userData.GetRoundTile(tileId, -1, 1));
                    tileIds.Add(DataManager.userData.GetRoundTile(tileId, 1, 1));
                    tileIds.Add(DataManager.userData.GetRoundTile(tileId, 1, -1));
                }
                if (magicType == MagicType.十字 || magicType == MagicType.圈九) {
                    tileIds.Add(tileId);
                }
                Dictionary<int, SoliderInfo_Fight> tileMaps = DataManager.userData.GetSoliderInfo_FightMap();
                for (int i = 0; i < tileIds.Count; i++) {
                    int id = tileIds[i];
                    if (id != -1 && tileMaps.ContainsKey(id)) {
                        if (tileMaps[id].camp != hero.camp) {
                            DamageMagic(magicId, -value, elementKind, tileMaps[id]);
                        }
                    }
                }
            } else if (magicType == MagicType.单体) {
                SoliderInfo_Fight info = GetSoliderInfo_Fight(tileId);
                if (buffType == MagicType.伤害) {
                    int value = magic * magicConfig.value;
                    value = GetMagicDamage(hero, elementKind, value);
                    DamageMagic(magicId, -value, elementKind, info);
                } else if (buffType == MagicType.增益) {
                    // On the 全增 and 全减 days a single-target buff or debuff spreads to the whole
                    // relevant side.
                    if (STABuff()) {
                        if (hero.camp == fightTable.soliders1[0].camp) {
                            AllBuffMagic(magicId, magic, elementKind, fightTable.soliders1);
                        } else {
                            AllBuffMagic(magicId, magic, elementKind, fightTable.soliders2);
                        }
                    } else {
                        BuffMagic(magicId, magic, elementKind, info);
                    }
                } else if (buffType == MagicType.减益) {
                    if (STADebuff()) {
                        if (hero.camp == fightTable.soliders1[0].camp) {
                            AllDeBuffMagic(magicId, magic, elementKind, fightTable.soliders2);
                        } else {
                            AllDeBuffMagic(magicId, magic, elementKind, fightTable.soliders1);
                        }
                    } else {
                        DeBuffMagic(magicId, magic, elementKind, info, true);
                    }
                } else if (buffType == MagicType.恢复) {
                    int value = magic * magicConfig.value;
                    value = GetMagicRecover(hero, value);
                    RecoverMagic(magicId, value, elementKind, info);
                } else if (buffType == MagicType.辅助) {
                    HelperMagic(magicId, magic, info);
                }
            }
        }
    }

    /// <summary>
    /// 是否可以接受魔法攻击
    /// </summary>
    public bool ValidMagic(int magicId, SoliderInfo_Fight soliderInfo) {
        // Dead units, anti-magic units and units under magic 311 reject any magic; the element
        // rules follow.
        if (soliderInfo.die) {//已经死亡无效 
            return false;
        }
        SoliderSysConfig configB = DataManager.gameConfig.GetSoliderConfigBySysId(soliderInfo.sysId);
        if (configB.antiMagic) {
            //反魔法不受魔术影响
            return false;
        }
        if (AntiMagic(soliderInfo)) {
            //反魔法魔法生效
            return false;
        }

        MagicSysConfig magicSysConfig = DataManager.gameConfig.GetMagicSysConfigBySysId(magicId);
        //诅咒免疫
        if (configB.inmuneCurse) {
            // Curse-immune units reject magic 105.
            if (magicSysConfig.sysId == 105) {
                return false;
            }
        }
        
        //元素免疫
        MagicType buffType = MagicType.伤害;
        MagicType attType = MagicType.伤害;
        if (magicSysConfig.kinds.Length > 1) {
            buffType = magicSysConfig.kinds[1];
        }
        if (magicSysConfig.kinds.Length > 2) {
            attType = magicSysConfig.kinds[2];
        }
        // Damage: holy (佛系) hurts only undead and dark (鬼系) only the living; elemental units and
        // inmuneElement ignore their matching elements.
        if (buffType == MagicType.伤害) {
            if (attType == MagicType.佛系) {
                if (!configB.undead) {
                    return false;
                }
            } else if (attType == MagicType.鬼系) {
                if (configB.undead) {
                    return false;
                }
            } else if (attType == MagicType.火系) {
                if (configB.fireElement || configB.inmuneElement) {
                    return false;
                }
            } else if (attType == MagicType.冰系) {
                if (configB.waterElement || configB.inmuneElement) {
                    return false;
                }
            } else if (attType == MagicType.雷系) {
                if (configB.gasElement || configB.inmuneElement) {
                    return false;
                }
            }
        } else if (buffType == MagicType.增益) {
            if (attType == MagicType.佛系) {
                if (configB.undead) {
                    return false;
                }
            }
        } else if (buffType == MagicType.减益) {
            if (attType == MagicType.鬼系) {
                if (configB.undead) {
                    return false;
                }
            } else if (attType == MagicType.控制) {
                // Control debuffs skip stable and undead units.
                if (configB.stable) {
                    return false;
                }
                //不死免疫
                if (configB.undead) {
                    return false;
                }
            }
        } else if (buffType == MagicType.恢复) {
            if (attType == MagicType.佛系) {
                if (configB.undead) {
                    return false;
                }
            } else if (attType == MagicType.鬼系) {
                if (!configB.undead) {
                    return false;
                }
            }
        }
        // Anything not excluded above is valid.
        return true;
    }

    /// <summary>
    /// 是否反魔法
    /// </summary>
    /// <param name="soliderInfo"></param>
    /// <returns></returns>
    private bool AntiMagic(SoliderInfo_Fight soliderInfo) {
        for (int i = 0; i < soliderInfo.magics.Count; i++) {
            if (soliderInfo.magics[i].sysId == 311) {
                return true;
            }
        }
        return false;
    }

    //辅助类,魔法
    private void AllHelperMagic(int magicId, int magic, List<SoliderInfo_Fight> list) {
        list.ForEach(s => {
            HelperMagic(magicId, magic, s);
        });
    }

    //辅助类,魔法
    private void HelperMagic(int magicId, int magic, SoliderInfo_Fight soliderInfo, bool isMagic = true) {
        // Units already under 311 fail ValidMagic, so neither helper affects them.
        if (!ValidMagic(magicId, soliderInfo)) {
            return;
        }
        // Dispel (109) wipes all magics, good and bad, unless resisted; anti-magic (311) wipes
        // them and then adds itself.
        if (magicId == 109) {
            if (Resist(soliderInfo)) {
                return;
            }
            // 驱散BUFF
            soliderInfo.magics.Clear();
            if (isMagic) {
                EventCenter.Broadcast(GameEvent.FightAttackBeforeInfo, GetAttackInfo(soliderInfo.standId, magicId, MyStatus.法术));
            }
        } else if (magicId == 311) {
            //反魔法
            soliderInfo.magics.Clear();
            int round = GetRound(magicId, magic);
            AddMagic(magicId, round, soliderInfo, isMagic);
        }
    }

    private void AllRecoverMagic(int magicId, int hp, MagicType kind, List<SoliderInfo_Fight> list) {
        list.ForEach(s => {
            RecoverMagic(magicId, hp, kind, s);
        });
    }

    //恢复魔法
    private void RecoverMagic(int magicId, int hp, MagicType kind, SoliderInfo_Fight soliderInfo) {
        // Magic healing passes isMagic true, so an emptied pool never triggers immortal revival.
        if (ValidMagic(magicId, soliderInfo)) { //一定是有效的hp魔法
            CalcNumAdnHp(soliderInfo, hp, true, true);
            EventCenter.Broadcast(GameEvent.FightAttackBeforeInfo, GetAttackInfo(soliderInfo.standId, hp, MyStatus.伤害));
        }
    }

    //debuff魔法合集
    private void AllDeBuffMagic(int magicId, int magic, MagicType kind, List<SoliderInfo_Fight> list) {
        list.ForEach(s => {
            DeBuffMagic(magicId, magic, kind, s, true);
        });
    }

    //debuff魔法 or debuff update,剩余回合更新，剩余buff效果更新，数额不做限制
    private void DeBuffMagic(int magicId, int magic, MagicType kind, SoliderInfo_Fight soliderInfo, bool isMagic) {
        if (ValidMagic(magicId, soliderInfo)) {
            // Resistance is rolled only when isMagic is true; debuffs applied on hit from Attack
            // pass false and cannot be resisted.
            if (Resist(soliderInfo, isMagic)) {
                //抵抗减益魔法
                return;
            }

            CheckBuffMagic(magicId, magic, kind, soliderInfo, isMagic);
        }
    }

    //buff魔法合集
    private void AllBuffMagic(int magicId, int magic, MagicType kind, List<SoliderInfo_Fight> list) {
        list.ForEach(s => {
            BuffMagic(magicId, magic, kind, s);
        });
    }

    private void BuffMagic(int magicId, int magic, MagicType kind, SoliderInfo_Fight soliderInfo) {
        if (ValidMagic(magicId, soliderInfo)) {
            CheckBuffMagic(magicId, magic, kind, soliderInfo, true);
        }
    }

    private void CheckBuffMagic(int magicId, int magic, MagicType kind, SoliderInfo_Fight soliderInfo, bool isMagic = true) {
        // Magics share a slot per element kind (kinds[2]): recasting the same magic refreshes its
        // rounds to the longer value, and a different magic of that kind replaces the old one,
        // except attack and defence kinds on the 多攻 and 多防 days, which stack. 104 and 105 cancel
        // each other.
        MagicSysConfig config = DataManager.gameConfig.GetMagicSysConfigBySysId(magicId);
        int round = GetRound(magicId, magic);

        bool add = true;
        for (int i = 0; i < soliderInfo.magics.Count; i++) {
            MagicInfo mgcInfo = soliderInfo.magics[i];
            MagicSysConfig mgcSysConfig = DataManager.gameConfig.GetMagicSysConfigBySysId(mgcInfo.sysId);
            // Each held magic's config needs three kinds for this index.
            if (mgcSysConfig.kinds[2] == kind) {
                if (mgcSysConfig.sysId == config.sysId) { //相同魔法
                    add = false;
                    if (mgcInfo.round < round) {
                        mgcInfo.round = round;
                    }
                    if (isMagic) {//攻击魔法
                        EventCenter.Broadcast(GameEvent.FightAttackBeforeInfo, GetAttackInfo(soliderInfo.standId, magicId, MyStatus.法术));
                    }
                } else {
                    if (kind == MagicType.攻击 && MoreAttackBuff()) { //攻击增强
                        continue;
                    }
                    if (kind == MagicType.防御 && MoreDefBuff()) { //防御增强
                        continue;
                    }
                    //同类魔法，立即卸载
                    soliderInfo.magics.RemoveAt(i);
                    // Removal breaks the loop, so at most one held magic is replaced per cast.
                    break;
                }
            }
            //针对于铁甲术和虚体术特殊处理
            if (config.sysId == 104 && mgcSysConfig.sysId == 105) {
                //铁甲术
                soliderInfo.magics.RemoveAt(i);
                break;
            }
            //针对于铁甲术和虚体术特殊处理
            if (config.sysId == 105 && mgcSysConfig.sysId == 104) {
                //虚体术
                soliderInfo.magics.RemoveAt(i);
                break;
            }
        }
        // Added only when no copy was refreshed.
        if (add) {
            AddMagic(magicId, round, soliderInfo, isMagic);
        }
    }

    //计算魔法回合数
    private int GetRound(int magicId, int magic) {
        MagicSysConfig config = DataManager.gameConfig.GetMagicSysConfigBySysId(magicId);
        // Rounds = magic stat ÷ magic level, clamped to 1..5. Example: magic 7 at level 2 gives 3,
        // magic 1 at level 3 gives 1, magic 30 at level 1 gives 5.
        int round = magic / config.level;
        if (round <= 0) {
            round = 1;
        } else if (round > 5) { //最大魔法回合数是5
            round = 5;
        }
        return round;
    }

    /// <summary>
    /// 增加魔法到战斗#magics
    /// </summary>
    private void AddMagic(int sysId, int round, SoliderInfo_Fight soliderInfo, bool isMagic) {
        // At most four magics per unit; extra ones are silently dropped.
        if (soliderInfo.magics.Count >= 4) { //最多4个魔法
            return;
        }
        MagicInfo info = new MagicInfo();
        info.sysId = sysId;
        info.round = round;
        soliderInfo.magics.Add(info); //增加魔法
        if (isMagic) {//攻击魔法
            EventCenter.Broadcast(GameEvent.FightAttackBeforeInfo, GetAttackInfo(soliderInfo.standId, sysId, MyStatus.法术));
        }
    }

    private void AllDamageMagic(int magicId, int damage, MagicType kind, List<SoliderInfo_Fight> list) {
        list.ForEach(s => {
            DamageMagic(magicId, damage, kind, s);
        });
    }

    //伤害魔法
    private void DamageMagic(int magicId, int damage, MagicType kind, SoliderInfo_Fight soliderInfo) {
        SoliderSysConfig config = DataManager.gameConfig.GetSoliderConfigBySysId(soliderInfo.sysId);
        bool isValid = ValidMagic(magicId, soliderInfo);
        // Element modifiers apply before the validity check: fire doubles on water or gas units;
        // ice and thunder halve on robots, then double on their opposing elements. Example: ice
        // 100 on a fire robot gives 50, then 100.
        switch (kind) {
            case MagicType.火系:
                if (config.waterElement || config.gasElement) {//目标潮湿，伤害翻倍
                    damage *= 2;
                }
                break;
            case MagicType.冰系:
                if (config.robot) { //机械系，伤害减半
                    damage /= 2;
                }
                if (config.fireElement || config.gasElement) {//目标干燥，伤害翻倍
                    damage *= 2;
                }
                break;
            case MagicType.雷系:
                if (config.robot) { //机械系，伤害减半
                    damage /= 2;
                }
                if (config.fireElement || config.waterElement) {//目标不导电，伤害翻倍
                    damage *= 2;
                }
                break;
        }
        if (isValid) {
            if (Resist(soliderInfo)) {
                //抵抗伤害魔法
                return;
            }
            // Absorbing units lose one HP instead of the spell damage.
            if (config.absorb) {//吸收魔法
                damage = -1;
                CalcNumAdnHp(soliderInfo, damage, true, true);
                EventCenter.Broadcast(GameEvent.FightAttackBeforeInfo, GetAttackInfo(soliderInfo.standId, damage, MyStatus.吸收));
            } else { //部队减少生命值
                CalcNumAdnHp(soliderInfo, damage, true, true);
                EventCenter.Broadcast(GameEvent.FightAttackBeforeInfo, GetAttackInfo(soliderInfo.standId, damage, MyStatus.法术伤害, magicId));
            }
        }
    }

    /// <summary>
    /// 是否抵抗减益
    /// </summary>
    /// <param name="soliderInfo"></param>
    /// <returns></returns>
    private bool Resist(SoliderInfo_Fight soliderInfo, bool isMagic = true) {
        // Only spells can be resisted; skill 121's value is the chance for units with the resist
        // flag.
        if (!isMagic) {
            return false;
        }
        bool result = false;
        if (DataManager.gameConfig.GetSoliderConfigBySysId(soliderInfo.sysId).resist) {
            SkillSysConfig config = DataManager.gameConfig.GetSkillConfigBySysId(121);
            result = UnityEngine.Random.Range(1, 101) <= config.value;
            if (result) {
                EventCenter.Broadcast(GameEvent.FightAttackBeforeInfo, GetAttackInfo(soliderInfo.standId, 0, MyStatus.抵抗));
            }
        }
        return result;
    }


    public List<Vector2Int> GetReportSolider(Camp camp) {
        //士兵id   士兵死亡数量   
        List<Vector2Int> list = new List<Vector2Int>();
        List<SoliderInfo_Fight> soliders = null;
        // Camp.棋手2 reports losses from soliders1, any other camp from soliders2.
        if (camp == Camp.棋手2) {
            soliders = fightTable.soliders1;
        } else {
            soliders = fightTable.soliders2;
        }
        Dictionary<int, int> dieMap = new Dictionary<int, int>();
        soliders.ForEach(s => {
            if (s.num < s.totalNum) {
                if (!dieMap.ContainsKey(s.sysId)) {
                    dieMap.Add(s.sysId, 0);
                }
                int dieNum = s.totalNum - s.num;
                // Own losses are halved rounding up unless the map is custom: 5 becomes 3.
                if (camp == Camp.棋手2 && !mapTable.custom) { //我方折半
                    if (dieNum > 0) {
                        dieNum = (dieNum + 1) / 2;
                    }
                }
                dieMap[s.sysId] += dieNum;
            }
        });
        foreach (var item in dieMap) {
            list.Add(new Vector2Int(item.Key, item.Value));
        }
        // Entries are (sysId, lost units), sorted by losses, highest first.
        list.Sort((a, b) => {
            return b.y - a.y;
        });
        return list;
    }

    public List<Vector2Int> GetReportRes() {
        List<Vector2Int> list = new List<Vector2Int>();
        // Only rewards above 0 are listed, keyed by BigMapView's reward codes.
        if (fightTable.getExp > 0) {
            list.Add(new Vector2Int(BigMapView.getExp, fightTable.getExp)); //经验
        }
        if (fightTable.getGold > 0) {
            list.Add(new Vector2Int(BigMapView.getGold, fightTable.getGold)); //铜钱
        }
        if (fightTable.getDiamond > 0) {
            list.Add(new Vector2Int(BigMapView.getDiamond, fightTable.getDiamond)); //钻石
        }
        if (fightTable.getTreasureId > 0) {
            list.Add(new Vector2Int(BigMapView.getTreasure, fightTable.getTreasureId)); //神器
        }
        return list;
    }

    /// <summary>
    /// 根据战力获取经验
    /// </summary>
    public int FightGetExp() {
        int value = 0;
        // Experience from soliders2 losses: killed units × their battle power, divided by 10 plus
        // 1, then GetExp. Example: 1234 power gives 124.
        List<SoliderInfo_Fight> soliders = fightTable.soliders2;
        int killedPower = 0;
        soliders.ForEach(s => {
            int num = s.totalNum - s.num;
            if (num > 0) {
                SoliderSysConfig config = DataManager.gameConfig.GetSoliderConfigBySysId(s.sysId);
                //战力
                int power = GetSoliderPower(GetSoliderMaxHP(s), GetSoliderAttack(s), GetSoliderDef(s), GetSoliderDamageMin(s), GetSoliderDamageMax(s));
                killedPower += power * num;
            }
        });
        if (killedPower > 0) {
            value = killedPower / 10 + 1;
        }
        value = GetExp(value);
        return value;
    }

    /// <summary>
    /// 挑战流放者,前后能获得5点=150
    /// </summary>
    /// <param name="gate"></param>
    /// <returns></returns>
    public int GetRebelWinDiamond(int gate) {
        // gate ÷ 10 × 5: gate 45 gives 20, gate 30 gives 15.
        return gate / 10 * 5;
    }

    /// <summary>
    /// 挑战流放者,前后能获得5点=150
    /// </summary>
    /// <param name="gate"></param>
    /// <returns></returns>
    public int GetRebelWinDiamond() {
        return GetRebelWinDiamond((int)rebelTable.passGate);
    }
    #endregion

    #region 自动战斗AI优化
    /// <summary>
    /// 连续一天
    /// </summary>
    /// <returns></returns>
    public bool Holiday() {
        // This and the predicates below each hold on exactly one day event, read from
        // mapTable.dayEventId.
        return mapTable.dayEventId == DayEventId.假期;
    }
    //英雄不走运
    public bool DontLucky() {
        return mapTable.dayEventId == DayEventId.零暴;
    }
    //必定运气
    public bool MustLucky() {
        return mapTable.dayEventId == DayEventId.狙击;
    }
    //一次行动
    public bool OneTimes() {
        return mapTable.dayEventId == DayEventId.一次;
    }
    //二次行动
    public bool TowTimes() {
        return mapTable.dayEventId == DayEventId.两次;
    }
    //近战最小
    public bool DamageMin() {
        return mapTable.dayEventId == DayEventId.最小;
    }
    //近战最大
    public bool DamageMax() {
        return mapTable.dayEventId == DayEventId.最大;
    }
    //蜗牛爬行
    public bool Snail() {
        return mapTable.dayEventId == DayEventId.蜗牛;
    }
    //飞行晴朗
    public bool Fly(SoliderKind kind) {
        //强制飞行
        if (mapTable.dayEventId == DayEventId.飞翔) {
            // 飞翔 forces flying for all kinds; 禁空 and 蜗牛 forbid it; otherwise only flying kinds
            // fly.
            return true;
        }
        //禁止飞行
        if (mapTable.dayEventId == DayEventId.禁空) {
            return false;
        }
        if (Snail()) {
            return false;
        }
        return kind == SoliderKind.飞行;
    }
    //肉搏战斗
    public bool Melee() {
        return mapTable.dayEventId == DayEventId.肉搏;
    }
    //疲劳人类
    public bool Tired() {
        return mapTable.dayEventId == DayEventId.疲劳;
    }
    //强劲人类
    public bool Strong() {
        return mapTable.dayEventId == DayEventId.强劲;
    }
    //偷袭无回
    public bool Sneak() {
        return mapTable.dayEventId == DayEventId.偷袭;
    }
    //反击无限制
    public bool MoreBeatBack() {
        return mapTable.dayEventId == DayEventId.多反;
    }
    //吸血加强
    public bool Tusks() {
        return mapTable.dayEventId == DayEventId.獠牙;
    }
    //驱逐加强
    public bool Spirits() {
        return mapTable.dayEventId == DayEventId.驱鬼;
    }
    //不死免疫
    public bool Night() {
        return mapTable.dayEventId == DayEventId.黑夜;
    }
    //近战双倍
    public bool DoubleAttack() {
        return mapTable.dayEventId == DayEventId.连击;
    }
    //远程双倍
    public bool DoubleShoot() {
        return mapTable.dayEventId == DayEventId.连射;
    }
    //魔法无消耗
    public bool ZoreCost() {
        return mapTable.dayEventId == DayEventId.零耗;
    }
    //魔术消耗增加
    public bool DoubleCost() {
        return mapTable.dayEventId == DayEventId.多耗;
    }
    //火焰增强(双方都支持)
    public bool DoubleFire() {
        return mapTable.dayEventId == DayEventId.火焰;
    }
    //极增强(双方都支持)
    public bool DoubleIce() {
        return mapTable.dayEventId == DayEventId.冰雪;
    }
    //雷系增强(双方都支持)
    public bool DoubleRay() {
        return mapTable.dayEventId == DayEventId.雷电;
    }
    //佛系增强(双方都支持)
    public bool DoubleLight() {
        return mapTable.dayEventId == DayEventId.佛法;
    }
    //鬼系增强(双方都支持)
    public bool DoubleDark() {
        return mapTable.dayEventId == DayEventId.鬼咒;
    }
    //恢复加强
    public bool DoubleRecover() {
        return mapTable.dayEventId == DayEventId.扶伤;
    }

    /// <summary>
    /// 获取魔法今日禁用文案
    /// </summary>
    /// <param name="magicId"></param>
    /// <returns></returns>
    public string GetBanDesc(int magicId) {
        string desc = null;
        // Builds today's ban text; an element ban, checked second, overrides a buff-type message,
        // and null means allowed. Elements other than fire, ice, thunder and control fall to the
        // general 无法 ban.
        MagicSysConfig config = DataManager.gameConfig.GetMagicSysConfigBySysId(magicId);
        MagicType buffType = config.kinds[1];
        MagicType attType = MagicType.伤害;
        if (config.kinds.Length > 2) {
            attType = config.kinds[2];
        }

        if (buffType == MagicType.增益) {
            if (BanBuff()) {
                desc = "今日[color=#" + "F22425" + "]禁止[/color]使用[color=#" + "D9C921" + "]增益类[/color]法术";
            }
        } else if (buffType == MagicType.减益) {
            if (BanDebuff()) {
                desc = "今日[color=#" + "F22425" + "]禁止[/color]使用[color=#" + "D9C921" + "]减益类[/color]法术";
            }
        } else if (buffType == MagicType.恢复) {
            if (BanRecover()) {
                desc = "今日[color=#" + "F22425" + "]禁止[/color]使用[color=#" + "D9C921" + "]恢复类[/color]法术";
            }
        }
        if (attType == MagicType.火系) {
            if (BanFire()) {
                desc = "今日[color=#" + "F22425" + "]禁止[/color]使用[color=#" + "F22425" + "]火系[/color]法术";
            }
        } else if (attType == MagicType.冰系) {
            if (BanIce()) {
                desc = "今日[color=#" + "F22425" + "]禁止[/color]使用[color=#" + "2FFAE5" + "]冰系[/color]法术";
            }
        } else if (attType == MagicType.雷系) {
            if (BanRay()) {
                desc = "今日[color=#" + "F22425" + "]禁止[/color]使用[color=#" + "FEFE00" + "]雷系[/color]法术";
            }
        } else if (attType == MagicType.控制) {
            if (BanControl()) {
                desc = "今日[color=#" + "F22425" + "]禁止[/color]使用[color=#" + "FD3FEA" + "]控制[/color]法术";
            }
        } else {
            if (BanMagic()) {
                desc = "今日[color=#" + "F22425" + "]禁止[/color]使用[color=#" + "D9C921" + "]法术[/color]法术";
            }
        }
        return desc;
    }

    //禁用条件
    public bool BanFire() {
        return mapTable.dayEventId == DayEventId.禁火;
    }
    public bool BanIce() {
        return mapTable.dayEventId == DayEventId.禁冰;
    }
    public bool BanRay() {
        return mapTable.dayEventId == DayEventId.禁雷;
    }
    public bool BanBuff() {
        return mapTable.dayEventId == DayEventId.禁增;
    }
    public bool BanDebuff() {
        return mapTable.dayEventId == DayEventId.禁减;
    }
    public bool BanRecover() {
        return mapTable.dayEventId == DayEventId.流血;
    }
    public bool BanControl() {
        return mapTable.dayEventId == DayEventId.禁控;
    }
    public bool BanMagic() {
        return mapTable.dayEventId == DayEventId.无法;
    }

    
    //增强条件
    public bool MoreAttackBuff() {
        return mapTable.dayEventId == DayEventId.多攻;
    }
    public bool MoreDefBuff() {
        return mapTable.dayEventId == DayEventId.多防;
    }
    public bool MoreSpeed() {
        return mapTable.dayEventId == DayEventId.速能;
    }
    public bool STABuff() {
        return mapTable.dayEventId == DayEventId.全增;
    }
    public bool STADebuff() {
        return mapTable.dayEventId == DayEventId.全减;
    }

    //奖励加成
    public bool MoreExp() {
        return mapTable.dayEventId == DayEventId.经验;
    }
    public bool MoreGold() {
        return mapTable.dayEventId == DayEventId.铜钱;
    }
    public bool MoreHighCost() {
        return mapTable.dayEventId == DayEventId.高价;
    }
    public bool MoreLowCost() {
        return mapTable.dayEventId == DayEventId.低价;
    }

    //毕业说明
    public string GetGraduate() {
        return "[size=60][color=#" + "D9C921" + "]毕业说明[/color][/size]"
            + "\n" + "1.允许从30关进入游戏"
            + "\n" + "2.保留30关全部英雄数据"
            + "\n" + "3.保留30关部分地图数据"
            + "\n" + "(铜钱、金矿、天数、飞毛腿等级)"
            + "\n" + "4.每个英雄毕业数据均独立"
            + "\n" + "5.再次通过30关将替换当前数据";
    }

    //能源10关部分价格
    public int GetEnergyByGate10() {
        return 3;
    }

    public string GetEnergyDesc() {
        // Colours are inserted into the help text, and the 10-gate reward comes from
        // GetEnergyByGate10.
        return string.Format("[size=60][color=#{0}]如何获取[/color][/size]\n1.能源在第31关开始出现\n2.[color=#{1}]完美探索[/color]地图可获得[color=#{2}]1点[/color]能源\n(探索地图上的全部事件)\n3.到达第40、50、60...关以此类推\n均可获得[color=#{3}]{4}点[/color]能源加上前10层达成\n的[color=#{5}]完美探索[/color]次数[color=#{6}]x1[/color]的能源数", "D9C921", "FD3FEA", "02E702", "02E702", GetEnergyByGate10(), "FD3FEA", "02E702");
    }

    /// <summary>
    /// 远程或近战攻击
    /// </summary>
    /// <param name="tileMap"></param>
    /// <returns></returns>
    private bool Fight_AI_IsRemoteAttack(SoliderInfo_Fight soliderInfo, bool mad, Dictionary<int, SoliderInfo_Fight> tileMap) {
        // True when the unit may shoot: IsCanRemote allows it and no enemy (or, under 406, no unit
        // at all) is orthogonally adjacent.
        SoliderSysConfig config = DataManager.gameConfig.GetSoliderConfigBySysId(soliderInfo.sysId);
        bool isFind = true;
        if (IsCanRemote(config, soliderInfo)) {
            isFind = false;
            int tileX = GetTileX(soliderInfo.standId);
            int tileY = GetTileY(soliderInfo.standId);
            int range = 1;
            for (int i = tileY - range; i < tileY + range + 1; i++) {
                for (int j = tileX - range; j < tileX + range + 1; j++) {
                    int tId = GetTileId(j, i);
                    if (tId != -1) {
                        SoliderInfo_Fight info = tileMap.GetValue(tId);
                        if (info != null) {
                            if (mad) { //死忠
                                if (!TileInView(tileX, tileY, j, i, range)) {
                                    continue;
                                }
                                isFind = true;
                                break;
                            } else if (info.camp != soliderInfo.camp) {
                                if (TileInView(tileX, tileY, j, i, range)) {
                                    isFind = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
        return !isFind;
    }

    /// <summary>
    /// 获取敌人,感应范围内被攻击对象
    /// </summary>
    /// <param name="soliderInfo"></param>
    /// <returns></returns>
    public List<SoliderInfo_Fight> FIght_AI_GetBeAttacker(SoliderInfo_Fight soliderInfo, bool mad, Dictionary<int, SoliderInfo_Fight> tileMap, out bool isRemote) {
        List<SoliderInfo_Fight> result = new List<SoliderInfo_Fight>();
        // Ranged: every enemy, or every other unit under 406. Melee: adjacent ones plus those with
        // a free neighbouring tile within move range.
        isRemote = Fight_AI_IsRemoteAttack(soliderInfo, mad, tileMap);
        if (isRemote) {
            foreach (var item in tileMap) {
                if (mad) { //死忠
                    if (item.Value.standId == soliderInfo.standId) {
                        continue;
                    }
                } else {
                    if (item.Value.camp == soliderInfo.camp) {
                        continue;
                    }
                }
                result.Add(item.Value);
            }
        } else {
            //获取被攻击的人
            foreach (var item in tileMap) {
                if (mad) { //死忠
                    if (item.Value.standId == soliderInfo.standId) {
                        continue;
                    }
                } else {
                    if (item.Value.camp == soliderInfo.camp) {
                        continue;
                    }
                }

                if (IsNear(soliderInfo.standId, item.Value.standId)) {
                    result.Add(item.Value);
                } else {
                    if (Fight_AI_InAttackRange(soliderInfo, item.Value, tileMap)) {
                        result.Add(item.Value);
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// 判断是否可以攻击
    /// </summary>
    /// <returns></returns>
    public bool Fight_AI_InAttackRange(SoliderInfo_Fight s1, SoliderInfo_Fight s2, Dictionary<int, SoliderInfo_Fight> tileMap) {
        // Flyers count as range 10. Distance is Manhattan to a free orthogonal neighbour of the
        // target; units in the way are not considered.
        SoliderSysConfig config = DataManager.gameConfig.GetSoliderConfigBySysId(s1.sysId);
        int moveRange = GetMoveRange(s1);
        if (Fly(config.kind)) {
            moveRange = 10;
        }
        //如果被攻击者四周有可以移动到的位置
        int right = GetRoundTile(s2.standId, 1, 0);
        if (right != -1) {
            if (!tileMap.ContainsKey(right)) {
                if (CaclTileDistance(s1.standId, right) <= moveRange) { //要小于可攻击范围
                    return true;
                }
            }
        }
        int left = GetRoundTile(s2.standId, -1, 0);
        if (left != -1) {
            if (!tileMap.ContainsKey(left)) {
                if (CaclTileDistance(s1.standId, left) <= moveRange) { //要小于可攻击范围
                    return true;
                }
            }
        }
        int up = GetRoundTile(s2.standId, 0, 1);
        if (up != -1) {
            if (!tileMap.ContainsKey(up)) {
                if (CaclTileDistance(s1.standId, up) <= moveRange) { //要小于可攻击范围
                    return true;
                }
            }
        }
        int down = GetRoundTile(s2.standId, 0, -1);
        if (down != -1) {
            if (!tileMap.ContainsKey(down)) {
                if (CaclTileDistance(s1.standId, down) <= moveRange) { //要小于可攻击范围
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 获取站位，方便对象选择（如果站位为自己，则说明已经在攻击范围内，可以不移动）
    /// </summary>
    /// <returns></returns>
    public List<int> Fight_AI_GetSites(SoliderInfo_Fight s1, SoliderInfo_Fight s2, Dictionary<int, SoliderInfo_Fight> tileMap) {
        List<int> sites = new List<int>();
        //如果被攻击者四周有可以移动到的位置
        SoliderSysConfig config = DataManager.gameConfig.GetSoliderConfigBySysId(s1.sysId);
        int moveRange = GetMoveRange(s1);
        if (Fly(config.kind)) {
            moveRange = 10;
        }
        int right = GetRoundTile(s2.standId, 1, 0);
        // The unit's own tile counts when it already stands next to the target, meaning no move is
        // needed.
        if (s1.standId == right) {
            sites.Add(right);
        } else {
            if (right != -1) {
                if (!tileMap.ContainsKey(right)) {
                    if (CaclTileDistance(s1.standId, right) <= moveRange) { //要小于可攻击范围
                        sites.Add(right);
                    }
                }
            }
        }
        int left = GetRoundTile(s2.standId, -1, 0);
        if (s1.standId == left) {
            sites.Add(left);
        } else {
            if (left != -1) {
                if (!tileMap.ContainsKey(left)) {
                    if (CaclTileDistance(s1.standId, left) <= moveRange) { //要小于可攻击范围
                        sites.Add(left);
                    }
                }
            }
        }
        int up = GetRoundTile(s2.standId, 0, 1);
        if (s1.standId == up) {
            sites.Add(up);
        } else {
            if (up != -1) {
                if (!tileMap.ContainsKey(up)) {
                    if (CaclTileDistance(s1.standId, up) <= moveRange) { //要小于可攻击范围
                        sites.Add(up);
                    }
                }
            }
        }
        int down = GetRoundTile(s2.standId, 0, -1);
        if (s1.standId == down) {
            sites.Add(down);
        } else {
            if (down != -1) {
                if (!tileMap.ContainsKey(down)) {
                    if (CaclTileDistance(s1.standId, down) <= moveRange) { //要小于可攻击范围
                        sites.Add(down);
                    }
                }
            }
        }
        return sites;
    }

    /// <summary>
    /// 没有找到攻击对象，查找距离我最近的，制定下一轮的突进目标
    /// </summary>
    /// <param name="tileMap"></param>
    /// <returns></returns>
    public SoliderInfo_Fight Fight_AI_Find(SoliderInfo_Fight soliderInfo, bool mod, Dictionary<int, SoliderInfo_Fight> tileMap) {
        // Picks uniformly among the closest other units (enemies, or anyone under 406); needs at
        // least one candidate, since an empty list is indexed at 0.
        List<SoliderInfo_Fight> findList = new List<SoliderInfo_Fight>();
        foreach (var item in tileMap) {
            if (soliderInfo.standId == item.Value.standId) {
                //排除自身
                continue;
            }
            if (mod) { //死忠
                findList.Add(item.Value);
            } else {
                if (soliderInfo.camp != item.Value.camp) {
                    findList.Add(item.Value);
                }
            }
        }
        findList.Sort((a, b) => {
            int vv = CaclTileDistance(soliderInfo.standId, a.standId);
            int vv2 = CaclTileDistance(soliderInfo.standId, b.standId);
            return vv - vv2;
        });
        // After sorting, drops every unit farther away than the nearest one.
        for (int i = findList.Count - 1; i >= 1; i--) {
            if (CaclTileDistance(findList[i].standId, soliderInfo.standId) <= CaclTileDistance(findList[0].standId, soliderInfo.standId)) {
                //最近的目标距离
            } else {
                findList.RemoveAt(i);
            }
        }
        //同样的距离随机从数组当中选择1个
        return findList[UnityEngine.Random.Range(0, findList.Count)];
    }

    /// <summary>
    /// 移动到指定对象 
    /// </summary>
    /// <param name="s1"></param>
    /// <param name="s2"></param>
    /// <param name="tileMap"></param>
    /// <returns></returns>
    public int Fight_AI_MoveTo(SoliderInfo_Fight s1, SoliderInfo_Fight s2) {
        // Moves toward s2: free candidate tiles (any for flyers, else within move range) are
        // narrowed to those closest to s2 and one is picked at random; -1 when none is free.
        SoliderSysConfig config = DataManager.gameConfig.GetSoliderConfigBySysId(s1.sysId);
        Dictionary<int, SoliderInfo_Fight> tileMap = GetSoliderInfo_FightMap();
        List<int> targets = new List<int>();
        if (Fly(config.kind)) {
            //飞行单位可以瞬移到任意空白点
            for (int i = 0; i < 25; i++) {
                if (!tileMap.ContainsKey(i)) {
                    targets.Add(i);
                }
            }
        } else {
            int tileX = GetTileX(s1.standId);
            int tileY = GetTileY(s1.standId);
            int range = GetMoveRange(s1);
            for (int i = tileY - range; i < tileY + range + 1; i++) {
                for (int j = tileX - range; j < tileX + range + 1; j++) {
                    int tId = GetTileId(j, i);
                    if (tId != -1 && !tileMap.ContainsKey(tId)) {
                        if (TileInView(tileX, tileY, j, i, range)) {
                            targets.Add(tId);
                        }
                    }
                }
            }
        }

        targets.Sort((a, b) => {
            int v = CaclTileDistance(s2.standId, a);
            int v2 = CaclTileDistance(s2.standId, b);
            return v - v2;
        });
        for (int i = targets.Count - 1; i >= 1; i--) {
            if (CaclTileDistance(targets[i], s2.standId) <= CaclTileDistance(targets[0], s2.standId)) {
                //最近的目标距离
            } else {
                targets.RemoveAt(i);
            }
        }
        if (targets.Count == 0) {
            return -1;
        }
        return targets[UnityEngine.Random.Range(0, targets.Count)];
    }

    /// <summary>
    /// 获取后撤的站位
    /// </summary>
    /// <returns></returns>
    public int Fight_AI_GetKiteSite(SoliderInfo_Fight soliderInfo, Dictionary<int, SoliderInfo_Fight> tileMap) {
        // Retreat spot: a random free reachable tile with no enemy orthogonally next to it, or -1.
        int result = -1;
        int range = GetMoveRange(soliderInfo);
        int tileX = GetTileX(soliderInfo.standId);
        int tileY = GetTileY(soliderInfo.standId);
        List<int> targets = new List<int>();
        for (int i = tileY - range; i < tileY + range + 1; i++) {
            for (int j = tileX - range; j < tileX + range + 1; j++) {
                int tId = GetTileId(j, i);
                if (tId != -1 && !tileMap.ContainsKey(tId)) {
                    if (TileInView(tileX, tileY, j, i, range)) {
                        //如果其四周没有敌人
                        if (!NearHasEnemy(tId, soliderInfo, tileMap, 0, -1)
                            && !NearHasEnemy(tId, soliderInfo, tileMap, 0, 1)
                            && !NearHasEnemy(tId, soliderInfo, tileMap, -1, 0)
                            && !NearHasEnemy(tId, soliderInfo, tileMap, 1, 0)) {
                            targets.Add(tId);
                        }
                    }
                }
            }
        }
        if (targets.Count > 0) {
            result = targets[UnityEngine.Random.Range(0, targets.Count)];
        }
        return result;
    }

    /// <summary>
    /// 是否有敌人
    /// </summary>
    /// <param name="tileId"></param>
    /// <param name="soliderInfo"></param>
    /// <param name="tileMap"></param>
    /// <returns></returns>
    private bool NearHasEnemy(int tileId, SoliderInfo_Fight soliderInfo, Dictionary<int, SoliderInfo_Fight> tileMap, int x, int y) {
        // Off-board positions give -1, which is not a key, so they count as no enemy.
        int tId = GetRoundTile(tileId, x, y);
        if (tileMap.ContainsKey(tId)) {
            if (tileMap[tId].camp != soliderInfo.camp) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 四周敌人数（上下左右）
    /// </summary>
    /// <param name="tileId"></param>
    /// <returns></returns>
    public int NearEnemyNum(int tileId, SoliderInfo_Fight soliderInfo, Dictionary<int, SoliderInfo_Fight> tileMap) {
        // Counts 0..4 enemies orthogonally around tileId; NearEnemyNum_Round counts the diagonals.
        int num = 0;
        if (NearHasEnemy(tileId, soliderInfo, tileMap, 0, -1)) {
            num++;
        }
        if (NearHasEnemy(tileId, soliderInfo, tileMap, 0, 1)) {
            num++;
        }
        if (NearHasEnemy(tileId, soliderInfo, tileMap, -1, 0)) {
            num++;
        }
        if (NearHasEnemy(tileId, soliderInfo, tileMap, 1, 0)) {
            num++;
        }
        return num;
    }

    /// <summary>
    /// 四周敌人数（斜边）
    /// </summary>
    /// <param name="tileId"></param>
    /// <returns></returns>
    public int NearEnemyNum_Round(int tileId, SoliderInfo_Fight soliderInfo, Dictionary<int, SoliderInfo_Fight> tileMap) {
        int num = 0;
        if (NearHasEnemy(tileId, soliderInfo, tileMap, 1, 1)) {
            num++;
        }
        if (NearHasEnemy(tileId, soliderInfo, tileMap, 1, -1)) {
            num++;
        }
        if (NearHasEnemy(tileId, soliderInfo, tileMap, -1, 1)) {
            num++;
        }
        if (NearHasEnemy(tileId, soliderInfo, tileMap, -1, -1)) {
            num++;
        }
        return num;
    }
    #endregion  
    #endregion
}
