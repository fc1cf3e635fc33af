using System.Linq;
using Xunit;

public class BattleTests
{
    const string NewGame = "wait 3\nclick GameMain/UIRoot/LoginPanel/NewGameBtn\nwait 1\nclick GameMain/UIRoot/GameStartPanel/StartBtn\nwait 5\n";
    // build item {0} of the menu on the tile at screen point {1}: select, move the camera as {2} says, tap a tile, tap it again
    const string Build = "click GameMain/UIRoot/BottomMenuPanel/BuildBtn\nwait 1\nclick GameMain/UIRoot/BuildPreviewPanel/ScrollView/Content/BuildItem(Clone)[{0}]\nwait 1\n{2}" +
        "mouse down {1}\nmouse up {1}\nwait 0.1\nmouse down {1}\nmouse up {1}\nwait 1\n";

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

    // accept an immigrant (he gets the new Home), build Home and Rally, send him to the locked part above: he walks to the battle, wins it, the rewards are written
    [Fact]
    public void ExploringALockedPartWinsTheBattleWritesTheRewardsAndUnlocksIt()
    {
        var output = StartTests.RunStart(NewGame + "mouse down 960 540\nmouse up 960 540\nwait 1\nclick GameMain/UIRoot/ImmigrantPanel/ScrollView/Content/ActorItem(Clone)/AcceptBtn\nwait 1\nclick GameMain/UIRoot/ImmigrantPanel/CloseBtn\n" +
            string.Format(Build, 1, "760 608", StartTests.CameraUp) + string.Format(Build, 2, "960 560", "") + "mouse down 1176 479\nmouse up 1176 479\nwait 1\n" +
            "click GameMain/UIRoot/ExplorePanel/ScrollView/Content/ActorInfo(Clone)\nwait 0.5\nclick GameMain/UIRoot/ExplorePanel/StartBtn\nwait 90\nscreen GameMain/UIRoot/BattleResultPanel\n" +
            "click GameMain/UIRoot/BattleResultPanel/CloseBtn\nwait 1\nmouse down 1176 479\nmouse up 1176 479\nwait 1\nscreen\nquit\n");
        Assert.Contains("BattleResultPanel/ResearchValueText \"研究点+20", output);
        Assert.Contains("ResearchValueText \"230\"", output);
        Assert.DoesNotContain("ExplorePanel/TitleText", output);
        Assert.DoesNotContain("Exception", output);
    }

    // as above, but the debug panel first unlocks eight parts (the next part is level 9) and speeds the game up five times, and he goes to the locked part on the right (tile (20,14)): the lone resident falls, the battle is lost
    [Fact]
    public void ATeamWhollyDownLosesTheBattleAndTheExploreIsAbandoned()
    {
        var output = StartTests.RunStart(NewGame + "mouse down 960 540\nmouse up 960 540\nwait 1\nclick GameMain/UIRoot/ImmigrantPanel/ScrollView/Content/ActorItem(Clone)/AcceptBtn\nwait 1\nclick GameMain/UIRoot/ImmigrantPanel/CloseBtn\n" +
            string.Format(Build, 1, "760 608", StartTests.CameraUp) + string.Format(Build, 2, "960 560", "") + StartTests.DebugPanel +
            string.Concat(Enumerable.Repeat(StartTests.UnlockPart, 8)) + "click GameMain/UIRoot/DebugPanel/ScrollView/Content/ElmBtn(Clone)[5]\n" + StartTests.CloseDebugPanel +
            "mouse down 1499 839\nmouse up 1499 839\nwait 1\nclick GameMain/UIRoot/ExplorePanel/ScrollView/Content/ActorInfo(Clone)\nwait 0.5\nclick GameMain/UIRoot/ExplorePanel/StartBtn\nwait 12\n" +
            "mouse down 1499 839\nmouse up 1499 839\nwait 1\nscreen GameMain/UIRoot/ExplorePanel\nquit\n");
        // the part is no longer being explored: it opens the explore panel again, with the progress the team made
        Assert.Matches("ExplorePanel/ProgressInfoValueText \"[1-9][0-9]?%\"", output);
        Assert.Matches("【\\S+】已经死亡。\\s+【\\S+】回收", output);
    }

    [Fact]
    public void WildEnemiesWalkToTheRecruitBuildingAndAttackIt()
    {
        var output = StartTests.RunStart(NewGame + "wait 260\nquit\n");
        Assert.Matches("【哥布林\\d+】攻击【招募中心1】", output);
    }
}
