// Stand-in for the Unity plug-ins and small engine modules the game names: TextMesh Pro, Spine, Anima2D, TalkingData analytics (recorded locally), Unity IAP (never pays), AI, Networking, Profiling, Bugly crash reporting (recorded locally).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.MaskableGraphic
    {
        public virtual string text { get; set; } = "";
        public float fontSize = 36f;
        public bool richText = true, enableWordWrapping = true;
        public int sortingOrder;
        public void SetText(string value) => text = value;
    }
    public class TextMeshPro : TMP_Text { }
    public class TextMeshProUGUI : TMP_Text { }
}

namespace Spine
{
    public class TrackEntry { public string AnimationName; public bool Loop; public float TimeScale = 1f; }
    public class AnimationState
    {
        readonly Dictionary<int, TrackEntry> m_Tracks = new Dictionary<int, TrackEntry>();
        public float TimeScale = 1f;
        public TrackEntry SetAnimation(int track, string name, bool loop) => m_Tracks[track] = new TrackEntry { AnimationName = name, Loop = loop };
        /// <summary>
        /// AddAnimation here ignores the delay and replaces the track's current entry at once,
        /// unlike Spine, which queues the new animation to start after the current one.
        /// </summary>
        public TrackEntry AddAnimation(int track, string name, bool loop, float delay) => SetAnimation(track, name, loop);
        public TrackEntry GetCurrent(int track) => m_Tracks.TryGetValue(track, out var t) ? t : null;
        public void ClearTracks() => m_Tracks.Clear();
        public void ClearTrack(int track) => m_Tracks.Remove(track);
    }
}

namespace Anima2D
{
    public class SpriteMesh : ScriptableObject { public Sprite sprite; }
    public class SpriteMeshInstance : MonoBehaviour
    {
        public SpriteMesh spriteMesh;
        public Color color = Color.white;
        public int sortingOrder;
        public string sortingLayerName = "Default";
    }
}

public enum AccountType { ANONYMOUS = 0, REGISTERED = 1, SINA_WEIBO = 2, QQ = 3, TENCENT_WEIBO = 4, ND91 = 5, TYPE1 = 11 }
// TalkingData analytics: events are kept in TalkingDataGA.Events and logged
public static class TalkingDataGA
{
    public static readonly List<string> Events = new List<string>();
    internal static void Record(string e) { Events.Add(e); Debug.Log("[TalkingData] " + e); }
    public static void OnStart(string appId, string channelId) => Record("start " + appId + " " + channelId);
    public static void OnEnd() => Record("end");
    public static string GetDeviceId() => "standin-device-0001";
    public static void OnEvent(string actionId, Dictionary<string, object> parameters) =>
        Record("event " + actionId + (parameters == null ? "" : " " + string.Join(",", parameters)));
}
public class TDGAAccount
{
    public string AccountId { get; private set; }
    public static TDGAAccount SetAccount(string accountId) { TalkingDataGA.Record("account " + accountId); return new TDGAAccount { AccountId = accountId }; }
    public void SetAccountType(AccountType type) => TalkingDataGA.Record("account type " + type);
    public void SetAccountName(string name) => TalkingDataGA.Record("account name " + name);
    public void SetLevel(int level) => TalkingDataGA.Record("account level " + level);
    public void SetGameServer(string server) => TalkingDataGA.Record("account server " + server);
}
public static class TDGAMission
{
    public static void OnBegin(string missionId) => TalkingDataGA.Record("mission begin " + missionId);
    public static void OnCompleted(string missionId) => TalkingDataGA.Record("mission completed " + missionId);
    public static void OnFailed(string missionId, string cause) => TalkingDataGA.Record("mission failed " + missionId + " " + cause);
}

// Bugly crash reporting: settings and reported exceptions are kept locally
public static class BuglyAgent
{
    public static readonly List<string> Reports = new List<string>();
    public static string AppId { get; private set; }
    public static bool DebugMode { get; private set; }
    public static void ConfigDebugMode(bool enable) => DebugMode = enable;
    public static void InitWithAppId(string appId) => AppId = appId;
    public static void EnableExceptionHandler() { }
    public static void ReportException(Exception e, string message) { Reports.Add(message + " " + e); Debug.Log("[Bugly] " + message + " " + e.Message); }
    public static void SetUserId(string userId) { }
}

namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    // billing here answers unpaid: no product is owned and a purchase never succeeds
    public static class UnityPurchasing
    {
        public static bool IsPurchased(string productId) => false;
        public static void Purchase(string productId, Action<string, PurchaseFailureReason> onFailed) => onFailed?.Invoke(productId, PurchaseFailureReason.PurchasingUnavailable);
    }
}

namespace UnityEngine.AI
{
    // no navigation mesh here: an agent never finds a path
    public class NavMeshAgent : Behaviour { public bool SetDestination(Vector3 target) => false; }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public string url, error = "network is not available in the stand-in";
        public UnityWebRequest(string url) { this.url = url; }
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);
        /// <summary>
        /// A request here is done at once, with response code 0 and the fixed error text, and no
        /// data ever arrives; Unity's request stays unfinished until the server answers and leaves
        /// error null on success.
        /// </summary>
        public bool isDone => true;
        public long responseCode => 0;
        public AsyncOperation SendWebRequest() { var op = new AsyncOperation(); PlayerLoopRunner.s_Operations.Add(op); return op; }
        public void Dispose() { }
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static bool enabled { get; set; }
        public static void BeginSample(string name) { }
        public static void BeginSample(string name, Object target) { }
        public static void EndSample() { }
        public static long GetTotalAllocatedMemoryLong() => GC.GetTotalMemory(false);
    }
}
