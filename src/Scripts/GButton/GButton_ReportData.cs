/*
 * Shows one statistic in the report-data view. DoAction counts the value up from 0 to its target,
 * and a high-score label with its own show and looping transitions appears when GetHighValue
 * reports a record for that key. The static actionIndex and delayDo are shared by all instances;
 * while delayDo is on, each nonzero value adds a further 0.03 s of delay. Other binds turn the
 * button into a view switcher that broadcasts ReportDataChange, or a high-hero entry that offers a
 * choice between two stored role tables.
 */
using System.Collections.Generic;
using UnityEngine;
using FairyGUI;
using DG.Tweening;
using LitJson;
using GameSystem.Ulit;

public class GButton_ReportData : GButton
{
    private static int actionIndex;
    private static bool delayDo;

    private GTextField titleGTextField;
    private Transition showTransition;
    private Transition showHighTransition;
    private Transition loopHighTransition;
    private GLabel highGLabel;

    private Tweener tweener;

    public static void Restart()
    {
        actionIndex = 0;
        delayDo = false;
    }

    public static void SetDelayDo(bool _delayDo)
    {
        delayDo = _delayDo;
    }

    override protected void ConstructExtension(FairyGUI.Utils.ByteBuffer buffer)
    {
        base.ConstructExtension(buffer);
        _titleObject.visible = false;
        touchable = false;
        MonoSingleton<UIManager>.Instance.BindGObject(this, this);
        showTransition = GetTransition("show");
    }

    public void Hide()
    {
        touchable = false;
        titleGTextField.visible = false;
    }

    private void FreshText(string title, string preDesc, int value, string key)
    {
        string msg = null;
        // The gameTime key is formatted as a time string; any other key is shown as the plain
        // number.
        if (key == "gameTime")
        {
            msg = DataManager.userData.GetGameTimeString(value);
        }
        else
        {
            msg = $"{value}";
        }

        // When present, preDesc is appended after the number; for example, value 5 with preDesc X
        // gives 5X.
        if (string.IsNullOrEmpty(preDesc))
        {
            titleGTextField.text = UIManager.SetTextStyle_36_36(title, $"{msg}", "D9C921");
        }
        else
        {
            titleGTextField.text = UIManager.SetTextStyle_36_36(title, msg + preDesc, "D9C921");
        }
    }

    public void DoAction(string title, string preDesc, int value, string key)
    {
        // Only nonzero values advance the stagger, so zero rows do not push later rows back; with
        // delayDo off, actionIndex keeps its value.
        if (delayDo && value > 0)
        {
            actionIndex++;
        }

        // Stops any earlier transition and kills any earlier tween, so a repeated call restarts
        // the count from 0.
        showTransition.Stop();
        if (tweener != null)
        {
            tweener.Kill(false);
        }

        titleGTextField.scale = Vector2Int.zero;
        titleGTextField.visible = true;

        FreshText(title, preDesc, 0, key);
        // Creates the high-score label on first use and hides it each time, so a record shown by a
        // previous call does not stay visible.
        FreshHighGLabel();

        // A zero value skips the tween and never checks for a record.
        if (value == 0)
        {
            showTransition.Play();
        }
        else
        {
            // Counts from 0 to value over 0.3 s after a delay of actionIndex * 0.03 s; for
            // example, the third staggered row waits 0.09 s. The show transition starts with the
            // tween, and the record check runs when it completes.
            tweener = DOTween.To(() => { return 0; }, x => FreshText(title, preDesc, x, key), value, 0.3f)
                             .SetDelay(actionIndex * 0.03f).OnStart(() =>
                             {
                                 showTransition.Play();
                             })
                             .OnComplete(() =>
                             {
                                 if (DataManager.userData.GetHighValue(key))
                                 {
                                     ShowHighAction();
                                 }
                             });
        }
    }

    public void SetTouchable()
    {
        touchable = false;
    }

    private void FreshHighGLabel()
    {
        if (highGLabel == null)
        {
            highGLabel = MonoSingleton<UIManager>.Instance.GetGComponent<GLabel>(this, BaseView.Common, BaseView.Label_Action_HighScore);
            highGLabel.Center();
            highGLabel.y = 0;
            showHighTransition = highGLabel.GetTransition("show");
            loopHighTransition = highGLabel.GetTransition("loop");
        }
        highGLabel.visible = false;
    }

    private void ShowHighAction()
    {
        highGLabel.visible = true;
        showHighTransition.Play(() =>
        {
            // After the show animation finishes, loop plays with times -1, which FairyGUI treats
            // as repeating indefinitely.
            loopHighTransition.Play(-1, 0, null);
        });
    }

    public void BindHighHero()
    {
        touchable = true;
        onClick.Add(OnHighHero);
    }

    private void OnHighHero()
    {
        RoleTable roleTable = DataManager.userData.GetRoleTable();
        RoleTable roleTable_new = DataManager.userData.GetRoleTable_New();
        // With neither table stored, OnLookHero(null) shows the no-data popup.
        if (roleTable == null && roleTable_new == null)
        {
            OnLookHero(null);
        }
        else
        {
            DataTable dataTable = DataManager.userData.GetDataTableUser();

            MonoSingleton<AudioManager>.Instance.PlayClick();
            string value = "选择数据";
            string msg1 = $"[size=60][color=#{"2FFAE5"}]困难[/color][/size]\n[size=36]{dataTable.maxPower_new}[/size]";
            string msg2 = $"[size=60][color=#{"02E702"}]容易[/color][/size]\n[size=36]{dataTable.maxPower}[/size]";
            // The first option opens the table from GetRoleTable_New and the second the one from
            // GetRoleTable; either may be null, and OnLookHero reports that.
            MonoSingleton<UIManager>.Instance.ShowPopup_Select2Window(value, msg1, msg2, () =>
            {
                OnLookHero(roleTable_new);
            }, () =>
            {
                OnLookHero(roleTable);
            }, this, false, "2FFAE5", "02E702", true);
        }
    }

    private void OnLookHero(RoleTable role)
    {
        if (role == null)
        {
            MonoSingleton<AudioManager>.Instance.PlayError();
            MonoSingleton<UIManager>.Instance.ShowPopup("暂无数据!", this, false);
            return;
        }

        MonoSingleton<AudioManager>.Instance.PlayClick();
        MonoSingleton<UIManager>.Instance.HideView(BaseView.ReportData).ShowView<HeroView, HeroTable, List<HeroTable>>(
                            BaseView.Main, BaseView.Hero, role.hero, null);
    }

    public void BindTotalView()
    {
        touchable = true;
        titleGTextField.visible = true;
        titleGTextField.text = UIManager.SetTextStyle_60_36("统计", "累计数据", "D9C921");
        onClick.Clear();
        onClick.Add(OnTotalView);
    }

    private void OnTotalView()
    {
        MonoSingleton<AudioManager>.Instance.PlaySwitch();
        // Switches modes by broadcasting the view's mode constant on ReportDataChange instead of
        // calling the view directly.
        EventCenter.Broadcast<int>(GameEvent.ReportDataChange, ReportDataView.totalGameData);
    }

    public void BindHighView()
    {
        touchable = true;
        titleGTextField.visible = true;
        titleGTextField.text = UIManager.SetTextStyle_60_36("统计", "最高数据", "D9C921");
        onClick.Clear();
        onClick.Add(OnHighView);
    }

    private void OnHighView()
    {
        MonoSingleton<AudioManager>.Instance.PlaySwitch();
        EventCenter.Broadcast<int>(GameEvent.ReportDataChange, ReportDataView.highGameData);
    }
}
