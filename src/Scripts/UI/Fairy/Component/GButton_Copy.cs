/*
 * Tiles in a copy grid, driven by how long a press lasts. onTouchBegin records the unscaled press
 * time. A click after a hold longer than 0.2 s makes this tile the static copy source and
 * highlights it through foreGGraph. A quicker tap pastes the source's tile config onto this tile
 * through DataManager.DivCopyTileSysConfig. Fresh sets the tile id and enables input.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

/// <summary>
/// 模版按钮。
/// </summary>
public class GButton_Copy : GButton
{
    /// <summary>
    /// The one tile chosen as the paste source, shared by all instances; null until a long press
    /// picks one.
    /// </summary>
    private static GButton_Copy source;

    private GGraph foreGGraph;   
    private int tileId;

    /// <summary>
    /// Unscaled time keeps the hold measurement unaffected by the game's time scale.
    /// </summary>
    private float lastPresstime;
    private static void OnSelected(GButton_Copy copy)
    {
        if (source != null)
        {
            source.UnSelected();
        }

        source = copy;
        source.Selected();
    }

    protected override void ConstructExtension(ByteBuffer buffer)
    {
        base.ConstructExtension(buffer);
        touchable = false;

        MonoSingleton<UIManager>.Instance.BindGObject(this, this);
    }

    public void Fresh(int id)
    {
        touchable = true;

        tileId = id;
        onClick.Add(OnClick);

        onTouchBegin.Add(() => lastPresstime = Time.unscaledTime);
    }

    /// <summary>
    /// 被选中。
    /// </summary>
    public void Selected()
    {
        foreGGraph.visible = true;
    }
    /// <summary>
    /// 未选中。
    /// </summary>
    public void UnSelected()
    {
        foreGGraph.visible = false;
    }

    public int GetTileId()
    {
        return tileId;
    }

    private void OnClick()
    {
        // A press at 10.0 s released at 10.35 s gives 0.35 > 0.2, so this tile becomes the source;
        // a 0.1 s tap pastes instead.
        if (Time.unscaledTime - lastPresstime > 0.2f)
        {
            OnSelected(this);
        }
        else
        {
            // A tap made before any source is chosen does nothing.
            if (source != null)
            {
                DataManager.DivCopyTileSysConfig(source.GetTileId(), tileId);
            }
        }      
    }
}
