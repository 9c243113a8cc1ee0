/*
 * Shows the battle report when enabled: it colours the main title green or red by FightWin, plays
 * the game-over sound for that result, fills three sections of reportGList and advances guide step
 * 4. Rows 0–9 list losses for Camp.棋手2, rows 10–19 defeated units for Camp.棋手1, and rows 20–24
 * gained resources; each section is led by a coloured header row. On close, when BigGameOver
 * holds, control passes to CFPManager.GameOver; otherwise the view returns straight to the big-map
 * or game-over flow.
 */
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

public class ReportView : BaseView
{
    private GList reportGList;
    private GButton closeGButton;
    private GButton_Report[] reports;

    public override void SetView(GComponent view)
    {
        base.SetView(view);
        GObject[] objs = reportGList.GetChildren();
        reports = new GButton_Report[objs.Length];
        for (int i = 0; i < objs.Length; i++)
        {
            reports[i] = objs[i] as GButton_Report;
        }

        closeGButton.onClick.Add(OnClose);
    }

    void OnEnable()
    {
        // Resets the row state before FreshGList refills the rows.
        GButton_Report.Restart();
        FreshTitle();
        FreshGList();
        GuideView.NextStep(4, true);
    }

    void FreshTitle()
    {
        bool winBattle = DataManager.userData.FightWin();
        string battle = winBattle ? "胜利" : "失败";
        string col = winBattle ? "02E702" : "F22425";
        UIManager.SetMainTitle("[color=#" + col + "]战斗" + battle + "[/color]");
        MonoSingleton<AudioManager>.Instance.PlayGameOver(winBattle);
    }

    void FreshGList()
    {
        reports[0].FreshText("战损", "F22425");
        List<Vector2Int> lossList = DataManager.userData.GetReportSolider(Camp.棋手2);
        // Nine rows per unit section, with entry index = row - 1; entries past the ninth are not
        // shown, and rows without an entry are hidden.
        for (int i = 1; i < 10; i++)
        {
            int index = i - 1;
            if (lossList.Count > index)
            {
                reports[i].FreshSoliderInfo(lossList[index][0], lossList[index][1]);
            }
            else
            {
                reports[i].Hide();
            }
        }

        reports[10].FreshText("击败", "02E702");
        List<Vector2Int> enemyList = DataManager.userData.GetReportSolider(Camp.棋手1);
        for (int i = 11; i < 20; i++)
        {
            int index = i - 11;
            if (enemyList.Count > index)
            {
                reports[i].FreshSoliderInfo(enemyList[index][0], enemyList[index][1]);
            }
            else
            {
                reports[i].Hide();
            }
        }

        reports[20].FreshText("获得", "D9C921");
        List<Vector2Int> resList = DataManager.userData.GetReportRes();
        // Four resource rows, 21–24, take entries 0–3; each Vector2Int passes its two components
        // in order.
        for (int i = 21; i < 25; i++)
        {
            int index = i - 21;
            if (resList.Count > index)
            {
                reports[i].FreshResInfo(resList[index][0], resList[index][1]);
            }
            else
            {
                reports[i].Hide();
            }

        }
    }

    private void OnClose()
    {
        if (DataManager.userData.BigGameOver())
        {
            MonoSingleton<AudioManager>.Instance.PlayDie();
            // Input stays blocked while the game-over sequence runs; the second callback turns it
            // back on, and the first closes this view and moves on.
            MonoSingleton<UIManager>.Instance.SetTouchable(false);

            CFPManager.Instance.GameOver(
                () =>
                {
                    Close();
                    DataManager.userData.OpenBigMapOrGameOver();
                },
                () =>
                {
                    MonoSingleton<UIManager>.Instance.SetTouchable(true);
                }
                );
        }
        else
        {
            MonoSingleton<AudioManager>.Instance.PlayClick();
            Close();
            DataManager.userData.OpenBigMapOrGameOver();
        }
    }
}
