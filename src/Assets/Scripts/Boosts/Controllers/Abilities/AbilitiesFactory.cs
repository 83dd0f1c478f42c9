/// <summary>
/// Skin ids: the default skin (2) has the rocket, skin 3 the giant (its own stamina bar).
/// </summary>
public enum Skins {
    Default = 2,
    Giant = 3
}

public static class AbilitiesFactory {

    public static IAbility Create(Skins skin, PlayerController playerController) {
        if (skin == Skins.Giant) {
            return new GiantAbility(playerController);
        }
        return new RocketAbility(playerController);
    }

    public static IAbility Create(BoostState state, PlayerController playerController) {
        switch (state) {
            case BoostState.WithMagnet:
                return new MagnetAbility(playerController);
            case BoostState.InBubble:
                return new BubbleAbility(playerController);
        }
        return null;
    }
}
