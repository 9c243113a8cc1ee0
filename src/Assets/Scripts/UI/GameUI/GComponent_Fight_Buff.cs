/*
 * Shows the active fight buffs on pre-placed labels. Each label gets the magic's name plus its
 * remaining rounds in white, colored by the magic's second kind. Labels are gathered once, on the
 * first Fresh.
 */
using EvdeRo;
using FairyGUI;
using System.Collections.Generic;
using UnityEngine;

public class GComponent_Fight_Buff : GComponent
{
	private GLabel[] labels;

	private void SetGLabels()
	{
		if (labels == null)
		{
			GObject[] children = GetChildren();
			labels = new GLabel[children.Length];
			for (int i = 0; i < children.Length; i++)
			{
				labels[i] = children[i] as GLabel;
			}
		}
	}

	public void Fresh(List<MagicInfo> buffs)
	{
		SetGLabels();

		for (int i = 0; i < labels.Length; i++)
		{
			// Label i shows only when there are more than i buffs, and buffs beyond the label
			// count are not shown.
			var visible = buffs.Count > i;
			labels[i].visible = visible;
			if (visible)
			{
				var magicConfig = DataManager.gameConfig.GetMagicSysConfigBySysId(buffs[i].sysId);
				labels[i].title = string.Format("{0}[color=#{1}]{2}[/color]", magicConfig.name, ColorUtils.whiteHex, buffs[i].round);

				// Gain is green, debuff red and assist yellow. With fewer than two kinds or
				// another kind, the label keeps the color it already has.
				if (magicConfig.kinds.Length >= 2)
				{
					if (magicConfig.kinds[1] == MagicType.增益)
					{
						labels[i].color = Utility.HexToColor(ColorUtils.greenHex);
					}
					else if (magicConfig.kinds[1] == MagicType.减益)
					{
						labels[i].color = Utility.HexToColor(ColorUtils.redHex);
					}
					else if (magicConfig.kinds[1] == MagicType.辅助)
					{
						labels[i].color = Utility.HexToColor(ColorUtils.yellowHex);
					}
				}
			}
		}
	}
}
