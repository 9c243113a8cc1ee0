/*
 * Turns each tile into a button for choosing where a spell lands, and highlights the area the
 * chosen spell would affect. Two static collections are shared by all instances: magicUseMap finds
 * a button by tile id, and selectedMagics holds the buttons currently highlighted. Fresh registers
 * a tile and hooks OnClick, and FreshMagicId sets the spell the button casts. A click first
 * highlights the area through OnSelected, then asks for confirmation. On confirm it plays the
 * spell sound, hides the MagicUse view and broadcasts MagicUseClose with the tile id.
 */
using FairyGUI;
using FairyGUI.Utils;
using System.Collections.Generic;

/// <summary>
/// 施法选择 按钮
/// </summary>
public class GButton_MagicUse : GButton
{
    //选中效果
    private GGraph foreGGraph;
    /// <summary>
    /// Overlay for area and attack spells; Selected shows either this or foreGGraph, never both.
    /// </summary>
    private GObject fore1Object;
    private GObject maskGObject;//禁用时的 遮罩 
    private int tileId;
    private int magicId;//当前对应的法术

    /// <summary>
    /// Static, so the highlight set persists across instances until Clear or the next selection.
    /// </summary>
    static List<GButton_MagicUse> selectedMagics = new List<GButton_MagicUse>();//已选择的位置
    /// <summary>
    /// Entries are added by Fresh and never removed here; Dictionary.Add throws ArgumentException
    /// if the same tile id is registered twice.
    /// </summary>
    static Dictionary<int, GButton_MagicUse> magicUseMap = new Dictionary<int, GButton_MagicUse>();//tileId--GButton_MagicUse

    /// <summary>
    /// 清空所有选择显示状态
    /// </summary>
    public static void Clear()
    {
        // Only empties the list; buttons already highlighted keep their visuals.
        selectedMagics.Clear();
    }

    private static void OnSelected(GButton_MagicUse item)
    {
        // Old highlights are switched off before the list is emptied; otherwise those buttons
        // would stay lit.
        selectedMagics.ForEach(s => { s.UnSelected(); });
        Clear();


        int item_magicId = item.GetMagicId();
        bool fore1 = false;
        MagicSysConfig config = DataManager.gameConfig.GetMagicSysConfigBySysId(item_magicId);
        // The first kind picks the area shape; an empty kinds array would throw here.
        MagicType magicType = config.kinds[0];
        //类似施法目标
        if (magicType == MagicType.十字 || magicType == MagicType.环八 || magicType == MagicType.圈九)
        {
            fore1 = true;

            int item_tileId = item.GetTileId();
            List<int> rounds = new List<int> ();
            // Offsets (-1,0), (+1,0), (0,-1) and (0,+1) give the four orthogonal neighbours;
            // off-field tiles come back as -1, as the check below expects.
            rounds.Add( DataManager.userData.GetRoundTile(item_tileId, -1, 0));
            rounds.Add( DataManager.userData.GetRoundTile(item_tileId, +1, 0));
            rounds.Add( DataManager.userData.GetRoundTile(item_tileId, 0, -1));
            rounds.Add( DataManager.userData.GetRoundTile(item_tileId, 0, +1));
            List<int> roundTiles = rounds;
            // Sizes before off-field filtering: 十字 adds the centre for 5 tiles, 环八 adds four
            // diagonals for 8 without the centre, and 圈九 adds both for 9.
            if (magicType == MagicType.环八 || magicType == MagicType.圈九)
            {
                roundTiles.Add(DataManager.userData.GetRoundTile(item_tileId, -1, -1));
                roundTiles.Add( DataManager.userData.GetRoundTile(item_tileId, -1, +1));
                roundTiles.Add( DataManager.userData.GetRoundTile(item_tileId, +1, +1));
                roundTiles.Add( DataManager.userData.GetRoundTile(item_tileId, +1, -1));
            }

            if (magicType == MagicType.十字 || magicType == MagicType.圈九)
            {
                roundTiles.Add(item_tileId);
            }
   
     
            for (int i = 0; i< roundTiles.Count;i ++)
            {
                //不是场地外的
                if (roundTiles[i] != -1)
                {
                    // Each remaining id is mapped back to its button through magicUseMap.
                    selectedMagics.Add(magicUseMap.GetValue(roundTiles[i],null));
                }
            }
        }
        else if (magicType == MagicType.连五)
        {
            fore1 = true;

            int item_tileId = item.GetTileId();
            // The centre plus one and two steps both ways along the first offset axis, 5 tiles at
            // most; near an edge the off-field ids are skipped, so fewer light up.
            int[] roundTiles = new int[]
            {
                 item_tileId,
                 DataManager.userData.GetRoundTile(item_tileId, -1, 0),
                 DataManager.userData.GetRoundTile(item_tileId, +1, 0),
                 DataManager.userData.GetRoundTile(item_tileId, -2, 0),
                 DataManager.userData.GetRoundTile(item_tileId, +2, 0)
            };
            for (int i = 0; i < roundTiles.Length; i++)
            {
                //不是场地外的
                if (roundTiles[i] != -1)
                {
                    selectedMagics.Add(magicUseMap.GetValue(roundTiles[i], null));
                }
            }
        }
        //单体目标
        else
        {
            //攻击型
            if(config.kinds.Length>=2 && config.kinds[1]== MagicType.攻击)
            {
                // Single-target spells highlight only the clicked tile; the fore1 overlay is used
                // only when the second kind is 攻击.
                fore1 = true;
            }
     
            selectedMagics.Add(item);
        }

        // Every chosen button gets the same overlay type.
        selectedMagics.ForEach(s => { s.Selected(fore1); });
    }

    #region 构建

    protected override void ConstructExtension(ByteBuffer buffer)
    {
        base.ConstructExtension(buffer);
        //绑定组件
        MonoSingleton<UIManager>.Instance.BindGObject(this, this);
    }

    public void FreshMagicId(int sysId)
    {
        magicId = sysId;
    }

    public void Fresh(int id, GObject fore1, GObject mask)
    {
        // Registers this button under its tile id first; a duplicate id throws here and leaves the
        // other fields unset.
        magicUseMap.Add(id, this);
        tileId = id;
        fore1Object = fore1;
        fore1Object.visible = false;

        maskGObject = mask;

        onClick.Add(OnClick);
    }

    #endregion

    /// <summary>
    /// 法术禁用时 禁用使用
    /// </summary>
    /// <param name="touch"></param>
    public void SetTouchable(bool touch)
    {
        touchable = touch;
    }

    /// <summary>
    /// 法术禁用时 禁用使用
    /// </summary>
    /// <param name="visible"></param>
    public void SetMask(bool visible)
    {
        maskGObject.visible = visible;
    }

    /// <summary>
    /// 是否选择该按钮
    /// </summary>
    /// <param name="fore1">选择时</param>
    public void Selected(bool fore1)
    {
        // Exactly one overlay shows: fore1 for area or attack spells, foreGGraph otherwise.
        fore1Object.visible = fore1;
        foreGGraph.visible = !fore1;
    }

    public void UnSelected()
    {
        fore1Object.visible = false;
        foreGGraph.visible = false;
    }

    public int GetMagicId()
    {
        return magicId;
    }

    public int GetTileId()
    {
        return tileId;
    }

    /// <summary>
    /// 选择施法者 或 施法目标
    /// </summary>
    private void OnClick()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick();
        // Highlights first, so the area stays visible while the confirmation window is open.
        OnSelected(this);

        // Uses the id set by FreshMagicId; the popup title shows the spell name in its level
        // colour.
        MagicSysConfig config = DataManager.gameConfig.GetMagicSysConfigBySysId(magicId);
        string levelColor = DataManager.gameConfig.GetMagicLevelColor(config.level);

        //施加法术的确认窗口
        MonoSingleton<UIManager>.Instance.ShowPopup_ConfirmWindow("施放法术\n[color=#" + levelColor + "]" + config.name + "[/color]", () =>
        {
            //使用法术
            MagicType magicType = config.kinds[1];
            // The second kind is cast to int to pick the sound, so kinds needs at least two
            // entries by the time the player confirms.
            MonoSingleton<AudioManager>.Instance.PlayUseMagic((int)magicType);
            // Hides the view, then broadcasts true and the tile id so the fight side can act on
            // the chosen tile.
            MonoSingleton<UIManager>.Instance.HideView(BaseView.MagicUse);
            //传达给战斗界面
            EventCenter.Broadcast(GameEvent.MagicUseClose, true, tileId);
        }, this);
    }
}
