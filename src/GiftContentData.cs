/*
 * What a gift holds: the number of coins of a friend-help reward.
 */
[System.Serializable]
public class GiftContentData
{
    public int amount;
}
