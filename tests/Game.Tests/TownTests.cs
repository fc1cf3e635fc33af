using System.Text.RegularExpressions;
using Xunit;

// visitors, push rewards, player buffs, tasks, guide, time: played through the start program
public class TownTests
{
    private const string NewGame = "wait 3\nclick GameMain/UIRoot/LoginPanel/NewGameBtn\nwait 1\nclick GameMain/UIRoot/GameStartPanel/StartBtn\nwait 5\n";
    private const string Talk = "click GameMain/UIRoot/GuidePanel/StoryTalk\nwait 1\n";
    // unlock the Hotel in the build menu for research and build it beside the road at tile (13,16): the camera starts on the Recruit building
    private const string Hotel = "click GameMain/UIRoot/BottomMenuPanel/BuildBtn\nwait 1\nclick GameMain/UIRoot/BuildPreviewPanel/ScrollView/Content/BuildItem(Clone)[7]\nwait 1\n" +
        "click GameMain/UIRoot/AlertPanel/SureBtn\nwait 1\nclick GameMain/UIRoot/BuildPreviewPanel/ScrollView/Content/BuildItem(Clone)[3]\nwait 1\n" + StartTests.CameraUp +
        "mouse down 760 608\nmouse up 760 608\nwait 0.1\nmouse down 760 608\nmouse up 760 608\nwait 1\n";

    [Fact]
    public void TaskMenuShowsTheFirstTask()
    {
        var output = StartTests.RunStart(NewGame + "screen GameMain/UIRoot/TaskMenuPanel\nquit\n");
        Assert.Contains("TaskMenuPanel/NameText \"安家\"", output);
        Assert.Contains("TaskMenuPanel/DescText \"建造一座住宅\"", output);
    }

    [Fact]
    public void GuideTellsItsStoryThenPointsAtTheBuildButton()
    {
        var output = StartTests.RunStart(NewGame + "screen GameMain/UIRoot/GuidePanel\n" + Talk + Talk + "screen GameMain/UIRoot/GuidePanel\nquit\n");
        Assert.Contains("GuidePanel/TalkContentText \"欢迎来到这片荒野，我们先安顿下来吧。\"", output);
        Assert.Contains("GuidePanel/TipText \"点击建造按钮\"", output);
        Assert.Contains("GuidePanel/GuideArrow", output);
    }

    [Fact]
    public void StoryGivesAPlayerBuffShownWithItsTimeLeft()
    {
        // the device clock moves with the game's frames and with the time the app spends in the background
        var output = StartTests.RunStart(NewGame + Talk + Talk + "wait 10\nscreen GameMain/UIRoot/DateMenuPanel\npause 590\nwait 1\nscreen GameMain/UIRoot/DateMenuPanel\nquit\n");
        Assert.Matches("BuffScrollView/Content/BuffItem\\(Clone\\)/TimeText \"09:4\\d\"", output);
        Assert.Single(Regex.Matches(output, "BuffItem\\(Clone\\)/TimeText"));
    }

    // the build tool keeps the bottom bar's cost line; the push panel stands again once the Home is built, and the story left unplayed still gives its buff;
    // the once push plays its video through the game's own reward service: its buff (the story's, 10 min) gets 10 min more and the push leaves
    [Fact]
    public void PushRewardPanelStandsAfterBuildingAndItsPushGivesItsBuffByVideo()
    {
        var output = StartTests.RunStart(NewGame + "click GameMain/UIRoot/BottomMenuPanel/BuildBtn\nwait 1\nclick GameMain/UIRoot/BuildPreviewPanel/ScrollView/Content/BuildItem(Clone)[1]\nwait 1\n" +
            "screen GameMain/UIRoot/BottomMenuPanel\n" + StartTests.CameraUp + "mouse down 760 608\nmouse up 760 608\nwait 0.1\nmouse down 760 608\nmouse up 760 608\nwait 1\n" + Talk + Talk +
            "screen GameMain/UIRoot/DateMenuPanel\nscreen GameMain/UIRoot/PushRewardPanel\nclick GameMain/UIRoot/PushRewardPanel/OnceScrollView/Content/OncePush(Clone)/PushItem\nwait 1\n" +
            "screen GameMain/UIRoot/DateMenuPanel\nscreen GameMain/UIRoot/PushRewardPanel\nquit\n");
        Assert.Contains("BottomMenuPanel/BuildPreviewInfo/CostText \"200\"", output);
        Assert.DoesNotContain("BottomMenuPanel/MenuBtns", output);
        Assert.Matches("BuffItem\\(Clone\\)/TimeText \"09:5\\d\"", output);
        Assert.Single(Regex.Matches(output, "OnceScrollView/Content/OncePush\\(Clone\\)/PushItem"));
        Assert.Matches("BuffItem\\(Clone\\)/TimeText \"19:5\\d\"", output);
        Assert.DoesNotContain("Exception", output);
    }

    // the daily supply is a push of its own from the second day: VideoBtn pays three times the explore level's 50 gold and the push is gone until the next day
    [Fact]
    public void TheDailySupplyPaysOnceADayAndThriceByVideo()
    {
        const string gold = "press GameMain/UIRoot/BottomMenuPanel/GoldValueText\nwait 0.2\nscreen GameMain/UIRoot/TooltipPanel/Text\nrelease GameMain/UIRoot/BottomMenuPanel/GoldValueText\n";
        var output = StartTests.RunStart(NewGame + "screen GameMain/UIRoot/PushRewardPanel\n" + StartTests.DayTwo +
            "click GameMain/UIRoot/PushRewardPanel/MultiScrollView/Content/MultiPush(Clone)/PushItem\nwait 0.5\nscreen GameMain/UIRoot/DailySupplyPanel\n" + gold +
            "click GameMain/UIRoot/DailySupplyPanel/VideoBtn\nwait 0.5\n" + gold + "screen GameMain/UIRoot/PushRewardPanel\nquit\n");
        Assert.Contains("DailySupplyPanel/NormalGoldText \"50\"", output);
        Assert.Contains("DailySupplyPanel/VideoGoldText \"150\"", output);
        Assert.Contains("PushRewardPanel/MultiScrollView/Content\n", output);
        Assert.DoesNotContain("MultiPush(Clone)/PushItem", output);
        var golds = Regex.Matches(output, "TooltipPanel/Text \"(\\d+)\"");
        Assert.Equal(2, golds.Count);
        Assert.Equal(150, int.Parse(golds[1].Groups[1].Value) - int.Parse(golds[0].Groups[1].Value));
    }

    [Fact]
    public void SpeedButtonDoublesTimeAndTheDateTurns()
    {
        var output = StartTests.RunStart(NewGame + "click GameMain/UIRoot/DateMenuPanel/SpeedChangeBtn\nwait 125\nscreen GameMain/UIRoot/DateMenuPanel\nquit\n");
        Assert.Contains("DateMenuPanel/x2", output);
        Assert.Contains("第2天", output);
    }

    [Fact]
    public void DiplomacyListsTheOpenTownAndSendsATeamThroughTheExplorePanel()
    {
        var output = StartTests.RunStart(NewGame + "click GameMain/UIRoot/BottomMenuPanel/DiplomacyBtn\nwait 1\nscreen GameMain/UIRoot/FriendshipPanel\nclick GameMain/UIRoot/FriendshipPanel/ScrollView/Content/TownItem(Clone)/ExploreBtn\nwait 1\nscreen GameMain/UIRoot/ExplorePanel\nquit\n");
        Assert.Contains("TownItem(Clone)/NameText \"河湾镇\"", output);
        Assert.DoesNotContain("北岭城", output);
        Assert.Contains("ExplorePanel/TitleText \"出访城镇\"", output);
    }

    [Fact]
    public void WinningTheRoadToTheFirstTownSendsAVisitorBusToTheHotelThatLeavesAgain()
    {
        // hotel at (13,16), an immigrant, a home at (15,16) and the rally point at (16,13); the resident opens the road to the town
        const string tap = "mouse down {0}\nmouse up {0}\nwait 0.1\nmouse down {0}\nmouse up {0}\nwait 1\n";
        const string build = "click GameMain/UIRoot/BottomMenuPanel/BuildBtn\nwait 1\nclick GameMain/UIRoot/BuildPreviewPanel/ScrollView/Content/BuildItem(Clone)[{0}]\nwait 1\n";
        var output = StartTests.RunStart(NewGame + "mouse down 960 540\nmouse up 960 540\nwait 1\nclick GameMain/UIRoot/ImmigrantPanel/ScrollView/Content/ActorItem(Clone)[0]/AcceptBtn\nwait 1\n" +
            "click GameMain/UIRoot/ImmigrantPanel/CloseBtn\nwait 1\n" + Hotel + string.Format(build, 1) + string.Format(tap, "1014 776") + string.Format(build, 2) + string.Format(tap, "1230 717") +
            "click GameMain/UIRoot/BottomMenuPanel/DiplomacyBtn\nwait 1\nclick GameMain/UIRoot/FriendshipPanel/ScrollView/Content/TownItem(Clone)/ExploreBtn\nwait 1\n" +
            "click GameMain/UIRoot/ExplorePanel/ScrollView/Content/ActorInfo(Clone)\nwait 0.2\nclick GameMain/UIRoot/ExplorePanel/StartBtn\nwait 330\nquit\n");
        Assert.Matches(@"【Bus(\d+)】回收\s+【Visitor\d+】回收", output);
    }
}
