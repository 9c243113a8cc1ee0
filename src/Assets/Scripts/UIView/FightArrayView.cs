/*
 * Shows the formation screen: enemy soldiers fill buttons from index 0 upward, and the player's
 * ten sites fill the ten buttons just before the last five, which hold the return, array and fight
 * commands. SetData stores the fight tile id used by the enemy lookup and the fight button.
 * OnSoliderSiteChange redraws one player site whenever SoliderSiteChange fires.
 */
using DG.Tweening;
using FairyGUI;

public class FightArrayView : BaseView
{
    private GList soliderGList;

    private GButton_FightArray[] soliders;

    private int tileId;

    public override void SetView(GComponent view)
    {
        base.SetView(view);
        var children = soliderGList.GetChildren();
        soliders = new GButton_FightArray[children.Length];
        //初始化更新格子
        for (int i = 0; i < children.Length; i++)
        {
            soliders[i] = children[i] as GButton_FightArray;
        }
        EventCenter.AddListener<int>(GameEvent.SoliderSiteChange, OnSoliderSiteChange);
    }

    public override void SetData<T1>(T1 arg1)
    {
        tileId = (int)GetArgValue(arg1);
    }

    private void OnEnable()
    {
        FreshTitle();
        FreshSoliderGList();
        GuideView.ShowGuide(3, soliderGList.GetChildren()[29], "进入战斗");
    }

    private void FreshTitle()
    {
        UIManager.SetMainTitle("排兵布阵");
    }

    private void FreshSoliderGList()
    {
        HeroTable table = DataManager.userData.GetMapHero();
        soliders[soliders.Length - 5].BindReturn();
        soliders[soliders.Length - 3].BindArray(table);
        soliders[soliders.Length - 1].BindFight(tileId);
        HeroTable eTable = DataManager.userData.GetEnemyHeroTable(tileId);
        //魔王状态直接看数据
        bool look = DataManager.userData.LookEnemyArray();
        for (int i = 0; i < eTable.sites.Count; i++)
        {
            // When LookEnemyArray is false each enemy slot is drawn with soldier id 0, so the
            // enemy lineup stays hidden.
            int soliderId = look ? eTable.sites[i] : 0;
            soliders[i].FreshSoliderInfo(eTable, soliderId);
        }
        for (int i = soliders.Length - 15; i < soliders.Length - 5; i++)
        {
            // Sites map to buttons in reverse: with 40 buttons i runs 25..34, so site = 34 - i
            // gives 9..0, and OnSoliderSiteChange maps each site back to index 34 - site, the same
            // i.
            int site = soliders.Length - 6 - i;
            OnSoliderSiteChange(site);
        }
    }

    private void OnSoliderSiteChange(int site)
    {
        HeroTable table = DataManager.userData.GetMapHero();
        int soliderId = table.sites[site];
        int index = soliders.Length - 6 - site;
        soliders[index].FreshSoliderInfo(table, soliderId);
    }
}
