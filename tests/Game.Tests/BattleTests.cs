using Xunit;

public class BattleTests
{
    const string NewGame = "wait 3\nclick GameMain/UIRoot/LoginPanel/NewGameBtn\nwait 1\nclick GameMain/UIRoot/GameStartPanel/StartBtn\nwait 5\n";

    [Fact]
    public void TappingALockedMapPartOpensTheExplorePanel()
    {
        // the camera starts on the Recruit building; (1176, 479) is a tile of the locked part above the first one
        var output = StartTests.RunStart(NewGame + "mouse down 1176 479\nmouse up 1176 479\nwait 1\nscreen GameMain/UIRoot/ExplorePanel\nquit\n");
        Assert.Contains("ExplorePanel/TitleText \"探索未知区域\"", output);
        Assert.Contains("ExplorePanel/MemberInfoValueText \"0/4\"", output);
        Assert.DoesNotContain("ExploreModel.", output);
    }

    [Fact]
    public void WildEnemiesComeAtNightWithAWarning()
    {
        var output = StartTests.RunStart(NewGame + "wait 240\nscreen GameMain/UIRoot/BottomMenuPanel\nquit\n");
        Assert.Contains("BottomMenuPanel/InvadeWarning", output);
        Assert.DoesNotContain("WildEnemyModel.", output);
    }

    [Fact]
    public void UpgradingDefenseRaisesTheLevelAndPaysTheCost()
    {
        var output = StartTests.RunStart(NewGame + "click GameMain/UIRoot/BottomMenuPanel/DefenseBtn\nwait 1\nclick GameMain/UIRoot/DefenseUpgradePanel/ScrollView/Content/TechItem(Clone)/UpgradeBtn\nwait 1\nscreen\nquit\n");
        Assert.Contains("TechItem(Clone)[0]/TechNameText \"建筑 Lv.2\"", output);
        Assert.Contains("GoldValueText \"4.7K\"", output);
        Assert.Contains("ResearchValueText \"180\"", output);
    }
}
