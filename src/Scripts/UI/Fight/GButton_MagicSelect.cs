/*
 * Drives one button on the spell-selection screen, which can be set up as a spell entry, a
 * page-turn button, a return button or a cast button. Each role is entered through its own Fresh
 * or Bind method, which writes the two-part title through UIManager.SetTextStyle_60_36 and
 * attaches a click handler. The magicId field links the roles: FreshMagic and BindUseMagic store
 * it, OnDesc and OnUseMagic read it, and 0 stands for no spell chosen. ConstructExtension has to
 * run first, since it fetches the transitions the other methods play.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

/// <summary>
/// 法术选择
/// </summary>
public class GButton_MagicSelect : GButton
{
    /// <summary>
    /// Not assigned in this class; the BindGObject call in ConstructExtension, marked as binding
    /// the text, is expected to fill it before any Fresh, Bind or Hide call dereferences it.
    /// </summary>
    private GTextField titleGTextField;
    private GObject foreGObject;//选择状态前显示背景

    /// <summary>
    /// Passed to GetMagicDesc when the description popup opens, so the text uses the value from the
    /// latest FreshMagic call.
    /// </summary>
    private int heroMagic;//英雄魔法上限
    private int magicId;
    /// <summary>
    /// Sent with the MagicSelectPageChange broadcast; set by BindPageMagics.
    /// </summary>
    private int page;//可选择法术页数
    private Transition showTransition;
    private Transition guideTransition;


    protected override void ConstructExtension(ByteBuffer buffer)
    {
        base.ConstructExtension(buffer);
        // The built-in title stays hidden; all text goes to titleGTextField instead.
        _titleObject.visible = false;
        //绑定文本
        MonoSingleton<UIManager>.Instance.BindGObject(this, this);

        // FreshMagic plays "show" and ShowScaleAction plays "guide", so both have to exist on the
        // component.
        showTransition = GetTransition("show");
        guideTransition = GetTransition("guide");
    }

    public void SetForeGObject(GObject fore)
    {
        foreGObject = fore;
        // The overlay starts hidden; SetFore toggles it later.
        foreGObject.visible = false;
    }

    public void Hide()
    {
        // Zeroing the id makes this slot read as empty to GetMagicId callers.
        magicId = 0;
        titleGTextField.visible = false;
        touchable = false;
    }

    public int GetMagicId()
    {
        return magicId;
    }

    /// <summary>
    /// 显示 或 隐藏 背景
    /// </summary>
    public void SetFore(bool visible)
    {
        // Guarded because SetForeGObject may never have been called for this button.
        if (foreGObject != null)
            foreGObject.visible = visible;
    }

    public void FreshMagic(int id, int _magic,bool playShow)
    {
        // The entry animation is optional so callers can refresh the slot without replaying it.
        if(playShow)
        showTransition.Play();

        magicId = id;
        heroMagic = _magic;
        //可选状态
        titleGTextField.visible = true;
        touchable = true;
        //可选择状态
        MagicSysConfig config = DataManager.gameConfig.GetMagicSysConfigBySysId(magicId);
        string levelColor = DataManager.gameConfig.GetMagicLevelColor(config.level);
        string description = "";
        // Builds a short tag from the first character of each kind's enum name: kinds 十字 and 攻击
        // would give "十攻". An empty kinds array leaves the tag empty.
        for (int i = 0; i < config.kinds.Length; i++)
        {
            description += config.kinds[i].ToString()[0];
        }
        titleGTextField.text = UIManager.SetTextStyle_60_36(config.name, description, levelColor, "FFFFFF", "", "FFFFFF", "", "FFFFFF");
        // OnDesc reads magicId and heroMagic at click time, so it uses whatever the last
        // FreshMagic stored.
        onClick.Add(OnDesc);
    }

    /// <summary>
    /// 魔法介绍
    /// </summary>
    private void OnDesc()
    {

        //查看是否被禁用
        var banDesc= DataManager.userData.GetBanDesc(magicId);
        // An empty ban text means the spell is allowed: show its description and broadcast the id
        // so listeners learn the current choice. Otherwise play the error sound and show the ban
        // reason without broadcasting.
        if (string.IsNullOrEmpty(banDesc))
        {
            //描述
            MonoSingleton<AudioManager>.Instance.PlayClick();
            MonoSingleton<UIManager>.Instance.ShowPopup(DataManager.userData.GetMagicDesc(magicId, heroMagic), this);
            EventCenter.Broadcast(GameEvent.MagicSelectChange, magicId);
        }
        else
        {
            MonoSingleton<AudioManager>.Instance.PlayError();
   
            //描述
            MonoSingleton<UIManager>.Instance.ShowPopup(banDesc, this);
        }
          
    }

    /// <summary>
    /// 返回至游戏
    /// </summary>
    public void BindReturn()
    {
        touchable = true;
        titleGTextField.text = UIManager.SetTextStyle_60_36("返回", "继续战斗", "D9C921", "FFFFFF", "", "FFFFFF", "", "FFFFFF");

        onClick.Add(OnReturn);
    }

    /// <summary>
    /// 返回至游戏
    /// </summary>
    private void OnReturn()
    {
        // Hides this view and shows the fight view with 0 in the last argument, where
        // ConfirmUseMagic passes the chosen spell id.
        MonoSingleton<AudioManager>.Instance.PlayClick();
        //通知战斗界面
        MonoSingleton<UIManager>.Instance.HideView(BaseView.MagicSelect).ShowView<FightView,bool,int>(BaseView.Main, BaseView.Fight,false,0);
    }

    public void BindPageMagics(HeroTable table, string title, int _page, int pages)
    {
        page = _page;
        touchable = true;
        titleGTextField.visible = true;

        titleGTextField.text = UIManager.SetTextStyle_60_36(title, string.Format("{0}/{1}",page,pages), "D9C921", "FFFFFF", "", "FFFFFF", "", "FFFFFF");
        // Clears earlier handlers, so a page button reused across pages fires only
        // OnChangeMagicPage.
        onClick.Clear();
        onClick.Add(OnChangeMagicPage);
    }

    /// <summary>
    /// 翻页
    /// </summary>
    private void OnChangeMagicPage()
    {
        MonoSingleton<AudioManager>.Instance.PlaySwitch();
        EventCenter.Broadcast( GameEvent.MagicSelectPageChange, page);
    }

    #region 施法

    public void BindUseMagic(int _magicId)
    {
        magicId = _magicId;
        touchable = true;

        // The cast to int drops any fraction of the hero's mana. With magicId 0 the cost stays 0,
        // so the label is green and reads value/0.
        int magicVal = (int)DataManager.userData.GetMapHero().magicValue;//英雄当前法力值
        int magicCost = 0;
        if (_magicId != 0)
        {
            MagicSysConfig config = DataManager.gameConfig.GetMagicSysConfigBySysId(magicId);
            magicCost = DataManager.userData.GetMagicCost(_magicId);//施法消耗值
        }

        // Example: mana 30 and cost 25 give a green "30/25"; mana 20 gives a red "20/25".
        string color =(magicVal >= magicCost)? UIManager.colorGreen: UIManager.colorRed;
        titleGTextField.text = UIManager.SetTextStyle_60_36("施法", string.Format("[color=#{0}]{1}[/color]/{2}", color,  magicVal, magicCost), "D9C921", "FFFFFF", "", "FFFFFF", "", "FFFFFF");
        onClick.Add(OnUseMagic);
    }

    private void OnUseMagic()
    {
        // magicId 0 means no spell was picked.
        if (magicId == 0)
        {
            MonoSingleton<AudioManager>.Instance.PlayError();
            MonoSingleton<UIManager>.Instance.ShowPopup("请选择法术!!", this);
        }
        else
        {

            // Mana and cost are fetched again at click time rather than reused from BindUseMagic,
            // so changes made after binding count.
            int magicVal = (int)DataManager.userData.GetMapHero().magicValue;//英雄当前法力值
            MagicSysConfig config = DataManager.gameConfig.GetMagicSysConfigBySysId(magicId);
            int magicCost= DataManager.userData.GetMagicCost(magicId);//施法消耗值
             //足够施法
            if (magicVal >= magicCost)
            {
                ConfirmUseMagic();
      
            }
            else
            {
                MonoSingleton<AudioManager>.Instance.PlayError();
                MonoSingleton<UIManager>.Instance.ShowPopup("法力值不足!!", this);
            }
        }
    }

    private void ConfirmUseMagic()
    {
        // Passes magicId to the fight view in the last ShowView argument.
        MonoSingleton<AudioManager>.Instance.PlayClick();

        //通知战斗界面
        MonoSingleton<UIManager>.Instance.HideView(BaseView.MagicSelect).ShowView<FightView, bool, int>(BaseView.Main, BaseView.Fight, false,magicId);
    }
    #endregion

    public void ShowScaleAction()
    {
        // Play(-1, 0, null) loops the guide transition endlessly with no delay and no completion
        // callback.
        guideTransition.Play(-1, 0, null);
    }
}
