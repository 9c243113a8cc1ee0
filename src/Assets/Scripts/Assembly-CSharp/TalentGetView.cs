/*
 * A talent learning page. SetView pairs each talent row with the foreground object at the same
 * index. OnEnable sets the title with the remaining points, refreshes the rows and binds four of
 * the trailing buttons, and a talent-change event reruns the refresh. Each refresh clears the
 * shared selection, generates a new talent offer and reveals each offered talent after a staggered
 * delay.
 */
using System.Collections.Generic;
using DG.Tweening;
using FairyGUI;

public class TalentGetView : BaseView
{
    GList foreGList;
    GList talentGList;
    GButton_TalentGet[] talentGets;

    public override void SetView(GComponent view)
    {
        base.SetView(view);
        var children = talentGList.GetChildren();
        var foregroundChildren = foreGList.GetChildren();
        talentGets = new GButton_TalentGet[children.Length];
        for (int i = 0; i < children.Length; i++)
        {
            talentGets[i] = children[i] as GButton_TalentGet;
            if (i < foregroundChildren.Length)
            {
                talentGets[i].SetForeGObject(foregroundChildren[i]);
            }
        }

        // 天赋发生改变
        EventCenter.AddListener(GameEvent.GetTalentChange, OnGetTalentChange);        
    }

    void OnEnable()
    {
        int talentPoint = DataManager.userData.GetHeroTalentPoint();
        string talent =  $"剩余[color=#{"02E702"}]{talentPoint}[/color]点";
        UIManager.SetMainTitle("学习天赋", talent, "D9C921", "FFFFFF");
        OnGetTalentChange();

        talentGets[talentGets.Length - 5].BindReturn();
        talentGets[talentGets.Length - 3].BindHero();
        talentGets[talentGets.Length - 2].BindResetTalent();
        talentGets[talentGets.Length - 1].BindUpTalent();
    }

    void OnGetTalentChange()
    {
        GButton_TalentGet.ClearSelected();

        FreshTalentGListByAction();
    }

    void FreshTalentGListByAction()
    {
        DataManager.NewTalent();
        List<TalentInfo> newTalents = DataManager.userData.GetNewTalents();

        for (int i = 0; i < 25; i++)
        {
            // All 25 content rows are reset and hidden first, so rows from a previous offer
            // disappear before the new ones appear.
            talentGets[i].UnSelected();
            talentGets[i].Hide();
        }

        for (int i = 0; i < newTalents.Count; i++)
        {
            // The loop variable is copied so each delayed callback sees its own index; talent i
            // appears after (i+1)*0.1 s, so the third appears after 0.3 s.
            int tempI = i;
            TweenerManager.DelayDo((i + 1) * 0.1f, () => {
                talentGets[tempI].FreshTalent(newTalents[tempI].sysId, newTalents[tempI].level);
            }, false);
        }
    }

    /// <summary>
    /// Does the same refresh without delays: it fills every row immediately and hides rows past the
    /// offer count.
    /// </summary>
    void FreshTalentGList()
    {
        DataManager.NewTalent();
        List<TalentInfo> newTalents = DataManager.userData.GetNewTalents();

        for (int i = 0; i < 25; i++)
        {
            int tempI = i;
            talentGets[i].UnSelected();
            if (tempI >= newTalents.Count)
            {
                talentGets[i].Hide();
            }
            else
            {
                talentGets[i].FreshTalent(newTalents[i].sysId, newTalents[i].level);
            }
        }
    }
}
