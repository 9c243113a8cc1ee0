/*
 * Runs the hero-selection hub. SetView wraps heroGList's children, seeds the starting heroes on
 * first run, and binds fixed buttons at the end of the list, with extra ones in the editor.
 * OnEnable plays the main music, sets the title and refills the five built-in hero slots and the
 * five custom-hero slots. When guide step 0 is pending, it blocks input for half a second and then
 * shows the guide on the first hero. Finally it calls OnNetwork.
 */
using DG.Tweening;
using FairyGUI;
using LitJson;
using System.Collections.Generic;

public class HerosView : BaseView {
    private GList heroGList;

    private GButton_Heros[] heros;

    private bool isLogining = false;

    public override void SetView(GComponent view) {
        base.SetView(view);
        GObject[] heroGObjects = heroGList.GetChildren();
        heros = new GButton_Heros[heroGObjects.Length];
        for (int i = 0; i < heroGObjects.Length; i++) {
            heros[i] = heroGObjects[i] as GButton_Heros;
        }

        // First-run seeding happens only while hero 101 is not unlocked. It initializes heroes
        // 101–105, adds 999 in the editor, grants 101 and creates the rebel hero.
        if (!DataManager.userData.UnlockHero(101)) {
            DataManager.InitHero(101);
            DataManager.InitHero(102);
            DataManager.InitHero(103);
            DataManager.InitHero(104);
            DataManager.InitHero(105);

            if (Utility.IsEditor()) {
                DataManager.InitHero(999);
            }
            DataManager.GetHero(101);
            DataManager.InitRebelHero();
        }

        heros[heros.Length - 4].BindAwardCode();
        heros[heros.Length - 3].BindRank();
        heros[heros.Length - 2].BindData();
        if (Utility.IsEditor()) {
            heros[heros.Length - 9].BindEmail();
            heros[heros.Length - 10].BindDaily();
        }
    }

    private void OnEnable() {
        MonoSingleton<AudioManager>.Instance.PlayMainMusic();
        UIManager.SetMainTitle("英雄小屋");
        heros[heros.Length - 1].BindScience();

        FreshHeroGList();

        if (DataManager.userData.GetGuide(0)) {
            // Input stays off during the 0.5-second delay so the player cannot act before the
            // guide appears; the callback turns it back on.
            GRoot.inst.touchable = false;
            TweenerManager.DelayDo(0.5f, () => {
                GuideView.ShowGuide(0, heroGList.GetChildren()[0], "选择英雄钟馗");
                GRoot.inst.touchable = true;
            }, false);
        }

        DataManager.userData.OnNetwork();
    }

    //刷新英雄英雄列表
    private void FreshHeroGList() {
        heros[heros.Length - 5].BindRebel();

        List<HeroSysConfig> heroSysConfigs = DataManager.gameConfig.heroSysList;
        // Slots 0–4 take the first five entries of heroSysList, so that list needs at least five
        // entries.
        for (int i = 0; i < 5; i++) {
            HeroSysConfig heroSysConfig = heroSysConfigs[i];
            HeroTable heroTable = DataManager.userData.GetHeroBySysId(heroSysConfig.sysId);
            heros[i].SetHeroTable(heroTable);
            heros[i].SetHeroSysConfig(heroSysConfig);
            heros[i].Fresh();
        }

        int count = 1;
        // Slots 5–9 are custom heroes. count starts at 1, so slot 5 uses id 10001 and slot 9 uses
        // 10005.
        for (int i = 5; i < 10; i++) {
            int heroCustomSysId = count + 10000;
            MapGoOnTable mapGoOnTable = DataManager.userData.GetMapGoOnTableBySysId(heroCustomSysId);

            heros[i].FreshCustomHero(mapGoOnTable, heroCustomSysId);
            count++;
        }

        // In the editor only, slot 10 shows the sixth config entry, index 5.
        if (Utility.IsEditor()) {
            HeroSysConfig heroSysConfig = heroSysConfigs[5];
            HeroTable heroTable = DataManager.userData.GetHeroBySysId(heroSysConfig.sysId);
            heros[10].SetHeroTable(heroTable);
            heros[10].SetHeroSysConfig(heroSysConfig);
            heros[10].Fresh();
        }
    }
}
