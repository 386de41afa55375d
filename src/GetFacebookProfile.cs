using System.Collections.Generic;

/*
 * The body of a /profile/list request: the friends' Facebook ids and the storage routes of their profiles to
 * return, e.g. "storage.currency._lv".
 */
[System.Serializable]
public class GetFacebookProfile
{
    public List<string> facebookIds;
    public List<string> routes;
}
