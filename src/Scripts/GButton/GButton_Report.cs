/*
 * Shows one result-report entry, either soldier losses or one gained resource. A static
 * actionIndex, shared by all instances and reset by Restart, counts FreshResInfo calls and
 * staggers their show transitions by 0.3 seconds each. Once a transition finishes, numeric rewards
 * count up from 0 with a DOTween tween. Restart should be called before a new report so the delays
 * start from the first slot again.
 */
using UnityEngine;
using FairyGUI;
using DG.Tweening;

public class GButton_Report : GButton
{
    private static int actionIndex;

    private GTextField titleGTextField;
    private Transition showTransition;
    private Tweener tweener;

    public static void Restart()
    {
        actionIndex = 0;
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

    public void FreshSoliderInfo(int sysId, int dieNum)
    {
        showTransition.Play();
        titleGTextField.visible = true;
        SoliderSysConfig soliderSysConfig = DataManager.gameConfig.GetSoliderConfigBySysId(sysId);
        string color = DataManager.gameConfig.GetQualityColor(soliderSysConfig.level);
        titleGTextField.text = UIManager.SetTextStyle_48_48(dieNum.ToString(), soliderSysConfig.name, "FFFFFF", color);
    }

    public void FreshResInfo(int type, int numOrSysId)
    {
        // Incremented before use, so the first call after Restart waits 0.3 s, the second 0.6 s,
        // and so on.
        actionIndex++;
        if (tweener != null)
        {
            // Kills a count-up left running by an earlier call, so two tweens do not write the
            // same label.
            tweener.Kill(false);
        }

        touchable = true;
        titleGTextField.visible = true;
        titleGTextField.scale = Vector2.zero;
        onClick.Clear();

        // Treasure turns numAction off because numOrSysId is then a config id, not an amount to
        // count; its click shows the treasure description.
        bool numAction = true;
        string msg = null;
        if (type == BigMapView.getExp)
        {
            //经验
            msg = "经验";
            FreshText(msg, 0);
        }
        if (type == BigMapView.getGold)
        {
            //铜钱
            msg = "铜钱";
            FreshText(msg, 0);
        }
        else if (type == BigMapView.getDiamond)
        {
            //玉石
            msg = "玉石";
            FreshText(msg, 0);
        }
        else if (type == BigMapView.getTreasure)
        {
            //宝物
            numAction = false;
            TreasureSysConfig config = DataManager.gameConfig.GetTreasureConfigBySysId(numOrSysId);
            string color = DataManager.gameConfig.GetTreasureLevelColor(config.level);
            titleGTextField.text = UIManager.SetTextStyle_48_48("宝物", UIManager.SetTextStyle_48(config.name, color), "D9C921");
            onClick.Add(() =>
            {
                MonoSingleton<AudioManager>.Instance.PlayClick();
                MonoSingleton<UIManager>.Instance.ShowPopup(config.desc, this, false);
            });
        }


        showTransition.Play(1, actionIndex * 0.3f, () =>
        {
            if (numAction)
            {
                // Counts from 0 to numOrSysId over 0.3 s and rewrites the label at each step; for
                // example, 120 gold steps from 0 up to 120.
                this.tweener = DOTween.To(() => { return 0; }, x => FreshText(msg, x), numOrSysId, 0.3f);
            }
        });
    }

    private void FreshText(string msg, int value)
    {
        titleGTextField.text = UIManager.SetTextStyle_48_48(msg, value.ToString(), "D9C921");
    }

    public void FreshText(string title, string hex)
    {
        titleGTextField.visible = true;
        titleGTextField.text = UIManager.SetTextStyle_48(title, hex);
    }
}
