/*
 * Serves as the pooled base for reward parsers: Init copies type, code and raw amount from a
 * RewardLo, and subclasses define the target, cost check, write-in and cost-in. Amount scales the
 * raw value by the game-mode rate, and Desc turns it into display text.
 */
using DG.Tweening;
using jsonDataLo;
using UnityEngine;

public abstract class BaseRewardParser : IRewardParser, IPoolInstance
{
    protected RewardType m_Type;
    
    protected int m_Code;
    protected int m_Amount;
    protected float m_FixFactor = 1;
    public abstract RewardTargetType TargetType { get; }
    public abstract int GetResultAmount(float factor = 1);
    public abstract bool CheckEnoughCost(long id, float factor = 1);
    public abstract bool WriteIn(long id, float factor = 1, bool isCrit = false);
    public abstract bool CostIn(long id, float facotr = 1);
    
    public virtual void Init(RewardLo lo)
    {
        m_Type = lo.Type;
        m_Code = lo.Code;
        m_Amount = lo.Amount;
    }
    public virtual RewardType Type => m_Type;
    public virtual bool IsOverlay => true;
    public virtual int BaseAmount
    {
        get => m_Amount;
        set => m_Amount = value;
    }

    public virtual int Amount
    {
        // Rounds up after scaling by the game-mode rate: raw 10 with rate 1.25 gives ceil(12.5) =
        // 13. The setter stores the raw value, so reading it back scales it again.
        get => Mathf.CeilToInt(m_Amount * FixFactor);  
        set => m_Amount = value;
    }
    public virtual int Code => m_Code;
    public virtual string Name => Rewards.RewardNameLO.Get(m_Type.ToString()).Name;

    public string Desc(float factor = 1, bool isSimpleValue = true)
    {
        // With no extra factor only "Name+amount" is returned; the factor never changes the main
        // number, only the bonus suffix below.
        if (factor.Equals(1))
        {
            return Name + "+" + (isSimpleValue ? StringUtils.GetSimpleValue(Amount) : Amount.ToString());
        }

        string result = Name + "+" + (isSimpleValue ? StringUtils.GetSimpleValue(Amount) : Amount.ToString());
        if (factor > 1)
        {
            // The bonus is the scaled Amount's share above 1, rounded down: Amount 13 with factor
            // 1.5 gives floor(6.5) = 6, shown as a green "(+6)". Factors below 1 add no suffix.
            int d = Mathf.FloorToInt(Amount * (factor - 1));
            result += ColorUtils.SetTextColor("(+" + (isSimpleValue ? StringUtils.GetSimpleValue(d) : d.ToString()) + ")", "#2CE800");    
        }

        return result;
    }

    /// <summary>
    /// Looked up on each read, so Amount and Desc follow the current game mode's rate for this
    /// reward type.
    /// </summary>
    public virtual float FixFactor => Model<UserModel, UserModelEventType>.Instance.GetGameModeRewardRate(Type);

    public virtual void Impl()
    {
        
    }

    /// <summary>
    /// Clears the type to Null and the amount to 0 so a pooled parser carries no value into its
    /// next Init.
    /// </summary>
    public virtual void Recover()
    {
        m_Type = RewardType.Null;
        m_Amount = 0;
    }
}
