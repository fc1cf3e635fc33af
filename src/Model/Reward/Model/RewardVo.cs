using System;
using UnityEngine;
/// <summary>
/// Version:1.0.0
/// Date:2019/11/15
/// </summary>
public class RewardVo : BaseVo
{
    /// <summary>
    /// Kind of reward; selects the parser.
    /// </summary>
    public RewardType Type;
    public int Amount;
    /// <summary>
    /// Item code, for types that need one.
    /// </summary>
    public int Code;
}
