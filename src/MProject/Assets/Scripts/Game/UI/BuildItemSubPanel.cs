/*
 * One entry in a list of buildings: Open stores the BuildConfigLO from arg[0], and Refresh shows
 * its name, build cost and description and a pooled building skin drawn under a mask. Clicking the
 * entry asks BuildPreviewManager to preview that building by id, and Hide returns the skin to the
 * pool.
 */
using UnityEngine;
using Map;
using UnityEngine.UI;

public class BuildItemSubPanel : SubPanel
{
    private Map.BuildConfigLO m_Lo;
    private Text m_NameText;
    private Text m_CostText;
    private Text m_DescText;
    private Transform m_BuildSkinContainer;
    private BuildSkin m_Skin;
    protected override void Init()
    {
        base.Init();
        this.m_NameText = this.opLogicBase.GetGameObject("BuildNameText").GetComponent<Text>();
        this.m_CostText = this.opLogicBase.GetGameObject("GoldText").GetComponent<Text>();
        this.m_DescText = this.opLogicBase.GetGameObject("DescText").GetComponent<Text>();
        this.m_BuildSkinContainer = this.opLogicBase.GetGameObject("BuildSkinContainer").transform;
    }

    public override void Open(params object[] arg)
    {
        // arg[0] must be a BuildConfigLO. m_Lo is stored before base.Open so it is set for
        // anything base.Open runs.
        this.m_Lo = (BuildConfigLO)arg[0];
        base.Open(arg);
    }

    public override void Refresh()
    {
        this.m_NameText.text = this.m_Lo.Name;
        this.m_CostText.text = this.m_Lo.BuildCost.ToString();
        this.m_DescText.text = this.m_Lo.Desc;
        // The skin is taken once and reused; each Refresh re-inits it with the current prefab, so
        // a reused entry shows its new building.
        if (this.m_Skin == null)
        {
            this.m_Skin = Singleton<PoolManager>.Instance.Impl<BuildSkin>();
        }
        SkinVo skinVo = new SkinVo();
        skinVo.PrefabName = this.m_Lo.PrefabName;
        this.m_Skin.Init(skinVo, PrefabSubFolderName.Builds, this.m_BuildSkinContainer);
        this.m_Skin.Layer = 5;
        this.m_Skin.Scale = 200;
        this.m_Skin.IsUnderMask = true;
    }

    protected override void AddEvent()
    {
        base.AddEvent();
        UIEventListener.Get(this.DisplayObject, "Click_MapDown").onClick = this.ClickHandler;
    }

    protected override void RemoveEvent()
    {
        UIEventListener.Get(this.DisplayObject, "Click_MapDown").onClick = null;
        base.RemoveEvent();
    }

    private void ClickHandler(UnityEngine.EventSystems.PointerEventData data)
    {
        Singleton<BuildPreviewManager>.Instance.PreviewBuild(this.m_Lo.id);
    }

    public override void Hide()
    {
        // The skin goes back to the pool before the base hides the entry, and the field is cleared
        // so the next Refresh takes a new one.
        if (this.m_Skin != null)
        {
            Singleton<PoolManager>.Instance.Recover(this.m_Skin);
            this.m_Skin = null;
        }
        base.Hide();
    }
}
