/*
 * Drives the buttons of the pre-battle lineup screen: soldier cells for either side, plus return,
 * fight and array buttons set up through Bind methods. A soldier cell looks up its SoliderInfo by
 * hero table and id, and becomes clickable only when the count is positive. Enemy counts are
 * masked unless LookEnemyNum allows them, and enemy details are blocked unless LookEnemyInfo
 * allows them. The fight button starts the battle through DataManager.Fight and a CFPManager
 * transition that swaps this view for FightView.
 */
using FairyGUI;
using FairyGUI.Utils;

//GButton_FightArray
public partial class GButton_FightArray : GButton
{
    private GTextField titleGTextField;

    private HeroTable heroTable;
    /// <summary>
    /// A value of 0 means the cell is empty.
    /// </summary>
    private int soliderId;
    private int tileId;

    protected override void ConstructExtension(ByteBuffer buffer)
    {
        base.ConstructExtension(buffer);

        _titleObject.visible = false;
        touchable = false;
        MonoSingleton<UIManager>.Instance.BindGObject(this, this);
    }

    /// <summary>
    /// An id of 0 blanks the cell; a count of 0 or less also leaves it hidden and inert.
    /// </summary>
    public void FreshSoliderInfo(HeroTable table, int id)
    {
        heroTable = table;
        soliderId = id;
        if (id == 0)
        {
            titleGTextField.visible = false;
            touchable = false;
            return;
        }

        SoliderInfo info = DataManager.userData.GetSoliderInfo(table, id);
        if (info.num > 0)
        {
            touchable = true;
            titleGTextField.visible = true;

            SoliderSysConfig soliderTable = DataManager.gameConfig.GetSoliderConfigBySysId(info.sysId);

            string tag = DataManager.userData.GetSoliderTag(info);
            // The colour depends on whether the table belongs to the player.
            string hex = (table.player) ? "02E702" : "F22425";
            string numStr = null;
            // Enemy counts show as question marks unless LookEnemyNum is true.
            if (table.player == false && DataManager.userData.LookEnemyNum() == false)
            {
                numStr = "???";
            }
            else
            {
                numStr = info.num.ToString();
            }

            titleGTextField.text = UIManager.SetTextStyle_48_48(numStr,
                soliderTable.name, "FFFFFF", hex, "",
                "02E702", tag, "FFFFFF");

            onClick.Add(OnSoliderClick);
            return;
        }

        touchable = false;
        titleGTextField.visible = false;
    }

    public void BindReturn()
    {
        touchable = true;
        onClick.Add(OnReturn);
        titleGTextField.text = UIManager.SetTextStyle_60_36("返回", "继续游戏", "D9C921", "FFFFFF");
    }

    public void BindFight(int id)
    {
        titleGTextField.visible = true;
        tileId = id;
        touchable = true;
        titleGTextField.text = UIManager.SetTextStyle_60_36("挑战", "进入战场", "D9C921", "FFFFFF");
        onClick.Add(OnFight);
    }

    public void BindArray(HeroTable table)
    {
        heroTable = table;
        touchable = true;
        titleGTextField.text = UIManager.SetTextStyle_60_36("布阵", "改变阵容", "D9C921", "FFFFFF");
        onClick.Add(OnArray);
    }

    private void OnReturn()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        MonoSingleton<UIManager>.Instance.HideView(BaseView.FightArray);
        DataManager.userData.OpenBigMapOrGameOver();
    }

    private void OnArray()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        // The hero is handed to the array view through a static field, so it has to be set before
        // ShowView.
        GButton_Array.heroSysId = heroTable.sysId;
        MonoSingleton<UIManager>.Instance.ShowView<ArrayView>(BaseView.Main, BaseView.Array);
    }

    private void OnFight()
    {
        // The guide step is advanced before the fight is attempted, even if Fight then returns
        // false.
        GuideView.NextStep(3, true);
        MonoSingleton<AudioManager>.Instance.PlayFight();
        if (DataManager.Fight(tileId))
        {
            // Input to the whole UI is disabled for the transition; the second callback turns it
            // back on.
            MonoSingleton<UIManager>.Instance.SetTouchable(false);
            CFPManager.Instance.Fight(() => {
                MonoSingleton<UIManager>.Instance.HideView(BaseView.FightArray).ShowView<FightView, bool, int>(BaseView.Main, BaseView.Fight,true, 0);
            }, () => {
                MonoSingleton<UIManager>.Instance.SetTouchable(true);
            });
        }
    }

    private void OnSoliderClick()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        // Enemy details require LookEnemyInfo; otherwise a message names the talent that is
        // needed.
        if (heroTable.player == false && DataManager.userData.LookEnemyInfo() == false)
        {
            string str = $"需要[color=#FD3FEA]高级[/color][color=#D9C921]{TalentType.锦衣卫}[/color]天赋";
            MonoSingleton<UIManager>.Instance.ShowPopup(str, this);
            return;
        }
        MonoSingleton<UIManager>.Instance.ShowPopup_Solider(DataManager.userData.GetFightSoliderDesc(heroTable, soliderId), this);
    }
}
