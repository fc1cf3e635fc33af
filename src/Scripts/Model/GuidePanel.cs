/*
 * Shows the current guide step taken from GuideModel.CurLo. Refresh alone decides what is visible.
 * A step whose story is not yet finished first runs a chain of talks, and while a talk is up the
 * tip and arrow stay hidden. Once no talk is active, the step's Desc text and an arrow to its
 * target appear. Open and every GuideModel Update event call Refresh, and a click on the talk box
 * moves the chain on.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 新手引导：当前引导步骤先播放剧情对话，之后显示提示并用箭头指向引导目标
/// </summary>
public class GuidePanel : Panel
{
    private GameObject m_TalkGo;
    private Text m_TalkNameText;
    private Text m_TalkContentText;
    private GameObject m_TipGo;
    private Text m_TipText;
    private HUDFollower m_Arrow;

    /// <summary>
    /// The talk currently shown; when it is non-null the dialogue box is up, and the tip and arrow
    /// are hidden.
    /// </summary>
    private Task.StoryTalksLO m_TalkLo;

    public override void Init(Type uiType)
    {
        base.Init(uiType);

        m_TalkGo = opLogicBase.GetGameObject("StoryTalk");
        m_TalkNameText = opLogicBase.GetComponent<Text>("TalkNameText");
        m_TalkContentText = opLogicBase.GetComponent<Text>("TalkContentText");
        m_TipGo = opLogicBase.GetGameObject("GuideTip");
        m_TipText = opLogicBase.GetComponent<Text>("TipText");
        m_Arrow = opLogicBase.GetComponent<HUDFollower>("GuideArrow");
    }

    public override void Open(object[] args = null)
    {
        base.Open(args);
        Refresh();
    }

    private void Refresh()
    {
        Task.GuideConfigLO lo = Model<GuideModel, GuideModelEventType>.Instance.CurLo;

        // 剧情未播完时引导步骤变了也继续播放；播完后才看当前步骤的剧情
        if (m_TalkLo == null)
        {
            if (lo != null && lo.Story > 0 && !Model<GuideModel, GuideModelEventType>.Instance.IsStoryFinished(lo.Story))
                ShowTalk(Task.StoryTalksLO.Get(lo.Story));
        }
        m_TalkGo.SetActive(m_TalkLo != null);

        bool isTip = lo != null && m_TalkLo == null;
        // The tip box needs a non-empty Desc, but the text is still assigned whenever a tip is
        // due.
        m_TipGo.SetActive(isTip && !string.IsNullOrEmpty(lo.Desc));
        if (isTip) m_TipText.text = lo.Desc;

        // A target is looked up only when no talk is showing and the step names one; a null result
        // hides the arrow.
        GameObject target = isTip && lo.Target != null ? Model<GuideModel, GuideModelEventType>.Instance.GetElmFromCondition(lo.Target) : null;
        m_Arrow.gameObject.SetActive(target != null);
        if (target != null)
        {
            // 界面节点用UI摄像机，地图物体用地图摄像机
            m_Arrow.HUDCamera = Singleton<UIManager>.Instance.Camera;
            m_Arrow.TargetCamera = target.GetComponent<RectTransform>() != null ? Singleton<UIManager>.Instance.Camera : Singleton<CameraManager>.Instance.Camera;
            m_Arrow.Target = target.transform;
        }
        else
        {
            // Clearing the target stops the hidden arrow from following the previous object.
            m_Arrow.Target = null;
        }
    }

    private void ShowTalk(Task.StoryTalksLO talkLo)
    {
        m_TalkLo = talkLo;
        // BeforTalkFunc runs through ExpressionManager before the talk's voice and text appear.
        if (talkLo.BeforTalkFunc != null) Singleton<ExpressionManager>.Instance.Run(talkLo.BeforTalkFunc);
        if (talkLo.Voice != null) Singleton<AudioManager>.Instance.PlaySound(talkLo.Voice);
        m_TalkNameText.text = talkLo.Name;
        m_TalkContentText.text = talkLo.Content;
    }

    private void TalkClickHandler(PointerEventData data)
    {
        Task.StoryTalksLO talkLo = m_TalkLo;
        if (talkLo == null) return;

        if (talkLo.AfterTalkFunc != null) Singleton<ExpressionManager>.Instance.Run(talkLo.AfterTalkFunc);
        // The talk is cleared before chaining; when Next is 0 it stays null, so Refresh shows the
        // tip or starts the story of a newer step.
        m_TalkLo = null;
        if (talkLo.Next > 0) ShowTalk(Task.StoryTalksLO.Get(talkLo.Next));
        // Example: the step's Story is 5 and talk 5 has Next 6. The first click marks 5 finished
        // and shows 6. The second click marks 6 finished, and because 5 is finished, Refresh shows
        // the tip.
        Model<GuideModel, GuideModelEventType>.Instance.SetStoryFinished(talkLo.id);
        Refresh();
    }

    private void GuideUpdateHandler(IEventListener<GuideModelEventType> target, object args = null)
    {
        Refresh();
    }

    protected override void AddEvent()
    {
        Model<GuideModel, GuideModelEventType>.Instance.AddEventListener(GuideModelEventType.Update, GuideUpdateHandler);
        UIEventListener.Get(m_TalkGo, "Click_MapDown").onClick = TalkClickHandler;
    }

    protected override void RemoveEvent()
    {
        Model<GuideModel, GuideModelEventType>.Instance.RemoveEventListener(GuideModelEventType.Update, GuideUpdateHandler);
        UIEventListener.Get(m_TalkGo, "Click_MapDown").onClick = null;
    }

    public override void Close(bool isDestroy)
    {
        base.Close(isDestroy);
        // Dropping the talk on close means the next Open decides again from the step's story and
        // its finished flag.
        m_TalkLo = null;
        m_Arrow.Target = null;
    }
}
