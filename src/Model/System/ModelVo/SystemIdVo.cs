using System;
using UnityEngine;

/// <summary>
/// Version:1.0.0
/// Date:2019/11/20
/// </summary>
public class SystemIdVo : BaseVo {
    public string Id;
    /// <summary>
    /// Last id issued for this name; 0 until the first GetId.
    /// </summary>
    public long MaxId;
}
