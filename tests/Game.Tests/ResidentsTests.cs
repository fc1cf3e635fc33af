using System.Text.RegularExpressions;
using Xunit;

public class ResidentsTests
{
    const string NewGame = "wait 3\nclick GameMain/UIRoot/LoginPanel/NewGameBtn\nwait 1\nclick GameMain/UIRoot/GameStartPanel/StartBtn\nwait 5\n";
    // tap the Recruit building (the camera starts centred on it), accept the first immigrant, close the panel
    const string Accept = "mouse down 960 540\nmouse up 960 540\nwait 1\nscreen GameMain/UIRoot/ImmigrantPanel\n" +
        "click GameMain/UIRoot/ImmigrantPanel/ScrollView/Content/ActorItem(Clone)/AcceptBtn\nwait 1\nclick GameMain/UIRoot/ImmigrantPanel/CloseBtn\n";

    [Fact]
    public void AcceptingAnImmigrantAtTheRecruitBuildingAddsAResidentForGold()
    {
        var output = StartTests.RunStart(NewGame + Accept + "screen GameMain/UIRoot/BottomMenuPanel\nquit\n");
        Assert.Equal(3, Regex.Matches(output, @"ActorItem\(Clone\)\[\d\]/AcceptBtn \[button\]").Count);
        Assert.Contains("ActorItem(Clone)[0]/AcceptBtnText \"100\"", output);
        Assert.Contains("ResidentValueText \"1/5\"", output);
        Assert.Contains("GoldValueText \"4.9K\"", output);
    }

    [Fact]
    public void AResidentWalksAboutByItsIdeas()
    {
        var output = StartTests.RunStart(NewGame + Accept + "wait 5\nscreen MapRoot/ActorTransform\nwait 20\nscreen MapRoot/ActorTransform\n" +
            "click GameMain/UIRoot/BottomMenuPanel/ResidentBtn\nwait 1\nclick GameMain/UIRoot/ResidentPanel/SurvivalInfo/ScrollView/Content/ActorInfo(Clone)/SeeSign\nwait 1\nscreen GameMain/UIRoot/ActorPanel\nquit\n");
        var places = Regex.Matches(output, @"ActorTransform/[^/\n]+ at (\(.*\))");
        Assert.Equal(2, places.Count);
        Assert.NotEqual(places[0].Groups[1].Value, places[1].Groups[1].Value);
        Assert.Contains("ActorPanel/BehaviorDesc \"闲逛\"", output);
    }

    [Fact]
    public void ExpellingAResidentFromTheActorPanelRemovesIt()
    {
        var output = StartTests.RunStart(NewGame + Accept + "click GameMain/UIRoot/BottomMenuPanel/ResidentBtn\nwait 1\n" +
            "click GameMain/UIRoot/ResidentPanel/SurvivalInfo/ScrollView/Content/ActorInfo(Clone)/SeeSign\nwait 1\nclick GameMain/UIRoot/ActorPanel/ExpelBtn\nwait 1\n" +
            "screen GameMain/UIRoot/AlertPanel/InfoText\nclick GameMain/UIRoot/AlertPanel/SureBtn\nwait 1\nscreen MapRoot/ActorTransform\nscreen GameMain/UIRoot/BottomMenuPanel/ResidentValueText\nquit\n");
        Assert.Contains("InfoText \"确定要驱逐这位居民吗？\"", output);
        Assert.DoesNotMatch(@"ActorTransform/[^/\n]+ at", output);
        Assert.Contains("ResidentValueText \"0/5\"", output);
    }
}
