/*
 * One friend's profile in the /profile/list reply: the Facebook id and the parts of the profile that
 * were asked for.
 */
[System.Serializable]
public class FacebookProfile
{
    public string facebookId;
    public FacebookProfileData data = new FacebookProfileData();
}
