/*
 * Checks how residents behave, from their arrival and naming through needs, work, fighting, saving
 * and loading, and falling and recovery. Every test sends a script to StartTests.RunStart and
 * reads the text output for panel texts, map positions, and combat lines of the form
 * 【name】攻击【name】. The long runs are wrapped in Lazy, so each is played once and its output is
 * shared by every test that reads .Value. Two tests pass a temporary folder to RunStart twice: the
 * first run leaves an autosave there, and the second loads it, in one case after the saved JSON
 * has been edited. Scripts are built from the constants in order; Town assumes Accept came first,
 * so the resident moves into its Home.
 */
using System;
using System.IO;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Each fact that reads TwoDays or AloneTwoDays depends on that shared run, so a change to its
/// script affects all of them.
/// </summary>
public class ResidentsTests
{
    /// <summary>
    /// Waits for the login screen, starts a new game and gives the map 5 s to load before anything
    /// is tapped.
    /// </summary>
    const string NewGame = "wait 3\nclick GameMain/UIRoot/LoginPanel/NewGameBtn\nwait 1\nclick GameMain/UIRoot/GameStartPanel/StartBtn\nwait 5\n";
    // tap the Recruit building (the camera starts centred on it), accept the first immigrant, close the panel
    const string Accept = "mouse down 960 540\nmouse up 960 540\nwait 1\nscreen GameMain/UIRoot/ImmigrantPanel\n" +
        "click GameMain/UIRoot/ImmigrantPanel/ScrollView/Content/ActorItem(Clone)/AcceptBtn\nwait 1\nclick GameMain/UIRoot/ImmigrantPanel/CloseBtn\n";
    // a Home at (12,16) (the resident moves in) and a Farm at (14,16) beside the road: select, tap a tile, tap it again
    const string Home = "click GameMain/UIRoot/BottomMenuPanel/BuildBtn\nwait 1\nclick GameMain/UIRoot/BuildPreviewPanel/ScrollView/Content/BuildItem(Clone)[1]\nwait 1\n" + StartTests.CameraUp +
        "mouse down 693 569\nmouse up 693 569\nwait 0.1\nmouse down 693 569\nmouse up 693 569\nwait 1\n";
    /// <summary>
    /// Builds on Home, so the camera is already moved up. The Farm is the second tab's item [1],
    /// double-tapped at 960 750.
    /// </summary>
    const string Town = Home +
        "click GameMain/UIRoot/BottomMenuPanel/BuildBtn\nwait 1\nclick GameMain/UIRoot/BuildPreviewPanel/ToggleBtns/ToggleItem(Clone)[1]\nwait 0.5\n" +
        "click GameMain/UIRoot/BuildPreviewPanel/ScrollView/Content/BuildItem(Clone)[1]\nwait 1\nmouse down 960 750\nmouse up 960 750\nwait 0.1\nmouse down 960 750\nmouse up 960 750\nwait 1\n";
    /// <summary>
    /// A single tap on the Farm built by Town, which opens its BuildInfoPanel.
    /// </summary>
    const string TapFarm = "mouse down 959 691\nmouse up 959 691\nwait 1\n";
    // from the login screen, the autosave's LoadBtn
    const string LoadAutoSave = "wait 3\nclick GameMain/UIRoot/LoginPanel/LoadGameBtn\nwait 1\nclick GameMain/UIRoot/UserFilePanel/ScrollView/Content/FileItem(Clone)/LoadBtn\n";
    /// <summary>
    /// Opens the first resident's ActorPanel through ResidentPanel. It is also used in TwoDays
    /// after closing the panel, to read the final state.
    /// </summary>
    const string SeeResident = "click GameMain/UIRoot/BottomMenuPanel/ResidentBtn\nwait 1\nclick GameMain/UIRoot/ResidentPanel/SurvivalInfo/ScrollView/Content/ActorInfo(Clone)/SeeSign\nwait 1\n";
    // the town with a Smithy at (16,16) too, its resident followed through the second night's raid (what he does every 4 s), then his panel opened again
    static readonly Lazy<string> TwoDays = new Lazy<string>(() => StartTests.RunStart(NewGame + Accept + Town +
        "click GameMain/UIRoot/BottomMenuPanel/BuildBtn\nwait 1\nclick GameMain/UIRoot/BuildPreviewPanel/ToggleBtns/ToggleItem(Clone)[1]\nwait 0.5\n" +
        "click GameMain/UIRoot/BuildPreviewPanel/ScrollView/Content/BuildItem(Clone)[2]\nwait 1\nmouse down 1068 810\nmouse up 1068 810\nwait 0.1\nmouse down 1068 810\nmouse up 1068 810\nwait 1\n" +
        SeeResident + string.Concat(System.Linq.Enumerable.Repeat("wait 4\nscreen GameMain/UIRoot/ActorPanel/BehaviorDesc\n", 125)) + "click GameMain/UIRoot/ActorPanel/CloseBtn\n" + SeeResident +
        "screen GameMain/UIRoot/ActorPanel\nquit\n"));

    // one resident and no home, followed from the start: the cave's spawns come near before the night's raid, at 120 s he walks to one; on the second day his energy is low
    static readonly Lazy<string> AloneTwoDays = new Lazy<string>(() => StartTests.RunStart(NewGame +
        "mouse down 960 540\nmouse up 960 540\nwait 1\nclick GameMain/UIRoot/ImmigrantPanel/ScrollView/Content/ActorItem(Clone)/AcceptBtn\nwait 1\nclick GameMain/UIRoot/ImmigrantPanel/CloseBtn\n" +
        "click GameMain/UIRoot/BottomMenuPanel/ResidentBtn\nwait 1\nclick GameMain/UIRoot/ResidentPanel/SurvivalInfo/ScrollView/Content/ActorInfo(Clone)/SeeSign\nwait 120\n" +
        "screen GameMain/UIRoot/ActorPanel/BehaviorDesc\nwait 303\nclick GameMain/UIRoot/ActorPanel/CloseBtn\nclick GameMain/UIRoot/BottomMenuPanel/ResidentBtn\nwait 0.5\n" +
        "screen GameMain/UIRoot/ResidentPanel/SurvivalInfo\nquit\n"));
    // the weak 郑敏 and 冯静, a Home each, and two more parts unlocked from the debug panel: 郑敏 falls in the first night's fight, 冯静 carries him home
    const string Fall = "mouse down 960 540\nmouse up 960 540\nwait 1\nclick GameMain/UIRoot/ImmigrantPanel/ScrollView/Content/ActorItem(Clone)[1]/AcceptBtn\nwait 1\n" +
        "click GameMain/UIRoot/ImmigrantPanel/ScrollView/Content/ActorItem(Clone)[0]/AcceptBtn\nwait 1\nclick GameMain/UIRoot/ImmigrantPanel/CloseBtn\n" +
        "click GameMain/UIRoot/BottomMenuPanel/BuildBtn\nwait 1\nclick GameMain/UIRoot/BuildPreviewPanel/ScrollView/Content/BuildItem(Clone)[1]\nwait 1\n" + StartTests.CameraUp +
        "mouse down 760 608\nmouse up 760 608\nwait 0.1\nmouse down 760 608\nmouse up 760 608\nwait 11\n" +
        "click GameMain/UIRoot/BottomMenuPanel/BuildBtn\nwait 1\nclick GameMain/UIRoot/BuildPreviewPanel/ScrollView/Content/BuildItem(Clone)[1]\nwait 1\n" +
        "mouse down 960 750\nmouse up 960 750\nwait 0.1\nmouse down 960 750\nmouse up 960 750\nwait 1\n";
    /// <summary>
    /// Opens resident [0], prints only BehaviorDesc and closes the panel again, so the same string
    /// can be used twice in one script.
    /// </summary>
    const string SeeFirstResident = "click GameMain/UIRoot/BottomMenuPanel/ResidentBtn\nwait 0.1\nclick GameMain/UIRoot/ResidentPanel/SurvivalInfo/ScrollView/Content/ActorInfo(Clone)[0]/SeeSign\nwait 0.1\n" +
        "screen GameMain/UIRoot/ActorPanel/BehaviorDesc\nclick GameMain/UIRoot/ActorPanel/CloseBtn\n";

    [Fact]
    public void AcceptingAnImmigrantAtTheRecruitBuildingAddsAResidentForGold()
    {
        var output = StartTests.RunStart(NewGame + Accept + "screen GameMain/UIRoot/BottomMenuPanel\nquit\n");
        // Only indexed AcceptBtn lines are counted, so exactly three immigrants must be offered.
        Assert.Equal(3, Regex.Matches(output, @"ActorItem\(Clone\)\[\d\]/AcceptBtn \[button\]").Count);
        Assert.Contains("ActorItem(Clone)[0]/AcceptBtnText \"100\"", output);
        Assert.Contains("ResidentValueText \"1/5\"", output);
        // The 100 paid for the immigrant is taken from the starting gold.
        Assert.Contains("GoldValueText \"4.9K\"", output);
    }

    [Fact]
    public void AResidentWalksAboutByItsIdeas()
    {
        var output = StartTests.RunStart(NewGame + Accept + "wait 5\nscreen MapRoot/ActorTransform\nwait 20\nscreen MapRoot/ActorTransform\n" +
            "click GameMain/UIRoot/BottomMenuPanel/ResidentBtn\nwait 1\nclick GameMain/UIRoot/ResidentPanel/SurvivalInfo/ScrollView/Content/ActorInfo(Clone)/SeeSign\nwait 1\nscreen GameMain/UIRoot/ActorPanel\nquit\n");
        // Captures the whole bracketed coordinate of each ActorTransform line, one for each of the
        // two screens 20 s apart.
        var places = Regex.Matches(output, @"ActorTransform/[^/\n]+ at (\(.*\))");
        Assert.Equal(2, places.Count);
        Assert.NotEqual(places[0].Groups[1].Value, places[1].Groups[1].Value);
        Assert.Contains("ActorPanel/BehaviorDesc \"闲逛\"", output);
    }

    [Fact]
    public void NamesTypedInTheNameFieldsNameTheTownAndAResident()
    {
        const string field = "GameMain/UIRoot/GameStartPanel/NameInputField", rename = "GameMain/UIRoot/RenamePanel/";
        // The first type command gives the town field no text, so StartBtn is refused with a pop
        // message. The name is then typed and the game starts.
        var output = StartTests.RunStart("wait 3\nclick GameMain/UIRoot/LoginPanel/NewGameBtn\nwait 1\ntype " + field + "\nclick GameMain/UIRoot/GameStartPanel/StartBtn\nwait 0.5\n" +
            "screen GameMain/UIRoot/PopMsgPanel\ntype " + field + " 石头镇\nclick GameMain/UIRoot/GameStartPanel/StartBtn\nwait 5\n" + Accept + SeeResident +
            "click GameMain/UIRoot/ActorPanel/RenameBtn\nwait 0.5\ntype " + rename + "NameInputField 阿石\nclick " + rename + "SureBtn\nwait 0.5\nscreen GameMain/UIRoot/ActorPanel\n" +
            "click GameMain/UIRoot/ActorPanel/CloseBtn\nwait 0.5\nclick GameMain/UIRoot/BottomMenuPanel/TownBtn\nwait 1\nscreen GameMain/UIRoot/TownInfoPanel\nquit\n");
        Assert.Contains("Text \"请输入城镇名称\"", output);
        Assert.Contains("ActorPanel/ActorNameText \"阿石\"", output);
        Assert.Contains("TownInfo/TownNameText \"石头镇\"", output);
    }

    [Fact]
    public void ExpellingAResidentFromTheActorPanelRemovesIt()
    {
        var output = StartTests.RunStart(NewGame + Accept + "click GameMain/UIRoot/BottomMenuPanel/ResidentBtn\nwait 1\n" +
            "click GameMain/UIRoot/ResidentPanel/SurvivalInfo/ScrollView/Content/ActorInfo(Clone)/SeeSign\nwait 1\nclick GameMain/UIRoot/ActorPanel/ExpelBtn\nwait 1\n" +
            "screen GameMain/UIRoot/AlertPanel/InfoText\nclick GameMain/UIRoot/AlertPanel/SureBtn\nwait 1\nscreen MapRoot/ActorTransform\nscreen GameMain/UIRoot/BottomMenuPanel/ResidentValueText\nquit\n");
        Assert.Contains("InfoText \"确定要驱逐这位居民吗？\"", output);
        // No ActorTransform entry may remain once the resident is expelled.
        Assert.DoesNotMatch(@"ActorTransform/[^/\n]+ at", output);
        Assert.Contains("ResidentValueText \"0/5\"", output);
    }

    [Fact]
    public void AFarmWorkerMakesTheRecipeSetByTheProduceButtonIntoTheStore()
    {
        // Clicking ProduceItem[1]'s button starts the vegetable recipe. After 26 s the Farm panel
        // is reopened to read both store counts.
        var output = StartTests.RunStart(NewGame + Accept + Town + TapFarm + "click GameMain/UIRoot/BuildInfoPanel/ScrollView/Content/ProduceItem(Clone)[1]/ProduceBtn\nwait 0.5\n" +
            "click GameMain/UIRoot/BuildInfoPanel/CloseBtn\nwait 26\n" + TapFarm + "screen GameMain/UIRoot/BuildInfoPanel/ScrollView/Content\nquit\n");
        Assert.Contains("ProduceItem(Clone)[1]/ProduceNameText \"蔬菜\"", output);
        Assert.Contains("ProduceItem(Clone)[0]/CapacityValueText \"0/10\"", output);
        // Row [0] must stay empty and row [1] must hold between 1 and 9 of its 10, so only the
        // chosen recipe was made.
        Assert.Matches("ProduceItem\\(Clone\\)\\[1\\]/CapacityValueText \"[1-9]/10\"", output);
    }

    [Fact]
    public void NeedsFallAndTheResidentRestsAtHomeAndBuysFoodAtTheFarm()
    {
        // without rest and food, energy (-0.2/s) and satiation (-0.15/s) would be near 0 after 480 s
        var output = TwoDays.Value;
        // The BehaviorDesc samples print no EnergyValue, so this match comes from the final
        // ActorPanel screen. The output is passed as the failure message, so it is printed on
        // failure.
        Assert.True(int.Parse(Regex.Match(output, "ActorPanel/EnergyValue \"(\\d+)\"").Groups[1].Value) > 30, output);
        Assert.True(int.Parse(Regex.Match(output, "ActorPanel/SatiationValue \"(\\d+)\"").Groups[1].Value) > 40, output);
        // 100 gold less a 30 sword and a 10 bread
        Assert.Contains("ActorPanel/GoldValueText \"60\"", output);
    }

    [Fact]
    public void AResidentBuysABetterWeaponMadeAtTheSmithyThatWearsInFights()
    {
        Assert.Contains("ActorPanel/WeaponItem/NameText \"木剑\"", TwoDays.Value);
        // Durability under 100 shows the sword was used in the night's fights.
        Assert.True(int.Parse(Regex.Match(TwoDays.Value, "ActorPanel/WeaponItem/DurabilityText \"(\\d+)/100\"").Groups[1].Value) < 100, TwoDays.Value);
    }

    [Fact]
    public void AResidentRepairsABuildingDamagedByWildEnemies()
    {
        var output = TwoDays.Value;
        // The combat line shows wild enemies hit the Recruit building during the run.
        Assert.Contains("攻击【招募中心1】", output);
        Assert.Contains("ActorPanel/BehaviorDesc \"修理建筑\"", output);
    }

    [Fact]
    public void AResidentWalksToAnEnemyInViewAndStrikesFirst()
    {
        var output = AloneTwoDays.Value;
        Assert.Contains("ActorPanel/BehaviorDesc \"保卫城镇\"", output);
        // the first blow between him and an enemy is his
        Assert.StartsWith("【陈杰", Regex.Match(output, "【陈杰\\d+】攻击|攻击【陈杰\\d+】").Value);
        Assert.Matches("【陈杰\\d+】攻击【哥布林\\d+】", output);
    }

    [Fact]
    public void AResidentsMoodFallsAsHisEnergyRunsLow()
    {
        var output = AloneTwoDays.Value;
        // The first EnergyText match comes from the ResidentPanel screen at the end of the run.
        Assert.True(int.Parse(Regex.Match(output, "EnergyText \"(\\d+)\"").Groups[1].Value) < 30, output);
        Assert.Contains("HappinessText \"40\"", output);
    }

    // a town saved with its resident idle: loaded again, he is back on the map and by name in ResidentPanel
    [Fact]
    public void AnIdleResidentComesBackWhenTheGameIsLoaded()
    {
        // A fresh folder for each run, so the autosave loaded below is the one just written.
        var dir = Directory.CreateTempSubdirectory("game").FullName;
        StartTests.RunStart(NewGame + Accept + "wait 2\nquit\n", dir);
        var output = StartTests.RunStart(LoadAutoSave + "wait 3\n" +
            "screen MapRoot/ActorTransform\nclick GameMain/UIRoot/BottomMenuPanel/ResidentBtn\nwait 0.5\nscreen GameMain/UIRoot/ResidentPanel/SurvivalInfo\nquit\n", dir);
        // Takes the name before the ":id" in the loaded resident's map entry. An empty match fails
        // the next assert.
        var name = Regex.Match(output, "ActorTransform/(\\w+):\\d+ at").Groups[1].Value;
        Assert.NotEmpty(name);
        Assert.Contains("NameText \"" + name + "\"", output);
    }

    // a saved game whose tired, homeless resident stands on the corner of the edge tile (15,0): once a Home is built, he walks home from there to rest
    [Fact]
    public void AResidentOnAnEdgeTileFindsHisWayHome()
    {
        // A fresh folder receives the autosave of a game with one accepted resident and no Home.
        var dir = Directory.CreateTempSubdirectory("game").FullName;
        StartTests.RunStart(NewGame + Accept + "quit\n", dir);
        var path = Path.Combine(dir, "PlayerPrefs.json");
        var prefs = JsonNode.Parse(File.ReadAllText(path));
        // The save is stored as JSON text inside PlayerPrefs.json, and RiskerModel as JSON text
        // inside it, so each level is parsed separately.
        var save = JsonNode.Parse((string)prefs["DDHGame_0"]);
        var riskers = JsonNode.Parse((string)save["RiskerModel"]);
        // ResidentList holds ids under $values. The first id is the key of that resident's entry
        // in Store.
        var resident = riskers["Store"][riskers["ResidentList"]["$values"][0].ToString()];
        // x = 7.5 with y = z = 15 × 0.28 = 4.2 puts him on the corner of edge tile (15,0), as the
        // test's comment says.
        resident["Position"]["x"] = 7.5f;
        resident["Position"]["y"] = 15 * 0.28f;
        resident["Position"]["z"] = 15 * 0.28f;
        resident["ProVo"]["Energy"] = 10;
        resident["IdeaType"] = 1;
        // Written back innermost first, each level turned into a string again, so the file keeps
        // its nesting.
        save["RiskerModel"] = riskers.ToJsonString();
        prefs["DDHGame_0"] = save.ToJsonString();
        File.WriteAllText(path, prefs.ToJsonString());
        var output = StartTests.RunStart(LoadAutoSave + "wait 5\n" +
            "screen MapRoot/ActorTransform\n" + Home + "wait 7\n" + SeeResident + "screen GameMain/UIRoot/ActorPanel/BehaviorDesc\nscreen MapRoot/ActorTransform\nquit\n", dir);
        var places = Regex.Matches(output, @"ActorTransform/[^/\n]+ at \((\S+), (\S+),");
        // The first screen shows the edited x, which proves the loaded game used the changed save.
        Assert.Equal("7.5", places[0].Groups[1].Value);
        // After the Home is built and 7 s pass, x must be under 2, so he has left the edge tile.
        Assert.True(float.Parse(places[1].Groups[1].Value) < 2, output);
        Assert.Contains("ActorPanel/BehaviorDesc \"回家休息\"", output);
    }

    /// <summary>
    /// At 240 s he lies by the raid's road, with the second resident beside him to carry him home.
    /// Without rest there he would lie on, and 30 s later he is up.
    /// </summary>
    [Fact]
    public void AFallenResidentCarriedHomeRecoversThere()
    {
        // at 240 s he lies by the raid's road, with 冯静 beside him to carry him home (without rest there he would lie on); 30 s later he is up
        var output = StartTests.RunStart(NewGame + Fall + StartTests.DebugPanel + StartTests.UnlockPart + StartTests.UnlockPart + StartTests.CloseDebugPanel +
            "wait 240\n" + SeeFirstResident + "wait 30\n" + SeeFirstResident + "quit\n");
        Assert.Contains("【郑敏】已经死亡。", output);
        // SeeFirstResident runs twice, so the first match is the state at 240 s and the second the
        // state 30 s later.
        var states = Regex.Matches(output, "ActorPanel/BehaviorDesc \"(.*)\"");
        Assert.Equal("倒下", states[0].Groups[1].Value);
        Assert.NotEqual("倒下", states[1].Groups[1].Value);
    }
}
