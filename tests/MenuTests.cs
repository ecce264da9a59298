/*
 * Menu tests that cover the bag (page1) with its food, medals and goods, the minimap (page2), the
 * hoglet shop (page3) and swiping between pages. Each test starts play on a fresh save; OpenBag
 * first gives the player food 5 and medals 1, 17 and 2, so the bag's cells have a known order.
 * Cells are reached by path under the scroll view's content. PanelPlay's private active_ratio
 * shows whether play runs (1) or is paused (0).
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    const string C = "Canvas/PanelMenu/scrollview/content/";

    static void OpenBag()
    {
        Game.StartPlaying();
        UserData.userFoodList.Add(5);
        UserData.SaveUserMedal(1);
        UserData.SaveUserMedal(17);
        UserData.SaveUserMedal(2);
        Game.Do("click Canvas/PanelPlay OnClickBag", "wait 1");
    }

    static Transform Cells { get { return Game.Find(C + "page1/content").transform; } }

    [Fact]
    public void BagEatsAFoodForItsFpAndExp()
    {
        OpenBag();
        UserData.fp = 50;
        // Cell 3 holds the food; with fp at 50, eating it must add exactly that food's fp and exp
        // and leave 4 cells.
        Game.Do("click " + C + "page1/content/3 OnClick", "wait 1");
        Assert.Empty(UserData.userFoodList);
        Assert.Equal(50 + UserData.FoodDic[5].fp, UserData.fp);
        Assert.Equal(UserData.FoodDic[5].exp, UserData.experience.GetInt());
        Assert.Equal(EANIMATION.EANI_EAT, Global.Instance.charBehavier);
        Assert.Equal(4, Cells.childCount);
        // After 8 s the eating animation panel must be gone.
        Game.Wait(8);
        Assert.Null(Game.Find("Canvas/PanelAni"));
    }

    [Fact]
    public void BagEquipsAndUnequipsMedalsInOpenSlotsAndTheBattleShowsThem()
    {
        OpenBag();
        int[] keys = UserData.userMedalDic.Keys.ToArray();
        Game.Do("click " + C + "page1/content/0 OnClick");
        Assert.Equal(keys[0], UserData.medalSlot[0]);
        Assert.NotNull(Game.Find(C + "page1/content/0/equip"));
        // With slot 0 taken, the second medal gets the no-room toast instead of a slot.
        Game.Do("click " + C + "page1/content/1 OnClick");
        Assert.Equal(UserData.GetString(E_STRING.STR_NO_ROOM), Game.Get<Text>("Canvas/Toast/text").text);
        Game.Do("click " + C + "page1/content/0 OnClick");
        Assert.Equal(0, UserData.medalSlot[0]);
        Assert.Null(Game.Find(C + "page1/content/0/equip"));
        // After unequipping, the medal in cell 1 takes slot 0; the fight started by CallBattle(0,
        // 1) then shows that slot as a Filled image.
        Game.Do("click " + C + "page1/content/1 OnClick", "click Canvas/PanelMenu OnClickExit", "wait 1");

        Global.Instance.CallBattle(0, 1);
        Game.Wait(2.5f);
        string ui = Game.Find("Canvas/PanelBattle/battleUI0") != null ? "battleUI0" : "battleUI1";
        Assert.Equal(Image.Type.Filled, Game.Get<Image>("Canvas/PanelBattle/" + ui + "/bottom/slot0").type);
        Assert.Equal(keys[1], UserData.medalSlot[0]);
    }

    [Fact]
    public void BagWearsAnOwnedGoodAndShowsSpecsOnPress()
    {
        OpenBag();
        UserData.userGoodDic.Add(1, UserData.GoodDic[1]);
        UserData.SaveUserGood(UserData.GoodDic[1]);
        // Good 1 is added both in memory and to the save, and the bag is reopened so its cells
        // include it at index 5.
        Game.Do("click Canvas/PanelMenu OnClickExit", "wait 1", "click Canvas/PanelPlay OnClickBag", "wait 1");
        Game.Do("click " + C + "page1/content/5 OnClick");
        Assert.Equal(1, UserData.charIndex.GetInt());
        // Wearing good 1 sets charIndex to 1 and a top speed of 12; cell 4 holds index 0, and
        // clicking it switches back.
        Assert.Equal(12f, Global.Instance.MainCharVelocityMax);
        Assert.NotNull(Game.Find(C + "page1/content/5/equip"));
        Assert.Null(Game.Find(C + "page1/content/4/equip"));
        Game.Do("click " + C + "page1/content/4 OnClick");
        Assert.Equal(0, UserData.charIndex.GetInt());

        // Pressing a cell opens the spec panel for it and releasing closes it; cell 3's food spec
        // shows its fp and exp.
        Game.Do("down " + C + "page1/content/1 0 0");
        Assert.Equal("medal_act_hp", Game.Get<Text>(C + "page1/spec/name").text);
        Game.Do("up " + C + "page1/content/1 0 0");
        Assert.Null(Game.Find(C + "page1/spec"));
        Game.Do("down " + C + "page1/content/3 0 0");
        Assert.Equal("FP 30 EXP 25", Game.Get<Text>(C + "page1/spec/value").text);
    }

    [Fact]
    public void MinimapMirrorsTheDotsAndATapSendsTheHogletToTheNearestDot()
    {
        Game.StartPlaying();
        // The hoglet sits at the origin and the first dot at x 200, so the tap aims at that dot.
        Global.Instance.MainChar = Vector2.zero;
        PanelPlay.Instance.dotList[0].SetPosition(200, 0);
        Game.Do("seed 3", "click Canvas/PanelPlay OnClickMiniMap", "wait 1");
        // Page2 holds one mirror per dot plus one more child, and opening the minimap keeps play
        // running.
        Assert.Equal(PanelPlay.Instance.dotList.Count + 1, Game.Find(C + "page2").transform.childCount);
        Assert.Equal(1f, (float)Game.Field(PanelPlay.Instance, "active_ratio"));

        MapObject dot = PanelPlay.Instance.dotList[0];
        MapObject mirror = Game.Find(C + "page2").transform.GetChild(1).GetComponent<MapObject>();
        Assert.Equal(1, mirror.m_size);
        Assert.Equal(dot.px, mirror.px);
        // The dot's map position, shifted 40 in x, is scaled by 100/720 from page2's position; a
        // dot at x 200 lands 240 × 100/720 ≈ 33.3 to the right.
        Vector3 at = Game.Find(C + "page2").transform.position + new Vector3(dot.px + 40, dot.py, 0) * (100f / 720f);
        Game.Do("tap " + C + "page2 " + at.x + " " + at.y);
        Assert.Equal(new Vector2(dot.px, dot.py), PanelPlay.Instance.Target);
        Assert.Equal(dot.mapType, PanelPlay.Instance.TargetType);
        // 20 s for the hoglet to reach the dot, which then leaves dotList.
        Game.Wait(20);
        Assert.DoesNotContain(dot, PanelPlay.Instance.dotList);
    }

    [Fact]
    public void HogletShopOnThePageLeavesTheMenuAfterItsReturn()
    {
        Game.StartPlaying();
        // On the fresh save, car 0 shows string 2 as a toast; with 10 dotory, car 1 is bought,
        // good 4 gets 3600 s, and the menu closes back to running play.
        Game.Do("click Canvas/PanelPlay OnClickHogletShop", "wait 1", "click " + C + "page3/MP_SHOP OnCarClick 0");
        Assert.Equal(UserData.GetString(2), Game.Get<Text>("Canvas/Toast/text").text);
        UserData.dotory = "10".Encrypt();
        Game.Do("click " + C + "page3/MP_SHOP OnCarClick 1", "wait 1");
        Assert.Equal(3600f, UserData.userGoodDic[4].nTime);
        Assert.Null(Game.Find("Canvas/PanelMenu"));
        Assert.Equal(1f, (float)Game.Field(PanelPlay.Instance, "active_ratio"));
    }

    [Fact]
    public void SwipesMoveBetweenPagesPageTwoPlaysOthersPause()
    {
        Game.StartPlaying();
        Game.Do("click Canvas/PanelPlay OnClickProfile", "wait 1");
        Scrollbar bar = Game.Get<Scrollbar>("Canvas/PanelMenu/scrollview/scrollbar");
        Assert.Equal(0f, bar.value);
        // A drag from x 600 to 300 moves one page: the bar goes from 0 to 1/3 and play pauses. A
        // drag of only 100 pixels, from 600 to 500, still moves a page, to 2/3, where play runs; a
        // drag from 100 to 600 goes back to 1/3.
        Game.Do("mouse 600 300", "click Canvas/PanelMenu OnDragBegin", "mouse 300 300", "click Canvas/PanelMenu OnDrag", "click Canvas/PanelMenu OnDragEnd", "wait 1");
        Assert.Equal(1f / 3f, bar.value, 3);
        Assert.Equal(0f, (float)Game.Field(PanelPlay.Instance, "active_ratio"));
        Game.Do("mouse 600 300", "click Canvas/PanelMenu OnDragBegin", "mouse 500 300", "click Canvas/PanelMenu OnDrag", "click Canvas/PanelMenu OnDragEnd", "wait 1");
        Assert.Equal(2f / 3f, bar.value, 3);
        Assert.Equal(1f, (float)Game.Field(PanelPlay.Instance, "active_ratio"));
        Game.Do("mouse 100 300", "click Canvas/PanelMenu OnDragBegin", "mouse 600 300", "click Canvas/PanelMenu OnDrag", "click Canvas/PanelMenu OnDragEnd", "wait 1");
        Assert.Equal(1f / 3f, bar.value, 3);
        // Leaving the menu from any page closes it and lets play run again.
        Game.Do("click Canvas/PanelMenu OnClickExit", "wait 1");
        Assert.Null(Game.Find("Canvas/PanelMenu"));
        Assert.Equal(1f, (float)Game.Field(PanelPlay.Instance, "active_ratio"));
    }
}
