/*
 * Cross-promotion settings that the login reply carries in its client config; the game reads none
 * of them.
 */
[System.Serializable]
public class CrossPromoConfig
{
}
