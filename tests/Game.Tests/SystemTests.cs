/*
 * These tests drive the start program end to end through StartTests.RunStart. Each test builds a
 * script of typed commands, runs it, and checks the printed screen dumps with substring or regex
 * matches. Tests about saves share one temporary data directory across two RunStart calls, so the
 * save written when the first run quits is what the second run finds. The wait steps after clicks
 * give panels time to open before a screen command prints them.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// saves, settings, HUD, camera and map input, through the start program
public class SystemTests
{
    /// <summary>
    /// Every UI path in these scripts starts under this root, so the path printed by screen can be
    /// matched with the panel name alone.
    /// </summary>
    const string Root = "GameMain/UIRoot/";
    /// <summary>
    /// Most tests here start from this script. It waits 3 s for the login screen, starts a new game
    /// and gives the map 5 s to load.
    /// </summary>
    const string NewGame = "wait 3\nclick " + Root + "LoginPanel/NewGameBtn\nwait 1\nclick " + Root + "GameStartPanel/StartBtn\nwait 5\n";

    [Fact]
    public void NewGameFromTheGameStartPanelOpensTheMapWithTheHud()
    {
        // The first screen comes before StartBtn so the game start panel's mode toggle is
        // captured; the second shows the map's HUD.
        var output = StartTests.RunStart("wait 3\nclick " + Root + "LoginPanel/NewGameBtn\nwait 1\nscreen\nclick " + Root + "GameStartPanel/StartBtn\nwait 5\nscreen\nquit\n");
        Assert.Contains("GameStartPanel/ToggleBtns/ToggleItem(Clone)/ToggleItemText \"普通模式\"", output);
        Assert.Contains("BottomMenuPanel/GoldValueText \"5K\"", output);
        Assert.Contains("BottomMenuPanel/ResearchValueText \"200\"", output);
        Assert.Contains("第1天 00:00", output);
    }

    [Fact]
    public void QuitAutoSavesAndLoadGameResumesTheAutoSave()
    {
        // The same directory goes to both runs, so the second one sees the auto save and record
        // left by the first run's quit.
        var dir = Directory.CreateTempSubdirectory("game").FullName;
        StartTests.RunStart(NewGame + "quit\n", dir);
        // The first screen checks that LoadGameBtn is now enabled, unlike on the fresh data of
        // StartTests.
        var output = StartTests.RunStart("wait 3\nscreen\nclick " + Root + "LoginPanel/LoadGameBtn\nwait 1\nscreen\nclick " + Root + "UserFilePanel/ScrollView/Content/FileItem(Clone)/LoadBtn\nwait 5\nscreen " + Root + "BottomMenuPanel\nquit\n", dir);
        Assert.Contains("LoadGameBtn [button]", output);
        Assert.Contains("FileItem(Clone)[0]/NameInfoText \"新城镇", output);
        Assert.Contains("BottomMenuPanel/GoldValueText \"5K\"", output);
    }

    [Fact]
    public void HonorHallShowsTheRecordOfAnEarlierGame()
    {
        var dir = Directory.CreateTempSubdirectory("game").FullName;
        StartTests.RunStart(NewGame + "quit\n", dir);
        var output = StartTests.RunStart("wait 3\nclick " + Root + "LoginPanel/HonorHallsBtn\nwait 1\nscreen " + Root + "HonorHallPanel\nquit\n", dir);
        Assert.Contains("HonorHallPanel/TownNameText \"新城镇\"", output);
        Assert.Contains("HonorHallPanel/BuildValueText \"1\"", output);
    }

    [Fact]
    public void SavingToASlotAndLoadingItAfterBackToMainResumesTheGame()
    {
        // The scripts use slot [1] because index [0] of the file list holds the auto save, as the
        // test above reads it.
        var slot = Root + "UserFilePanel/ScrollView/Content/FileItem(Clone)[1]/";
        // The second SaveBtn click on the now filled slot raises the overwrite alert, which
        // SureBtn confirms; BackToMainBtn raises its own alert before the login screen returns.
        var output = StartTests.RunStart(NewGame + "click " + Root + "BottomMenuPanel/SystemBtn\nwait 1\nclick " + Root + "SettingPanel/SaveBtn\nwait 1\nclick " + slot + "SaveBtn\nwait 0.5\n"
            + "click " + slot + "SaveBtn\nwait 0.5\nscreen " + Root + "AlertPanel\nclick " + Root + "AlertPanel/SureBtn\nwait 0.5\nscreen\nclick " + Root + "UserFilePanel/CloseBtn\nwait 0.5\n"
            + "click " + Root + "BottomMenuPanel/SystemBtn\nwait 1\nclick " + Root + "SettingPanel/BackToMainBtn\nwait 0.5\nscreen " + Root + "AlertPanel\nclick " + Root + "AlertPanel/SureBtn\nwait 3\n"
            + "click " + Root + "LoginPanel/LoadGameBtn\nwait 1\nclick " + slot + "LoadBtn\nwait 5\nscreen\nquit\n");
        Assert.Contains("AlertPanel/InfoText \"覆盖这个存档？\"", output);
        Assert.Contains("Text \"保存成功\"", output);
        Assert.Contains("FileItem(Clone)[1]/ManualTitleText \"存档 1\"", output);
        Assert.Contains("AlertPanel/InfoText \"回到主菜单？", output);
        // Both full screens, the one after saving and the one after reloading the slot, must show
        // the starting 5K gold.
        Assert.Equal(2, Regex.Matches(output, "BottomMenuPanel/GoldValueText \"5K\"").Count);
    }

    [Fact]
    public void SettingPanelTogglesMusicAndSwitchesTheLanguage()
    {
        // Clicking MusicInfo turns the music off, so its select image disappears. LaItem(Clone)[2]
        // selects English, and the 3 s wait lets the login screen come back.
        var output = StartTests.RunStart("wait 3\nclick " + Root + "LoginPanel/SettingBtn\nwait 1\nclick " + Root + "SettingPanel/MusicInfo\nscreen " + Root + "SettingPanel\n"
            + "click " + Root + "SettingPanel/LanguageBtn\nwait 1\nclick " + Root + "LanguagePanel/Infos/LaItem(Clone)[2]\nclick " + Root + "LanguagePanel/SureBtn\nwait 3\n"
            + "click " + Root + "LoginPanel/SettingBtn\nwait 1\nscreen\nquit\n");
        Assert.Contains("SettingPanel/LanguageBtnText \"语言：简体中文\"", output);
        Assert.Contains("SettingPanel/SoundSelectImg", output);
        Assert.DoesNotContain("SettingPanel/MusicSelectImg", output);
        Assert.Contains("LoginPanel/LogoEN", output);
        Assert.Contains("SettingPanel/LanguageBtnText \"Language: English\"", output);
    }

    [Fact]
    public void FourClicksOnTheSettingTitleOpenTheLogConsole()
    {
        var clicks = "click " + Root + "SettingPanel/TitleText\n";
        // The screen after three clicks must not show the console and the screen after the fourth
        // must, so the single match proves the fourth click opens it.
        var output = StartTests.RunStart("wait 3\nclick " + Root + "LoginPanel/SettingBtn\nwait 1\n" + clicks + clicks + clicks + "screen\n" + clicks + "wait 1\nscreen\nquit\n");
        Assert.Single(Regex.Matches(output, Root + "LogConsolePanel\n"));
        Assert.Contains("LogConsolePanel/LogText \"", output);
    }

    [Fact]
    public void TownInfoPanelShowsTheTownPageAndTheReportOfThePassedDay()
    {
        var toggles = Root + "TownInfoPanel/ToggleBtns/ToggleItem(Clone)";
        // DayTwo has to run first so a passed day's report exists; the toggles [1] and [2] switch
        // to the pages read by the later screens.
        var output = StartTests.RunStart(NewGame + StartTests.DayTwo + "click " + Root + "BottomMenuPanel/TownBtn\nwait 1\nscreen " + Root + "TownInfoPanel\n"
            + "click " + toggles + "[1]\nwait 0.5\nscreen " + Root + "TownInfoPanel\nclick " + toggles + "[2]\nwait 0.5\nscreen " + Root + "TownInfoPanel\nquit\n");
        Assert.Contains("TownInfo/TownNameText \"新城镇\"", output);
        Assert.Contains("ToggleItemText \"日报\"", output);
        Assert.Matches("DayReportInfo/TotalGoldIncomeValueText \"[+-][0-9]", output);
        // The week report still shows "-", since no week has passed at that point.
        Assert.Contains("WeekReportInfo/TotalGoldIncomeValueText \"-\"", output);
    }

    [Fact]
    public void DraggingTheMapPansTheCameraAndSpacePopsTheScreenSize()
    {
        // The camera's position is printed before and after the drag; Space then brings up the
        // screen size text.
        var output = StartTests.RunStart(NewGame + "screen MapRoot/GameCamera\nmouse down 960 540\nmouse move 1060 600\nmouse up 1060 600\nscreen MapRoot/GameCamera\nkey Space\nwait 0.2\nscreen\nquit\n");
        var at = Regex.Matches(output, "MapRoot/GameCamera at .*");
        Assert.Equal(2, at.Count);
        Assert.NotEqual(at[0].Value, at[1].Value);
        Assert.Contains("\"Screen:1920  1080\"", output);
    }

    [Fact]
    public void ALongDragStopsTheCameraAtTheMapsEdge()
    {
        // The drag runs toward the screen's corner. Because the second identical drag leaves the
        // camera where the first left it, the first must already have reached the edge.
        const string drag = "mouse down 960 540\nmouse move 1900 1000\nmouse up 1900 1000\nwait 0.2\nscreen MapRoot/GameCamera\n";
        var at = Regex.Matches(StartTests.RunStart(NewGame + drag + drag + "quit\n"), "MapRoot/GameCamera at (.*) size");
        Assert.Equal(2, at.Count);
        // Group 1 holds only the position, without the size, so only the place is compared.
        Assert.Equal(at[0].Groups[1].Value, at[1].Groups[1].Value);
    }

    [Fact]
    public void SixClicksOnTheVersionTextOpenTheDebugLoginAndItsPasswordTheDebugPanel()
    {
        var click = "click " + Root + "SettingPanel/VersionText\n";
        // The screen after five clicks must not show the debug login and the screen after the
        // sixth must, hence the single match below.
        var output = StartTests.RunStart("wait 3\nclick " + Root + "LoginPanel/SettingBtn\nwait 1\n" + string.Concat(Enumerable.Repeat(click, 5)) + "screen\n" + click + "wait 0.5\nscreen\n"
            + "type " + Root + "DebugLoginPanel/InputField 678678gogo\nclick " + Root + "DebugLoginPanel/LoginBtn\nwait 1\nscreen\nquit\n");
        Assert.Single(Regex.Matches(output, Root + "DebugLoginPanel\n"));
        Assert.Contains("ElmBtnText \"解锁地块\"", output);
    }

    [Fact]
    public void TheScrollWheelZoomsTheCameraWithinItsLimits()
    {
        // Scroll 1 gives size 3. Scroll 2 gives 1.5 rather than a smaller size, and scroll -5
        // gives 4, so 1.5 and 4 are the asserted bounds.
        var output = StartTests.RunStart(NewGame + "scroll 1\nwait 1\nscreen MapRoot/GameCamera\nscroll 2\nwait 1\nscreen MapRoot/GameCamera\nscroll -5\nwait 1\nscreen MapRoot/GameCamera\nquit\n");
        Assert.Equal(new[] { "3", "1.5", "4" }, Regex.Matches(output, "GameCamera at .* size (.*)").Select(m => m.Groups[1].Value));
    }

    [Fact]
    public void HoldingTheGoldValueShowsItsTooltipUntilReleased()
    {
        var output = StartTests.RunStart(NewGame + "press " + Root + "BottomMenuPanel/GoldValueText\nwait 0.5\nscreen " + Root + "TooltipPanel\n"
            + "release " + Root + "BottomMenuPanel/GoldValueText\nwait 0.5\nscreen " + Root + "TooltipPanel\nquit\n");
        // The tooltip shows the exact 5000 that the bar abbreviates as "5K".
        Assert.Contains("TooltipPanel/Text \"5000\"", output);
        // The ToolTip appears only in the screen before release, so it closes once the value is
        // let go.
        Assert.Single(Regex.Matches(output, "TooltipPanel/ToolTip\n"));
    }

    [Fact]
    public void ComingBackAfterTwentyMinutesAwayGivesTheReLoginRewards()
    {
        // A pause of 300 s brings no reward panel; a pause of 1200 s, 20 minutes, opens it with
        // its away time and rewards.
        var output = StartTests.RunStart(NewGame + "pause 300\nwait 0.5\nscreen\npause 1200\nwait 0.5\nscreen " + Root + "ReLoginRewardPanel\n"
            + "click " + Root + "ReLoginRewardPanel/CloseBtn\nwait 0.5\nscreen " + Root + "BottomMenuPanel\nquit\n");
        Assert.Single(Regex.Matches(output, Root + "ReLoginRewardPanel\n"));
        Assert.Contains("ReLoginRewardPanel/DescText \"你离开了0h20m", output);
        Assert.Contains("ReLoginRewardPanel/GoldValueText \"金币+50\"", output);
        // The 205 shown is the starting 200 research of a new game plus the reward.
        Assert.Contains("ResearchValueText \"205\"", output);
    }

    [Fact]
    public void TappingTheRecruitBuildingOpensImmigrantsAndRightClickClosesThem()
    {
        // the Recruit building stands on the tile under the camera's centre, a little above it on screen
        var output = StartTests.RunStart(NewGame + "mouse down 960 570\nmouse up 960 570\nwait 1\nscreen\nkey Mouse1\nwait 1\nscreen\nquit\n");
        // The panel must show in the screen after the tap and be gone after the right mouse button
        // (Mouse1), so only one match.
        Assert.Single(Regex.Matches(output, Root + "ImmigrantPanel\n"));
    }
}
