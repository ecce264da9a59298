/*
 * Plays through NPC stories in the battle panel. Each NPC is reached with CallBattle(1, idx) and
 * answered with OnClick, OnClickYes or OnClickNo. Meet gives a known inventory first, so acorn,
 * exps, item and medal counts can be checked against prices and rewards. Talk reads whichever
 * bubble is showing. Closed checks that the story has ended back on the play panel.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StoryTests
{
    const string B = "Canvas/PanelBattle/";

    /// <summary>
    /// Plays with acorns, exps, an item, a food and a medal, meets NPC idx and waits for its first step.
    /// </summary>
    static void Meet(int npc, int dotory = 40)
    {
        // Starting exps are 20, plus one item, one food and one medal, so a test can compare
        // counts against these. A default of 40 acorns covers every price.
        Game.StartPlaying();
        UserData.dotory = dotory.ToString().Encrypt();
        UserData.exps = "20".Encrypt();
        UserData.userItemList.Add(1);
        UserData.userFoodList.Add(7);
        UserData.SaveUserMedal(4);
        Game.Do("seed 2");
        Global.Instance.CallBattle(1, npc);
        Game.Wait(2.5f);
    }

    static string Talk()
    {
        // Reads bubble0's text when it exists, otherwise bubble1's.
        return Game.Find(B + "talk/bubble0") != null ? Game.Get<Text>(B + "talk/bubble0/text").text : Game.Get<Text>(B + "talk/bubble1/text").text;
    }

    static void Closed()
    {
        Game.Wait(3);
        Assert.Null(Game.Find("Canvas/PanelBattle"));
        Assert.NotNull(Game.Find("Canvas/PanelPlay"));
    }

    [Fact]
    public void NpcDotStartsItsStoryAndTheHealerHeals()
    {
        Game.StartPlaying();
        UserData.hp = 3; UserData.fp = 10;
        Game.PutDot(EMapType.NPC);
        // Walking into an NPC dot opens the talk and switches to the NPC music.
        Game.Do("seed 1", "click Canvas/PanelPlay OnClickPlay", "wait 2.5");
        Assert.NotNull(Game.Find(B + "talk"));
        Assert.Equal(SoundName.BGM_NPC, Sound.Instance.GetBGM());

        // NPC 6 heals as soon as it is called, before any wait: hp reaches its maximum and fp
        // reaches 100.
        Global.Instance.CallBattle(1, 6);
        Assert.Equal(UserData.GetHPMax(), UserData.hp);
        Assert.Equal(100, UserData.fp);
        Game.Wait(2.5f);
        Assert.Equal(UserData.GetString(112), Talk());
        Game.Do("click " + B + "talk OnClick");
        Closed();
    }

    [Fact]
    public void YesNoChoiceAndRandomBranch()
    {
        Meet(7);
        Assert.NotNull(Game.Find(B + "talk/select"));
        Game.Do("click " + B + "talk OnClick");
        Assert.NotNull(Game.Find(B + "talk/select"));
        Game.Do("click " + B + "talk OnClickNo");
        Assert.Equal(UserData.GetString(103), Talk());
        Game.Do("click " + B + "talk OnClick");
        Closed();

        bool gift = false, none = false;
        for (int seed = 0; seed < 8; seed++)
        {
            Meet(4);
            Game.Do("seed " + seed, "click " + B + "talk OnClick");
            if (Game.Find(B + "MP_ANI_EXP") != null)
            {
                gift = true;
                Assert.InRange(UserData.exps.GetInt(), 25, 45);
                Game.Wait(12);
            }
            else
            {
                none = true;
                Assert.Equal(UserData.GetString(107), Talk());
                Game.Do("click " + B + "talk OnClick");
            }
            Closed();
        }
        Assert.True(gift && none);
    }

    [Fact]
    public void RouletteTakesABetSpinsStopsAndGivesExp()
    {
        Meet(7);
        // Bet 1 costs 5 acorns (40 to 35) and hides the bet buttons.
        Game.Do("click " + B + "talk OnClickYes", "wait 1.5", "click " + B + "MP_RULLET OnClickBuy 1");
        Assert.Equal(35, UserData.dotory.GetInt());
        Assert.Null(Game.Find(B + "MP_RULLET/bet0"));
        Game.Do("wait 1", "click " + B + "MP_RULLET OnClick", "wait 3");
        int won = UserData.exps.GetInt() - 20;
        // The win is a multiple of 9 exps.
        Assert.Equal(0, won % 9);
        Game.Wait(10);
        Closed();

        // Opened again with no bet: it spins until a click, and the bets close with the reward.
        Global.Instance.CallBattle(1, 7);
        // Opened again without a bet, the roulette keeps spinning. After the click the test polls
        // for up to 3 seconds for ImageExp, and the bets must then be hidden.
        Game.Do("wait 2.5", "click " + B + "talk OnClickYes", "wait 4");
        Assert.NotNull(Game.Find(B + "MP_RULLET/bet0"));
        Game.Do("click " + B + "MP_RULLET OnClick");
        for (int i = 0; i < 30 && Game.Find(B + "MP_RULLET/ImageExp") == null; i++) Game.Wait(0.1f);
        Assert.NotNull(Game.Find(B + "MP_RULLET/ImageExp"));
        Assert.Null(Game.Find(B + "MP_RULLET/bet0"));
    }

    [Fact]
    public void JewelsRefillForThreeAcornsAndSevenGiveAnExpGift()
    {
        Meet(1);
        Game.Do("click " + B + "talk OnClick");
        Assert.NotNull(Game.Find(B + "MP_SHOW_JEWELRY/full"));
        // Refilling costs 3 acorns (40 to 37) and sets jewels to 7. Handing them over clears them
        // and adds 1 exp (20 to 21).
        Game.Do("click " + B + "MP_SHOW_JEWELRY OnClickFull");
        Assert.Equal(7, UserData.jewelry);
        Assert.Equal(37, UserData.dotory.GetInt());
        Assert.NotNull(Game.Find(B + "MP_SHOW_JEWELRY/jewelry6"));
        Game.Do("click " + B + "MP_SHOW_JEWELRY OnClick");
        Assert.Equal(0, UserData.jewelry);
        Game.Do("click " + B + "talk OnClick", "wait 4");
        Assert.Equal(21, UserData.exps.GetInt());
        Closed();

        Meet(1, 2);
        Game.Do("click " + B + "talk OnClick", "click " + B + "MP_SHOW_JEWELRY OnClickFull");
        Assert.Equal(UserData.GetString(2), Game.Get<Text>("Canvas/Toast/text").text);
        Game.Do("click " + B + "MP_SHOW_JEWELRY OnClick");
        Assert.Equal(UserData.GetString(103), Talk());
    }

    [Fact]
    public void GoodsShopThenAnItemForExpsThenTheFight()
    {
        Meet(10);
        Game.Do("click " + B + "talk OnClickYes", "wait 1", "click " + B + "MP_SHOP OnCarClick 0", "wait 1");
        // Good 0 costs 5 acorns and gives 3600 seconds.
        Assert.Equal(3600f, UserData.userGoodDic[3].nTime);
        Assert.Equal(35, UserData.dotory.GetInt());
        // The single item is traded for 1 or 2 exps, and after that the fight UI appears.
        Game.Do("click " + B + "talk OnClick", "click " + B + "MP_IVT_ITEM/content/0 OnClick");
        Assert.Empty(UserData.userItemList);
        Assert.NotNull(Game.Find(B + "MP_ANI_EXP"));
        Game.Wait(3);
        Assert.InRange(UserData.exps.GetInt(), 21, 22);
        Game.Wait(3);
        Game.Do("click " + B + "talk OnClick", "wait 1");
        Assert.True(Game.Find(B + "battleUI0") != null || Game.Find(B + "battleUI1") != null);
    }

    [Fact]
    public void MedalShopSellsAMedalOfTheChosenStar()
    {
        Meet(2);
        Game.Do("click " + B + "talk OnClickYes", "click " + B + "MP_MEDAL_SHOP OnClickBuy 2");
        // The medal shop charges EConstDotory.MedalOpen and adds a 2-star medal next to the one
        // from Meet.
        Assert.Equal(40 - (int)EConstDotory.MedalOpen, UserData.dotory.GetInt());
        Assert.Equal(2, UserData.userMedalDic.Count);
        Assert.Equal(2, UserData.MedalDic[UserData.userMedalDic.Values.Last()].nstar);
        Assert.Equal(UserData.GetString(102), Talk());

        Meet(2, 3);
        Game.Do("click " + B + "talk OnClickYes", "click " + B + "MP_MEDAL_SHOP OnClickBuy 2");
        Assert.Equal(UserData.GetString(2), Game.Get<Text>("Canvas/Toast/text").text);
        Game.Do("click " + B + "MP_MEDAL_SHOP OnClickClose");
        Assert.Equal(UserData.GetString(114), Talk());
        Game.Do("click " + B + "talk OnClick", "click " + B + "MP_IVT_MEDAL_PASS/content/0 OnClick");
        Assert.Empty(UserData.userMedalDic);
    }

    [Fact]
    public void AnItemOrAMedalIsHandedOverForAMedal()
    {
        Meet(3);
        // Yes trades the item for a medal.
        Game.Do("click " + B + "talk OnClickYes", "click " + B + "MP_IVT_ITEM/content/0 OnClick");
        Assert.Empty(UserData.userItemList);
        Assert.Equal(2, UserData.userMedalDic.Count);
        Game.Wait(2);
        Assert.Equal(UserData.GetString(102), Talk());

        Meet(3);
        int key = UserData.userMedalDic.Keys.Single();
        UserData.SetMedalSlot(key, true);
        // No trades the equipped medal. Slot 0 reads 0 again, the value it had before the medal
        // was equipped.
        Game.Do("click " + B + "talk OnClickNo", "click " + B + "MP_IVT_MEDAL/content/0 OnClick", "wait 2");
        Assert.Empty(UserData.userMedalDic);
        Assert.Equal(0, UserData.medalSlot[0]);
        Closed();

        Meet(3);
        UserData.userItemList.Clear();
        Game.Do("click " + B + "talk OnClickYes");
        Assert.Equal(UserData.GetString(E_STRING.STR_EMPTY_LIST), Game.Get<Text>("Canvas/Toast/text").text);
        Assert.Equal(UserData.GetString(103), Talk());
    }

    [Fact]
    public void AnItemBrokenUpForARandomOneOfItsStarIsCheckedForSameness()
    {
        bool same = false, other = false;
        for (int seed = 0; seed < 8; seed++)
        {
            Meet(9);
            Game.Do("seed " + seed, "click " + B + "talk OnClick", "click " + B + "MP_IVT_ITEM_RAN_ITEM/content/0 OnClick");
            int got = UserData.userItemList.Single();
            Assert.Equal(0, UserData.ItemDic[got].nstar);
            Assert.Equal(UserData.GetString(got == 1 ? 109 : 110), Talk());
            same |= got == 1; other |= got != 1;
            Game.Do("click " + B + "talk OnClick");
            Closed();
        }
        Assert.True(same && other);
    }

    [Fact]
    public void FoodStarAndThirtyPercentChecksGiveAnItem()
    {
        Meet(5);
        Game.Do("click " + B + "talk OnClick", "seed 0", "click " + B + "MP_IVT_FOOD/content/0 OnClick");
        Assert.Empty(UserData.userFoodList);
        Assert.Equal(2, UserData.userItemList.Count);
        Assert.True(UserData.ItemDic[UserData.userItemList[1]].nstar >= 1);
        Game.Wait(2);
        Assert.Equal(UserData.GetString(106), Talk());

        Meet(5);
        UserData.userFoodList[0] = 1;
        Game.Do("click " + B + "talk OnClick", "seed 14", "click " + B + "MP_IVT_FOOD/content/0 OnClick");
        Assert.Single(UserData.userItemList);
        Assert.Equal(UserData.GetString(107), Talk());
    }

    [Fact]
    public void PuzzleCostsAnAcornOrEightExps()
    {
        // With no acorns, Yes refuses the puzzle with toast string 2.
        Meet(8, 0);
        Game.Do("click " + B + "talk OnClickYes");
        Assert.Null(Game.Find("Canvas/PanelPuzzle"));
        Assert.Equal(UserData.GetString(2), Game.Get<Text>("Canvas/Toast/text").text);
        Assert.Equal(UserData.GetString(103), Talk());

        Meet(8);
        Game.Do("click " + B + "talk OnClickNo");
        Assert.NotNull(Game.Find("Canvas/PanelPuzzle"));
        Assert.Equal(12, UserData.exps.GetInt());
        Game.Do("wait 32", "click Canvas/PanelPuzzle/result OnClick", "wait 1");
        Assert.Null(Game.Find("Canvas/PanelPuzzle"));
        Assert.Equal(13, UserData.exps.GetInt());
        Assert.Equal(UserData.GetString(102), Talk());
    }
}
