/*
 * Picks a tile to cast the spell magicId on. Each tile pairs with the overlay and mask objects at
 * the same index in the other two lists. OnEnable clears the shared selection state, resets every
 * tile and shows the chosen spell. For the synthesis kinds, all tiles become usable; otherwise
 * ShowValidMagic allows only tiles holding a unit of the right camp that ValidMagic accepts.
 * Cancel closes the view and broadcasts MagicUseClose with false and 0.
 */
using FairyGUI;

public class MagicUseView : BaseView
{
    private GTextField titleGTextField;

    private GList foreGList;
    private GList fore1GList;
    private GList maskGList;

    private GButton closeGButton;

    private GButton selectMagicGButton;
    private GButton_MagicSelect selectMagic;

    private GButton_MagicUse[] tiles;

    private int magicId;

    public override void SetView(GComponent view)
    {
        base.SetView(view);
        var foreGObjects = foreGList.GetChildren();
        var fore1GObjects = fore1GList.GetChildren();
        var maskGObjects = maskGList.GetChildren();

        tiles = new GButton_MagicUse[foreGObjects.Length];
        for (var i = 0; i < foreGObjects.Length; i++)
        {
            tiles[i] = foreGObjects[i] as GButton_MagicUse;
            // fore1GList and maskGList are indexed with the same i, so they need at least as many
            // children as foreGList.
            tiles[i].Fresh(i, fore1GObjects[i], maskGObjects[i]);
        }

        closeGButton.onClick.Add(OnCancel);
        selectMagic = selectMagicGButton as GButton_MagicSelect;
    }

    public override void SetData<T1>(T1 arg1)
    {
        magicId = (int) GetArgValue(arg1);
    }

    private void OnEnable()
    {
        // Clear is static and runs before the per-tile reset.
        GButton_MagicUse.Clear();
        for (var i = 0; i < tiles.Length; i++)
        {
            tiles[i].UnSelected();
            tiles[i].FreshMagicId(magicId);
        }

        var heroTable = DataManager.userData.GetMapHero();
        var magic = DataManager.userData.GetMagic(heroTable);
        selectMagic.FreshMagic(magicId, magic, false);
        selectMagic.ShowScaleAction();

        // Only the first entry in kinds decides which branch is taken.
        var kind = DataManager.gameConfig.GetMagicSysConfigBySysId(magicId).kinds[0];
        // This range test depends on MagicType declaring 合成1 through 合成3 in sequence.
        if (kind >= MagicType.合成1 && kind <= MagicType.合成3)
        {
            for (var i = 0; i < tiles.Length; i++)
            {
                tiles[i].SetTouchable(true);
                tiles[i].SetMask(false);
            }
        }
        else
        {
            ShowValidMagic(heroTable.camp);
        }
    }

    private void ShowValidMagic(Camp playerCamp)
    {
        var magicSysConfig = DataManager.gameConfig.GetMagicSysConfigBySysId(magicId);

        var soliderDic = DataManager.userData.GetSoliderInfo_FightMap();

        for (var i = 0; i < tiles.Length; i++)
        {
            // The tile index is the key into the fight-map soldier lookup; an empty tile is
            // untouchable but not masked.
            var info = soliderDic.GetValue(i);
            if (info == null)
            {
                tiles[i].SetTouchable(false);
                tiles[i].SetMask(false);
                continue;
            }

            var valid = false;
            var masK = false;
            var isCamp = false;

            // Target 我方 needs the player's camp and 敌方 needs a different camp; any other target
            // type accepts both.
            if (magicSysConfig.target == TargetType.我方) //我方模板   我方存活单位
                isCamp = info.camp == playerCamp;
            else if (magicSysConfig.target == TargetType.敌方) //敌方模板   敌方存活单位
                isCamp = info.camp != playerCamp;
            else
                isCamp = true;

            // Even when the camp matches, ValidMagic can still reject the unit, which masks the
            // tile.
            if (isCamp && !DataManager.userData.ValidMagic(magicId, info))
            {
                isCamp = false;
            }

            valid = isCamp;
            masK = !valid;

            tiles[i].SetTouchable(valid);
            tiles[i].SetMask(masK);
        }
    }

    private void OnCancel()
    {
        Close();
        // Broadcasts MagicUseClose with false and 0 so listeners know the cast was cancelled.
        EventCenter.Broadcast(GameEvent.MagicUseClose, false, 0);
    }
}
