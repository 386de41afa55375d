// Reasons of a coin or diamond change, logged with it.
public static class EnumCoinFromType
{
    public const string reward_letter = "reward_letter";
    public const string thank_letter = "thank_letter";
}
