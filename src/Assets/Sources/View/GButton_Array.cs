/*
 * A formation site button; a static selection shared by every site turns two clicks into a swap.
 * The first click highlights a site and a click on the same site cancels it. A click on another
 * site clears both highlights and asks DataManager.ChangeSoliderSite to swap the two positions for
 * heroSysId.
 */
using FairyGUI;
using FairyGUI.Utils;

public class GButton_Array : GButton
{
    private static GButton_Array selectedSite1;
    /// <summary>
    /// Static, so the hero whose soldiers are swapped must be set on the class before sites are
    /// clicked.
    /// </summary>
    public static int heroSysId;

    private GTextField titleGTextField;

    private GObject foreGObject;
    private HeroTable heroTable;

    private int siteIndex;

    public static void ClearSelected()
    {
        selectedSite1 = null;
    }
    private static void OnSelected(GButton_Array site)
    {
        if (selectedSite1 == null)
        {
            selectedSite1 = site;
            selectedSite1.Selected();
        }
        else
        {
            if (selectedSite1.GetSite() == site.GetSite())
            {
                selectedSite1.UnSelected();
                selectedSite1 = null;
                return;
            }
            else
            {
                selectedSite1.UnSelected();
                site.UnSelected();
                // Clicking site 2 then site 5 calls ChangeSoliderSite(heroSysId, 2, 5).
                DataManager.ChangeSoliderSite(heroSysId, selectedSite1.GetSite(), site.GetSite());
            }
            selectedSite1 = null;
        }
    }

    protected override void ConstructExtension(ByteBuffer buffer)
    {
        base.ConstructExtension(buffer);
        _titleObject.visible = false;
        // Sites ignore touches until Fresh gives them an index.
        touchable = false;

        MonoSingleton<UIManager>.Instance.BindGObject(this, this);
    }

    public void Fresh(int site, GObject foreObj)
    {
        touchable = true;

        siteIndex = site;

        foreGObject = foreObj;

        // Shown numbers are one-based, so site 0 displays 1.
        titleGTextField.text = (site + 1).ToString();

        onClick.Add(OnClick);
    }

    public void Selected()
    {
        foreGObject.visible = true;
    }

    public void UnSelected()
    {
        foreGObject.visible = false;
    }

    public int GetSite()
    {
        return siteIndex;
    }

    private void OnClick()
    {
        MonoSingleton<AudioManager>.Instance.PlayClick2();
        OnSelected(this);
    }
}
