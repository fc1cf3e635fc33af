/// <summary>
/// ToggleGroups中的可选元素
/// </summary>
public interface IToggleElm
{
    bool IsSelect { get; set; }
}
