/*
 * Defines the message types for the HTTP server protocol: a request base that supplies the path,
 * name and method, and a reply base holding errno and errmsg. S2CBaseProtocol.Decode turns reply
 * text into the typed reply class picked by the protocol name, and NetworkManager calls it with
 * the request's ProtocolName. Most replies are parsed with Unity JsonUtility into their public
 * `data` field. Gift claim and gift send replies hold dictionaries, which JsonUtility cannot fill,
 * so they are parsed with SimpleJSON. Each reply class also keeps its path and name as private
 * constants.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class C2SBaseProtocol
{
    public virtual string Protocol
    {
        get { return string.Empty; }
    }

    public virtual string ProtocolName
    {
        get { return string.Empty; }
    }

    public virtual HttpType GetHttpType()
    {
        return HttpType.GET;
    }
}

[Serializable]
public class S2CBaseProtocol
{
    public int errno;
    public string errmsg;

    /// <summary>
    /// The switch matches the exact, case-sensitive name. An unknown name discards the body and
    /// returns a bare S2CBaseProtocol with errno 0 and errmsg null.
    /// </summary>
    public static S2CBaseProtocol Decode(string protocolName, string json)
    {
        switch (protocolName)
        {
            case "Login":
                return JsonUtility.FromJson<S2CLogin>(json);
            case "GetProfile":
                return JsonUtility.FromJson<S2CGetProfile>(json);
            case "CreateProfile":
                return JsonUtility.FromJson<S2CCreateProfile>(json);
            case "UploadProfile":
                return JsonUtility.FromJson<S2CUploadProfile>(json);
            case "UploadProfileDelta":
                return JsonUtility.FromJson<S2CUploadProfileDelta>(json);
            case "VerifyFulfilled":
                return JsonUtility.FromJson<S2CVerifyFulfilled>(json);
            case "Restore":
                return JsonUtility.FromJson<S2CRestore>(json);
            case "GetRewards":
                return JsonUtility.FromJson<S2CGetRewards>(json);
            case "ClaimRewards":
                return JsonUtility.FromJson<S2CClaimRewards>(json);
            // This spelling must match the ProtocolName of the heartbeat request, or its reply
            // decodes as the bare base type.
            case "Heatbeat":
                return JsonUtility.FromJson<S2CHeatbeat>(json);
            case "GetComplain":
                return JsonUtility.FromJson<S2CGetComplain>(json);
            case "SendComplain":
                return JsonUtility.FromJson<S2CSendComplain>(json);
            case "ReadComplain":
                return JsonUtility.FromJson<S2CReadComplain>(json);
            case "Bind":
                return JsonUtility.FromJson<S2CBind>(json);
            case "LikeUs":
                return JsonUtility.FromJson<S2CLikeUs>(json);
            case "RewardKey":
                return JsonUtility.FromJson<S2CRewardKey>(json);
            case "GetGiftTo":
                return JsonUtility.FromJson<S2CGetGiftTo>(json);
            case "GetGiftFrom":
                return JsonUtility.FromJson<S2CGetGiftFrom>(json);
            // Both of these hold Dictionary payloads, so they use their own SimpleJSON decoders
            // rather than JsonUtility.
            case "ClaimGifts":
                return S2CClaimGifts.Decode(json);
            case "SendGifts":
                return S2CSendGifts.Decode(json);
            case "GetProfileList":
                return JsonUtility.FromJson<S2CGetProfileList>(json);
                
        }

        return new S2CBaseProtocol();
    }

    /// <summary>
    /// Empty on the base type. Decode chooses the class by the name it is given and does not read
    /// these properties.
    /// </summary>
    public virtual string Protocol
    {
        get { return string.Empty; }
    }

    public virtual string ProtocolName
    {
        get { return string.Empty; }
    }
}
#region heartbeat
[Serializable]
public class S2CHeatbeat : S2CBaseProtocol
{
    [Serializable]
    public class Data
    {
        public long timestamp;
    }

    public Data data;

    /// <summary>
    /// Because these are private and not [SerializeField], JsonUtility neither reads nor writes
    /// them, so each reply class keeps these values whatever the JSON contains. The same holds for
    /// the matching fields in every class below.
    /// </summary>
    private readonly string protocol = "/session/heartBeat";
    private readonly string protocolName = "Heatbeat";

    public override string Protocol { get { return protocol; } }
    public override string ProtocolName { get { return protocolName; } }
}

#endregion

#region Login
[Serializable]
public class S2CLogin : S2CBaseProtocol
{
    [Serializable]
    public class Data
    {
        public string token;
        public string secret;
        public int playerId;
        public long timestamp;
        public string g;  // game
        public string gv; // game version
        public bool has_unread_messages;
        /// <summary>
        /// Starts out non-null, like crossPromo below.
        /// </summary>
        public LoginClientConfig config = new LoginClientConfig();
    }

    public Data data;

    private readonly string protocol = "/session/login";
    private readonly string protocolName = "Login";

    public override string Protocol { get { return protocol; } }
    public override string ProtocolName { get { return protocolName; } }
}
[Serializable]
public class LoginClientConfig
{
    public int vipCustomer;
    public CrossPromoConfig crossPromo = new CrossPromoConfig();
}


#endregion
#region Bind
[System.Serializable]
public class S2CBind : S2CBaseProtocol
{
    [Serializable]
    public class Data
    {
    }

    public Data data;

    private readonly string protocol = "/profile/bind";
    private readonly string protocolName = "Bind";

    public override string Protocol { get { return protocol; } }
    public override string ProtocolName { get { return protocolName; } }
}
#endregion
#region LikeUs
[System.Serializable]
public class S2CLikeUs : S2CBaseProtocol
{
    [Serializable]
    public class Data
    {

    }

    public Data data;

    private readonly string protocol = "/likeus";
    private readonly string protocolName = "LikeUs";

    public override string Protocol { get { return protocol; } }
    public override string ProtocolName { get { return protocolName; } }
}
#endregion
#region ClaimRewards
[System.Serializable]
public class S2CClaimRewards : S2CBaseProtocol
{

    private readonly string protocol = "/reward/claim/v2";
    private readonly string protocolName = "ClaimRewards";

    public override string Protocol { get { return protocol; } }
    public override string ProtocolName { get { return protocolName; } }
    public List<ClaimRrwards> data = new List<ClaimRrwards>();
}
#endregion
#region CreateProfile
[Serializable]
public class S2CCreateProfile : S2CBaseProtocol
{
    [Serializable]
    public class Data
    {

    }

    public Data data;

    private readonly string protocol = "/profile/create";
    private readonly string protocolName = "CreateProfile";

    public override string Protocol { get { return protocol; } }
    public override string ProtocolName { get { return protocolName; } }
}
#endregion
#region GetComplain
[System.Serializable]
public class S2CGetComplain : S2CBaseProtocol
{
    private readonly string protocol = "/user_complain";
    private readonly string protocolName = "GetComplain";

    public override string Protocol { get { return protocol; } }
    public override string ProtocolName { get { return protocolName; } }

    public List<ComplainMsg> data = new List<ComplainMsg>();
}
#endregion
#region GetGiftFrom
[System.Serializable]
public class GiftData
{
    public string _id;
    public string updatedAt;
    public string createdAt;
    public string from;
    public string to;
    public int status;
    public string expire;
    public int __v;
    /// <summary>
    /// Starts at -1 rather than 0.
    /// </summary>
    public int type = -1;
    public bool ask;
    public string name;
    public GiftContentData content = new GiftContentData();
}

[System.Serializable]
public class S2CGetGiftFrom : S2CBaseProtocol
{
    private readonly string protocol = "/gift/from";
    private readonly string protocolName = "GetGiftFrom";

    public override string Protocol { get { return protocol; } }
    public override string ProtocolName { get { return protocolName; } }

    public List<GiftData> data = new List<GiftData>();
}
#endregion
#region GetGiftTo
[System.Serializable]
public class S2CGetGiftTo : S2CBaseProtocol
{
    private readonly string protocol = "/gift/to";
    private readonly string protocolName = "GetGiftTo";

    public override string Protocol { get { return protocol; } }
    public override string ProtocolName { get { return protocolName; } }

    public List<GiftData> data = new List<GiftData>();
}
#endregion
#region GetProfile
/// <summary>
/// The profile reply carries the stored data and its updatedAt value.
/// </summary>
[System.Serializable]
public class S2CGetProfile : S2CBaseProtocol
{
    [System.Serializable]
    public class Data
    {
        public Storage storage = new Storage();
        public long updatedAt;
    }

    public Data data;

    private readonly string protocol = "/profile/get";
    private readonly string protocolName = "GetProfile";

    public override string Protocol { get { return protocol; } }
    public override string ProtocolName { get { return protocolName; } }
}
#endregion
#region GetRewards
[System.Serializable]
public class S2CGetRewards : S2CBaseProtocol
{
    private readonly string protocol = "/reward";
    private readonly string protocolName = "GetRewards";

    public override string Protocol { get { return protocol; } }
    public override string ProtocolName { get { return protocolName; } }
    public List<LetterRewards> data = new List<LetterRewards>();
}
#endregion
#region ReadComplain
[System.Serializable]
public class S2CReadComplain : S2CBaseProtocol
{
    [Serializable]
    public class Data
    {

    }

    public Data data;

    private readonly string protocol = "/user_complain/read";
    private readonly string protocolName = "ReadComplain";

    public override string Protocol { get { return protocol; } }
    public override string ProtocolName { get { return protocolName; } }
}
#endregion
#region Restore
[System.Serializable]
public class S2CRestore : S2CBaseProtocol
{
    [Serializable]
    public class Data
    {
    }

    public Data data;

    private readonly string protocol = "/payment/restore";
    private readonly string protocolName = "Restore";

    public override string Protocol { get { return protocol; } }
    public override string ProtocolName { get { return protocolName; } }
}
#endregion
#region RewardKey
[System.Serializable]
public class KeyReward
{
    public int energy;
    public int diamond;
    public int coin;

    /// <summary>
    /// Does nothing for a null node. It is virtual so that subclasses can write more keys.
    /// </summary>
    protected virtual void _Encode(SimpleJSON.JSONNode N)
    {
        if (null == N)
            return;
        N["energy"] = energy;
        N["diamond"] = diamond;
        N["coin"] = coin;
    }

    public SimpleJSON.JSONNode Encode()
    {
        SimpleJSON.JSONObject _o = new SimpleJSON.JSONObject();
        _Encode(_o);
        return _o;
    }

    /// <summary>
    /// Overwrites only the fields whose key is present, so a missing key leaves the field
    /// unchanged.
    /// </summary>
    protected virtual void _Decode(SimpleJSON.JSONNode N)
    {
        if (null == N)
            return;
        KeyReward _o = this;
        if (null != N["energy"])
            _o.energy = N["energy"].AsInt;
        if (null != N["diamond"])
            _o.diamond = N["diamond"].AsInt;
        if (null != N["coin"])
            _o.coin = N["coin"].AsInt;
    }

    /// <summary>
    /// Keys missing from N leave 0 in the new instance.
    /// </summary>
    public static KeyReward Decode(SimpleJSON.JSONNode N)
    {
        KeyReward _o = new KeyReward();
        _o._Decode(N);
        return _o;
    }
}

[System.Serializable]
public class S2CRewardKey : S2CBaseProtocol
{
    private readonly string protocol = "/rewardkey/claim";
    private readonly string protocolName = "RewardKey";

    public override string Protocol { get { return protocol; } }
    public override string ProtocolName { get { return protocolName; } }

    public KeyReward data = new KeyReward();
}
#endregion
#region SendComplain
[System.Serializable]
public class S2CSendComplain : S2CBaseProtocol
{
    [Serializable]
    public class Data
    {
    }

    public Data data;

    private readonly string protocol = "/user_complain";
    private readonly string protocolName = "SendComplain";

    public override string Protocol { get { return protocol; } }
    public override string ProtocolName { get { return protocolName; } }
}
#endregion
#region SendGifts
[System.Serializable]
public class SendGiftData
{
}

[System.Serializable]
public class S2CSendGifts : S2CBaseProtocol
{
    private readonly string protocol = "/gift/send";
    private readonly string protocolName = "SendGifts";

    public override string Protocol { get { return protocol; } }
    public override string ProtocolName { get { return protocolName; } }

    public Dictionary<string, string> data;

    /// <summary>
    /// data must be non-null, because the loop enumerates it. Decode leaves data null when the JSON
    /// has no "data" key.
    /// </summary>
    public SimpleJSON.JSONNode Encode()
    {
        SimpleJSON.JSONObject _o = new SimpleJSON.JSONObject();
        SimpleJSON.JSONNode _c = null;
        _o["errno"] = errno;
        _o["errmsg"] = errmsg;
        _c = _o;
        S2CSendGifts _t = this;
        _c["data"] = new SimpleJSON.JSONObject();
        foreach (KeyValuePair<string, string> k in _t.data)
            _c["data"][k.Key] = k.Value;
        return _o;
    }

    /// <summary>
    /// errno and errmsg are read only when present. If parsing gives null, the defaults are
    /// returned. Each "data" entry's text value is copied and null keys or values are skipped, so
    /// {"errno":0,"data":{"a":"x"}} yields errno 0 and data {a:"x"}.
    /// </summary>
    public static S2CSendGifts Decode(string json)
    {
        S2CSendGifts _o = new S2CSendGifts();
        SimpleJSON.JSONNode _cl = null, _c = null;
        S2CSendGifts _t = _o;
        _cl = SimpleJSON.JSON.Parse(json);
        _c = _cl;
        if (null != _cl)
        {
            if (null != _cl["errno"])
                _o.errno = _cl["errno"].AsInt;
            if (null != _cl["errmsg"])
                _o.errmsg = _cl["errmsg"].Value;
        }
        if (null == _c)
            return _o;
        if (null != _c["data"])
        {
            _t.data = new Dictionary<string, string>();
            foreach (KeyValuePair<string, SimpleJSON.JSONNode> k in _c["data"])
            {
                if (null == k.Key || null == k.Value)
                    continue;
                _t.data.Add(k.Key, k.Value.Value);
            }
        }
        return _o;
    }
}
#endregion
#region ClaimGifts
[System.Serializable]
public class S2CClaimGifts : S2CBaseProtocol
{
    private readonly string protocol = "/gift/claim";
    private readonly string protocolName = "ClaimGifts";

    public override string Protocol { get { return protocol; } }
    public override string ProtocolName { get { return protocolName; } }

    public Dictionary<string, bool> data;

    /// <summary>
    /// data must be non-null, because it is enumerated.
    /// </summary>
    public SimpleJSON.JSONNode Encode()
    {
        SimpleJSON.JSONObject _o = new SimpleJSON.JSONObject();
        SimpleJSON.JSONNode _c = null;
        _o["errno"] = errno;
        _o["errmsg"] = errmsg;
        _c = _o;
        S2CClaimGifts _t = this;
        _c["data"] = new SimpleJSON.JSONObject();
        foreach (KeyValuePair<string, bool> k in _t.data)
            _c["data"][k.Key] = k.Value;
        return _o;
    }

    /// <summary>
    /// Follows the same steps as S2CSendGifts.Decode but converts each value with AsBool, so
    /// {"data":{"g1":true}} yields data {g1:true}.
    /// </summary>
    public static S2CClaimGifts Decode(string json)
    {
        S2CClaimGifts _o = new S2CClaimGifts();
        SimpleJSON.JSONNode _cl = null, _c = null;
        S2CClaimGifts _t = _o;
        _cl = SimpleJSON.JSON.Parse(json);
        _c = _cl;
        if (null != _cl)
        {
            if (null != _cl["errno"])
                _o.errno = _cl["errno"].AsInt;
            if (null != _cl["errmsg"])
                _o.errmsg = _cl["errmsg"].Value;
        }
        if (null == _c)
            return _o;
        if (null != _c["data"])
        {
            _t.data = new Dictionary<string, bool>();
            foreach (KeyValuePair<string, SimpleJSON.JSONNode> k in _c["data"])
            {
                if (null == k.Key || null == k.Value)
                    continue;
                _t.data.Add(k.Key, k.Value.AsBool);
            }
        }
        return _o;
    }
}
#endregion
#region UploadProfile
[Serializable]
public class S2CUploadProfile : S2CBaseProtocol
{
    [Serializable]
    public class Data
    {
        public long updatedAt;
    }

    public Data data;

    private readonly string protocol = "/profile/update";
    private readonly string protocolName = "UploadProfile";

    public override string Protocol { get { return protocol; } }
    public override string ProtocolName { get { return protocolName; } }
}
#endregion
#region UploadProfileDelta
[Serializable]
public class S2CUploadProfileDelta : S2CBaseProtocol
{
    [Serializable]
    public class Data
    {
        public long updatedAt;
    }

    public Data data;

    private readonly string protocol = "/profile/update_delta";
    private readonly string protocolName = "UploadProfileDelta";

    public override string Protocol { get { return protocol; } }
    public override string ProtocolName { get { return protocolName; } }
}
#endregion

#region VerifyFulfilled
[Serializable]
public class S2CVerifyFulfilled : S2CBaseProtocol
{
    [Serializable]
    public class Data
    {
        public int iapCount;
        public bool duplicate;
    }

    public Data data;

    private readonly string protocol = "/payment/verifyandfulfill";
    private readonly string protocolName = "VerifyFulfilled";

    public override string Protocol { get { return protocol; } }
    public override string ProtocolName { get { return protocolName; } }
}
#endregion
#region GetProfileList
[System.Serializable]
public class S2CGetProfileList : S2CBaseProtocol
{
    private readonly string protocol = "/profile/list";
    private readonly string protocolName = "GetProfileList";

    public override string Protocol { get { return protocol; } }
    public override string ProtocolName { get { return protocolName; } }
    public List<FacebookProfile> data = new List<FacebookProfile>();
}
#endregion
