/// <summary>
/// Three layout positions; Left is 0, the default value.
/// </summary>
public enum SpriteLayoutType
{
    Left,
    Center,
    Right,
}
