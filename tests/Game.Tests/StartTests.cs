using System;
using System.Diagnostics;
using System.IO;
using Xunit;

public class StartTests
{
    const string VersionClick = "click GameMain/UIRoot/SettingPanel/VersionText\n";
    // from the game: six clicks on the setting panel's version text open the debug login, its password the debug panel
    public const string DebugPanel = "click GameMain/UIRoot/BottomMenuPanel/SystemBtn\nwait 1\n" + VersionClick + VersionClick + VersionClick + VersionClick + VersionClick + VersionClick +
        "wait 0.5\ntype GameMain/UIRoot/DebugLoginPanel/InputField 678678gogo\nclick GameMain/UIRoot/DebugLoginPanel/LoginBtn\nwait 1\n";
    // the debug panel's "unlock a map part" button, and closing the debug and setting panels again
    public const string UnlockPart = "click GameMain/UIRoot/DebugPanel/ScrollView/Content/ElmBtn(Clone)[2]\n";
    public const string CloseDebugPanel = "click GameMain/UIRoot/DebugPanel/CloseBtn\nwait 0.5\nclick GameMain/UIRoot/SettingPanel/CloseBtn\nwait 0.5\n";
    // a new game's first ghost puts the camera at (-1, 7.3), beside the Recruit building; this drag takes it to (0, 7.8), where the tiles below lie
    public const string CameraUp = "mouse down 1200 300\nwait 0.1\nmouse move 1065 233\nwait 0.1\nmouse up 1065 233\nwait 0.1\n";
    // the game at double speed for 120 s reaches day 2 before the first raids can end an undefended game
    public const string DayTwo = "click GameMain/UIRoot/DateMenuPanel/SpeedChangeBtn\nwait 120\n";

    // runs the start program with typed commands on fresh PlayerPrefs, as a player would, and returns what it printed
    public static string RunStart(string commands, string dataPath = null)
    {
        var info = new ProcessStartInfo("dotnet", "exec Start.dll")
        {
            WorkingDirectory = AppContext.BaseDirectory,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        info.Environment["UNITY_PERSISTENT_DATA_PATH"] = dataPath ?? Directory.CreateTempSubdirectory("game").FullName;
        using (var process = Process.Start(info))
        {
            process.StandardInput.Write(commands);
            process.StandardInput.Close();
            var error = process.StandardError.ReadToEndAsync();
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output + error.Result;
        }
    }

    [Fact]
    public void GameStartsToTheLoginScreenWithLoadGameDisabled()
    {
        var output = RunStart("wait 3\nscreen\nquit\n");
        Assert.Contains("UIRoot/LoginPanel/", output);
        Assert.Contains("LoadGameBtn [button disabled]", output);
        Assert.Contains("NewGameBtn [button]", output);
        Assert.Matches("VersionsText \"Beta .*\\(Android_CN\\)\"", output);
    }
}
