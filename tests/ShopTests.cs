/*
 * Covers the spending screens: the profile page that turns experience and held balls into stats,
 * the hoglet shop reached through NPC 10's story, and the acorn shop backed by UnityPurchasing.
 * Each test reads acorn, exps and good counts after every purchase, so the prices follow from the
 * differences.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class ShopTests
{
    /// <summary>
    /// The shop opens inside the battle panel after NPC 10's Yes answer.
    /// </summary>
    const string S = "Canvas/PanelBattle/MP_SHOP";

    [Fact]
    public void ProfileTurnsExperienceIntoExpsAndHeldBallsIntoStats()
    {
        // Seeds the prefs before starting, with EXPER 250, DX 59 and BALLDX 4.
        Game.StartPlaying(dir => Game.SetPrefs(dir, "EXPER=" + "250".Encrypt() + "\nDX=" + "59".Encrypt() + "\nBALLDX=4\n"));
        Game.Do("click Canvas/PanelPlay OnClickProfile", "wait 1");
        const string P = "Canvas/PanelMenu/scrollview/content/page0";
        // Opening the profile turns experience 250 into 2 shown exps, leaving 50, and pauses play
        // by setting active_ratio to 0.
        Assert.Equal("2", Game.Get<Text>(P + "/expText").text);
        Assert.Equal(50, UserData.experience.GetInt());
        Assert.Equal(0f, (float)Game.Field(PanelPlay.Instance, "active_ratio"));

        // A quarter-second press on HP leaves ball_hp at 2 and hides hpPlus.
        Game.Do("click " + P + " OnPressed 1", "wait 0.25");
        Assert.Equal(2, UserData.ball_hp);
        Assert.Null(Game.Find(P + "/hpPlus"));
        Game.Do("click " + P + " OnRelease 1", "wait 1");
        Assert.Equal(2, UserData.ball_hp);

        // With 5 exps, one press and release uses both HP balls (2 to 0) and raises hp_max to 13.
        UserData.exps = "5".Encrypt();
        Game.Do("click " + P + " OnPressed 1", "click " + P + " OnRelease 1", "wait 1");
        Assert.Equal(0, UserData.ball_hp);
        Assert.Equal(13, UserData.hp_max.GetInt());
        // Replaces the current hp with 13 so only the maximum shown is checked.
        Assert.Equal("13 / 13", Game.Get<Text>(P + "/hpText").text.Replace(UserData.hp + " /", "13 /"));

        Game.Do("click " + P + " OnPressed 3", "wait 1");
        // DX goes from 59 to 60 and dxPlus is hidden. A second press leaves it at 60.
        Assert.Equal(60, UserData.dx.GetInt());
        Assert.Null(Game.Find(P + "/dxPlus"));
        Game.Do("click " + P + " OnRelease 3", "click " + P + " OnPressed 3", "click " + P + " OnRelease 3", "wait 1");
        Assert.Equal(60, UserData.dx.GetInt());

        Game.Do("click Canvas/PanelMenu OnClickExit", "wait 1");
        Assert.Null(Game.Find("Canvas/PanelMenu"));
        Assert.Equal(1f, (float)Game.Field(PanelPlay.Instance, "active_ratio"));
    }

    [Fact]
    public void HogletShopSellsExpsTimedGoodsAndSkins()
    {
        Game.StartPlaying();
        // Starts with 40 acorns. The price on tab 2 reads 5.
        UserData.dotory = "40".Encrypt();
        Global.Instance.CallBattle(1, 10);
        Game.Do("wait 2.5", "click Canvas/PanelBattle/talk OnClickYes", "wait 1");
        Game.Do("click " + S + " OnShopClick 2");
        Assert.Equal("5", Game.Get<Text>(S + "/shop2/price0").text);
        Game.Do("click " + S + " OnShopClick 0");

        Game.Do("click " + S + " OnEXPClick 0", "wait 0.5", "click Canvas/PanelPopup OnClickYes", "wait 1");
        // The exps purchase costs 8 acorns (40 to 32), leaves exps at 9 and closes the shop.
        Assert.Equal(32, UserData.dotory.GetInt());
        Assert.Equal(9, UserData.exps.GetInt());
        Assert.Null(Game.Find(S));

        Global.Instance.CallBattle(1, 10);
        Game.Do("wait 2.5", "click Canvas/PanelBattle/talk OnClickYes", "wait 1", "click " + S + " OnCarClick 0", "wait 1");
        Global.Instance.CallBattle(1, 10);
        Game.Do("wait 2.5", "click Canvas/PanelBattle/talk OnClickYes", "wait 1", "click " + S + " OnCarClick 0", "wait 1");
        // Two buys of good 0 each cost 5 acorns (32 to 22) and add up its time to 7200.
        Assert.Equal(7200f, UserData.userGoodDic[3].nTime, 0);
        Assert.Equal(22, UserData.dotory.GetInt());

        Global.Instance.CallBattle(1, 10);
        Game.Do("wait 2.5", "click Canvas/PanelBattle/talk OnClickYes", "wait 1", "click " + S + " OnShopClick 1");
        Assert.Null(Game.Find(S + "/shop1/skin0"));
        Game.Do("click " + S + " OnSkinClick 0");
        // The skin costs 20 acorns (22 to 2) and adds good 5.
        Assert.True(UserData.userGoodDic.ContainsKey(5));
        Assert.Equal(2, UserData.dotory.GetInt());
        Game.Do("wait 1");

        Global.Instance.CallBattle(1, 10);
        Game.Do("wait 2.5", "click Canvas/PanelBattle/talk OnClickYes", "wait 1", "click " + S + " OnShopClick 1");
        // On the next visit skin0 is present and skin1 is absent.
        Assert.NotNull(Game.Find(S + "/shop1/skin0"));
        Assert.Null(Game.Find(S + "/shop1/skin1"));
        Game.Do("click " + S + " OnCarClick 2");
        // With only 2 acorns, good 2 shows toast string 2 and good 8 is not added.
        Assert.Equal(UserData.GetString(2), Game.Get<Text>("Canvas/Toast/text").text);
        Assert.False(UserData.userGoodDic.ContainsKey(8));
    }

    [Fact]
    public void AcornShopOffersPacksAndTheStoreRefusesPayment()
    {
        Game.StartPlaying();
        Game.Do("click Canvas/PanelPlay OnClickDotoryShop");
        Assert.Equal("+ 10", Game.Get<Text>("Canvas/PanelShop/pack0").text);
        // Pack 0 is refused by the store, so the acorns stay at 0 and a failure toast appears.
        Game.Do("click Canvas/PanelShop OnClickBuy 0");
        Assert.Equal(0, UserData.dotory.GetInt());
        Assert.Equal(UserData.GetString(E_STRING.STR_PURCHASE_FAILED), Game.Get<Text>("Canvas/Toast/text").text);

        // Makes the store report payment for one click only. The finally block restores the flag
        // even if the click throws, so later tests see refusals again.
        UnityPurchasing.testAnswersPaid = true;
        try { Game.Do("click Canvas/PanelShop OnClickBuy 1"); }
        finally { UnityPurchasing.testAnswersPaid = false; }
        Assert.Equal(50, UserData.dotory.GetInt());
        Game.Do("click Canvas/PanelShop OnClickClose");
        Assert.Null(Game.Find("Canvas/PanelShop"));
        // After closing the shop, the play panel shows the new total of 50.
        Assert.Equal("50", Game.Get<Text>("Canvas/PanelPlay/topRight/amountDotory").text);
    }
}
