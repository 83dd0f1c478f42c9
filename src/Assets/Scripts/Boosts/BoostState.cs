public enum BoostState
{
    None,
    Empty = None,
    Special,
    InBubble,
    InShield,
    WithMagnet
}

/// <summary>
/// Boost library ids of the abilities (both special abilities are boost 3).
/// </summary>
public enum BoostType
{
    Rocket = 3,
    Giant = 3,
    Magnet,
    Bubble
}

public static class Boosts
{
    public static class Types
    {
        public const BoostState None = BoostState.None;
    }
}
