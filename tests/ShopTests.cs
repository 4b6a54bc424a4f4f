/*
 * Xunit tests for two menu scenes: the gun shop, where guns are bought and equipped, and the
 * training scene, where experience buys skill levels. Each scene is assembled from widgets by a
 * helper, and the save is set up either in memory through TheGame.instance or on disk with
 * SaveTheGame before the scene wakes. The tests press the controller's button handlers directly
 * and read back the widget texts, the loader's current gun and the reloaded save. Exit buttons are
 * checked by the scene that is active one frame later.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The gun shop and the skill training scene.
public class ShopTests : GameTest
{
    /// <summary>
    /// These fields hold the scene built by the running test.
    /// </summary>
    GunShopController shop;
    SeclusionSceneController training;

    // The gun shop scene: the controller, one model per gun item (named by its id), buttons, texts and stat bars.
    static GunShopController Shop()
    {
        // The object starts inactive so that every field is assigned before the controller wakes.
        // The frame after activation lets its Start read the save and fill the screen. The order
        // of gunModels must match the loader's gunItems.
        GameObject go = Inactive("GunShop");
        GunShopController s = go.AddComponent<GunShopController>();
        Transform t = go.transform;
        s.gunModels = new GameObject[] { Child("Pistol", t, Vector3.zero), Child("Revolver", t, Vector3.zero), Child("Rifle", t, Vector3.zero) };
        s.purchaseButton = Widget<Button>("Purchase", t);
        s.equipButton = Widget<Button>("Equip", t);
        s.nextGunButton = Widget<Button>("NextGun", t);
        s.previousGunButton = Widget<Button>("PreviousGun", t);
        s.exitButton = Widget<Button>("Exit", t);
        s.gunPriceText = Widget<Text>("GunPrice", t);
        s.akceText = Widget<Text>("Akce", t);
        s.clipSizeText = Widget<Text>("ClipSize", t);
        s.rangeBar = Widget<Image>("RangeBar", t);
        s.damageBar = Widget<Image>("DamageBar", t);
        s.noiseBar = Widget<Image>("NoiseBar", t);
        s.loadingWheel = Child("LoadingWheel", t, Vector3.zero);
        go.SetActive(true);
        Frames(1);
        return s;
    }

    // The training house scene with two skills of the defaults (base cost 10, doubling, max level 6).
    static SeclusionSceneController Training()
    {
        // Built inactive and activated for the same reason as Shop.
        GameObject go = Inactive("Seclusion");
        SeclusionSceneController s = go.AddComponent<SeclusionSceneController>();
        Transform t = go.transform;
        s.skills = new Skill[] { new Skill { skillNameKey = "concentration" }, new Skill { skillNameKey = "fast_reload" } };
        s.learnButton = Widget<Button>("Learn", t);
        s.nextSkillButton = Widget<Button>("NextSkill", t);
        s.previousSkillButton = Widget<Button>("PreviousSkill", t);
        s.exitButton = Widget<Button>("Exit", t);
        s.experText = Widget<Text>("Exper", t);
        s.skillNameText = Widget<Text>("SkillName", t);
        s.skillDescText = Widget<Text>("SkillDesc", t);
        s.skillStatusText = Widget<Text>("SkillStatus", t);
        s.skillRequiresText = Widget<Text>("SkillRequires", t);
        s.learnButtonText = Widget<Text>("LearnText", t);
        s.skillAvatarImage = Widget<Image>("Avatar", t);
        s.loadingWheel = Child("LoadingWheel", t, Vector3.zero);
        go.SetActive(true);
        Frames(1);
        return s;
    }

    static TheGame Saved()
    {
        // Loads a fresh TheGame from disk, which shows what a button handler actually saved rather
        // than what is only in memory.
        TheGame g = new TheGame();
        Assert.True(g.LoadTheGame());
        return g;
    }

    static float Bar(Image bar)
    {
        // Stat bars show their value as the x scale of the image, from 0 to 1.
        return bar.rectTransform.localScale.x;
    }

    [Fact]
    public void GunShop_ShowsTheEquippedGun_BuyTakesAkceAndEquips()
    {
        SceneLoader loader = Loader();
        loader.lastEnteredChapter = 1;
        // The save written here is what the shop reads on Start, so the owned Revolver appears
        // already equipped.
        TheGame g = new TheGame { akce = 1000, lastUsedGunItemID = "Revolver" };
        g.addToPurchasedGuns("Revolver");
        g.SaveTheGame(false);
        shop = Shop();
        Assert.True(shop.gunModels[1].activeSelf);
        Assert.False(shop.gunModels[0].activeSelf);
        Assert.Equal("Equipped", shop.gunPriceText.text);

        // Rifle is the last gun, so the next button turns off. Buying it for 900 leaves 100 of
        // 1000, equips it in the loader and saves the akce, the purchase and the equipped id.
        shop.NextGunButtonClicked();
        Assert.Equal("900 akce", shop.gunPriceText.text);
        Assert.True(shop.purchaseButton.gameObject.activeSelf);
        Assert.False(shop.nextGunButton.interactable);
        shop.PurchaseButtonClicked();
        Assert.Equal("100", shop.akceText.text);
        Assert.Equal("Equipped", shop.gunPriceText.text);
        Assert.Equal("Rifle", loader.currentGunItem.id);
        TheGame saved = Saved();
        Assert.Equal(100, saved.akce);
        Assert.True(saved.IsGunPurchased("Rifle"));
        Assert.Equal("Rifle", saved.lastUsedGunItemID);

        // Because lastEnteredChapter is 1, leaving the shop goes to SamatyaScene.
        shop.ExitButtonClicked();
        Frames(1);
        Assert.Equal("Scenes/SamatyaScene", SceneManager.GetActiveScene().path);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void GunShop_NoBuyWithoutAkce_EquipsAnOwnedGun()
    {
        SceneLoader loader = Loader();
        // This save stays in memory and is never written, which shows that the shop also reads
        // TheGame.instance.
        TheGame.instance = new TheGame { akce = 100, lastUsedGunItemID = "Pistol" };
        TheGame.instance.addToPurchasedGuns("Rifle");
        shop = Shop();
        // The free pistol counts as owned and is the one in use.
        Assert.Equal("Equipped", shop.gunPriceText.text);
        Assert.False(shop.previousGunButton.interactable);

        shop.NextGunButtonClicked();
        // With 100 akce the Revolver purchase does nothing: akce, owned guns and the equipped gun
        // are unchanged.
        shop.PurchaseButtonClicked();
        Assert.Equal(100, TheGame.instance.akce);
        Assert.False(TheGame.instance.IsGunPurchased("Revolver"));
        Assert.Equal("Pistol", TheGame.instance.lastUsedGunItemID);

        shop.NextGunButtonClicked();
        Assert.Equal("Owned", shop.gunPriceText.text);
        Assert.True(shop.equipButton.gameObject.activeSelf);
        Assert.False(shop.purchaseButton.gameObject.activeSelf);
        // Equipping an owned gun saves its id, sets it as the loader's current gun, and hides the
        // equip button because the gun is now in use.
        shop.EquipButtonClicked();
        Assert.Equal("Rifle", Saved().lastUsedGunItemID);
        Assert.Equal("Rifle", loader.currentGunItem.id);
        Assert.False(shop.equipButton.gameObject.activeSelf);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void GunShop_OnASaveWithNoGunId_ShowsTheFreeGunAsOwned()
    {
        Loader();
        // With no gun id in the save, the free pistol counts as owned but not equipped, so the
        // shop offers to equip it.
        new TheGame { lastUsedGunItemID = null }.SaveTheGame(false);
        shop = Shop();
        Assert.Equal("Owned", shop.gunPriceText.text);
        Assert.True(shop.equipButton.gameObject.activeSelf);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void GunShop_StatBarsAreSharesOfTheStrongestGun()
    {
        SceneLoader loader = Loader();
        // The Revolver's sound range is set to 60 so that its noise bar, like its range and damage
        // bars, comes to half of the Rifle's. The Rifle fills all three bars.
        loader.gunItems[1].soundRange = 60;
        TheGame.instance = new TheGame { lastUsedGunItemID = "Revolver" };
        shop = Shop();
        Assert.Equal(0.5f, Bar(shop.rangeBar), 3);
        Assert.Equal(0.5f, Bar(shop.damageBar), 3);
        Assert.Equal(0.5f, Bar(shop.noiseBar), 3);
        Assert.Equal("Clip size: 6", shop.clipSizeText.text);
        shop.NextGunButtonClicked();
        Assert.Equal(1f, Bar(shop.rangeBar), 3);
        Assert.Equal(1f, Bar(shop.damageBar), 3);
        Assert.Equal(1f, Bar(shop.noiseBar), 3);
        Assert.Equal("Clip size: 10", shop.clipSizeText.text);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void Training_LearnTakesExperienceAndRaisesTheLevel()
    {
        Loader();
        // A skill at level 1 with base cost 10 costs 10 << 1 = 20 for the next level, so 50
        // experience leaves 30.
        new TheGame { experience = 50, concentrationSkillLevel = 1 }.SaveTheGame(false);
        training = Training();
        Assert.Equal("Concentration", training.skillNameText.text);
        Assert.Equal("Next level requires: 20 experience", training.skillRequiresText.text);
        Assert.True(training.learnButton.interactable);

        training.LearnButtonClicked();
        Assert.Equal("30", training.experText.text);
        Assert.Equal("Level: 2", training.skillStatusText.text);
        // Level 3 would cost 40, more than the 30 left, so the learn button turns off. Fast reload
        // at level 0 costs only 10, so it is enabled. As the last skill, it also disables the next
        // button.
        Assert.False(training.learnButton.interactable);
        TheGame saved = Saved();
        Assert.Equal(30, saved.experience);
        Assert.Equal(2, saved.concentrationSkillLevel);

        training.NextSkillButtonClicked();
        Assert.Equal("Fast reload", training.skillNameText.text);
        Assert.True(training.learnButton.interactable);
        Assert.False(training.nextSkillButton.interactable);
        Assert.True(training.previousSkillButton.interactable);

        // Leaving training goes to CiftlikScene.
        training.ExitButtonClicked();
        Frames(1);
        Assert.Equal("Scenes/CiftlikScene", SceneManager.GetActiveScene().path);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void Training_CostDoublesPerLevel_NoExperienceDisables_MaxLevelHides()
    {
        Loader();
        TheGame.instance = new TheGame { experience = 5 };
        training = Training();
        // With 5 experience the level-0 cost of 10 is not met, so the button is disabled and a
        // click changes nothing.
        Assert.Equal("Requires: 10 experience", training.skillRequiresText.text);
        Assert.False(training.learnButton.interactable);
        training.LearnButtonClicked();
        Assert.Equal(5, TheGame.instance.experience);
        Assert.Equal(0, TheGame.instance.concentrationSkillLevel);

        for (int level = 1; level < 6; level++)
        {
            TheGame.instance.concentrationSkillLevel = level;
            training.UpdateTheScreen();
            // The cost is 10 shifted left by the level, so levels 1 to 5 cost 20, 40, 80, 160 and
            // 320. At level 6 the button is hidden, the status reads "Learned" and the requirement
            // line is cleared.
            Assert.Equal("Next level requires: " + (10 << level) + " experience", training.skillRequiresText.text);
            Assert.True(training.learnButton.gameObject.activeSelf);
        }
        TheGame.instance.concentrationSkillLevel = 6;
        training.UpdateTheScreen();
        Assert.False(training.learnButton.gameObject.activeSelf);
        Assert.Equal("Learned", training.skillStatusText.text);
        Assert.Equal("", training.skillRequiresText.text);
        Assert.Empty(EngineDriver.Errors);
    }
}
