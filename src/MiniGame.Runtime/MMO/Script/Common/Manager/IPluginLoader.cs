/// <summary>
/// 插件加载器，加载完成后调用callback
/// </summary>
public interface IPluginLoader
{
    void Load(System.Action callback);
}
