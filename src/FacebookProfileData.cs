/*
 * The profile parts of a friend that the server returns, shaped as the player's own storage, so a
 * route such as "storage.currency._lv" fills storage.currency._lv.
 */
[System.Serializable]
public class FacebookProfileData
{
    public Storage storage = new Storage();
}
