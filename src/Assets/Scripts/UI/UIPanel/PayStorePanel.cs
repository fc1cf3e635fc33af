/*
 * Lists the purchasable items for the current platform and starts a platform purchase when a buy
 * button is pressed. Init builds one row for each config entry whose platform matches the user's,
 * in ascending Id order, and maps each row's buy button to its config. Open hides the buy buttons
 * of non-consumables the user already owns. A click shows a loading mask and calls
 * UnityPurchasing.Purchase with the item's platform key. On failure, the mask is closed, the
 * failure is logged and a message pops up.
 */
using System.Collections.Generic;
using Player;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// 内购商店：列出当前平台的付费商品，购买走平台计费
/// </summary>
public class PayStorePanel : Panel
{
    private GameObject m_CloseBg;
    private GameObject m_CloseBtn;
    private Transform m_ItemContainer;
    private GameObject m_ItemOriginalGo;

    // 购买按钮 -> 商品
    private Dictionary<GameObject, PayItemConfgLO> m_BuyBtns = new Dictionary<GameObject, PayItemConfgLO>();

    public override void Init(System.Type uiType)
    {
        base.Init(uiType);
        m_CloseBg = opLogicBase.GetGameObject("BackgroundArea");
        m_CloseBtn = opLogicBase.GetGameObject("CloseBtn");
        m_ItemContainer = opLogicBase.GetGameObject("Infos").transform;
        m_ItemOriginalGo = opLogicBase.GetGameObject("PayItem");
        m_ItemOriginalGo.SetActive(false);

        var ids = new List<int>(PayItemConfgLO.Dictionary.Keys);
        ids.Sort();
        for (int i = 0; i < ids.Count; i++)
        {
            PayItemConfgLO lo = PayItemConfgLO.Get(ids[i]);
            if (lo.PlatformType != Model<UserModel, UserModelEventType>.Instance.AppPlatformType)
            {
                continue;
            }
            GameObject go = GameObject.Instantiate(m_ItemOriginalGo);
            go.transform.SetParent(m_ItemContainer);
            // SetParent without a second argument keeps the world transform, so scale and local
            // position are reset afterwards.
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            go.SetActive(true);
            var itemOp = new opLogicBase(go);
            itemOp.GetComponent<Text>("NameText").text = lo.Name;
            itemOp.GetComponent<Text>("DescText").text = lo.Desc;
            // Rows are built only here in Init, not on each Open.
            m_BuyBtns.Add(itemOp.GetGameObject("BuyBtn"), lo);
        }
    }

    public override void Open(object[] args = null)
    {
        base.Open(args);
        Refresh();
    }

    // 已买过的非消耗品不能再买
    private void Refresh()
    {
        foreach (var pair in m_BuyBtns)
        {
            // Consumables stay buyable. A non-consumable with a null ItemKey also stays buyable,
            // because its ownership cannot be looked up.
            bool isBought = pair.Value.PaySubType != PaySubType.Consumable && pair.Value.ItemKey != null && Model<UserModel, UserModelEventType>.Instance.HasPayInfo(pair.Value.ItemKey);
            pair.Key.SetActive(!isBought);
        }
    }

    private void BuyClickHandler(PointerEventData pData)
    {
        // pointerPress is the object the press went to; it must be one of the mapped buttons, or
        // the indexer throws.
        PayItemConfgLO lo = m_BuyBtns[pData.pointerPress];
        Singleton<UIManager>.Instance.Open(typeof(LoadingMaskPanel), LayerType.Loading, LaMgr.GetLa("Loading_VerifyPayStoreDesc"));
        UnityPurchasing.Purchase(lo.PlatformItemKey, PurchaseFailedHandler);
    }

    private void PurchaseFailedHandler(string productId, PurchaseFailureReason reason)
    {
        // On failure, the mask opened by BuyClickHandler is closed.
        Singleton<UIManager>.Instance.Close(typeof(LoadingMaskPanel), false);
        Singleton<LogMgr>.Instance.LogWarning("PayStorePanel:", productId + " " + reason);
        Singleton<PopMgr>.Instance.Show(LaMgr.GetLa("PayStorePanel_Pop_BuyFailed"));
    }

    protected override void AddEvent()
    {
        UIEventListener.Get(m_CloseBg, "Close_Page").onClick = CloseClickHandler;
        UIEventListener.Get(m_CloseBtn, "Close_Page").onClick = CloseClickHandler;
        foreach (var btn in m_BuyBtns.Keys)
        {
            UIEventListener.Get(btn, "Click_MapDown").onClick = BuyClickHandler;
        }
    }

    protected override void RemoveEvent()
    {
        UIEventListener.Get(m_CloseBg, "Close_Page").onClick = null;
        UIEventListener.Get(m_CloseBtn, "Close_Page").onClick = null;
        foreach (var btn in m_BuyBtns.Keys)
        {
            UIEventListener.Get(btn, "Click_MapDown").onClick = null;
        }
        base.RemoveEvent();
    }

    private void CloseClickHandler(PointerEventData pData)
    {
        Singleton<UIManager>.Instance.Close(GetType());
    }

    public override bool IsPauseTime { get { return true; } }
}
