// Reasons of an energy change, logged with it.
public static class EnEnergyFrom
{
    public const string play_level = "play_level";
    public const string reward_letter = "reward_letter";
    public const string thank_letter = "thank_letter";
}
