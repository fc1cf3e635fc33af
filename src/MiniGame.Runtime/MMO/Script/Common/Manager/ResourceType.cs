/// <summary>
/// Kinds of loadable resource: prefab or texture.
/// </summary>
public enum ResourceType
{
    Prefab,
    Texture,
}
