/*
 * Checks UserData rules directly after Game.Start, without the play panel: the triple-attack
 * medal, medal slots, a spent timed good, and the star level of food draws.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RulesTests
{
    [Fact]
    public void TripleAttackMedalTriplesTheAttackOnItsRoll()
    {
        Game.Start();
        SOMedal triple = UserData.GetMedalByName("medal_pas_tripleat");
        Assert.Equal(EMedalAttr.MEDAL_ATTRIPLE, triple.medal_attr);
        // Value 50 makes the triple roll both hit and miss over 60 calls, so exactly the base 5
        // and the tripled 15 appear.
        triple.value = 50;
        UserData.SaveUserMedal(triple.idx);
        UserData.SetMedalSlot(UserData.userMedalDic.Keys.Max(), true);
        int[] seen = Enumerable.Range(0, 60).Select(i => UserData.GetAPMax()).Distinct().OrderBy(v => v).ToArray();
        Assert.Equal(new[] { 5, 15 }, seen);
    }

    [Fact]
    public void MedalSlotsFillTheFirstOpenOneAndLockedSlotsStayShut()
    {
        Game.Start();
        // A new save has slot 0 open and the other two marked -1.
        Assert.Equal(new[] { 0, -1, -1 }, UserData.medalSlot);
        UserData.SaveUserMedal(1);
        UserData.SaveUserMedal(2);
        int[] keys = UserData.userMedalDic.Keys.ToArray();
        Assert.Equal(0, UserData.SetMedalSlot(keys[0], true));
        // With slot 0 taken, a second medal has nowhere to go and gets -1.
        Assert.Equal(-1, UserData.SetMedalSlot(keys[1], true));
        int room;
        Assert.True(UserData.checkMedalEquiped(keys[0], out room));
        Assert.False(UserData.checkMedalEquiped(keys[1], out room));
        Assert.Equal(0, room);
        // Medal 1 adds its value to the AP maximum and leaves the HP maximum at 12.
        Assert.Equal(12 + 0, UserData.GetHPMax());
        Assert.Equal(5 + UserData.MedalDic[1].value, UserData.GetAPMax());
        // Unequipping returns the freed slot 0 the first time, and -1 when the medal is no longer
        // in a slot.
        Assert.Equal(0, UserData.SetMedalSlot(keys[0], false));
        Assert.Equal(-1, UserData.SetMedalSlot(keys[0], false));
    }

    [Fact]
    public void ATimedGoodWithNoTimeLeftCannotBeWornAgain()
    {
        Game.Start();
        SOGood cap = ScriptableObject.CreateInstance<SOGood>();
        // A good with index 4 and no time left leaves charIndex at 0. A later SetGood(7) also
        // leaves it at 0.
        cap.idx = 4; cap.nTime = 0f;
        UserData.userGoodDic.Add(4, cap);
        UserData.SetGood(4);
        Assert.Equal(0, UserData.charIndex.GetInt());
        UserData.SetGood(7);
        Assert.Equal(0, UserData.charIndex.GetInt());
    }

    [Fact]
    public void FoodDrawsWidenToHigherStarsOnlyEveryTenthDraw()
    {
        Game.Start();
        // The first ten draws are all 0-star food. After seed 2 the eleventh is 1-star.
        for (int i = 0; i < 10; i++) Assert.Equal(0, UserData.FoodDic[UserData.GetRandomFood()].nstar);
        Game.Do("seed 2");
        Assert.Equal(1, UserData.FoodDic[UserData.GetRandomFood()].nstar);
    }
}
