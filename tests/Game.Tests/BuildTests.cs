using Xunit;

public class BuildTests
{
    private const string NewGame = "wait 3\nclick GameMain/UIRoot/LoginPanel/NewGameBtn\nwait 1\nclick GameMain/UIRoot/GameStartPanel/StartBtn\nwait 5\nclick GameMain/UIRoot/BottomMenuPanel/BuildBtn\nwait 1\n";

    [Fact]
    public void BuildPreviewPanelListsUnlockedBuildsThenLockedOnes()
    {
        var output = StartTests.RunStart(NewGame + "screen GameMain/UIRoot/BuildPreviewPanel\nquit\n");
        Assert.Contains("ToggleItemText \"基础\"", output);
        Assert.Matches("BuildNameText \"招募中心\"\\s+\\S+BuildLimitText \"1/1\"", output);
        Assert.Contains("BuildNameText \"住宅\"", output);
        Assert.Contains("BuildNameText \"旅馆<color=#FF3300>（未解锁）</color>\"", output);
    }

    [Fact]
    public void BuildAtItsLimitPopsAmountLimit()
    {
        var output = StartTests.RunStart(NewGame + "click GameMain/UIRoot/BuildPreviewPanel/ScrollView/Content/BuildItem(Clone)[0]\nwait 0.5\nscreen\nquit\n");
        Assert.Contains("Text \"该建筑已达数量上限\"", output);
    }

    [Fact]
    public void HomeGhostMovedBesideTheRoadIsBuiltByTappingIt()
    {
        // the ghost starts at the screen centre; a tap moves it to tile (13,16) beside the default road, a second tap on it builds
        const string tap = "mouse down 798 605\nmouse up 798 605\nwait 0.1\n";
        var output = StartTests.RunStart(NewGame + "click GameMain/UIRoot/BuildPreviewPanel/ScrollView/Content/BuildItem(Clone)[1]\nwait 1\n" + tap + tap + "wait 1\nscreen MapRoot/BuildTransform\nquit\n");
        Assert.Matches(@"BuildTransform/住宅_Id:\d+ at \(-1.5, 8.1, 8.1\)", output);
    }
}
