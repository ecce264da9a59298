/*
 * Battle tests that each begin play on a fresh save written by StartFight, then open a fight,
 * either directly through Global.CallBattle or, for a boss, by placing a boss dot beside the
 * hoglet and pressing play. Fight state is read by reflection from PanelBattle's BattleUser and
 * BattleEnemy fields, which the tests also overwrite (hp, at, status timers) to force a quick win,
 * a loss or a long fight. Watch advances game time in 0.1 s steps while the fight lasts and keeps
 * the largest value seen, so a test can ask whether something happened at least once.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BattleTests
{
    static PanelBattle Battle { get { return Game.Get<PanelBattle>("Canvas/PanelBattle"); } }
    static SOBattleData User { get { return (SOBattleData)Game.Field(Battle, "BattleUser"); } }
    static SOBattleData Enemy { get { return (SOBattleData)Game.Field(Battle, "BattleEnemy"); } }

    static int Enemy_(string name) { return UserData.EnemyDic.Values.First(e => e.sname == name).idx; }

    /// <summary>
    /// Copied into STAGE by StartFight; a test that raises it puts it back to 0 right after
    /// StartFight so later tests begin at stage 0.
    /// </summary>
    static int savedStage;

    /// <summary>
    /// Plays with a strong hero wearing the given medals (by name) and starts a fight; a boss
    /// (type 2) through its dot.
    /// </summary>
    static void StartFight(string enemy, int type = 0, int dx = 40, params string[] medals)
    {
        // HP_MAX, AT and DX are written through Encrypt, while HP and STAGE are written as plain
        // text; dx becomes the hero's DX, 40 unless the caller passes another.
        Game.StartPlaying(dir => Game.SetPrefs(dir, "HP_MAX=" + "100".Encrypt() + "\nHP=100\nAT=" + "6".Encrypt() + "\nDX=" + dx.ToString().Encrypt() + "\nSTAGE=" + savedStage + "\n"));
        // All three slots are emptied before the requested medals are equipped in turn.
        UserData.medalSlot = new int[] { 0, 0, 0 };
        for (int i = 0; i < medals.Length; i++)
        {
            SOMedal medal = UserData.MedalDic.Values.First(m => m.sname == medals[i]);
            // Medals with actpass 0 get their value set to 100 before being saved; all others keep
            // their own value.
            if (medal.actpass == 0) medal.value = 100;
            UserData.SaveUserMedal(medal.idx);
            // Equips the entry with the largest key in userMedalDic, taken as the medal saved on
            // the line before.
            UserData.SetMedalSlot(UserData.userMedalDic.Keys.Max(), true);
        }
        // A fixed seed right before the fight, so its random rolls repeat from run to run.
        Game.Do("seed 11");
        if (type == 2)
        {
            Game.PutDot(EMapType.Boss);
            Game.Do("click Canvas/PanelPlay OnClickPlay", "wait 0.1");
            // Checks that the dot opened a fight with the wanted boss before any more time passes.
            Assert.Equal(Enemy_(enemy), (int)Game.Field(Battle, "enemyIndex"));
        }
        else
        {
            Global.Instance.CallBattle(type, Enemy_(enemy));
        }
        // 2.5 s of game time pass before the caller reads Battle, User or Enemy.
        Game.Wait(2.5f);
    }

    static float Watch(float seconds, Func<float> value)
    {
        float max = 0;
        // Stops early once PanelBattle is gone or BattleEnemy is null, and checks again after each
        // wait so value() never reads a finished fight; it gives 0 if the fight was over from the
        // start. Watch(20, ...) runs at most 200 steps of 0.1 s.
        for (float t = 0; t < seconds && Game.Find("Canvas/PanelBattle") != null && Enemy != null; t += 0.1f)
        {
            Game.Wait(0.1f);
            if (Game.Find("Canvas/PanelBattle") != null && Enemy != null) max = Math.Max(max, value());
        }
        return max;
    }

    [Fact]
    public void GaugesFillBothAttackAndAWinCountsTheKillAndGivesExp()
    {
        StartFight("ENEMY_mudang", 0, 4);
        // The battle UI exists as either battleUI0 or battleUI1, and whichever is present is used.
        BattleUI ui = Game.Find("Canvas/PanelBattle/battleUI0") != null ? Game.Get<BattleUI>("Canvas/PanelBattle/battleUI0") : Game.Get<BattleUI>("Canvas/PanelBattle/battleUI1");
        Game.Wait(1);
        Assert.InRange(((Image)Game.Field(ui, "GageDX")).fillAmount, 0.01f, 1f);
        // Passes if the enemy lost hp at some point, or if the fight had already ended in a kill.
        Assert.True(Watch(30, () => Enemy.hpMax - Enemy.hp) > 0 || UserData.numKills == 1);
        // Another 30 s let the fight finish, so the kill, the exp and the return to PanelPlay can
        // be checked.
        Game.Wait(30);
        Assert.Null(Game.Find("Canvas/PanelBattle"));
        Assert.Equal(1, UserData.numKills);
        Assert.Equal(UserData.EnemyDic[Enemy_("ENEMY_mudang")].exp, UserData.experience.GetInt());
        Assert.NotNull(Game.Find("Canvas/PanelPlay"));
    }

    [Fact]
    public void ALossLeavesTheHogletDownAndPlayStopped()
    {
        StartFight("ENEMY_crownofthorns");
        // One hp left, so the enemy wins; Watch only passes time here until the panel closes.
        User.hp = 1;
        Watch(20, () => 0);
        Game.Wait(0.2f);
        Assert.Null(Game.Find("Canvas/PanelBattle"));
        Assert.Equal(0, UserData.hp);
        Assert.Equal(EANIMATION.EANI_DOWNSEE, Global.Instance.charBehavier);
        Assert.Equal(0f, Global.Instance.MainCharVelocity);
        Assert.Equal(0, UserData.numKills);
    }

    [Fact]
    public void HeldDefenceHalvesTheDamage()
    {
        StartFight("ENEMY_crownofthorns", 0, 4);
        // Enemy hp is made very large so the fight is still running when the defending hero takes
        // the first hit.
        Enemy.hp = Enemy.hpMax = 10000;
        Game.Do("click Canvas/PanelBattle OnPressedDefence");
        float hp = User.hp;
        // Waits up to 30 s, in 0.1 s steps, for the first damage to land.
        for (int i = 0; i < 300 && User.hp == hp; i++) Game.Wait(0.1f);
        // Accepts between 80% and 100% of the enemy's at, halved; for an at of 10 that is 4 to 5,
        // with 0.01 of slack on each side.
        Assert.InRange(hp - User.hp, Enemy.at * 0.8f / 2f - 0.01f, Enemy.at / 2f + 0.01f);
        Game.Do("click Canvas/PanelBattle OnReleaseDefence");
        Assert.False(User.bDefense);
    }

    [Fact]
    public void AKillIsCountedOnceAfterAnAttackChainOrForAQuickHero()
    {
        // First part: a boss fight reached through the story talk, with the boss left at 1 hp; the
        // win must raise stage to 1 and give the cactus's exp once.
        StartFight("ENEMY_cactus", 2, 20);
        Game.Do("click Canvas/PanelBattle/talk OnClick");
        Enemy.hp = 1;
        Watch(20, () => 0);
        Game.Wait(2);
        Assert.Equal(1, UserData.stage);
        Assert.Equal(UserData.EnemyDic[Enemy_("ENEMY_cactus")].exp, UserData.experience.GetInt());

        // Second part: with the triple-attack medal and at 6 against 9 enemy hp, the enemy has
        // more hp than one plain hit takes; exp must still equal one mudang's exp, not a multiple.
        StartFight("ENEMY_mudang", 0, 4, "medal_pas_tripleat");
        User.at = 6;
        Enemy.hp = 9;
        Watch(20, () => 0);
        Game.Wait(2);
        Assert.Equal(UserData.EnemyDic[Enemy_("ENEMY_mudang")].exp, UserData.experience.GetInt());
    }

    [Fact]
    public void PassiveMedalsPoisonSlowAndStunTheEnemyAgainOnceTheLastRanOut()
    {
        StartFight("ENEMY_crownofthorns", 0, 40, "medal_pas_poison", "medal_pas_slow", "medal_pas_stun");
        Assert.Equal(new[] { 1, 1, 1 }, new[] { User.m_poison, User.m_slow, User.m_stun });
        Enemy.hp = Enemy.hpMax = 10000;
        User.hp = User.hpMax = 10000;
        int poison = 0, slow = 0, stun = 0;
        // last holds the previous sample, and a timer that rose since then counts as one new
        // application, so a count above 1 means the effect was applied again.
        float[] last = new float[3];
        Watch(120, () =>
        {
            if (Enemy.ftime_poison > last[0]) poison++;
            if (Enemy.ftime_slow > last[1]) slow++;
            if (Enemy.ftime_stun > last[2]) stun++;
            last = new[] { Enemy.ftime_poison, Enemy.ftime_slow, Enemy.ftime_stun };
            return 0;
        });
        Assert.True(poison > 1 && slow > 1 && stun > 1);
    }

    [Fact]
    public void PassiveMedalsAttackAgainPenetrateBlockShieldAndDrain()
    {
        StartFight("ENEMY_crownofthorns", 0, 40, "medal_pas_tripleat", "medal_pas_penet1", "medal_pas_nodamage");
        Enemy.hp = Enemy.hpMax = 10000;
        User.hp = User.hpMax = 10000;
        // Each Watch keeps the largest flag value seen, so a value above 0 means the effect
        // appeared at least once within 60 s.
        Assert.True(Watch(60, () => User.attack_again) > 0);
        Assert.True(Watch(60, () => User.m_effect_penet) > 0);
        Assert.True(Watch(60, () => User.m_effect_nodemage) > 0);

        StartFight("ENEMY_crownofthorns", 0, 40, "medal_pas_drain", "medal_pas_defence", "medal_pas_resistpoison");
        Enemy.hp = Enemy.hpMax = 10000;
        // Only hpMax is raised, so hp stays below it and drain has room to heal.
        User.hpMax = 10000;
        // A 40 s poison; the last Watch passes as soon as ftime_poison reaches 0 or less.
        User.ftime_poison = 40;
        float hp = User.hp;
        Assert.True(Watch(30, () => User.hp - hp) > 0);
        Assert.True(Watch(60, () => User.ftime_poison <= 0 ? 1 : 0) > 0);
    }

    [Fact]
    public void ActiveMedalsCostFoodCoolDownHealStunAndHaste()
    {
        StartFight("ENEMY_crownofthorns", 0, 40, "medal_act_hp", "medal_act_stun", "medal_act_haste");
        Enemy.hp = Enemy.hpMax = 10000;
        User.hp = 50;
        // Slot 0 holds the heal medal: one use takes fp to 95, heals from 50 to at least 59 and
        // starts a 10 s cooldown, and a second click during the cooldown leaves fp at 95.
        Game.Do("click Canvas/PanelBattle OnClickActive 0");
        Assert.Equal(95, UserData.fp);
        Assert.True(User.hp >= 59);
        Assert.Equal(10f, User.medalCooltm[0]);
        Game.Do("click Canvas/PanelBattle OnClickActive 0");
        Assert.Equal(95, UserData.fp);
        Game.Wait(5);
        BattleUI ui = Game.Find("Canvas/PanelBattle/battleUI0") != null ? Game.Get<BattleUI>("Canvas/PanelBattle/battleUI0") : Game.Get<BattleUI>("Canvas/PanelBattle/battleUI1");
        // 5 of the 10 cooldown seconds have passed, so the slot's fill is near one half; the FP
        // gauge shows 95 as 0.95.
        Assert.InRange(ui.equipSlots[0].fillAmount, 0.4f, 0.6f);
        Assert.Equal(0.95f, ((Image)Game.Field(ui, "GageFP")).fillAmount, 3);

        Game.Do("click Canvas/PanelBattle OnClickActive 1", "click Canvas/PanelBattle OnClickActive 2");
        Assert.Equal(3f, Enemy.ftime_stun);
        Assert.Equal(100f, User.ftime_haste);
        // Stun and haste together take fp from 95 to 70, which is 25 between them.
        Assert.Equal(70, UserData.fp);

        UserData.fp = 0;
        // With fp at 0 and the cooldown cleared, the only thing left to refuse the medal is the
        // food check, so the toast must show the food message.
        User.medalCooltm[0] = 0;
        Game.Do("click Canvas/PanelBattle OnClickActive 0");
        Assert.Equal("Need Food point", Game.Get<Text>("Canvas/Toast/text").text);
    }

    [Fact]
    public void ActiveMedalsHealByPercentAndRefresh()
    {
        StartFight("ENEMY_crownofthorns", 0, 40, "medal_act_hppercent", "medal_act_refresh");
        User.hp = 10;
        Game.Do("click Canvas/PanelBattle OnClickActive 0");
        Assert.True(User.hp >= 55);
        User.ftime_poison = 10; User.ftime_slow = 10; User.ftime_stun = 10;
        Game.Do("click Canvas/PanelBattle OnClickActive 1");
        Assert.Equal(0f, User.ftime_poison + User.ftime_slow + User.ftime_stun);
    }

    [Fact]
    public void BossStoryThenFightAWinOpensTheNextStageWithItsGift()
    {
        // Starting from saved stage 2, the sea urchin boss win must give stage 3, save it, grant
        // good 1 and report 3 to the stage board.
        savedStage = 2;
        StartFight("ENEMY_seaurchin", 2, 4);
        savedStage = 0;
        Assert.NotNull(Game.Find("Canvas/PanelBattle/talk"));
        Game.Do("click Canvas/PanelBattle/talk OnClick");
        Enemy.hp = 1;
        Game.Wait(20);
        Assert.Equal(3, UserData.stage);
        Assert.Equal(3, PlayerPrefs.GetInt("STAGE"));
        Assert.True(UserData.userGoodDic.ContainsKey(1));
        Assert.Equal(0, UserData.medalSlot[1]);
        Assert.Equal(0, UserData.nCatchEvent);
        Assert.NotNull(Game.Find("Canvas/PanelPlay"));
        Assert.Equal(3, Social.boards[GPGSIds.leaderboard_stage]);
    }

    [Fact]
    public void AfterStageEightTheEndingPlaysAndANewRoundStartsHarder()
    {
        // Starting from saved stage 7, a boss win wraps stage to 0 and counts one ending.
        savedStage = 7;
        StartFight("ENEMY_crownofthorns", 2, 4);
        savedStage = 0;
        Assert.Equal(SoundName.BGM_StoryBOSS, Sound.Instance.GetBGM());
        Game.Do("click Canvas/PanelBattle/talk OnClick");
        Enemy.hp = 1;
        Watch(20, () => 0);
        Game.Wait(2);
        Assert.Equal(0, UserData.stage);
        Assert.Equal(1, UserData.nEnding);
        Assert.NotNull(Game.Find("Canvas/PanelEnding"));
        // After 4.5 s the ending shows string 36 as its third line, and 6 s later the panel has
        // closed and the catch-event limit comes from index 8 of the boss table.
        Game.Wait(4.5f);
        Assert.Equal(UserData.GetString(36), Game.Get<Text>("Canvas/PanelEnding/text3").text);
        Game.Wait(6);
        Assert.Null(Game.Find("Canvas/PanelEnding"));
        Assert.Equal(PanelPlay.Instance.g_nMaxCatchEventForBOSS[8], UserData.nCatchEventMax);
    }
}
