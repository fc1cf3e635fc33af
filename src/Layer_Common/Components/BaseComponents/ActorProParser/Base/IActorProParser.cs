/// <summary>
/// 角色属性解析器
/// </summary>
public interface IActorProParser
{
    int GetValue(IActor actor);
}
