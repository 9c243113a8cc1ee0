/*
 * Each public call builds a small JSON body and hands a path plus a broadcast step to the private
 * Send, so every request shares one reply check. Send reads the access token at call time and
 * posts through the NetManager singleton, whose callback comes back on the main thread. The
 * broadcast step therefore runs there, before the caller's optional callback. On failure the
 * callback gets the parsed reply, so an empty or non-JSON body arrives as null.
 */
using System;
using LitJson;
using UnityEngine;

/// <summary>
/// 游戏服务器接口 每个调用都是一个JSON POST(经NetManager)
/// 回复{code, msg, data}: code为0时先把data广播为UserData监听的GameEvent, 再交给回调(isOk, data)
/// 失败时回调(false, 回复正文或null); 令牌失效(401)时清除本地令牌, 下次重新登录
/// </summary>
public static class NetController
{
    public const string PathLocalAccount = "/account/local";
    public const string PathInit = "/account/init";
    public const string PathFreshToken = "/account/token";
    public const string PathUpdateRank = "/rank/update";
    public const string PathRankData = "/rank/list";
    public const string PathHightData = "/rank/hero";
    public const string PathModifyName = "/role/name";
    public const string PathSetDisable = "/role/disable";

    /// <summary>
    /// 获取本地账号 请求{uid} 回复{account} → accountChange
    /// </summary>
    public static void GetLocalAccount(Action<bool, JsonData> cb)
    {
        JsonData body = NewObject();
        body["uid"] = DataManager.userData.GetUserId();
        Send(PathLocalAccount, body, data =>
        {
            BroadcastAccount(data);
        }, cb);
    }

    /// <summary>
    /// 账号登录 请求{account} 回复{account, accessToken, role} → tokenChange, accountChange, roleChange
    /// </summary>
    public static void Init(string account, Action<bool, JsonData> cb)
    {
        JsonData body = NewObject();
        body["account"] = account;
        // Listeners see tokenChange first, then accountChange, then roleChange, and all three fire
        // before cb.
        Send(PathInit, body, data =>
        {
            BroadcastToken(data);
            BroadcastAccount(data);
            BroadcastRole(data);
        }, cb);
    }

    /// <summary>
    /// 刷新令牌 请求{account} 回复{accessToken} → tokenChange
    /// </summary>
    public static void FreshToken(string account, Action<bool, JsonData> cb)
    {
        JsonData body = NewObject();
        body["account"] = account;
        Send(PathFreshToken, body, data =>
        {
            BroadcastToken(data);
        }, cb);
    }

    /// <summary>
    /// 上传排行数据 请求为UserData.GetUpdateRankData()的JSON 回复{role} → roleChange
    /// </summary>
    public static void UpdateRank(string src, Action<bool, JsonData> cb)
    {
        // The text is sent as given, without parsing. A null or empty string becomes an empty JSON
        // object.
        Send(PathUpdateRank, string.IsNullOrEmpty(src) ? "{}" : src, data =>
        {
            BroadcastRole(data);
        }, cb);
    }

    /// <summary>
    /// 获取排行榜 请求{rankKey} 回复{rankKey, list:[{playerId, playerName, value}]} → rankChange(list)
    /// </summary>
    public static void GetRankData(string rankKey, Action<bool, JsonData> cb)
    {
        JsonData body = NewObject();
        body["rankKey"] = rankKey;
        Send(PathRankData, body, data =>
        {
            // Only the list array is broadcast. The rankKey echoed in the reply is not, so
            // rankChange listeners can't tell the board from the event alone.
            EventCenter.Broadcast(GameEvent.rankChange, data["list"]);
        }, cb);
    }

    /// <summary>
    /// 查看排行榜玩家的最高英雄 请求{playerId} 回复{playerId, playerName, hightHeroData} → rankHeroDataChange(RoleTable的JSON文本, 没有时为"")
    /// </summary>
    public static void getHightData(int playerId, Action<bool, JsonData> cb)
    {
        JsonData body = NewObject();
        body["playerId"] = playerId;
        Send(PathHightData, body, data =>
        {
            // An explicit JSON null comes back as a null JsonData. It is replaced by an
            // empty-string JsonData so listeners always get a value.
            JsonData hero = data["hightHeroData"];
            if (hero == null)
            {
                hero = "";
            }
            EventCenter.Broadcast(GameEvent.rankHeroDataChange, hero);
        }, cb);
    }

    /// <summary>
    /// 修改名字(只能一次) 请求{playerName} 回复{role} → roleChange
    /// </summary>
    public static void ModifyName(string name, Action<bool, JsonData> cb)
    {
        JsonData body = NewObject();
        body["playerName"] = name;
        Send(PathModifyName, body, data =>
        {
            BroadcastRole(data);
        }, cb);
    }

    /// <summary>
    /// 封禁角色 请求{roleId} 回复{roleId, isDisable, role(自己的角色)} → roleChange
    /// </summary>
    public static void SetDisable(string roleId, Action<bool, JsonData> cb)
    {
        JsonData body = NewObject();
        body["roleId"] = roleId;
        Send(PathSetDisable, body, data =>
        {
            BroadcastRole(data);
        }, cb);
    }

    #region 内部

    private static JsonData NewObject()
    {
        return JsonMapper.ToObject("{}");
    }

    private static void BroadcastToken(JsonData data)
    {
        JsonData token = NewObject();
        // Copies only accessToken into a fresh object, so listeners see no other reply fields.
        token["accessToken"] = data["accessToken"];
        EventCenter.Broadcast(GameEvent.tokenChange, token);
    }

    private static void BroadcastAccount(JsonData data)
    {
        JsonData account = NewObject();
        account["account"] = data["account"];
        EventCenter.Broadcast(GameEvent.accountChange, account);
    }

    private static void BroadcastRole(JsonData data)
    {
        // A null role broadcasts nothing, but Send still calls cb with success afterwards.
        JsonData role = data["role"];
        if (role != null)
        {
            EventCenter.Broadcast(GameEvent.roleChange, role);
        }
    }

    /// <summary>
    /// 发送请求 onData:成功时广播 cb:之后的回调(可空)
    /// </summary>
    private static void Send(string path, JsonData body, Action<JsonData> onData, Action<bool, JsonData> cb)
    {
        // Serialises the body with ToJson and shares the string overload below.
        Send(path, body.ToJson(), onData, cb);
    }

    private static void Send(string path, string json, Action<JsonData> onData, Action<bool, JsonData> cb)
    {
        // Read on every send, so after a 401 clears the token the next request goes out without
        // it. NetManager then omits the Authorization header.
        string accessToken = DataManager.userData.GetAccessToken();
        MonoSingleton<NetManager>.Instance.Post(path, json, accessToken, (isOk, text) =>
        {
            JsonData reply = Parse(text);
            // code stays −1 unless the reply is an object whose code member is a JSON integer. For
            // example, {"code":"0"} counts as a failure.
            int code = -1;
            if (reply != null && reply.IsObject && reply.ContainsKey("code") && reply["code"] != null && reply["code"].IsInt)
            {
                code = (int)reply["code"];
            }
            // The 2xx check comes first, so a reply with code 0 but an error status still fails.
            // data is read only after code 0 has proven reply is an object.
            if (isOk && code == 0 && reply["data"] != null)
            {
                JsonData data = reply["data"];
                // onData runs first, so listeners are updated before cb receives the same data.
                onData(data);
                if (cb != null)
                {
                    cb.Invoke(true, data);
                }
                return;
            }
            if (reply != null && reply.IsObject && reply.ContainsKey("msg"))
            {
                // Logged only when the reply has msg. code shows −1 when no integer code was
                // found.
                Debug.Log(path + " 失败: " + code + " " + reply["msg"]);
            }
            // After clearing, later calls go out without a token until one is broadcast again. cb
            // still receives false here.
            if (code == 401)
            {
                DataManager.userData.ClearAccessToken();
            }
            if (cb != null)
            {
                cb.Invoke(false, reply);
            }
        });
    }

    /// <summary>
    /// Empty text and text LitJson cannot parse both give null. Send then handles them like a
    /// network failure.
    /// </summary>
    private static JsonData Parse(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return null;
        }
        try
        {
            return JsonMapper.ToObject(text);
        }
        catch (Exception)
        {
            return null;
        }
    }

    #endregion
}
