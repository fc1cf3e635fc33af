/*
 * Drives the game through text scripts that StartTests.RunStart runs, then checks the returned
 * output for the build tools and the building panels. Each test joins the shared constants with
 * Tap and Drag into one script: open the build menu, pick an item, tap or drag on screen points,
 * then screen a path to print it. The assertions read lines of the form path "text", path [button]
 * or path at (x, y, z) from that output. NewGame already leaves the build menu open, so Home and
 * Item can follow it directly, while ResidentAndHome reopens the menu itself after accepting an
 * immigrant.
 */
using Xunit;

public class BuildTests
{
    /// <summary>
    /// Unlike the other test classes' NewGame, this one ends by clicking BuildBtn, so every test
    /// starts with BuildPreviewPanel open.
    /// </summary>
    private const string NewGame = "wait 3\nclick GameMain/UIRoot/LoginPanel/NewGameBtn\nwait 1\nclick GameMain/UIRoot/GameStartPanel/StartBtn\nwait 5\nclick GameMain/UIRoot/BottomMenuPanel/BuildBtn\nwait 1\n";
    /// <summary>
    /// Left without an index so callers append "[n]" to pick the n-th build item in the current
    /// tab.
    /// </summary>
    private const string Item = "click GameMain/UIRoot/BuildPreviewPanel/ScrollView/Content/BuildItem(Clone)";
    // a Home at tile (13,16) beside the default road (row y=15); the camera then rests at (0, 7.8)
    private const string Home = Item + "[1]\nwait 1\n" + StartTests.CameraUp + "mouse down 760 608\nmouse up 760 608\nwait 0.1\nmouse down 760 608\nmouse up 760 608\nwait 1\n";
    // the first immigrant accepted at the Recruit building, then a Home for them
    private const string ResidentAndHome = "wait 3\nclick GameMain/UIRoot/LoginPanel/NewGameBtn\nwait 1\nclick GameMain/UIRoot/GameStartPanel/StartBtn\nwait 5\n" +
        "mouse down 960 540\nmouse up 960 540\nwait 1\nclick GameMain/UIRoot/ImmigrantPanel/ScrollView/Content/ActorItem(Clone)/AcceptBtn\nwait 1\nclick GameMain/UIRoot/ImmigrantPanel/CloseBtn\n" +
        BuildMenu + Home;
    /// <summary>
    /// The script runs this before each new item, because the preview panel closes once an item is
    /// chosen. As a const it can be declared after ResidentAndHome, which already uses it.
    /// </summary>
    private const string BuildMenu = "click GameMain/UIRoot/BottomMenuPanel/BuildBtn\nwait 1\n";

    /// <summary>
    /// Builds one down/up pair at the same point followed by a 0.1 s wait, repeated times over.
    /// Tap(760, 608, 2) gives two such pairs, which the tests use to move a ghost to a tile and
    /// then confirm it. times = 0 gives an empty string.
    /// </summary>
    private static string Tap(int x, int y, int times = 1)
    {
        var tap = "mouse down " + x + " " + y + "\nmouse up " + x + " " + y + "\nwait 0.1\n";
        return string.Concat(System.Linq.Enumerable.Repeat(tap, times));
    }

    /// <summary>
    /// Presses at the first point, moves to the second and releases there, with 0.1 s waits between
    /// the steps so the game sees a drag rather than a tap.
    /// </summary>
    private static string Drag(int x0, int y0, int x1, int y1)
    {
        return "mouse down " + x0 + " " + y0 + "\nwait 0.1\nmouse move " + x1 + " " + y1 + "\nwait 0.1\nmouse up " + x1 + " " + y1 + "\nwait 0.1\n";
    }

    /// <summary>
    /// The Recruit building's limit must appear right after its name, so the regex allows only
    /// whitespace and a path between the two texts.
    /// </summary>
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
        // Item [0] is the building shown at 1/1 in the test above. A bare screen is used so the
        // pop message is found wherever the panel puts it.
        var output = StartTests.RunStart(NewGame + "click GameMain/UIRoot/BuildPreviewPanel/ScrollView/Content/BuildItem(Clone)[0]\nwait 0.5\nscreen\nquit\n");
        Assert.Contains("Text \"该建筑已达数量上限\"", output);
    }

    /// <summary>
    /// The ghost starts beside the Recruit building. With the camera moved up, the first tap moves
    /// it to tile (13,16) beside the default road, and a second tap on it builds.
    /// </summary>
    [Fact]
    public void HomeGhostMovedBesideTheRoadIsBuiltByTappingIt()
    {
        // the ghost starts beside the Recruit building; with the camera moved up, a tap moves it to tile (13,16) beside the default road, a second tap on it builds
        const string tap = "mouse down 760 608\nmouse up 760 608\nwait 0.1\n";
        // Both taps hit the same screen point. The first moves the ghost there and the second, on
        // the ghost, places the Home.
        var output = StartTests.RunStart(NewGame + "click GameMain/UIRoot/BuildPreviewPanel/ScrollView/Content/BuildItem(Clone)[1]\nwait 1\n" + StartTests.CameraUp + tap + tap + "wait 1\nscreen MapRoot/BuildTransform\nquit\n");
        Assert.Matches(@"BuildTransform/住宅_Id:\d+ at \(-1.5, 8.1, 8.1\)", output);
    }

    /// <summary>
    /// Tap the ghost on (13,13) to start, then drag it to (16,15) on the default road. The 5 new
    /// tiles of the L path cost 10 each.
    /// </summary>
    [Fact]
    public void RoadToolBuildsAnLPathAndChargesEachNewTile()
    {
        // tap the ghost on (13,13) to start, drag it to (16,15) on the default road: 5 new tiles of the L path cost 10 each
        var output = StartTests.RunStart(NewGame + Item + "[3]\nwait 1\n" + StartTests.CameraUp + Tap(960, 514) + Drag(960, 514, 1024, 665) + Tap(1024, 665) +
            "key Mouse1\n" + StartTests.DayTwo + "click GameMain/UIRoot/BottomMenuPanel/TownBtn\nwait 1\nclick GameMain/UIRoot/TownInfoPanel/ToggleBtns/ToggleItem(Clone)[1]\nwait 1\n" +
            "screen GameMain/UIRoot/TownInfoPanel/DayReportInfo/BuildValueText\nquit\n");
        // After DayTwo, the second TownInfoPanel tab shows the report of the day the road was
        // built, with 5 tiles × 10 = 50 charged.
        Assert.Contains("BuildValueText \"-50\"", output);
    }

    /// <summary>
    /// With the camera moved up by Home, the tap at 1014 484 lands on the Recruit building. The
    /// drag to 652 668 is off the road, and the last drag to 935 708 is a valid spot.
    /// </summary>
    [Fact]
    public void MoveToolMovesAHomeButNotTheRecruitNorOffTheRoad()
    {
        var output = StartTests.RunStart(NewGame + Home + BuildMenu + Item + "[5]\nwait 1\n" +
            Tap(1014, 484) + "screen GameMain/UIRoot/PopMsgPanel\n" + Tap(760, 608) + Drag(760, 608, 652, 668) + Tap(652, 668) + "screen GameMain/UIRoot/PopMsgPanel\n" +
            Drag(652, 668, 935, 708) + Tap(935, 708) + "key Mouse1\nwait 0.5\nscreen MapRoot/BuildTransform\nquit\n");
        // Printed by the first PopMsgPanel screen, after the Recruit building was tapped.
        Assert.Contains("Text \"该建筑不能移动\"", output);
        // Printed by the second PopMsgPanel screen, after the first drag of the Home.
        Assert.Contains("Text \"这里不能放置\"", output);
        Assert.Matches(@"BuildTransform/住宅_Id:\d+ at \(-0.5, 8.7, 8.7\)", output);
        // The Home was built at x = -1.5, so finding no Home at that x proves it left its old tile
        // instead of being copied.
        Assert.DoesNotMatch(@"BuildTransform/住宅_Id:\d+ at \(-1.5", output);
    }

    /// <summary>
    /// The two road tiles by the Home go back to grass, so the Home loses its road. The Recruit
    /// building can't be taken, and the Home goes in 5 s.
    /// </summary>
    [Fact]
    public void DismantleToolTakesARoadAtOnceAndAHomeOverItsDismantleTime()
    {
        // the two road tiles by the Home go back to grass (the Home loses its road), the Recruit can't go, the Home goes in 5 s
        var output = StartTests.RunStart(NewGame + Home + BuildMenu + Item + "[4]\nwait 1\n" +
            Tap(852, 575, 2) + Tap(906, 605, 2) + "screen MapRoot/BuildTransform\n" + Tap(760, 608, 2) + Tap(1014, 484, 2) + Tap(760, 608, 2) + "screen GameMain/UIRoot/PopMsgPanel\n" +
            "key Mouse1\nwait 1\n" + Tap(760, 608) + "wait 1\nscreen GameMain/UIRoot/DismantleTimePanel\nwait 5\nscreen\nscreen MapRoot/BuildTransform\nquit\n");
        // Printed by the first BuildTransform screen, taken after the two road tiles are gone but
        // before the Home is touched.
        Assert.Matches(@"住宅_Id:\d+/DisableRender", output);
        Assert.Contains("Text \"该建筑不能拆除\"", output);
        Assert.Contains("Text \"住宅开始拆除，需要5秒\"", output);
        // The second double tap on the Home comes while its 5 s timer is running, so it is refused
        // with this message.
        Assert.Contains("Text \"该建筑正在拆除\"", output);
        Assert.Contains("DismantleTimePanel/NameText \"住宅\"", output);
        Assert.Contains("Text \"住宅拆除完成\"", output);
        // Only the first BuildTransform screen still lists the Home. The one taken after the 5 s
        // wait must not, so exactly one match is expected.
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(output, @"BuildTransform/住宅_Id:\d+ at"));
    }

    [Fact]
    public void RepairToolRefusesABuildingAtFullHp()
    {
        // A freshly built Home is at full hp, so the double tap with the repair tool is refused.
        var output = StartTests.RunStart(NewGame + Home + BuildMenu + Item + "[6]\nwait 1\n" +
            Tap(760, 608, 2) + "screen GameMain/UIRoot/PopMsgPanel\nquit\n");
        Assert.Contains("Text \"该建筑无需修理\"", output);
    }

    /// <summary>
    /// A Smithy at (15,16). In its panel the test stops the default recipe, unlocks the locked one
    /// for 50 research, exports, and assigns the resident.
    /// </summary>
    [Fact]
    public void BuildInfoPanelSetsTheRecipeUnlocksOneExportsAndAssignsAWorker()
    {
        // a Smithy at (15,16); its panel: stop the default recipe, unlock the locked one for 50 research, export, assign the resident
        const string panel = "GameMain/UIRoot/BuildInfoPanel/";
        // ToggleItem(Clone)[1] switches the preview to the second tab, where item [2] is the
        // Smithy. A double tap builds it and one more tap opens its BuildInfoPanel.
        var output = StartTests.RunStart(ResidentAndHome + BuildMenu + "click GameMain/UIRoot/BuildPreviewPanel/ToggleBtns/ToggleItem(Clone)[1]\nwait 0.5\n" + Item + "[2]\nwait 1\n" +
            Tap(1028, 764, 2) + "wait 1\n" + Tap(1028, 764) + "wait 1\n" +
            "click " + panel + "ScrollView/Content/ProduceItem(Clone)[0]/ProduceBtn\nclick " + panel + "ScrollView/Content/ProduceItem(Clone)[1]/ProduceBtn\nwait 0.5\n" +
            "screen GameMain/UIRoot/AlertPanel/InfoText\nclick GameMain/UIRoot/AlertPanel/SureBtn\nwait 0.5\nclick " + panel + "SellBtn\nscreen GameMain/UIRoot/BuildInfoPanel\n" +
            "click " + panel + "AssignerBg\nwait 0.5\nclick GameMain/UIRoot/WorkerSelectPanel/ScrollView/Content/ActorInfo(Clone)\nclick GameMain/UIRoot/WorkerSelectPanel/SureBtn\nwait 0.5\n" +
            "screen " + panel + "AssignerNameText\nscreen GameMain/UIRoot/BottomMenuPanel/ResearchValueText\nquit\n");
        // The default recipe in row [0] shows its start state once its button has been clicked to
        // stop it.
        Assert.Contains("ProduceItem(Clone)[0]/StartImageState", output);
        Assert.Contains("InfoText \"花费50研究点解锁铁剑？\"", output);
        Assert.Contains("ProduceItem(Clone)[1]/PriceValueText \"60\"", output);
        Assert.Contains("SellBtnText \"开始出口\"", output);
        // Passes only if the text's first character is not the first character of the unassigned
        // label asserted in the Home panel test, so any resident's name fits.
        Assert.Matches("AssignerNameText \"[^未\"]+\"", output);
        // Research starts at 200, as the Hotel test's 100 left after a 100 unlock shows, so the 50
        // unlock leaves 150.
        Assert.Contains("ResearchValueText \"150\"", output);
    }

    [Fact]
    public void HomePanelRaisesTheTaxAndMovesTheResidentOutThroughWorkerSelect()
    {
        const string panel = "GameMain/UIRoot/HomeBuildInfoPanel/";
        // The resident already lives in this Home, so selecting him again in WorkerSelectPanel
        // moves him out and leaves the slot unassigned.
        var output = StartTests.RunStart(ResidentAndHome + Tap(760, 608) + "wait 1\nclick " + panel + "TaxUpperBtn\nscreen GameMain/UIRoot/HomeBuildInfoPanel\n" +
            "click " + panel + "AssignerBg\nwait 0.5\nclick GameMain/UIRoot/WorkerSelectPanel/ScrollView/Content/ActorInfo(Clone)\nclick GameMain/UIRoot/WorkerSelectPanel/SureBtn\nwait 0.5\n" +
            "screen " + panel + "AssignerNameText\nquit\n");
        Assert.Contains("TaxValueText \"5%\"", output);
        Assert.Matches("AssignerLevelText \"Lv.1\"", output);
        Assert.Contains("AssignerNameText \"未分配\"", output);
    }

    [Fact]
    public void RallyPanelAssignsAndRelievesAResident()
    {
        const string select = "wait 0.5\nclick GameMain/UIRoot/WorkerSelectPanel/ScrollView/Content/ActorInfo(Clone)\nclick GameMain/UIRoot/WorkerSelectPanel/SureBtn\nwait 0.5\n";
        // Item [2] of the first tab is the Rally point, built at the same spot as the Smithy
        // above. Choosing the same resident a second time relieves him.
        var output = StartTests.RunStart(ResidentAndHome + BuildMenu + Item + "[2]\nwait 1\n" + Tap(1028, 764, 2) + "wait 1\n" + Tap(1028, 764) + "wait 1\n" +
            "click GameMain/UIRoot/RallyBuildInfoPanel/Assigner0\n" + select + "screen GameMain/UIRoot/PopMsgPanel\n" + Tap(1028, 764) + "wait 1\n" +
            "screen GameMain/UIRoot/RallyBuildInfoPanel/Assigner0/ActorName\nclick GameMain/UIRoot/RallyBuildInfoPanel/Assigner0\n" + select + "screen GameMain/UIRoot/PopMsgPanel\nquit\n");
        Assert.Matches("Text \"\\w+开始在集结点工作\"", output);
        // Taken between the two selections, while the resident still holds Assigner0.
        Assert.Matches("Assigner0/ActorName \"[^未\"]+\"", output);
        Assert.Matches("Text \"\\w+离开了集结点\"", output);
    }

    [Fact]
    public void HotelUnlockedForResearchIsBuiltAndItsPanelOpensTownSelect()
    {
        // The Hotel is locked at [7]. After the unlock it is picked at [3], in line with unlocked
        // builds being listed before locked ones.
        var output = StartTests.RunStart(NewGame + Item + "[7]\nwait 0.5\nscreen GameMain/UIRoot/AlertPanel/InfoText\nclick GameMain/UIRoot/AlertPanel/SureBtn\nwait 0.5\n" +
            Item + "[3]\nwait 1\n" + Tap(906, 665, 2) + "wait 1\nscreen GameMain/UIRoot/BottomMenuPanel/ResearchValueText\n" + Tap(906, 665) + "wait 1\n" +
            "screen GameMain/UIRoot/HotelBuildInfoPanel\nclick GameMain/UIRoot/HotelBuildInfoPanel/TownImage\nwait 1\nscreen GameMain/UIRoot/TownSelectPanel\nquit\n");
        Assert.Contains("InfoText \"花费100研究点解锁旅馆？\"", output);
        // 200 research at the start less the 100 paid for the unlock.
        Assert.Contains("ResearchValueText \"100\"", output);
        // The [button] marker in the screen output shows TownImage is clickable, and clicking it
        // is what opens TownSelectPanel.
        Assert.Contains("HotelBuildInfoPanel/TownImage [button]", output);
        Assert.Contains("GameMain/UIRoot/TownSelectPanel/ScrollView", output);
    }

    [Fact]
    public void EachDayTheBuildingsUpkeepIsTaken()
    {
        // the Recruit building (level 1) costs 5 a day: yesterday's report shows it
        var output = StartTests.RunStart(NewGame + "key Mouse1\n" + StartTests.DayTwo + "click GameMain/UIRoot/BottomMenuPanel/TownBtn\nwait 1\n" +
            "click GameMain/UIRoot/TownInfoPanel/ToggleBtns/ToggleItem(Clone)[1]\nwait 1\nscreen GameMain/UIRoot/TownInfoPanel/DayReportInfo\nquit\n");
        // One level 1 Recruit building at 5 a day gives -5, with nothing else built.
        Assert.Contains("MaintainValueText \"-5\"", output);
    }
}
