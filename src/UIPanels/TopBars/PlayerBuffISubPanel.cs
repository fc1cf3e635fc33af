/*
 * Shows one player buff as an icon with a fill slider, a remaining-time label and a tooltip that
 * joins the buff's description lines. Open reads the buff's config for the icon and text. Timed
 * buffs (EndTime above 0) register with UpdateManager so that OnLateUpdate can drain the slider
 * and update the label. Other buffs show a full slider and "∞". Hide unregisters the entry from
 * UpdateManager.
 */
using System;
using System.Collections.Generic;
using Player;
using UnityEngine;
using UnityEngine.UI;

public class PlayerBuffISubPanel : SubPanel, IForceLateUpdate, IMonoHandler
{
	private PlayerBuffVo m_Vo;

	private float m_EndTime;

	private Image m_BgImage;

	private Image m_FillImage;

	private Slider m_Slider;

	private Text m_TimeText;

	private TooltipBinder m_Tooltip;

	/// <summary>
	/// The whole number of seconds last written to the label, so the text is rebuilt only when that
	/// number changes rather than every frame.
	/// </summary>
	private int m_LastSecond;

	public PlayerBuffVo Vo => m_Vo;

	protected override void Init()
	{
		base.Init();
		m_BgImage = opLogicBase.GetComponent<Image>("BgImage");
		m_FillImage = opLogicBase.GetComponent<Image>("FillImage");
		m_Slider = opLogicBase.GetComponent<Slider>("Slider");
		m_Tooltip = DisplayObject.GetComponent<TooltipBinder>();
		m_TimeText = opLogicBase.GetComponent<Text>("TimeText");
	}

	public override void Open(params object[] arg)
	{
		m_Vo = (PlayerBuffVo)arg[0];
		m_LastSecond = 0;
		PlayerBuffConfigLO playerBuffConfigLO = PlayerBuffConfigLO.Get(m_Vo.Id);
		m_BgImage.sprite = Singleton<GameResMgr>.Instance.GetSprite(playerBuffConfigLO.Texture, TextureSubFolderName.PushRewards);
		m_FillImage.sprite = m_BgImage.sprite;
		List<string> buffDesc = Model<PlayerBuffModel, PlayerBuffModelEventType>.Instance.GetBuffDesc(playerBuffConfigLO);
		string text = string.Join("\n", buffDesc);
		m_Tooltip.Type = TooltipType.Text;
		m_Tooltip.Tooltip = text;
		if (m_Vo.EndTime > 0)
		{
			Singleton<UpdateManager>.Instance.AddHandler(this);
			m_TimeText.text = "-:-";
		}
		else
		{
			m_Slider.value = 1f;
			m_TimeText.text = ("∞");
		}
		base.Open(arg);
	}

	public void OnLateUpdate(float deltaTime)
	{
		long num = m_Vo.EndTime - m_Vo.StartTime;
		// The times are compared with DateTime ticks (10,000,000 per second). With 90 s left of a
		// 180 s buff, num2 = 900,000,000, num3 = 0.5 and num4 = 90. The integer division drops any
		// fraction of a second.
		long num2 = m_Vo.EndTime - UnbiasedTime.Instance.Now().Ticks;
		double num3 = (double)num2 / (double)num;
		float num4 = Convert.ToSingle(num2 / 10000000);
		int num5 = Mathf.FloorToInt(num4);
		if (!num5.Equals(m_LastSecond))
		{
			m_LastSecond = num5;
			m_TimeText.text = (TimeUtils.ConvertSecondToMs(num4));
		}
		m_Slider.value = Convert.ToSingle(num3);
	}

	public override void Hide()
	{
		Singleton<UpdateManager>.Instance.RemoveHandler(this);
		base.Hide();
	}
}
