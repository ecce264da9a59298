/*
 * Drives the game through the Game harness, issuing click and wait commands by scene path, then
 * asserts on scene objects, saved user data and Social.boards, the dictionary of posted
 * leaderboard values. The tests cover the title screen's drawing, the intro story playing once,
 * and which scores reach the leaderboards.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TitleTests
{
    [Fact]
    public void TitleDrawsTheStageMapCloudsStonesAndHoglet()
    {
        Game.Start();
        int hour = UserData.GetHour();
        // Night means after 18:00 or before 06:00. For whole hours this is the same set as the
        // Moon check below, so at hour 19 both the night sprites and the Moon are expected, and at
        // hour 18 neither is.
        bool night = hour > 18 || hour < 6;

        Assert.NotNull(Game.Find("Canvas/PanelIntro"));
        Assert.Equal(night ? "night_map_bg" : "map_bg", Game.Get<Image>("Canvas/PanelBg/bgGo/map_bg").sprite.name);
        Assert.Matches(night ? "^night_map_[12]$" : "^map_[12]$", Game.Get<Image>("Canvas/PanelBg/bgGo/map1").sprite.name);
        Assert.InRange(Game.Find("Canvas/PanelBg/bgGo/objs").transform.childCount, 6, 14);
        Assert.True(Game.Find("Canvas/PanelBg/bgGo/ground").transform.childCount > 0);
        Assert.Equal(hour >= 19 || hour <= 5, Game.Find("Canvas/PanelBg/bgGo/Moon") != null);
        Assert.NotNull(Game.Get<Image>("Canvas/PanelBg/bgGo/mainChar").sprite);
        Assert.Equal(SoundName.BGM_main, Sound.Instance.GetBGM());
    }

    [Fact]
    public void FirstTapPlaysTheIntroStoryOnceLaterTapsGoToPlay()
    {
        Game.Start();
        // The first tap opens the story on the STR_INTRO string, and each later tap shows the next
        // string in sequence.
        Game.Do("click Canvas/PanelIntro OnClick", "wait 1");
        Assert.Equal(UserData.GetString(E_STRING.STR_INTRO), Game.Get<Text>("Canvas/PanelStory/storyText").text);
        Game.Do("click Canvas/PanelStory OnClick");
        Assert.Equal(UserData.GetString(E_STRING.STR_INTRO + 1), Game.Get<Text>("Canvas/PanelStory/storyText").text);
        Game.Do("click Canvas/PanelStory OnClick", "click Canvas/PanelStory OnClick", "wait 2");
        Assert.Null(Game.Find("Canvas/PanelStory"));
        Assert.NotNull(Game.Find("Canvas/PanelPlay"));

        // After returning to the title through the popup, a second tap must go straight to play,
        // so the story shows only once.
        Game.Do("click Canvas/PanelPlay OnClickMain", "wait 1", "click Canvas/PanelPopup OnClickYes", "wait 2");
        Assert.NotNull(Game.Find("Canvas/PanelIntro"));
        Game.Do("click Canvas/PanelIntro OnClick", "wait 2");
        Assert.Null(Game.Find("Canvas/PanelStory"));
        Assert.NotNull(Game.Find("Canvas/PanelPlay"));
    }

    [Fact]
    public void LeaderboardsGetKillsStageAndPuzzleAndEveryTenthEvent()
    {
        // The saved event count starts at 8, so the two events below reach 10, and only then is
        // the events board posted.
        Game.StartPlaying(dir => Game.SetPrefs(dir, "EVENTS=8\n"));
        Global.Instance.MainChar = new Vector2(720, 0);
        Game.ClearDots();
        Game.Do("click Canvas/PanelPlay OnClickPlay");
        for (int i = 0; i < 2; i++)
        {
            Assert.False(Social.boards.ContainsKey(GPGSIds.leaderboard_events));
            Game.PutDot(EMapType.Mission);
            Game.Do("seed 1", "wait 4.2");
        }
        Assert.Equal(10, Social.boards[GPGSIds.leaderboard_events]);

        Game.PutDot(EMapType.Boss);
        Game.Do("wait 2.6", "click Canvas/PanelBattle/talk OnClick");
        ((SOBattleData)Game.Field(Game.Get<PanelBattle>("Canvas/PanelBattle"), "BattleEnemy")).hp = 1;
        Game.Wait(20);
        Assert.Equal(1, Social.boards[GPGSIds.leaderboard_kill]);
        Assert.Equal(1, Social.boards[GPGSIds.leaderboard_stage]);

        UserData.exps = "8".Encrypt();
        Global.Instance.CallBattle(1, 8);
        Game.Do("wait 2.5", "click Canvas/PanelBattle/talk OnClickNo", "wait 1");
        int[] pair = PuzzleTests.Pair();
        PuzzleTests.Tap(pair[0], pair[1]);
        Game.Wait(40);
        // The best score saved after the puzzle must be positive and must equal the puzzle board's
        // value.
        int score = UserData.GetBestScore();
        Assert.True(score > 0);
        Assert.Equal(score, Social.boards[GPGSIds.leaderboard_puzzle]);
        Game.Do("click Canvas/PanelPuzzle/result OnClick", "wait 1", "click Canvas/PanelBattle/talk OnClick", "wait 3");
        Game.Do("click Canvas/PanelPlay OnClickMain", "wait 1", "click Canvas/PanelPopup OnClickYes", "wait 2");

        var shown = new System.IO.StringWriter();
        System.IO.TextWriter console = System.Console.Out;
        // Console output is captured during the leaderboard click and restored in finally even if
        // the click throws. Each board must be printed as "key: value", and exactly four boards
        // must exist.
        System.Console.SetOut(shown);
        try { Game.Do("click Canvas/PanelIntro OnClickLeaderboard"); }
        finally { System.Console.SetOut(console); }
        foreach (var board in Social.boards) Assert.Contains(board.Key + ": " + board.Value, shown.ToString());
        Assert.Equal(4, Social.boards.Count);
    }
}
