/// <summary>
/// Kind of an atlas. Every is only a filter that matches all kinds; SpriteAtlas is the default.
/// </summary>
public enum AtlasType
{
    SpriteAtlas,
    FontAtlas,
    SingleAtlas,
    Every
}
