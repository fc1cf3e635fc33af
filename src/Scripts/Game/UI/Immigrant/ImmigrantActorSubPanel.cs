/*
 * Displays one recruitable immigrant as a card and handles buying it. Open stores the resident id
 * plus the sorting layer and order for the pooled actor skin. Refresh looks the immigrant up in
 * RiskerModel and fills the name, four ability values with bar strings, three nature labels with
 * tooltips, the sex icon and the recruit price. The price always refers to the next resident, so
 * the gold colour check and the accept click both read the cost row at ResidentAmount + 1. The
 * skin is taken from PoolManager on the first Refresh and returned on Hide.
 */
using System.Collections.Generic;
using Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ImmigrantActorSubPanel : SubPanel {
    /// <summary>
    /// Both lists get three entries in Init, filled in the same order, so index i in each list
    /// refers to the same label.
    /// </summary>
    private List<Text> m_NatureList = new List<Text>();
    private List<TooltipBinder> m_NatureTooltipList = new List<TooltipBinder>();

    private Transform m_ActorTransform;
    private Text m_NameText;
    private Text m_BattleAbilityText;
    private Text m_BattleAbilityProgressText;
    private Text m_WorkAbilityText;
    private Text m_WorkAbilityProgressText;
    private Text m_ExploreAbilityText;
    private Text m_ExploreAbilityProgressText;
    private Text m_ResearchAbilityText;
    private Text m_ResearchAbilityProgressText;
    private RawImage m_MaleIcon;
    private RawImage m_FemaleIcon;
    private GameButton m_AcceptBtn;
    private AdvancedText m_AcceptBtnText;
    
    private ResidentActorSkin m_Skin;

    private long m_Id;
    private string m_SortLayerName;
    private int m_SortingOrder;

    private static readonly Color UsefulNatureColor = new Color(0.078f, 0.729f, 0.827f);
    private static readonly Color HarmfulNatureColor = new Color(0.827f, 0.219f, 0.078f);
    private static readonly Color GoldNormalColor = new Color(1f, 0.866f, 0f);
    private static readonly Color GoldNotEnoughColor = new Color(1f, 0.1f, 0f);

    protected override void Init() {
        base.Init();
        m_ActorTransform = opLogicBase.GetGameObject("ActorContainer").transform;
        m_NameText = opLogicBase.GetGameObject("NameText").GetComponent<Text>();
        m_BattleAbilityText = opLogicBase.GetComponent<Text>("BattleAbilityValueText");
        m_BattleAbilityProgressText = opLogicBase.GetComponent<Text>("BattleAbilityProgressText");
        m_WorkAbilityText = opLogicBase.GetComponent<Text>("WorkAbilityValueText");
        m_WorkAbilityProgressText = opLogicBase.GetComponent<Text>("WorkAbilityProgressText");
        m_ExploreAbilityText = opLogicBase.GetComponent<Text>("ExploreAbilityValueText");
        m_ExploreAbilityProgressText = opLogicBase.GetComponent<Text>("ExploreAbilityProgressText");
        m_ResearchAbilityText = opLogicBase.GetComponent<Text>("ResearchAbilityValueText");
        m_ResearchAbilityProgressText = opLogicBase.GetComponent<Text>("ResearchAbilityProgressText");
        m_MaleIcon = opLogicBase.GetComponent<RawImage>("MaleIcon");
        m_FemaleIcon = opLogicBase.GetComponent<RawImage>("FemaleIcon");
        m_AcceptBtn = opLogicBase.GetComponent<GameButton>("AcceptBtn");
        m_AcceptBtnText = opLogicBase.GetComponent<AdvancedText>("AcceptBtnText");
        m_NatureList.Add(opLogicBase.GetComponent<Text>("Nature_1_Text"));
        m_NatureList.Add(opLogicBase.GetComponent<Text>("Nature_2_Text"));
        m_NatureList.Add(opLogicBase.GetComponent<Text>("Nature_3_Text"));

        m_NatureTooltipList.Add(opLogicBase.GetComponent<TooltipBinder>("Nature_1_Text"));
        m_NatureTooltipList.Add(opLogicBase.GetComponent<TooltipBinder>("Nature_2_Text"));
        m_NatureTooltipList.Add(opLogicBase.GetComponent<TooltipBinder>("Nature_3_Text"));
    }

    /// <summary>
    /// 打开界面并初始化相关数据
    /// 参数一：居民ID
    /// 参数二：SortLayerName
    /// 参数三：SortingOrder
    /// </summary>
    public override void Open(params object[] arg) {
        // The expected argument order is a long id, a string layer name and an int order; the
        // casts throw on other types. These are set before calling base.Open, so they already hold
        // the new values during that call.
        m_Id = (long)arg[0];
        m_SortLayerName = (string)arg[1];
        m_SortingOrder = (int)arg[2];
        base.Open(arg);
    }

    public override void Refresh() {
        base.Refresh();

        // An id of 0 or less skips all card filling; only the price colour at the end is still
        // updated.
        if (m_Id > 0) {
            var immigrantVo = Model<RiskerModel, RiskerModelEvent>.Instance.GetImmigrantVo(m_Id);

            m_ActorTransform.gameObject.SetActive(true);
            // The skin is built once per show and kept by later Refresh calls; Hide returns it to
            // the pool and clears the field, so the next Refresh builds a fresh one.
            if (m_Skin == null) {
                m_Skin = Singleton<PoolManager>.Instance.Impl<ResidentActorSkin>();
                m_Skin.Init((ResidentSkinVo)immigrantVo.SkinVo, PrefabSubFolderName.ActorSkinRoots, m_ActorTransform);
                m_Skin.Scale = 40;
                // Layer 5 is Unity's built-in UI layer; the sorting layer and order come from Open
                // and can be changed later through SetSortLayer.
                m_Skin.Layer = 5;
                m_Skin.SortLayerName = m_SortLayerName;
                m_Skin.SortingOrder = m_SortingOrder;
                m_Skin.Visible = true;
            }

            m_NameText.text = immigrantVo.Name;

            m_BattleAbilityText.text = immigrantVo.BaseProVo.BaseBattleAbility.ToString();
            m_WorkAbilityText.text = immigrantVo.BaseProVo.BaseWorkAbility.ToString();
            m_ExploreAbilityText.text = immigrantVo.BaseProVo.BaseExploreAbility.ToString();
            m_ResearchAbilityText.text = immigrantVo.BaseProVo.BaseResearchAbility.ToString();


            // Each bar shows the immigrant's base ability against the model's maximum for that
            // ability; see GetSignStr.
            m_BattleAbilityProgressText.text = GetSignStr("/", Model<RiskerModel, RiskerModelEvent>.Instance.ProFactor.BattleAbilityMax, immigrantVo.BaseProVo.BaseBattleAbility);
            m_WorkAbilityProgressText.text = GetSignStr("/", Model<RiskerModel, RiskerModelEvent>.Instance.ProFactor.WorkAbilityMax, immigrantVo.BaseProVo.BaseWorkAbility);
            m_ExploreAbilityProgressText.text = GetSignStr("/", Model<RiskerModel, RiskerModelEvent>.Instance.ProFactor.ExploreAbilityMax, immigrantVo.BaseProVo.BaseExploreAbility);
            m_ResearchAbilityProgressText.text = GetSignStr("/", Model<RiskerModel, RiskerModelEvent>.Instance.ProFactor.ResearchAbilityMax, immigrantVo.BaseProVo.BaseResearchAbility);

            int count = m_NatureList.Count;
            // Loops over the three labels, so immigrantVo.Natures must hold at least three
            // entries. Each nature's config gives its name, its tooltip text and its colour by
            // GainType, and any other GainType leaves the previous colour in place.
            for (int i = 0; i < count; i++) {
                var natureText = m_NatureList[i];
                var natureLo = Actor.NatureConfigLO.Get(immigrantVo.Natures[i]);
                natureText.text = natureLo.Name;
                switch (natureLo.EffectType) {
                    case GainType.Normal:
                        natureText.color = Color.white;
                        break;
                    case GainType.Good:
                        natureText.color = UsefulNatureColor;
                        break;
                    case GainType.Bad:
                        natureText.color = HarmfulNatureColor;
                        break;
                }

                var natureTooltip = m_NatureTooltipList[i];
                natureTooltip.Type = TooltipType.Text;
                natureTooltip.Tooltip = natureLo.Desc;
            }

            if (immigrantVo.Sex == SexType.Male) {
                m_MaleIcon.gameObject.SetActive(true);
                m_FemaleIcon.gameObject.SetActive(false);
            }
            else {
                m_MaleIcon.gameObject.SetActive(false);
                m_FemaleIcon.gameObject.SetActive(true);
            }

            // This is the cost of the next recruit: with 4 residents, the row for 5 is used. With
            // no row, the button keeps its previous text.
            var recruitCostLo = Actor.RecruitCostConfigLO.Get(Model<RiskerModel, RiskerModelEvent>.Instance.ResidentAmount + 1);
            if (recruitCostLo != null)
            {
                m_AcceptBtnText.text = recruitCostLo.Cost.ToString();
            }
        }

        // Called with null arguments so the price colour matches the current gold right away
        // instead of waiting for the next GoldUpdate event.
        GoldUpdateHandler(null, null);
    }

    /// <summary>
    /// Builds a rich text bar: cur copies of sign wrapped in a green colour tag, then max minus cur
    /// uncoloured copies. For sign "/", max 5 and cur 3, the result is
    /// &lt;color=#4DD213&gt;///&lt;/color&gt;//. When cur is at least max, no uncoloured part
    /// follows.
    /// </summary>
    private string GetSignStr(string sign, int max, int cur) {
        string str = "<color=#4DD213>";

        for (int i = 0; i < cur; i++) {
            str += sign;
        }

        str += "</color>";

        var residue = max - cur;
        for (int i = 0; i < residue; i++) {
            str += sign;
        }

        return str;
    }

    /// <summary>
    /// ImmigrantPanel calls this when its sort order changes. It stores the values for a skin built
    /// later and applies them at once to an existing skin.
    /// </summary>
    public void SetSortLayer(string sortLayerName, int sortingOrder) {
        m_SortLayerName = sortLayerName;
        m_SortingOrder = sortingOrder;

        if (m_Skin != null) {
            m_Skin.SortLayerName = m_SortLayerName;
            m_Skin.SortingOrder = m_SortingOrder;
        }
    }

    /// <summary>
    /// Listens for gold changes to recolour the price and routes accept clicks; RemoveEvent undoes
    /// both with the same listener key.
    /// </summary>
    protected override void AddEvent() {
        base.AddEvent();

        Model<WalletModel, WalletModelEvent>.Instance.AddEventListener(WalletModelEvent.GoldUpdate, GoldUpdateHandler);
        UIEventListener.Get(m_AcceptBtn.gameObject, "Click_MapDown").onClick = AcceptClickHandler;
    }

    protected override void RemoveEvent() {
        Model<WalletModel, WalletModelEvent>.Instance.RemoveEventListener(WalletModelEvent.GoldUpdate, GoldUpdateHandler);
        UIEventListener.Get(m_AcceptBtn.gameObject, "Click_MapDown").onClick = null;
        base.RemoveEvent();
    }

    /// <summary>
    /// Colours the price red when current gold is below the next recruit's cost and yellow
    /// otherwise; with no cost row the colour is left unchanged. The parameters are unused, so
    /// Refresh can call it with nulls.
    /// </summary>
    private void GoldUpdateHandler(IEventListener<WalletModelEvent> target, object args) {
        var recruitCostLo = Actor.RecruitCostConfigLO.Get(Model<RiskerModel, RiskerModelEvent>.Instance.ResidentAmount + 1);
        if (recruitCostLo != null)
        {
            if (Model<WalletModel, WalletModelEvent>.Instance.Gold < recruitCostLo.Cost)
            {
                m_AcceptBtnText.color = GoldNotEnoughColor;
            }
            else
            {
                m_AcceptBtnText.color = GoldNormalColor;
            }
        }
    }

    /// <summary>
    /// The checks run in order: resident limit, then gold. The limit comes from the number of
    /// enabled map parts, and a missing limit row gives 0, which blocks every recruit. Only after
    /// both checks pass is gold deducted, the spend logged as a negative amount and the immigrant
    /// accepted. With no cost row, the click does nothing.
    /// </summary>
    private void AcceptClickHandler(PointerEventData eData) {
        var residentLimitConfigLOMax = Actor.ResidentLimitConfigLO.Get(Singleton<MapManager>.Instance.MapPartEnableAmount);
        var residentLimitMax = residentLimitConfigLOMax != null ? residentLimitConfigLOMax.Limit : 0;
        if (Model<RiskerModel, RiskerModelEvent>.Instance.ResidentAmount >= residentLimitMax) {
            Singleton<PopMgr>.Instance.Show(LaMgr.GetLa("Resident_Pop_AmountLimit"));
            return;
        }

        var recruitCostLo = Actor.RecruitCostConfigLO.Get(Model<RiskerModel, RiskerModelEvent>.Instance.ResidentAmount + 1);
        if (recruitCostLo != null) {
            if (Model<WalletModel, WalletModelEvent>.Instance.Gold < recruitCostLo.Cost) {
                Singleton<PopMgr>.Instance.Show(LaMgr.GetLa("Common_Pop_NotEnoughGold"));
                return;
            }

            Model<WalletModel, WalletModelEvent>.Instance.Gold -= recruitCostLo.Cost;
            Model<UserModel, UserModelEventType>.Instance.AddOtherCostLog(-recruitCostLo.Cost);
            Model<RiskerModel, RiskerModelEvent>.Instance.AcceptImmigrant(m_Id);
        }
    }

    public override void Hide() {
        // Returns the skin to the pool before hiding and clears the field, so Refresh and
        // SetSortLayer do not touch a pooled object.
        if (m_Skin != null) {
            Singleton<PoolManager>.Instance.Recover(m_Skin);
            m_Skin = null;
        }

        base.Hide();
    }
}
