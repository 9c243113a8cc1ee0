/*
 * Configures a rank-screen button as one of four things: a plain title, a leaderboard entry, a
 * return button, or a player-name button. The leaderboard entry fetches rank data over the network
 * before opening the sorted view. The name button opens name input when renaming is allowed.
 * SetRankKey must be called before a leaderboard entry is clicked, because the click reads rankKey
 * and isHight. Show plays the entry transition only for buttons whose title is visible.
 */
using UnityEngine;
using DG.Tweening;
using FairyGUI;
using GameSystem.Ulit;
using LitJson;

public class GButton_Rank : GButton
{
    private GTextField titleGTextField;
    private GTextField nameGTextField;
    private Transition showTransition;

    private string rankKey;
    private bool isHight;

    private GLabel shakeGLabel;

    override protected void ConstructExtension(FairyGUI.Utils.ByteBuffer buffer)
    {
        base.ConstructExtension(buffer);
        _titleObject.visible = false;
        MonoSingleton<UIManager>.Instance.BindGObject(this, this);
        showTransition = GetTransition("show");
    }

    public void BindTitle(string rankName, string color)
    {
        touchable = false;
        titleGTextField.visible = true;
        titleGTextField.text = UIManager.SetTextStyle_48(rankName, color);
    }

    public GButton_Rank BindRankTitle(string rankName, string desc)
    {
        touchable = true;
        titleGTextField.visible = true;
        titleGTextField.text = UIManager.SetTextStyle_36_36(rankName, desc, "D9C921");
        // The handler captures rankName but reads rankKey and isHight only when clicked, so
        // SetRankKey may run after BindRankTitle. A failed request does nothing.
        onClick.Add(() =>
        {
            MonoSingleton<AudioManager>.Instance.PlayClick();
            NetController.GetRankData(rankKey, (isOk, data) =>
            {
                if (isOk)
                {
                    // isHight picks the mode text passed to the sort view: 单局 for a single run,
                    // otherwise 累计 for the cumulative total.
                    MonoSingleton<UIManager>.Instance.HideView(BaseView.Rank).ShowView<RankSortView>(BaseView.Main, BaseView.RankSort)
                                                .SetRankData(DataManager.userData.GetRankData()).Fresh(rankName, isHight ? "单局" : "累计");
                }
            });
        });
        // Returns itself so SetRankKey can be chained onto the call.
        return this;
    }

    public void SetRankKey(string rankKey, bool isHight)
    {
        this.rankKey = rankKey;
        this.isHight = isHight;
    }

    public void BindReturn()
    {
        touchable = true;
        titleGTextField.text = UIManager.SetTextStyle_60_36("返回", "英雄小屋", "D9C921");
        onClick.Add(() =>
        {
            MonoSingleton<AudioManager>.Instance.PlayClick();
            MonoSingleton<UIManager>.Instance.HideView(BaseView.Rank).ShowView<HerosView>(BaseView.Main, BaseView.Heros);
        });
    }

    public void BindRoleName()
    {
        // The rename permission decides both whether the button reacts and whether the shake label
        // is shown.
        touchable = DataManager.userData.CanModifyName();

        string name = DataManager.userData.GetPlayerName();
        nameGTextField.text = name;
        nameGTextField.visible = true;
        titleGTextField.visible = false;
        // Cleared first, so repeated calls leave at most one handler, and none when renaming is
        // not allowed.
        onClick.Clear();

        if (touchable)
        {
            FreshShakeGLabel();
            onClick.Add(() =>
            {
                MonoSingleton<UIManager>.Instance.ShowView<InputRoleNameView>(BaseView.Main, BaseView.InputRoleName);
            });
        }
        else
        {
            HideShake();
        }
    }

    public void Show()
    {
        if (titleGTextField.visible)
        {
            showTransition.Play();
        }
    }

    public void FreshShakeGLabel()
    {
        // The shake label is created once, centred and pinned to y = 0, and afterwards only
        // toggled; HideShake does nothing if it was never created.
        if (shakeGLabel == null)
        {
            shakeGLabel = MonoSingleton<UIManager>.Instance.GetGComponent<GLabel>(this, BaseView.Common, BaseView.Label_Action_Shake);
            shakeGLabel.Center();
            shakeGLabel.y = 0;
        }
        shakeGLabel.visible = true;
        shakeGLabel.text = "可改名字！";
    }

    private void HideShake()
    {
        if (shakeGLabel != null)
        {
            shakeGLabel.visible = false;
        }
    }
}
