/*
 * Runs the always-on top bar, drawn at sortingOrder 11. It animates the gold, diamond and energy
 * counters, keeps a fading log of aside messages with timestamps, and offers rewarded ads for gold
 * and diamonds. It also holds the exit, music, auto-fight and fight-speed toggles and a buff
 * strip. Other code reaches it only through EventCenter: the static Broadcast helpers raise the
 * events that SetView subscribes to. The type and currentBtn fields carry the chosen reward from
 * the click handlers to the ad callback in OnWatchAD.
 */
using DG.Tweening;
using FairyGUI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CommonView : BaseView
{
	private GButton goldGButton;
	private GButton diamondGButton;
	private GButton energyGButton;
	private GButton currentBtn;
	private GList asideGList;
	private GLabel timeGLabel;
	private const int goldType = 1;
	private const int diamondType = 2;
	private int type = 0;
	private int glod = 0;

	private Tweener goldTweener;
	private Tweener diamondTweener;
	private Tweener energyTweener;
	private Tweener listTweener;
	private List<string> asides = new List<string>();

	private bool touchingAside;

	private GButton exitGButton;
	private GButton musicGButton;
	private GButton autoGButton;
	private GButton speedGButton;
	private Transition autoTransition;

	private GComponent buffsGComponent;
	private GComponent_BigMap_Buff buffs;

	/// <summary>
	/// The appended gray, small-size local time tag shows in the aside list once OnAsideMsg
	/// receives the broadcast.
	/// </summary>
	public static void BroadcastAsideMsg(string msg)
    {
		msg += " [color=#999999][size=24]" + Utility.GetLocalTimeStr() + "[/size][/color]";
		EventCenter.Broadcast(GameEvent.AsideMsg, msg);
	}
	/// <summary>
	/// Besides the shortage popup, the broadcast makes OnCollectDiamondChange offer the diamond ad
	/// if one is allowed right now.
	/// </summary>
	public static void BroadcastCollectDiamond(GObject item = null)
	{
		MonoSingleton<UIManager>.Instance.ShowPopup("玉石不足!", item, false);
		EventCenter.Broadcast(GameEvent.CollectDiamondChange);
	}

	/// <summary>
	/// Like BroadcastCollectDiamond, but it ends in the gold ad offer through OnCollectGoldChange.
	/// </summary>
	public static void BroadcastCollectGold(GObject item = null)
    {
		MonoSingleton<UIManager>.Instance.ShowPopup("铜钱不足!", item, false);
		EventCenter.Broadcast(GameEvent.CollectGoldChange);
	}

	public override void SetView(GComponent view)
	{
		base.SetView(view);
		EventCenter.AddListener(GameEvent.ExitGame, FreshGoldLabel);
		EventCenter.AddListener(GameEvent.PlayGame, FreshGoldLabel);
		EventCenter.AddListener<int>(GameEvent.EnergyChang, OnEnergyChang);
		EventCenter.AddListener<int>(GameEvent.GoldChange, OnGoldChange);
		EventCenter.AddListener<int>(GameEvent.DiamondChange, OnDiamondChange);

		EventCenter.AddListener<string>(GameEvent.AsideMsg, OnAsideMsg);
		EventCenter.AddListener(GameEvent.CollectGoldChange, OnCollectGoldChange);
		EventCenter.AddListener(GameEvent.CollectDiamondChange, OnCollectDiamondChange);
		EventCenter.AddListener<bool>(GameEvent.ScienceViewChange, OnScienceViewChange);

		EventCenter.AddListener<MapTable>(GameEvent.MapTableChange, OnMapTableChange);

		view.sortingOrder = 11;
		goldGButton.onClick.Add(OnGoldClick);
		diamondGButton.onClick.Add(OnDiamondClick);

		// The list is virtual, so rows are built on demand by ItemRendererGList from the asides
		// list rather than added as children.
		asideGList.itemRenderer = ItemRendererGList;
		asideGList.SetVirtual();
		asideGList.onTouchBegin.Add(OnAsideTouchBegin);
		asideGList.onTouchEnd.Add(OnAsideTouchEnd);


		// The greeting goes through the broadcast, so it reaches OnAsideMsg, which was subscribed
		// just above.
		if (DataManager.userData.FirstGame())
		{
			BroadcastAsideMsg("初次见面");
			DataManager.FirsetEnterGame();
		}
		else
        {
			BroadcastAsideMsg("又见面了");
		}

		FreshTimeGLlabel();

		// An empty one-second tween looped forever works as a timer: OnStepComplete fires once per
		// loop and updates the clock label every second.
		DOTween.To(()=>0, x => { }, 0, 1).SetLoops(-1).OnStepComplete(() => {
			FreshTimeGLlabel();
		});

		// The energy button starts hidden until a ScienceViewChange event shows it.
		OnScienceViewChange(false);
		// The transition has to be fetched before FreshAuto, which plays or pauses it.
		autoTransition = autoGButton.GetTransition("loop");

		exitGButton.onClick.Add(OnExit);
		musicGButton.onClick.Add(OnSetMute);
		autoGButton.onClick.Add(OnAuto);
		speedGButton.onClick.Add(OnSpeed); 

		FreshMute();
		FreshAuto();
		FreshSpeed();


		buffsGComponent.visible = false;
		// buffs is assigned last, and FreshGoldLabel and OnMapTableChange dereference it.
		buffs = buffsGComponent as GComponent_BigMap_Buff;
	}

	/// <summary>
	/// A change of 0 writes the current value straight away. Any other change counts up or down
	/// from the old value; for energy 12 after a +3 change, the label runs 9 to 12 over 0.5 s.
	/// </summary>
	private void OnEnergyChang(int changeNum)
    {
		if (changeNum == 0)
        {
			energyGButton.title = DataManager.userData.GetEnergy().ToString();
		}
        else
        {
			// The running tween is killed first so two tweens don't both write the label.
			if (energyTweener != null)
			{
				energyTweener.Kill();
			}
			int nowNum = DataManager.userData.GetEnergy();
            int lastNum = nowNum - changeNum;

            energyTweener = DOTween.To(() => lastNum, x =>
            {
                energyGButton.title = x.ToString();
            }, nowNum, 0.5f);
        }
    }

	private void OnScienceViewChange(bool isOpen)
    {
		SetEnergyGButton(isOpen);
	}

	private void OnCollectGoldChange()
    {
		_OnGoldClick();
	}
	
	private void OnCollectDiamondChange()
    {
		_OnDiamondClick(); 
	}

	private void FreshTimeGLlabel()
    {
		timeGLabel.title = Utility.GetLocalTimeStr();
    }

	/// <summary>
	/// Setting numItems makes the virtual list render the new row, and the animated scroll brings
	/// the newest message into view.
	/// </summary>
	private void OnAsideMsg(string msg)
    {
		asides.Add(msg);
		asideGList.numItems = asides.Count;
		asideGList.ScrollToView(asides.Count - 1, true);

		ReListTweener();
	}

	/// <summary>
	/// While a finger is on the list, the fade is cancelled and the list stays fully opaque.
	/// </summary>
	private void OnAsideTouchBegin()
    {
		touchingAside = true;
		MonoSingleton<AudioManager>.Instance.PlayClick3();
		asideGList.alpha = 1;
		if (listTweener != null) DOTween.Kill(listTweener);
	}
	private void OnAsideTouchEnd()
    {
		touchingAside = false;
		ReListTweener();
	}

	/// <summary>
	/// The list stays opaque for 4 s and then fades to alpha 0 over 1 s. Each new message or touch
	/// release restarts this, and nothing restarts while touchingAside is set.
	/// </summary>
	private void ReListTweener()
    {
		if (touchingAside) {  return; }
		if (listTweener != null) DOTween.Kill(listTweener);
		asideGList.alpha = 1;
		listTweener = DOTween.To(()=>1f, x => asideGList.alpha = x, 0, 1f).SetDelay(4f).OnComplete(()=> {
			listTweener = null;
		});
	}
	
	/// <summary>
	/// The row index matches the asides position, since numItems always equals asides.Count.
	/// </summary>
	private void ItemRendererGList(int index, GObject item)
    {
		item.asLabel.title = asides[index];
	}

	private void OnEnable()
	{
		OnDiamondChange(0);
		FreshGoldLabel();
	}

	private void OnGoldChange(int changeGold)
    {
        if (changeGold == 0)
        {
			goldGButton.title = DataManager.userData.GetGoldNum().ToString();
		}
            
        else
        {
			if (goldTweener != null)
			{
				goldTweener.Kill();
			}

			int nowGold = DataManager.userData.GetGoldNum();
			int lastNum = nowGold - changeGold;
			goldTweener = DOTween.To(() => lastNum, x => { 
				goldGButton.title = x.ToString(); 
			}, nowGold, 0.5f);
        }
	}
	private void OnDiamondChange(int changeDiamond)
    {
        if (changeDiamond == 0)
        {
			diamondGButton.title = DataManager.userData.GetDiamondNum().ToString();
		}
        else
        {

			if (diamondTweener != null)
			{
				diamondTweener.Kill();
			}

			int nowDiamond = DataManager.userData.GetDiamondNum();
			int lastNum = nowDiamond - changeDiamond;
			diamondTweener = DOTween.To(() => lastNum, x => {
				diamondGButton.title = x.ToString(); 
			}, nowDiamond, 0.5f);
		}
        
	}

	/// <summary>
	/// Gold and the buff strip show only while a game is being played, and they hide otherwise.
	/// </summary>
	private void FreshGoldLabel()
	{
		if(DataManager.userData.Playing())
        {
			goldGButton.visible = true;
			OnGoldChange(0);

			buffs.Fresh();
			buffs.visible = true;
			
		}
		else
        {
			goldGButton.visible = false;
			buffs.visible = false;
		}
	}
	/// <summary>
	/// type and currentBtn are set before the confirm window opens so that OnWatchAD grants
	/// diamonds. When no ad is allowed, a countdown popup shows instead.
	/// </summary>
	private void OnDiamondClick()
    {
		MonoSingleton<AudioManager>.Instance.PlayClick();
		if (DataManager.userData.CanLookDiaAD())
        {
			type = diamondType;
			currentBtn = diamondGButton;
			MonoSingleton<UIManager>.Instance.ShowPopup_ConfirmWindow2("[size=60][color=#02E702]广告[/color][/size]\n观看[color=#F22425]视频[/color]\n奖励[color=#2FFAE5]1玉石[/color]", OnWatchAD, diamondGButton);
		}
        else
        {
			var timeCountStr = DataManager.userData.GetNextLookADTimeStr();
			MonoSingleton<UIManager>.Instance.ShowPopup("倒计时 " + timeCountStr, diamondGButton, true);
		}
	}

	/// <summary>
	/// A variant without click sound or countdown, reached from the CollectDiamondChange event; it
	/// does nothing unless an ad is allowed.
	/// </summary>
	private void _OnDiamondClick()
    {
		if (!DataManager.userData.CanLookDiaAD())
			return;

		type = diamondType;
		currentBtn = diamondGButton;
		MonoSingleton<UIManager>.Instance.ShowPopup_ConfirmWindow2("[size=60][color=#02E702]广告[/color][/size]\n观看[color=#F22425]视频[/color]\n奖励[color=#2FFAE5]1玉石[/color]", OnWatchAD, diamondGButton);
	}

	/// <summary>
	/// The ad key and the reward both come from the type field. On success a diamond ad records the
	/// view and adds 1 diamond, while a gold ad collects the pooled gold and shows the amount. On
	/// failure an error sound plays and a popup appears at currentBtn.
	/// </summary>
	private void OnWatchAD()
    {
		var ad = "getDiamond";
		if (type == goldType)
			ad = "getGold";
		EvdeRo.SdkManager.Instance.adSdk.ShowVideo(ad, (isOk) =>
		{                                                                                                                                                 
			if (isOk)
			{
				MonoSingleton<AudioManager>.Instance.PlayGet();
				if (type == diamondType)
				{
					DataManager.LookADGetDiamond();
					DataManager.GetDiamond(1);
					MonoSingleton<UIManager>.Instance.ShowPopup("获得奖励[color=#2FFAE5]1玉石[/color]", diamondGButton, true);
				}
				// 获得金币
				else if (type == goldType)
				{
					var golds = DataManager.GetPoolGold();
					MonoSingleton<UIManager>.Instance.ShowPopup(
						string.Format("获得奖励[color=#{0}]{1}[/color]铜钱", "FEFE00", golds),
						goldGButton, true);
				}
			}
			else
			{
				MonoSingleton<AudioManager>.Instance.PlayError();
				MonoSingleton<UIManager>.Instance.ShowPopup(
					"视频播放失败", currentBtn, true);
			}
		});	
	}

	/// <summary>
	/// Unlike the diamond path, type and currentBtn are set before the readiness check. If the gold
	/// is not ready, only a "collecting" popup shows; otherwise the confirm window shows the amount
	/// CalcGetTotalGoldNum reports.
	/// </summary>
	private void OnGoldClick()
	{
		MonoSingleton<AudioManager>.Instance.PlayClick();
		type = goldType;
		currentBtn = goldGButton;
		if (!DataManager.userData.IsGetTotalGold())
		{
			MonoSingleton<UIManager>.Instance.ShowPopup("正在从世界各地收集铜钱...", goldGButton, true);
			return;
		}
		var num = DataManager.userData.CalcGetTotalGoldNum();
		
		MonoSingleton<UIManager>.Instance.ShowPopup_ConfirmWindow2(string.Format("[size=60][color=#{0}]广告[/color][/size]\n观看[color=#{1}]视频[/color]\n奖励[color=#{2}]铜钱\n{3}[/color]", 
			ColorUtils.greenHex, ColorUtils.redHex, "FEFE00", num),
			OnWatchAD, goldGButton);
	}


    /// <summary>
    /// The event-driven variant of OnGoldClick: it is silent and returns early when the gold is not
    /// ready.
    /// </summary>
    private void _OnGoldClick()
    {
		if (!DataManager.userData.IsGetTotalGold())
		{
			return;
		}
		type = goldType;
		currentBtn = goldGButton;
		var num = DataManager.userData.CalcGetTotalGoldNum();
		MonoSingleton<UIManager>.Instance.ShowPopup_ConfirmWindow2(string.Format("[size=60][color=#{0}]广告[/color][/size]\n观看[color=#{1}]视频[/color]\n奖励[color=#{2}]铜钱\n{3}[/color]",
			ColorUtils.greenHex, ColorUtils.redHex, "FEFE00", num),
			OnWatchAD, goldGButton);
	}

	/// <summary>
	/// Showing the button also refreshes its title, because updates may have been skipped while it
	/// was hidden.
	/// </summary>
	private void SetEnergyGButton(bool visible)
	{
		energyGButton.visible = visible;
        if (visible)
        {
			OnEnergyChang(0);
		}
	}

	private void FreshMute()
    {
		// A grayed music button means muted.
		musicGButton.grayed = DataManager.userData.MusicMute();
	}

	/// <summary>
	/// The popup text follows the old value, so unmuting a muted game shows the "open music"
	/// message.
	/// </summary>
	private void OnSetMute()
    {
		var mute = DataManager.userData.MusicMute();
		DataManager.SetMusicMute(!mute);
		MonoSingleton<AudioManager>.Instance.SetMute(!mute);
		FreshMute();
		if (!mute)
		{
			ShowPopup("关闭音乐", musicGButton);
		}
		else
		{
			ShowPopup("打开音乐", musicGButton);
		}
	}

	private void OnExit()
    {
		MonoSingleton<AudioManager>.Instance.PlayClick();
		MonoSingleton<UIManager>.Instance.ShowPopup_ConfirmWindow("[color=#F22425]关闭游戏[/color]",() => {
			Application.Quit();
		}, exitGButton);
	}

	/// <summary>
	/// When auto-fight is on, a paused loop transition resumes or a new endless loop starts (-1
	/// times). When it is off, the loop is paused and the button is grayed.
	/// </summary>
	private void FreshAuto()
    {
		var auto = DataManager.userData.AutoFight();
		autoGButton.grayed = !auto;
        if (auto)
        {
			if (autoTransition.playing)
            {
				autoTransition.SetPaused(false);
			}
            else
            {
				autoTransition.Play(-1, 0f, null);
			}
			
		}
        else
        {
			autoTransition.SetPaused(true);
		}
	}

	private void OnAuto()
    {
		MonoSingleton<AudioManager>.Instance.PlayClick();
		var auto = DataManager.userData.AutoFight();
		DataManager.SetAutoFight(!auto);
		FreshAuto();
		if (!auto)
		{
			ShowPopup("开启自动战斗", autoGButton);
		}
		else
		{
			ShowPopup("关闭自动战斗", autoGButton);
		}
	}
	private void OnSpeed()
	{
		MonoSingleton<AudioManager>.Instance.PlayClick();
		DataManager.SwitchFightSpeed();
		FreshSpeed();
		var speed = DataManager.userData.GetFightSpeed();
		ShowPopup(string.Format("{0}倍速", speed), speedGButton);
	}

	/// <summary>
	/// Time.timeScale is changed only while a fight runs, so switching speed outside a fight only
	/// updates the label.
	/// </summary>
	private void FreshSpeed()
	{
		var speed = DataManager.userData.GetFightSpeed();
		speedGButton.title = string.Format("x{0}", speed);
		if (DataManager.userData.Fighting())
		{
			Time.timeScale = speed;
		}
	}

	private void OnMapTableChange(MapTable table)
	{
		buffs.Fresh();
	}
}
