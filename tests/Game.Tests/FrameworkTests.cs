using System;
using System.Threading;
using Map;
using UnityEngine;
using Xunit;

// the in-process tests share the game's singletons, so they stay in one class; the start-program tests run their own processes in parallel

/// <summary>
/// Loads the shipped LocalData once for the tests that run in this process, through LocalDataMgr.Load and UpdateManager ticks
/// </summary>
public static class LocalData
{
    /// <summary>
    /// -1 means Load has not called back yet. The callback stores the number of update ticks run
    /// before it.
    /// </summary>
    public static int CallbackTick = -1;

    static LocalData()
    {
        int ticks = 0;
        Singleton<LocalDataMgr>.Instance.Load(() => CallbackTick = ticks);
        // The loop stops at 200 ticks (4 s of game time), so a load that never calls back cannot
        // hang the tests. The check on CallbackTick then fails.
        for (int i = 0; i < 200 && CallbackTick < 0; i++)
        {
            ticks++;
            Singleton<UpdateManager>.Instance.OnUpdate(0.02f);
            Thread.Sleep(5);
        }
    }

    /// <summary>
    /// Calling this runs the static constructor, and it runs only once per process.
    /// </summary>
    public static void Ensure()
    {
    }
}

public class FrameworkTests
{
    [Fact]
    public void LocalDataLoadsTheShippedTablesAndCallsBackOnAnUpdateTick()
    {
        LocalData.Ensure();
        // A value above 0 shows the callback came on an update tick, not inside Load itself.
        Assert.True(LocalData.CallbackTick > 0);
        Assert.True(Singleton<LocalDataMgr>.Instance.HasInited);

        var home = BuildConfigLO.Get(2);
        Assert.Equal(BuildType.Home, home.Type);
        Assert.Equal(2, home.Width);
        Assert.Equal(5f, home.DismantleTime);
        Assert.Equal(10, home.Limit[0]);
        Assert.Null(home.Parents);
        Assert.Equal(new[] { 101, 102 }, BuildConfigLO.Get(20).Produces);
        LaMgr.LanguageType = LanguageType.English;
        Assert.Equal("Home", home.Name);
        LaMgr.LanguageType = LanguageType.Chinese;
        Assert.Equal("住宅", LaMgr.GetLa("Build_Name_2"));
        Assert.Equal("Unknown_Key", LaMgr.GetLa("Unknown_Key"));
    }

    [Fact]
    public void TimerCallLaterFiresOnceAfterItsDelay()
    {
        int fired = 0;
        var timers = Singleton<TimerHeap>.Instance;
        timers.CallLater(0.1f, () => fired++);
        // 4 ticks of 0.02 s make 0.08 s, which is short of the 0.1 s delay.
        for (int i = 0; i < 4; i++)
        {
            timers.OnUpdate(0.02f);
        }
        Assert.Equal(0, fired);
        // 10 more ticks bring the total to 0.28 s, well past the delay, and the callback still
        // fires only once.
        for (int i = 0; i < 10; i++)
        {
            timers.OnUpdate(0.02f);
        }
        Assert.Equal(1, fired);
    }

    // with no road beside him, a stroll keeps to the opened ground (Buildable) and never steps onto locked ground, walkable as it is
    [Fact]
    public void AStrollWithNoRoadBesideKeepsToTheOpenedGround()
    {
        var nodes = new ANode[9];
        for (int i = 0; i < nodes.Length; i++)
        {
            nodes[i] = new ANode { IsoPosition = new Vector2Int(i % 3, i / 3), ExtraCost = 1, Type = AStarNodeState.Walkable };
        }
        // Only nodes 4, 5 and 8 are opened ground. The start (1,1) is node 4.
        nodes[4].Type = nodes[5].Type = nodes[8].Type = AStarNodeState.Buildable;
        var aStar = new AStar();
        aStar.InitAStar(nodes, new Vector2Int(3, 3), Vector2Int.zero);
        Assert.Equal(new[] { nodes[4], nodes[5], nodes[8] }, aStar.FindStrollPath(new Vector2Int(1, 1), 5));
    }

    [Fact]
    public void DispatchedEventReachesListenersUntilRemoved()
    {
        var wallet = Model<WalletModel, WalletModelEvent>.Instance;
        object received = null;
        int heard = 0;
        Action<IEventListener<WalletModelEvent>, object> handler = (target, args) => { heard++; received = args; };
        wallet.AddEventListener(WalletModelEvent.GoldUpdate, handler);
        wallet.DispatchEvent(WalletModelEvent.GoldUpdate, 7);
        Assert.Equal(1, heard);
        Assert.Equal(7, received);
        wallet.RemoveEventListener(WalletModelEvent.GoldUpdate, handler);
        // After removal, the handler hears nothing, so heard stays at 1.
        wallet.DispatchEvent(WalletModelEvent.GoldUpdate, 8);
        Assert.Equal(1, heard);
    }
}
