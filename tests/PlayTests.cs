/*
 * Drives the play panel with scripted clicks, random seeds and waits, then checks on-screen text
 * and UserData state. The steps are passed to Game.Do as "seed n", "click path Method [arg]" and
 * "wait seconds". The tests cover walking and speed, dot spawning, mission rewards, recovery,
 * popups, timed goods and backgrounds, plus what a restart keeps. Each test starts from
 * Game.StartPlaying, or from Game.Start when the play panel is not needed, so state from one test
 * is not assumed by the next.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayTests
{
    /// <summary>
    /// Reads PanelPlay.Instance on every access, so it always refers to the panel of the scene
    /// started by the current test.
    /// </summary>
    static PanelPlay Play { get { return PanelPlay.Instance; } }

    [Fact]
    public void HeldDirectionGoesThreeTimesTheTopSpeedAndReleaseTwice()
    {
        Game.StartPlaying();
        // Seed 3 fixes the random draws, so the 20/20 speed after two seconds of play is a
        // repeatable baseline.
        Game.Do("seed 3", "click Canvas/PanelPlay OnClickPlay", "wait 2");
        Assert.Equal("20/20", Game.Get<Text>("Canvas/PanelPlay/control/speed").text);
        // Direction 2 is the one that makes MainCharDir Up. Holding it moves the display from
        // 20/20 to 30/30.
        Game.Do("click Canvas/PanelPlay OnClickDirection 2", "wait 2");
        Assert.Equal(EDir.Up, Global.Instance.MainCharDir);
        Assert.Equal("30/30", Game.Get<Text>("Canvas/PanelPlay/control/speed").text);
        Game.Do("click Canvas/PanelPlay OnReleaseDirection", "wait 2");
        Assert.Equal("20/20", Game.Get<Text>("Canvas/PanelPlay/control/speed").text);

        // With fp at zero, the same held direction shows only 10/10 instead of 30/30.
        UserData.fp = 0;
        Game.Do("click Canvas/PanelPlay OnClickDirection 0", "wait 2");
        Assert.Equal("10/10", Game.Get<Text>("Canvas/PanelPlay/control/speed").text);
        Game.Do("click Canvas/PanelPlay OnClickPlay");
        // A second OnClickPlay stops play, and the speed text object is gone rather than just
        // emptied.
        Assert.Null(Game.Find("Canvas/PanelPlay/control/speed"));
    }

    [Fact]
    public void WalkStaysWithinTheMapAndCostsFoodWhileStandingHeals()
    {
        Game.StartPlaying();
        Game.ClearDots();
        // Starts 20 units short of where the hoglet stops: after 5.1 seconds heading in direction
        // 0 it sits at exactly x = 720.
        Global.Instance.MainChar = new Vector2(700, 0);
        Game.Do("seed 5", "click Canvas/PanelPlay OnClickDirection 0", "wait 5.1");
        Assert.Equal(720, Global.Instance.MainChar.x);
        // Walking for those 5.1 seconds leaves fp at 99.
        Assert.Equal(99, UserData.fp);
        // The precision argument 1 compares to one decimal place, so 32.04 passes but 32.1 does
        // not.
        Assert.Equal(32f, Play.dot_hoglet.transform.localPosition.x, 1);

        // Stops walking. Standing for two seconds then takes hp from 5 to 7.
        Game.Do("click Canvas/PanelPlay OnClickPlay");
        UserData.hp = 5;
        Game.Wait(2);
        Assert.Equal(7, UserData.hp);
    }

    [Fact]
    public void DotsSpawnUpToTwelveWithNpcsUnderTheCapAndABossAtTheThreshold()
    {
        Game.StartPlaying();
        Game.Do("seed 7");
        // Seed 7 gives exactly three dots at the start of play.
        Assert.Equal(3, Play.dotList.Count);
        // CreateDotObject is non-public, so it is fetched by reflection and called directly
        // instead of waiting for spawns.
        var create = typeof(PanelPlay).GetMethod("CreateDotObject", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        for (int i = 0; i < 20; i++) create.Invoke(Play, null);
        // Twenty calls on top of the three starting dots still leave twelve, so twelve is the cap.
        Assert.Equal(12, Play.dotList.Count);
        Assert.InRange(Play.dotList.Count(d => d.mapType == EMapType.NPC), 1, 3);
        Assert.DoesNotContain(Play.dotList, d => d.mapType == EMapType.Boss);

        Game.ClearDots();
        // Once nCatchEvent reaches nCatchEventMax, two spawn calls on an empty map give exactly
        // one boss.
        UserData.nCatchEvent = UserData.nCatchEventMax;
        create.Invoke(Play, null);
        create.Invoke(Play, null);
        Assert.Equal(1, Play.dotList.Count(d => d.mapType == EMapType.Boss));
    }

    [Fact]
    public void MissionDotCountsTheEventAndGivesItsReward()
    {
        Game.StartPlaying();
        Global.Instance.MainChar = new Vector2(720, 0);
        Game.ClearDots();
        Game.Do("click Canvas/PanelPlay OnClickPlay");
        // Collects each kind of outcome seen. The loop runs at most 19 dots and ends early once
        // all five kinds are met and the jewel cap has been hit.
        var met = new System.Collections.Generic.HashSet<string>();
        bool capped = false;
        for (int i = 0; i < 19 && (met.Count < 5 || !capped); i++)
        {
            // After a jewel has been won once, jewelry is pushed to 7, so the next jewel reward
            // tests the cap.
            if (met.Contains("jewelry01")) UserData.jewelry = 7;
            // Snapshot of inventory sizes before the dot, so the gain from this one event can be
            // measured.
            int foods = UserData.userFoodList.Count, items = UserData.userItemList.Count, medals = UserData.userMedalDic.Count, jewels = UserData.jewelry;
            Game.PutDot(EMapType.Mission);
            Game.Do("seed " + (i + 5), "wait 0.2");
            // Each mission dot raises nCatchEvent by one and stores the same count under the
            // CATCHEVENT pref.
            Assert.Equal(i + 1, UserData.nCatchEvent);
            Assert.Equal(i + 1, PlayerPrefs.GetInt("CATCHEVENT"));
            // Total count of new foods, items and medals from this event.
            int gained = UserData.userFoodList.Count - foods + UserData.userItemList.Count - items + UserData.userMedalDic.Count - medals;
            // Enemy branch: a battle gives no reward. The enemy's hp is set to 1 after 2.5 seconds
            // so the fight ends and the panel closes within 15 seconds.
            if (Game.Find("Canvas/PanelBattle") != null)
            {
                met.Add("enemy");
                Assert.Equal(0, gained);
                Game.Wait(2.5f);
                ((SOBattleData)Game.Field(Game.Get<PanelBattle>("Canvas/PanelBattle"), "BattleEnemy")).hp = 1;
                Game.Wait(15);
                Assert.Null(Game.Find("Canvas/PanelBattle"));
                continue;
            }
            // The sprite name shown by PanelAni must match the reward actually granted.
            string shown = Game.Get<PanelAni>("Canvas/PanelAni").evtImage.sprite.name;
            // Works out which reward arrived from whichever collection grew. For medals it takes
            // the highest key. If nothing grew, the reward must be the jewel.
            string reward = UserData.userFoodList.Count > foods ? UserData.FoodDic[UserData.userFoodList.Last()].image
                : UserData.userItemList.Count > items ? UserData.ItemDic[UserData.userItemList.Last()].image
                : UserData.userMedalDic.Count > medals ? UserData.MedalDic[UserData.userMedalDic[UserData.userMedalDic.Keys.Max()]].image
                : "jewelry01";
            Assert.Equal(reward, shown);
            Assert.Equal(reward == "jewelry01" ? 0 : 1, gained);
            // A jewel adds one up to a ceiling of 7: 3 becomes 4, while 7 stays 7 and sets capped.
            Assert.Equal(reward == "jewelry01" ? System.Math.Min(jewels + 1, 7) : jewels, UserData.jewelry);
            capped |= reward == "jewelry01" && jewels == 7;
            // Keeps the part before the first underscore, so "food_…" counts as "food", while
            // "jewelry01" has no underscore and is kept whole.
            met.Add(reward.Split('_')[0]);
            Game.Wait(4);
            Assert.Null(Game.Find("Canvas/PanelAni"));
        }
        Assert.Equal(new[] { "enemy", "food", "item", "jewelry01", "medal" }, met.OrderBy(m => m));
        Assert.True(capped);
    }

    [Fact]
    public void RecoveryFillsHpAndFpWithAnAcornElseToasts()
    {
        Game.StartPlaying();
        UserData.hp = 3; UserData.fp = 10;
        // With no acorns, recovery only shows the STR_FILL_UP_DOTORY toast and hp stays at 3.
        Game.Do("click Canvas/PanelPlay OnClickRecovery");
        Assert.Equal(UserData.GetString(E_STRING.STR_FILL_UP_DOTORY), Game.Get<Text>("Canvas/Toast/text").text);
        Assert.Equal(3, UserData.hp);

        // One encrypted acorn is enough for recovery to raise hp to GetHPMax and fp to 100.
        UserData.dotory = "1".Encrypt();
        Game.Do("click Canvas/PanelPlay OnClickRecovery");
        Assert.Equal(UserData.GetHPMax(), UserData.hp);
        Assert.Equal(100, UserData.fp);
    }

    [Fact]
    public void MainButtonAsksNoResumesPlay()
    {
        Game.StartPlaying();
        // Opening the main popup during play drops the private active_ratio to 0. Answering No
        // restores it to 1.
        Game.Do("click Canvas/PanelPlay OnClickPlay", "click Canvas/PanelPlay OnClickMain", "wait 0.5");
        Assert.Equal(UserData.GetString(E_STRING.STR_POPUP_MAIN), Game.Get<Text>("Canvas/PanelPopup/bg/message").text);
        Assert.Equal(0f, (float)Game.Field(Play, "active_ratio"));
        Game.Do("click Canvas/PanelPopup OnClickNo", "wait 0.5");
        Assert.Null(Game.Find("Canvas/PanelPopup"));
        Assert.NotNull(Game.Find("Canvas/PanelPlay"));
        Assert.Equal(1f, (float)Game.Field(Play, "active_ratio"));

        // A second question asked from the first one's answer gets its own answer.
        GameObject answer = null;
        Global.Instance.CallPopup("a", go => Global.Instance.CallPopup("b", go2 => answer = go2));
        // The first Yes answers "a", whose callback opens "b". The second Yes answers "b" and
        // stores that popup in answer.
        Game.Do("click Canvas/PanelPopup OnClickYes", "wait 0.5", "click Canvas/PanelPopup OnClickYes", "wait 0.5");
        Assert.NotNull(answer);
    }

    [Fact]
    public void TimedGoodCountsDownAndBringsBackThePreviousHoglet()
    {
        Game.StartPlaying();
        // Builds a timed good with index 3 that lasts 1.5 seconds.
        SOGood cap = ScriptableObject.CreateInstance<SOGood>();
        cap.idx = 3; cap.nTime = 1.5f;
        UserData.userGoodDic.Add(3, cap);
        // Wearing it sets charIndex to 3 and the top speed to 25. Once the two seconds outlast
        // nTime, the hoglet goes back to index 0 at speed 10 and onoff drops to 0.
        UserData.SetGood(3);
        Assert.Equal(3, UserData.charIndex.GetInt());
        Assert.Equal(25f, Global.Instance.MainCharVelocityMax);
        Game.Wait(2);
        Assert.Equal(0, UserData.charIndex.GetInt());
        Assert.Equal(10f, Global.Instance.MainCharVelocityMax);
        Assert.Equal(0, cap.onoff);
    }

    [Fact]
    public void AiGoodSteersTheHogletToTheNearestDot()
    {
        Game.StartPlaying();
        SOGood ai = ScriptableObject.CreateInstance<SOGood>();
        // The AI good has index 8 and lasts 60 seconds. A tenth of a second after SetGood,
        // UserData.AI reads 123.
        ai.idx = 8; ai.nTime = 60f;
        UserData.userGoodDic.Add(8, ai);
        UserData.SetGood(8);
        Game.Wait(0.1f);
        Assert.Equal(123, UserData.AI);
        Game.ClearDots();
        Game.PutDot(EMapType.NPC);
        MapObject dot = Play.dotList[0];
        // The only dot sits 200 units straight above the hoglet at the origin. It becomes the NPC
        // target, is reached and removed within 30 seconds, with the last heading Up.
        dot.SetPosition(0, 200);
        Global.Instance.MainChar = new Vector2(0, 0);
        Game.Do("seed 1", "click Canvas/PanelPlay OnClickPlay");
        Assert.True(Play.bTarget);
        Assert.Equal(EMapType.NPC, Play.TargetType);
        Game.Wait(30);
        Assert.DoesNotContain(dot, Play.dotList);
        Assert.Equal(EDir.Up, Global.Instance.MainCharDir);
    }

    [Fact]
    public void CloudsDriftAndWrapRainHidesTheSunAndTheMapScrolls()
    {
        Game.StartPlaying();
        // The first child under objs is a drifting cloud, so its x must change over one second.
        Cloud cloud = Game.Find("Canvas/PanelBg/bgGo/objs").transform.GetChild(0).GetComponent<Cloud>();
        float x = cloud.transform.localPosition.x;
        Game.Wait(1);
        Assert.NotEqual(x, cloud.transform.localPosition.x);
        // Puts the cloud at 2001 on its own side of travel (dir is used as a sign). After 0.1
        // seconds its magnitude must be between 1990 and 2001, so it does not keep drifting
        // outward past that edge.
        cloud.transform.localPosition = new Vector3(2001 * (int)Game.Field(cloud, "dir"), 0, 0);
        Game.Wait(0.1f);
        Assert.InRange(System.Math.Abs(cloud.transform.localPosition.x), 1990, 2001);

        cloud.bRainning = true;
        // Sets the private prevMin to -1 before a short wait. The asserts after it expect Rain
        // shown and Suns hidden.
        typeof(PanelBg).GetField("prevMin", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(PanelBg.Instance, -1);
        Game.Wait(0.1f);
        Assert.NotNull(Game.Find("Canvas/PanelBg/bgGo/Rain"));
        Assert.Null(Game.Find("Canvas/PanelBg/bgGo/Suns"));

        // map1's sprite must change within a second. Walking in direction 0 then lowers its x.
        Image map = Game.Get<Image>("Canvas/PanelBg/bgGo/map1");
        string frame = map.sprite.name;
        Game.Wait(1);
        Assert.NotEqual(frame, map.sprite.name);
        float mapX = map.transform.localPosition.x;
        // Clears the dots so no encounter stops the walk while the map is measured.
        Game.ClearDots();
        Game.Do("click Canvas/PanelPlay OnClickDirection 0", "wait 1");
        Assert.True(map.transform.localPosition.x < mapX);
    }

    [Fact]
    public void StatsInventoryGoodsSlotsStageAndLanguageSurviveARestart()
    {
        // Writes stage, attack, inventory, a slotted medal, a worn good and the language through
        // the UserData save calls. It then restarts with keepSave and checks every value came
        // back.
        Game.Start();
        UserData.stage = 4; UserData.SaveStage();
        UserData.at = "9".Encrypt(); UserData.SaveAT();
        UserData.userFoodList.Add(3); UserData.SaveUserFood();
        UserData.userItemList.Add(5); UserData.SaveUserItem();
        UserData.SaveUserMedal(2);
        int key = UserData.userMedalDic.Keys.Max();
        UserData.SetMedalSlot(key, true);
        // Good 5 is given an nTime of 0, yet after the restart it is still worn: charIndex is 5
        // and onoff is 1.
        UserData.GoodDic[5].nTime = 0;
        UserData.userGoodDic.Add(5, UserData.GoodDic[5]); UserData.SaveUserGood(UserData.GoodDic[5]);
        UserData.SetGood(5);
        UserData.SaveLanguage("kr");

        Game.Start(keepSave: true);
        Assert.Equal(4, UserData.stage);
        Assert.Equal(9, UserData.at.GetInt());
        Assert.Equal(new[] { 3 }, UserData.userFoodList);
        Assert.Equal(new[] { 5 }, UserData.userItemList);
        Assert.Equal(2, UserData.userMedalDic[key]);
        Assert.Equal(key, UserData.medalSlot[0]);
        Assert.Equal(5, UserData.charIndex.GetInt());
        Assert.Equal(1, UserData.userGoodDic[5].onoff);
        Assert.Equal("kr", UserData.myLanguage);
        // Index 1 must come from the "kr" string table once the saved language is reloaded.
        Assert.Equal("구매할까요?", UserData.GetString(1));
    }
}
