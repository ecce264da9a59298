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
        Game.Do("click Canvas/PanelIntro OnClick", "wait 1");
        Assert.Equal(UserData.GetString(E_STRING.STR_INTRO), Game.Get<Text>("Canvas/PanelStory/storyText").text);
        Game.Do("click Canvas/PanelStory OnClick");
        Assert.Equal(UserData.GetString(E_STRING.STR_INTRO + 1), Game.Get<Text>("Canvas/PanelStory/storyText").text);
        Game.Do("click Canvas/PanelStory OnClick", "click Canvas/PanelStory OnClick", "wait 2");
        Assert.Null(Game.Find("Canvas/PanelStory"));
        Assert.NotNull(Game.Find("Canvas/PanelPlay"));

        Game.Do("click Canvas/PanelPlay OnClickMain", "wait 1", "click Canvas/PanelPopup OnClickYes", "wait 2");
        Assert.NotNull(Game.Find("Canvas/PanelIntro"));
        Game.Do("click Canvas/PanelIntro OnClick", "wait 2");
        Assert.Null(Game.Find("Canvas/PanelStory"));
        Assert.NotNull(Game.Find("Canvas/PanelPlay"));
    }

    [Fact]
    public void LeaderboardsGetKillsStageAndPuzzleAndEveryTenthEvent()
    {
        Game.Start();
        for (int i = 0; i < 9; i++) UserData.SaveEvents();
        Assert.False(Social.boards.ContainsKey(GPGSIds.leaderboard_events));
        UserData.SaveEvents();
        Assert.Equal(10, Social.boards[GPGSIds.leaderboard_events]);

        UserData.SaveKills();
        UserData.stage = 2;
        UserData.SaveStage();
        UserData.SetBestScore(1200);
        Assert.Equal(1, Social.boards[GPGSIds.leaderboard_kill]);
        Assert.Equal(2, Social.boards[GPGSIds.leaderboard_stage]);
        Assert.Equal(1200, Social.boards[GPGSIds.leaderboard_puzzle]);
        Game.Do("click Canvas/PanelIntro OnClickLeaderboard");
    }
}
