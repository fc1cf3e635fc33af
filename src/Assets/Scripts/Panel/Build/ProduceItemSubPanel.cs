/*
 * Shows one row of a building's production list. The row covers the entry's name and quality,
 * whether it is unlocked, its cost or reward, the building's stock against capacity, the product's
 * price, and a start/stop button. The owner passes the building proxy, the config entry, the
 * current producing flag and a click callback to Open. Clicks are handed to that callback along
 * with this row, and the owner sets IsProducing. Research buildings show a reward line in place of
 * cost, stock and price. Tooltip text is built on demand by GetTips, and Hide clears the row's
 * state so it can be pooled and reopened.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Actor;
using Items;
using UnityEngine.EventSystems;

// 这是居住地官窗口上面的某一条生产内容对象

public class ProduceItemSubPanel : SubPanel
{
    #region UI接口变量
    // 生产名称
    private AdvancedText m_NameText;
    // 解锁描述
    private AdvancedText m_LockDescText;
    // 消耗信息组件
    private GameObject m_CostInfo;
    // 消耗值
    private Text m_CostLable;
    // 消耗值
    private Text m_CostText;
    // 解锁信息组件
    private GameObject m_UnlockInfo;
    // 解锁值
    private Text m_UnlockText;
    // 容量信息组件
    private GameObject m_CapacityInfo;
    // 存量值
    private Text m_CapacityText;
    // 价格信息组件
    private GameObject m_PriceInfo;
    // 价格值
    private Text m_PriceText;
    // 生产触发按钮
    private GameButton m_ProduceBtn;
    // 生产触发按钮启动时的图片状态
    private GameObject m_ProduceBtnStartGo;
    // 生产触发按钮停止时的图片状态
    private GameObject m_ProduceBtnStopGo;
    // 生产触发按钮未解锁状态图片状态
    private GameObject m_ProduceBtnUnlockGo;
    // 物品Tips控制组件。这里是动态显示的模式，具体的接口见 GetTips 方法
    private TooltipBinder m_Tooltip;
    #endregion

    // 当前显示的配置对象
    private ProduceConfigLO m_Lo;

    // 当前正在生产的内容（这个是由外部控制的，开门的时候处理）
    private bool m_IsProducing;
    // 生产按钮的回调
    private Action<ProduceItemSubPanel> m_ProduceBtnHandler;
    // 建造代理
    private BuildProxy m_Proxy;

    /// <summary>
    /// 品质背景列表
    /// </summary>
    private List<GameObject> m_QualityBgList = new List<GameObject>();

    #region 生命周期性方法
    protected override void Init()
    {
        base.Init();
        m_NameText = opLogicBase.GetComponent<AdvancedText>("ProduceNameText");
        m_LockDescText = opLogicBase.GetComponent<AdvancedText>("LockDescText");
        m_CostInfo = opLogicBase.GetGameObject("CostInfo");
        m_UnlockInfo = opLogicBase.GetGameObject("UnlockInfo");
        m_CapacityInfo = opLogicBase.GetGameObject("CapacityInfo");
        m_PriceInfo = opLogicBase.GetGameObject("PriceInfo");
        m_Tooltip = opLogicBase.GetComponent<TooltipBinder>("TooltipArea");
        m_CostLable = opLogicBase.GetComponent<Text>("CostText");
        m_CostText = opLogicBase.GetComponent<Text>("CostValueText");
        m_UnlockText = opLogicBase.GetComponent<Text>("UnlockValueText");
        m_CapacityText = opLogicBase.GetComponent<Text>("CapacityValueText");
        m_PriceText = opLogicBase.GetComponent<Text>("PriceValueText");
        m_ProduceBtn = opLogicBase.GetComponent<GameButton>("ProduceBtn");
        m_ProduceBtnStartGo = opLogicBase.GetGameObject("StartImageState");
        m_ProduceBtnStopGo = opLogicBase.GetGameObject("StopImageState");
        m_ProduceBtnUnlockGo = opLogicBase.GetGameObject("UnlockImageState");
        // Caches the six backgrounds Quality0 to Quality5 in order, so a list index equals the
        // quality value that UpdateQualityBg compares against.
        for (int i = 0; i < 6; i++)
        {
            m_QualityBgList.Add(opLogicBase.GetGameObject("Quality" + i));
        }
    }

    public override void Open(params object[] arg)
    {
        // Open expects, in order: the building proxy, the production config, the current producing
        // flag and the click callback. They are stored before base.Open, so they are already set
        // if the base opening goes on to AddEvent or Refresh, both of which read them.
        m_Proxy = (BuildProxy)arg[0];
        m_Lo = (ProduceConfigLO)arg[1];
        m_IsProducing = (bool)arg[2];
        m_ProduceBtnHandler = (Action<ProduceItemSubPanel>)arg[3];
        // Dynamic mode makes the tooltip call GetTips each time it is shown, so the text follows
        // the current m_Lo instead of being fixed at open.
        m_Tooltip.Type = TooltipType.Dynamic;
        m_Tooltip.DynamicDescFunc = GetTips;
        base.Open(arg);
    }

    public override void Refresh()
    {
        m_NameText.text = m_Lo.Name;
        m_NameText.color = QualityUtils.GetColor(m_Lo.Quality);
        UpdateQualityBg(m_Lo.Quality);
        // Unlocked entries show cost or reward info and the start/stop button. Locked entries show
        // only the research cost to unlock and the lock image.
        if (Model<BuildModel, BuildModelEventType>.Instance.IsUnlockProduce(m_Lo.id))
        {
            m_CostInfo.SetActive(true);
            m_UnlockInfo.SetActive(false);
            m_ProduceBtnUnlockGo.SetActive(false);
            m_LockDescText.gameObject.SetActive(false);
            // Fills the stock text now. After this, the CapacityUpdate listener added in AddEvent
            // keeps it current.
            CapacityUpdateHandler();
            if (m_Proxy.Lo.Type == BuildType.Research)
            {
                // 这一类的生产是消耗类的，不会涉及到容量存量问题
                m_CapacityInfo.SetActive(false);
                m_PriceInfo.SetActive(false);
                // For research buildings the cost row becomes a reward row showing the research
                // reward of Rewards. If that reward list cannot be resolved, m_CostText keeps
                // whatever text it had before.
                m_CostLable.text = LaMgr.GetLa("ProduceSubPanel_RewardLabel");
                if (m_Lo.Rewards != null)
                {
                    RewardList rewardList = Model<RewardModel, BaseModelEvent>.Instance.GetRewardList(m_Lo.Rewards);
                    if (rewardList != null)
                    {
                        string desc = GetSimpleReward(rewardList, RewardType.Research);
                        m_CostText.text = desc;
                        // The reward is colored as quality 1, while the "none" text uses quality
                        // 0.
                        m_CostText.color = QualityUtils.GetColor(1);
                    }
                }
                else
                {
                    m_CostText.text = LaMgr.GetLa("ProduceSubPanel_NoneDesc");
                    m_CostText.color = QualityUtils.GetColor(0);
                }
            }
            else
            {
                m_CapacityInfo.SetActive(true);
                m_PriceInfo.SetActive(true);
                m_CostLable.text = LaMgr.GetLa("ProduceSubPanel_CostLabel");
                // A NeedItem of zero or less means nothing is consumed. Example: a consumed item
                // named Wood with NeedItemAmount 3 reads "Woodx3".
                if (m_Lo.NeedItem > 0)
                {
                    ItemConfigLO consumeItem = ItemConfigLO.Get(m_Lo.NeedItem);
                    m_CostText.text = consumeItem.Name + "x" + Lo.NeedItemAmount;
                    m_CostText.color = QualityUtils.GetColor(consumeItem.Quality);
                }
                else
                {
                    m_CostText.text = LaMgr.GetLa("ProduceSubPanel_NoneDesc");
                    m_CostText.color = QualityUtils.GetColor(0);
                }
                // The price shown belongs to the produced item, not the consumed one.
                ItemConfigLO lo = ItemConfigLO.Get(m_Lo.ProduceItem);
                m_PriceText.text = lo.Price.ToString();
            }
        }
        else
        {
            m_CostInfo.SetActive(false);
            m_UnlockInfo.SetActive(true);
            m_CapacityInfo.SetActive(false);
            m_PriceInfo.SetActive(false);
            m_ProduceBtnStartGo.SetActive(false);
            m_ProduceBtnStopGo.SetActive(false);
            m_ProduceBtnUnlockGo.SetActive(true);
            m_LockDescText.gameObject.SetActive(true);
            // Example: if the research label reads "Research" and ResearchCost is 200, the text is
            // "Research:200".
            m_UnlockText.text = LaMgr.GetLa("Common_Reward_ResearchName") + ":" + Lo.ResearchCost;
        }
        // Re-running the setter syncs the start, stop and lock images with the unlock state
        // checked above. The unlocked branch hides only the lock image and never picks between
        // start and stop.
        IsProducing = IsProducing;
    }

    /// <summary>
    /// Builds the tooltip text each time it is requested. A locked entry gets a single unlock hint,
    /// and a research entry gets its time and cooldown. Any other entry gets a multi-line item
    /// description, in which the effect, reward, cooldown and equipment-property lines appear only
    /// when their data exists.
    /// </summary>
    private string GetTips(object[] args)
    {
        string text = null;
        if (Model<BuildModel, BuildModelEventType>.Instance.IsUnlockProduce(m_Lo.id))
        {
            if (m_Proxy.Lo.Type == BuildType.Research)
            {
                // 研究类型的功能描述
                text = LaMgr.GetLa("ProduceSubPanel_ResearchTimeLabel") + m_Lo.Time + "\n";
                text += LaMgr.GetLa("ProduceSubPanel_ResearchCoolTimeLabel") + m_Lo.Cooldown + LaMgr.GetLa("Common_SecondDesc");
            }
            else
            {
                // 生产物品的功能描述
                ItemConfigLO lo = ItemConfigLO.Get(m_Lo.ProduceItem);
                // Besides building the text, this branch also refreshes the row's price label from
                // the produced item.
                m_PriceText.text = lo.Price.ToString();
                // 生产物品名称
                text = LaMgr.GetLa("ProduceSubPanel_ItemNameLabel") + lo.Name + "\n";
                // 生产物品效果
                if (lo.UseRewards != null)
                {
                    RewardList list = Model<RewardModel, BaseModelEvent>.Instance.GetRewardList(lo.UseRewards);
                    if (list != null)
                    {
                        text += LaMgr.GetLa("ProduceSubPanel_ItemEffectLabel") + list.GetDesc(",") + "\n";
                    }
                }
                // 生产物品等级
                text += LaMgr.GetLa("ProduceSubPanel_ItemLevelLabel") + "Lv." + lo.Level + "\n";
                // 生产物品可使用等级
                text += LaMgr.GetLa("ProduceSubPanel_ItemUseLevelLabel") + "Lv." + lo.UseLevel + "\n";
                // 需要生产物品时间
                text += LaMgr.GetLa("ProduceSubPanel_ProduceTimeLabel") + m_Lo.Time + LaMgr.GetLa("Common_SecondDesc") + "\n";
                // 生产之后的奖励
                if (m_Lo.Rewards != null)
                {
                    RewardList rewardList = Model<RewardModel, BaseModelEvent>.Instance.GetRewardList(m_Lo.Rewards);
                    if (rewardList != null)
                    {
                        // Only gold and experience rewards are listed, each followed by a space,
                        // and the reward line is skipped when both are missing. Example: with only
                        // gold, the line is the label, the gold description, a space and a
                        // newline.
                        string goldDesc = GetSimpleReward(rewardList, RewardType.ActorGold);
                        string expDesc = GetSimpleReward(rewardList, RewardType.ActorExp);
                        if (!string.IsNullOrEmpty(goldDesc) || !string.IsNullOrEmpty(expDesc))
                        {
                            text += LaMgr.GetLa("ProduceSubPanel_ProduceRewardLabel");
                            text += !string.IsNullOrEmpty(goldDesc) ? goldDesc + " " : "";
                            text += !string.IsNullOrEmpty(expDesc) ? expDesc + " " : "";
                            text += "\n";
                        }
                    }
                }
                // The cooldown line is added only when Cooldown is positive.
                text += (m_Lo.Cooldown > 0) ? (LaMgr.GetLa("ProduceSubPanel_ProduceCoolTimeLabel") + m_Lo.Cooldown + LaMgr.GetLa("Common_SecondDesc") + "\n") : "";
                if (lo.Pro != null)
                {
                    List<string> equipPro = EquipUtils.GetEquipProDescList(lo.Pro);
                    if (equipPro != null)
                    {
                        for (int i = 0; i < equipPro.Count; i++)
                        {
                            text += equipPro[i] + "\n";
                        }
                    }
                }
                // The item's own description ends the text, with no trailing newline.
                text += lo.Desc;
            }
        }
        else
        {
            text = LaMgr.GetLa("ProduceSubPanel_UnlockDesc");
        }
        return text;
    }

    private string GetSimpleReward(RewardList rewards, RewardType type)
    {
        // Returns null when the list is null or holds no parser for this reward type. Callers
        // check for null or empty before appending the result.
        if (rewards != null)
        {
            IRewardParser gold = rewards.GetSimpleParser(type);
            if (gold != null)
            {
                return gold.Desc(1);
            }
        }
        return null;
    }

    /// <summary>
    /// 控制背景颜色
    /// </summary>
    /// <param name="quality"></param>
    private void UpdateQualityBg(int quality)
    {
        // At most one background is active: the one whose index equals quality. A quality outside
        // 0 to 5 leaves all six hidden.
        for (int i = 0; i < m_QualityBgList.Count; i++)
        {
            if (i == quality)
            {
                m_QualityBgList[i].SetActive(true);
            }
            else
            {
                m_QualityBgList[i].SetActive(false);
            }
        }
    }
    #endregion

    #region 逻辑交互方法
    protected override void AddEvent()
    {
        base.AddEvent();
        // While the row is open, stock changes on the proxy re-run CapacityUpdateHandler.
        // RemoveEvent unsubscribes the same handler through m_Proxy, so the proxy must still be
        // set when it runs.
        m_Proxy.AddEventListener(BuildUpdateType.CapacityUpdate, CapacityUpdateHandler);
        UIEventListener.Get(m_ProduceBtn.gameObject).onClick = ProduceClickHandler;
    }

    protected override void RemoveEvent()
    {
        base.RemoveEvent();
        m_Proxy.RemoveEventListener(BuildUpdateType.CapacityUpdate, CapacityUpdateHandler);
        UIEventListener.Get(m_ProduceBtn.gameObject).onClick = null;
    }

    /// <summary>
    /// 容量更新处理
    /// </summary>
    private void CapacityUpdateHandler(IEventListener<BuildUpdateType> target = null, object args = null)
    {
        // The default arguments let Refresh call this directly. The null check skips the update
        // once Hide has cleared the proxy. Example: 12 units stored with StoreCapacityMax 50 shows
        // "12/50".
        if (m_Proxy != null)
        {
            int amount = m_Proxy.GetItemAmount(m_Lo.ProduceItem);
            m_CapacityText.text = amount + "/" + m_Proxy.StoreCapacityMax;
        }
    }
    #endregion

    #region 界面交互方法
    private void ProduceClickHandler(PointerEventData eData)
    {
        // The click does not change IsProducing here. The callback receives this row so its
        // receiver can read Lo and then set IsProducing itself.
        if (m_ProduceBtnHandler != null)
        {
            m_ProduceBtnHandler(this);
        }
    }
    #endregion

    #region 属性方法
    /// <summary>
    /// 是否触发了生产
    /// </summary>
    public bool IsProducing
    {
        get
        {
            return m_IsProducing;
        }
        set
        {
            m_IsProducing = value;
            // An unlocked entry shows the stop image while producing and the start image
            // otherwise. A locked entry shows only the lock image, whatever the flag holds.
            if (Model<BuildModel, BuildModelEventType>.Instance.IsUnlockProduce(m_Lo.id))
            {
                m_ProduceBtnUnlockGo.SetActive(false);
                if (m_IsProducing)
                {
                    m_ProduceBtnStopGo.SetActive(true);
                    m_ProduceBtnStartGo.SetActive(false);
                }
                else
                {
                    m_ProduceBtnStopGo.SetActive(false);
                    m_ProduceBtnStartGo.SetActive(true);
                }
            }
            else
            {
                m_ProduceBtnStartGo.SetActive(false);
                m_ProduceBtnStopGo.SetActive(false);
                m_ProduceBtnUnlockGo.SetActive(true);
            }
        }
    }

    /// <summary>
    /// 当前显示的配置对象
    /// </summary>
    public ProduceConfigLO Lo
    {
        get
        {
            return m_Lo;
        }
    }
    #endregion

    #region 对象池方法
    public override void Hide()
    {
        // After base.Hide, the proxy, config and flag are reset so a pooled row carries nothing
        // into its next Open.
        base.Hide();
        m_Proxy = null;
        m_Lo = null;
        m_IsProducing = false;
    }
    #endregion
}
