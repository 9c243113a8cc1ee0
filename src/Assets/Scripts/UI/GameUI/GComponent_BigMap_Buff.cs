/*
 * A strip of buff buttons for the map view. Fresh creates the click handlers once and then
 * rebuilds the buff list. OnClick reads that list, so each button's index refers to the last
 * Fresh.
 */
using EvdeRo;
using FairyGUI;
using System;
using System.Collections.Generic;
using UnityEngine;

public class GComponent_BigMap_Buff : GComponent
{
	private GButton[] buttons;
	private List<BuffType> buffList;

	private void SetGButtons()
	{
		if (buttons == null)
		{
			GObject[] children = GetChildren();
			buttons = new GButton[children.Length];
			for (int i = 0; i < children.Length; i++)
			{
				buttons[i] = children[i] as GButton;
				// The loop index is copied into a local so each click handler keeps its own index.
				int index = i;
				buttons[i].onClick.Add(() =>
				{
					MonoSingleton<AudioManager>.Instance.PlayClick();
					OnClick(index);
				});
			}
		}
	}

	private void OnClick(int index)
	{
		BuffSysConfig buffConfig = DataManager.gameConfig.GetBuffSysConfig(buffList[index]);

		var num = DataManager.userData.GetMapHardOffsetNum();
		string msg = "";
		// 损耗 fills one placeholder with the hardness offset, 强敌 fills two, and 易 and 难 show their
		// text unformatted. Any other type gives an empty popup.
		if (buffConfig.sysId == BuffType.损耗)
		{
			msg = string.Format(buffConfig.desc, num);
		}
		else if (buffConfig.sysId == BuffType.强敌)
		{
			msg = string.Format(buffConfig.desc, num, num);
		}
		else if (buffConfig.sysId == BuffType.易)
		{
			msg = buffConfig.desc;
		}
		else if (buffConfig.sysId == BuffType.难)
		{
			msg = buffConfig.desc;
		}
		MonoSingleton<UIManager>.Instance.ShowPopup(msg ?? "", this, false);
	}

	public void Fresh()
	{
		SetGButtons();

		buffList = new List<BuffType>();

		var offset = DataManager.userData.GetMapHardOffsetNum();

		// Exactly one of 难 and 易 is listed, and 强敌 is added only for a positive offset, so there
		// are one or two entries.
		if (DataManager.userData.IsCustom())
		{
			buffList.Add(BuffType.难);
		}
		else
		{
			buffList.Add(BuffType.易);
		}

		if (offset > 0)
		{
			buffList.Add(BuffType.强敌);
		}

		visible = buffList.Count > 0;

		// Buttons beyond the list are hidden, and the rest take the buff's name.
		for (int i = 0; i < buttons.Length; i++)
		{
			if (i >= buffList.Count)
			{
				buttons[i].visible = false;
			}
			else
			{
				var config = DataManager.gameConfig.GetBuffSysConfig(buffList[i]);
				buttons[i].visible = true;
				buttons[i].title = config.name;
			}
		}
	}
}
