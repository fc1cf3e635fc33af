public enum TooltipType
{
    Text,       // 直接显示
    Language,   // 语言表key
    Dynamic,    // 动态生成
}
