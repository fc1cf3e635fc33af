/*
 * Persisted state for SystemModel: the per-name id counters kept in IdStore.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Rewards;

/// <summary>
/// Version:1.0.0
/// Date:2019/10/22
/// </summary>
public class SystemModelVo : BaseVo
{
    public Dictionary<string, SystemIdVo> IdStore;
}
