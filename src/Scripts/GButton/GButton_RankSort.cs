/*
 * Fills one button of the sorted leaderboard, either as a data row or as a control. As a row,
 * SetRankData fills rank, player name and value from one JSON entry, colours the value by rank and
 * marks the local player's row. FreshTime re-renders that value as a game-time string, and
 * BindHighData lets the row open that player's hero data. As a control, the Bind and page methods
 * make return, my-rank and previous/next page buttons that call into the RankSortView fetched
 * through UIManager. SetRankData must come before FreshTime or a BindHighData click, because both
 * read the stored rankData.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using DG.Tweening;
using FairyGUI;

public class GButton_RankSort : GButton
{
    private Transition showTransition;
    private JsonData rankData;
    private int rank;
    private GTextField rankGTextField;
    private GTextField playerNameGTextField;
    private GTextField valueGTextField;
    private GTextField woGTextField;

    override protected void ConstructExtension(FairyGUI.Utils.ByteBuffer buffer)
    {
        base.ConstructExtension(buffer);
        _titleObject.visible = false;
        MonoSingleton<UIManager>.Instance.BindGObject(this, this);
        showTransition = GetTransition("show");
    }

    public void BindReturn()
    {
        touchable = true;
        // This class writes into the built-in title object and makes it visible, instead of using
        // a separate title field.
        _titleObject.visible = true;
        _titleObject.asTextField.text = UIManager.SetTextStyle_60_36("返回", "排行榜", "D9C921");
        onClick.Add(() =>
        {
            MonoSingleton<AudioManager>.Instance.PlayClick();
            MonoSingleton<UIManager>.Instance.HideView(BaseView.RankSort).ShowView<RankView>(BaseView.Main, BaseView.Rank);
        });
    }

    public void BindReturnMain()
    {
        touchable = true;
        _titleObject.visible = true;
        _titleObject.asTextField.text = UIManager.SetTextStyle_60_36("主页", "英雄小屋", "D9C921");
        onClick.Add(() =>
        {
            MonoSingleton<AudioManager>.Instance.PlayClick();
            MonoSingleton<UIManager>.Instance.HideView(BaseView.RankSort).ShowView<HerosView>(BaseView.Main, BaseView.Heros);
        });
    }

    public void BindMyRank(int myRank)
    {
        touchable = true;
        _titleObject.visible = true;
        // A rank of 0 means the player is not listed: it shows 500+, and the click shows an
        // encouragement popup instead of jumping. For example, myRank 37 shows 第37名.
        string rank = myRank == 0 ? "500+" : $"第{myRank}名";
        _titleObject.asTextField.text = UIManager.SetTextStyle_60_36("我的", rank, "D9C921");
        onClick.Clear();
        onClick.Add(() =>
        {
            MonoSingleton<AudioManager>.Instance.PlayClick();
            if (myRank == 0)
            {
                MonoSingleton<UIManager>.Instance.ShowPopup("继续努力，总有上榜的一天！", null, false);
            }
            else
            {
                MonoSingleton<UIManager>.Instance.GetViewClass<RankSortView>(BaseView.RankSort).JumpRank(myRank);
            }
        });
    }

    public void LastPage()
    {
        touchable = true;
        _titleObject.visible = true;
        _titleObject.asTextField.text = UIManager.SetTextStyle_48("上一页", "D9C921");
        onClick.Clear();
        onClick.Add(() =>
        {
            MonoSingleton<AudioManager>.Instance.PlayClick();
            // The page step is relative: -1 here and +1 in NextPage.
            MonoSingleton<UIManager>.Instance.GetViewClass<RankSortView>(BaseView.RankSort).ChangePage(-1);
        });
    }

    public void NextPage()
    {
        touchable = true;
        _titleObject.visible = true;
        _titleObject.asTextField.text = UIManager.SetTextStyle_48("下一页", "D9C921");
        onClick.Clear();
        onClick.Add(() =>
        {
            MonoSingleton<AudioManager>.Instance.PlayClick();
            MonoSingleton<UIManager>.Instance.GetViewClass<RankSortView>(BaseView.RankSort).ChangePage(1);
        });
    }

    /// <summary>
    /// Blanks every text and disables touch but leaves the component itself visible, so the row
    /// keeps its slot.
    /// </summary>
    public void Hide()
    {
        touchable = false;
        this._titleObject.asTextField.text = "";
        this.rankGTextField.text = "";
        this.playerNameGTextField.text = "";
        this.valueGTextField.text = "";
        this.woGTextField.visible = false;
    }

    public void SetRankData(int rank, JsonData rankData)
    {
        this.rank = rank;
        this.rankData = rankData;
        // Rows start untouchable; BindHighData turns touch back on for rows that can be inspected.
        touchable = false;

        // Reads the entry's playerName and value keys as strings; playerId is read further down.
        string playerName = rankData["playerName"].ToString();
        string value = rankData["value"].ToString();

        string hexColorStr = GetRankColor(rank);
        rankGTextField.text = $"{rank}";
        // The value is wrapped in a UBB colour tag; for rank 5 this gives
        // [color=#FD3FEA]value[/color].
        this.valueGTextField.text = "[color=#" + hexColorStr + "]" + value + "[/color]";
        this.playerNameGTextField.text = playerName;

        showTransition.Play();

        string playerId = rankData["playerId"].ToString();
        // The marker field is shown only when this row's playerId string equals the local player's
        // id string.
        woGTextField.visible = DataManager.userData.GetPlayerIdStr() == playerId;
    }

    public void BindHighData()
    {
        touchable = true;
        onClick.Clear();
        onClick.Add(() =>
        {
            string value = "[size=60][color=#2FFAE5]查看[/color][/size]\n[size=36]英雄数据[/size]";
            // Asks for confirmation first; the player's hero data is requested only after the
            // player confirms.
            MonoSingleton<UIManager>.Instance.ShowPopup_ConfirmWindow2(value, () =>
            {
                // Here playerId is cast to int, while SetRankData compares it as a string.
                NetController.getHightData((int)rankData["playerId"], (isOk, data) =>
                {
                    if (isOk)
                    {
                        string json = DataManager.userData.GetRankLookData();
                        // A successful request that leaves no stored look data is treated as no
                        // data, with an error sound and popup.
                        if (string.IsNullOrEmpty(json))
                        {
                            MonoSingleton<AudioManager>.Instance.PlayError();
                            MonoSingleton<UIManager>.Instance.ShowPopup("暂无数据!", this, false);
                            return;
                        }
                        else
                        {
                            MonoSingleton<AudioManager>.Instance.PlayClick();
                            // Parses the JSON with Unity's JsonUtility into a RoleTable. The hero
                            // is tagged HeroType.Rank and given the role's name before the hero
                            // view opens with a null team list.
                            RoleTable lookData = JsonUtility.FromJson<RoleTable>(json);
                            lookData.hero.type = HeroType.Rank;
                            lookData.hero.SetName(lookData.name);
                            DataManager.SolveTeamBug(lookData.hero);
                            MonoSingleton<UIManager>.Instance.HideView(BaseView.RankSort).ShowView<HeroView, HeroTable, List<HeroTable>>
                    (BaseView.Main, BaseView.Hero, lookData.hero, null);
                        }
                    }
                });
            }, this);
        });
    }

    public void HideHighData()
    {
        touchable = false;
    }

    public void Play()
    {
        showTransition.Play();
    }

    public void FreshTime()
    {
        string hexColorStr = GetRankColor(rank);
        // The stored value is cast to int and formatted by GetGameTimeString instead of being
        // shown raw.
        int value = (int)rankData["value"];
        string valueStr = DataManager.userData.GetGameTimeString(value);
        this.valueGTextField.text = "[color=#" + hexColorStr + "]" + valueStr + "[/color]";
    }

    /// <summary>
    /// Rank tiers: 1, 2 and 3 each have their own colour; 4-10, 11-100 and 101-200 share one colour
    /// per range; anything else, including 0 or negative ranks, gets the last colour.
    /// </summary>
    private string GetRankColor(int rank)
    {
        if (rank == 1)
            return "FEFE00"; //黄
        if (rank == 2)
            return "F22425"; //红
        if (rank == 3)
            return "FE7E4F"; //橙
        if (rank >= 4 && rank <= 10)
            return "FD3FEA"; //粉
        if (rank >= 11 && rank <= 100)
            return "2FFAE5"; //蓝
        if (rank >= 101 && rank <= 200)
            return "02E702"; //绿 
        return "FEFEFE";//白
    }
}
