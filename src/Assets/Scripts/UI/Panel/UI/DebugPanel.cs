/*
 * Builds a debug menu whose scroll list holds one button per cheat action, and runs that action
 * when the button is clicked. DebugPanel.Refresh empties the scroll view and adds one element per
 * label, each paired with an Action. A DebugItemSubPanel expects Open to receive the label text
 * and then the callback, and invokes that callback from its click handler. The actions change game
 * models directly and most report the result in a popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using System;
using System.Linq;
using System.Collections.Generic;
using jsonDataLo;


public class DebugItemSubPanel : SubPanel
{
    Text m_Text;
    Action m_Callback;
    protected override void Init()
    {
        base.Init();
        m_Text = opLogicBase.GetComponent<Text>("ElmBtnText");
    }
    /// <summary>
    /// arg[0] must be a string and arg[1] an Action or null. Any other types make the casts throw,
    /// and fewer than two arguments throws. Both are set before base.Open runs.
    /// </summary>
    public override void Open(params object[] arg)
    {
        m_Text.text = (string)arg[0];
        m_Callback = (Action)arg[1];

        base.Open(arg);
    }
    private void ClickHandler (UnityEngine.EventSystems.PointerEventData eData)
    {
        // A null callback makes the click do nothing, which is the state after Hide.
        if (m_Callback != null)
        {
            m_Callback();
        }
    }

    protected override void AddEvent()
    {
        base.AddEvent();
        UIEventListener.Get(DisplayObject, "Click_MapDown").onClick = ClickHandler;
    }
    protected override void RemoveEvent()
    {
        UIEventListener.Get(DisplayObject, "Click_MapDown").onClick = null;
        base.RemoveEvent();
    }
    public override void Hide()
    {
        // Dropping the callback here means a hidden row cannot fire its previous action if it is
        // clicked or reused.
        m_Callback = null;
        base.Hide();
    }
}

/// <summary> 调试界面 </summary>
public class DebugPanel : Panel
{       
    GameObject m_CloseBg;
    GameObject m_CloseBtn;

    ScrollView<DebugItemSubPanel> m_ScrollView;

    public override void Init(Type uiType)
    {
        base.Init(uiType);

        m_CloseBg = opLogicBase.GetGameObject("BackgroundArea");
        m_CloseBtn = opLogicBase.GetGameObject("CloseBtn");

        var scrollRect = opLogicBase.GetComponent<ScrollRect>("ScrollView");
        var eleGo = opLogicBase.GetGameObject("ElmBtn");
        m_ScrollView = new ScrollView<DebugItemSubPanel>();
        m_ScrollView.Init(scrollRect, eleGo);
    }

    public override void Open(object[] args = null)
    {
        base.Open(args);

        // The list is rebuilt on every Open, so the buttons always match the current Refresh
        // entries.
        Refresh();
    }
    void Refresh()
    {
        // Clearing first keeps rows from piling up when the panel is opened more than once.
        m_ScrollView.Clear();
        m_ScrollView.AddElm("招募居民", (Action)AddResident);
        m_ScrollView.AddElm("加金币加科技", (Action)AddGoldAndResearch);
        m_ScrollView.AddElm("解锁地块", (Action)UnLockRandomPart);
        m_ScrollView.AddElm("角色等级+5", (Action)ResidentLevelUp);
        m_ScrollView.AddElm("可跳过广告", (Action)SetSkipAd);
        m_ScrollView.AddElm("5倍速", (Action)SpeedUpx5);
    }

    void AddGoldAndResearch()
    {
        Model<WalletModel, WalletModelEvent>.Instance.Gold += 100000;
        Model<WalletModel, WalletModelEvent>.Instance.Research += 100000;
    }
    void UnLockRandomPart()
    {
        // ToList works on a copy, so removing parts that are not locked leaves the map's own
        // collection unchanged.
        var parts = Model<MapModel, MapModelEventType>.Instance.MapVo.MapParts.ToList();
        // The loop walks backwards so that RemoveAt does not shift the elements still to be
        // checked.
        for (int i = parts.Count - 1; i >= 0; i--)
        {
            if (parts[i].Type != MapPartType.Locked)
            {
                parts.RemoveAt(i);
            }
        }
        // With no locked parts left, nothing is unlocked and no event is sent.
        if (parts.Count > 0)
        {
            // Shuffling and then taking index 0 picks a random locked part. For example, 3 locked
            // parts out of 10 leave a list of 3, and one of those is enabled.
            RandomUtils.Shuffle(parts);
            var targetPart = parts[0];
            Model<MapModel, MapModelEventType>.Instance.RefreshPart(targetPart, MapPartType.Enabled);
            // The event goes out after RefreshPart, so listeners see the part already enabled.
            Model<MapModel, MapModelEventType>.Instance.DispatchEvent(MapModelEventType.MapPartChange,null);
        }
    }
    void CreateWild()
    {
        Model<WildEnemyModel, WildEnemyModelEvent>.Instance.SpawnWildEnemy(Model<UserModel, UserModelEventType>.Instance.PassDay);
    }

    void CopyUserFile()
    {
        Singleton<ModelManager>.Instance.SaveModelCacheData();

        var str = Singleton<UserCacheMananger>.Instance.GetFileBytes();
        TextEditor te = new TextEditor();
        te.text = str;
        te.OnFocus();
        te.Copy();

        Singleton<PopMgr>.Instance.Show("存档已复制到剪贴板.");
    }

    void ResidentLevelUp()
    {
        List<long> residents = Model<RiskerModel, RiskerModelEvent>.Instance.GetResidentList();
        if (residents!=null&& residents.Count > 0)
        {
            for(int i = 0; i < residents.Count; i++)
            {
                var resident = Singleton<MapManager>.Instance.GetUnit<ResidentActor>(residents[i]);
                // Resident ids with no unit on the map are skipped.
                if (resident!=null)
                {
                    for(int j = 0; j < 5; j++)
                    {
                        // Each of the five passes grants the gap between TotalExp and Exp, read
                        // again after the previous grant was written in. For example, TotalExp 100
                        // and Exp 30 grant 70.
                        var addExp = resident.TotalExp-resident.Exp;
                        RewardLo rewardLo = new RewardLo();
                        rewardLo.Type = RewardType.ActorExp;
                        rewardLo.Amount = addExp;
                        // A fresh RewardList is taken from the pool on every pass and written to
                        // this resident's id.
                        var rewardList = Singleton<PoolManager>.Instance.Impl<RewardList>();
                        rewardList.AddReward(rewardLo);
                        rewardList.WriteIn(resident.Id);
                    }
                }
            }
        }

        Singleton<PopMgr>.Instance.Show("所有角色等级+5");
    }

    void SetSkipAd()
    {
        Model<UserModel, UserModelEventType>.Instance.SetPayInfo(PayItemType.SkipAd,1);
        Singleton<PopMgr>.Instance.Show("现在可以跳过广告了");
    }
    

    void AddResident()
    {
        // A new resident is recruited only while ResidentAmount is below ResidentMax. Otherwise
        // only the limit popup is shown.
        if (Model<RiskerModel, RiskerModelEvent>.Instance.ResidentAmount < Model<RiskerModel, RiskerModelEvent>.Instance.ResidentMax)
        {
            var recruit = Model<BuildModel, BuildModelEventType>.Instance.GetSingleBuild(BuildType.Recruit);

            RiskerVo newActor = Model<RiskerModel, RiskerModelEvent>.Instance.GetNewActorVo();
            // The new actor is placed at the world position of the recruit building's iso
            // position. It is then stored, given a home and freed, in that order.
            newActor.Position = Singleton<MapManager>.Instance.GetWorldPosition(recruit.IsoPosition);
            var resident = Model<RiskerModel, RiskerModelEvent>.Instance.UpdateActorVo(newActor);
            Model<BuildModel, BuildModelEventType>.Instance.AllotHome(resident);

            resident.FreeActor();

            Singleton<PopMgr>.Instance.Show("招募了["+ resident.Name + "]");
        }
        else
        {
            Singleton<PopMgr>.Instance.Show("招募人数达到上限");
        }
    }

    void SpeedUpx5()
    {
        Model<UserModel, UserModelEventType>.Instance.GameSpeed = GameSpeedType.X5;
        Singleton<PopMgr>.Instance.Show("游戏速度为5倍");
    }

    public override void Close(bool isDestroy)
    {
        base.Close(isDestroy);

        // The rows are cleared after the base close, so nothing is kept until the next Open
        // rebuilds them.
        m_ScrollView.Clear();
    }
    // ======================================================== 事件 =================================================
    protected override void AddEvent()
    {
        base.AddEvent();
        UIEventListener.Get(m_CloseBtn.gameObject, "Click_MapDown").onClick = CloseClickHandler;
    }

    protected override void RemoveEvent()
    {
        // The close listener is removed before the base teardown, mirroring the order used in
        // AddEvent.
        UIEventListener.Get(m_CloseBtn.gameObject, "Click_MapDown").onClick = null;
        base.RemoveEvent();
    }
    void CloseClickHandler(UnityEngine.EventSystems.PointerEventData pData)
    {
        // The panel asks UIManager to close it by its own runtime type.
        Singleton<UIManager>.Instance.Close(GetType());
    }
    // ======================================================== 事件 =================================================
    public override bool IsPauseTime
    {
        get
        {
            return true;
        }
    }
}
