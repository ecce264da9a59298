/*
 * Tests the language setting from the intro screen. There must be one cell per SystemLanguage
 * value before Unknown, and a pick must be saved and survive a restart on the same save folder.
 * Every one of those languages must also have the full set of string ids.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LanguageTests
{
    [Fact]
    public void PickingALanguageSavesItAndReloadsTheStrings()
    {
        Game.Start();
        Game.Do("click Canvas/PanelIntro OnClickSetting");
        Transform cells = Game.Find("Canvas/PanelIntro/settingBG/content").transform;
        // Cells are indexed by the enum value, so Unknown's value equals the number of cells.
        Assert.Equal((int)SystemLanguage.Unknown, cells.childCount);
        Assert.Equal("French", cells.GetChild((int)SystemLanguage.French).GetComponent<LanguageCell>().languageText.text);
        Game.Do("click Canvas/PanelIntro/settingBG/content/" + (int)SystemLanguage.French + " OnPointerClick", "wait 0.1");
        Assert.Equal(Color.white.r, cells.GetChild((int)SystemLanguage.French).GetComponent<Image>().color.r);
        Game.Do("click Canvas/PanelIntro OnClickSettingOut");
        Assert.Equal("L'acheter ?", UserData.GetString(1));

        // keepSave restarts on the same folder, so the language must come back from the saved
        // prefs.
        Game.Start(keepSave: true);
        Assert.Equal("fr", UserData.myLanguage);
        Assert.Equal("L'acheter ?", UserData.GetString(1));
    }

    [Fact]
    public void EveryLanguageOfTheSettingsHasEveryText()
    {
        Game.Start();
        int[] ids = UserData.StringDic.Keys.OrderBy(k => k).ToArray();
        for (int i = 0; i < (int)SystemLanguage.Unknown; i++)
        {
            UserData.myLanguage = UserData.GetLanguageKeyword((SystemLanguage)i);
            UserData.LoadString();
            // Each language must load exactly the same ids as the one the game started with.
            Assert.Equal(ids, UserData.StringDic.Keys.OrderBy(k => k).ToArray());
        }
    }
}
