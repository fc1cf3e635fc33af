using UnityEngine.UI;

/// <summary>
/// 界面文本（UGUI Text）
/// </summary>
public class AdvancedText : Text
{
}
