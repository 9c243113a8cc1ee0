/*
 * Shows a tutorial overlay whose touch area sits over one target UI object and shows a message
 * next to it. ShowGuide waits a zero-length delay, checks the step with GetGuide, stores the
 * target in a static field and opens this view with the message. SetData then sizes the touch area
 * to the target. If the target is the shared list graph, the area takes that graph's position and
 * a probe popup is shown. Otherwise the area is moved, after another zero delay, to the target's
 * root-space position. SetView fills the static allListGGraph, which SetData uses as the fallback
 * target, so SetView must run before SetData.
 */
using DG.Tweening;
using FairyGUI;
using UnityEngine;

public class GuideView : BaseView {
    /// <summary>
    /// Static, so a target set by ShowGuide before the view exists is still there when SetData
    /// runs.
    /// </summary>
    private static GObject targetGObject;

    private GButton bgGButton;
    private GGraph touchAreaGGraph;
    private GGraph listGGraph;
    Vector2 xy = Vector2.zero;

    /// <summary>
    /// Set in SetView from this view's own list graph; SetData uses it as the default target and to
    /// detect the map-list case.
    /// </summary>
    public static GGraph allListGGraph { get; private set; }

    public static void SetTarget(GObject gobj) {
        targetGObject = gobj;
    }

    public static void ShowGuide(int step, GObject target, string msg) {
        //延迟执行 避开着色器编译的卡顿
        MonoSingleton<TweenerManager>.Instance.DelayDo(0f, () => {
            // The view only opens when GetGuide(step) is true for this step; otherwise nothing
            // happens.
            if (DataManager.userData.GetGuide(step)) {
                SetTarget(target);
                MonoSingleton<UIManager>.Instance.ShowView<GuideView, string>(BaseView.Main, BaseView.Guide, msg);
            }
        });
    }

    /// <summary>
    /// 新手引导阶段 0:选择英雄 1:冒险 2:探索 3:进入战斗 4:战斗
    /// </summary>
    public static class GuideType {
        public const int Guide_Explore = 2;
    }

    //选择英雄阶段
    public static void NextStep() {
        // The hero-selection stage uses guide step 0.
        NextStep(0);
    }

    /// <summary>
    /// DataManager.NextStep runs only when GetGuide(step) is true; with closeGuide the guide view
    /// is hidden after advancing.
    /// </summary>
    public static void NextStep(int step, bool closeGuide = false) {
        if (DataManager.userData.GetGuide(step)) {
            DataManager.NextStep();
            if (closeGuide)
                MonoSingleton<UIManager>.Instance.HideView(BaseView.Guide);
        }
    }

    public override void SetView(GComponent view) {
        base.SetView(view);
        MonoSingleton<UIManager>.Instance.BindGObject(this, bgGButton);
        // Sorting order 100 draws the overlay above components with lower orders.
        view.sortingOrder = 100;
        allListGGraph = listGGraph;
    }

    public override void SetData<T1>(T1 arg1) {
        // Resets the field; the delayed callback below declares its own local xy and does not use
        // this field.
        xy = Vector2.zero;
        var msg = (string)GetArgValue(arg1);
        //重启后首次创建时地图列表尚未赋值
        if (targetGObject == null) targetGObject = allListGGraph;
        // Sets the size before branching, so in both cases the touch area has the target's
        // dimensions.
        touchAreaGGraph.size = targetGObject.size;

        //是地图列表
        if (targetGObject.id == allListGGraph.id) {
            touchAreaGGraph.xy = allListGGraph.xy;
            MonoSingleton<UIManager>.Instance.ShowPopup_ProbeMultiple(msg, true, -400);
        } else {
            //延迟执行 避开着色器编译的卡顿
            MonoSingleton<TweenerManager>.Instance.DelayDo(0f, () => {
                // LocalToRoot converts the target's origin into GRoot coordinates, so the area
                // lands over the target even when it is nested inside other components.
                var xy = targetGObject.LocalToRoot(Vector2.zero, GRoot.inst);
                touchAreaGGraph.xy = xy;

                ShowPopup(msg, targetGObject, false);
            });
        }
    }
}
