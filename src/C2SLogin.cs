/*
 * Overrides supply the session login path, its fixed protocol name and POST for the base request type,
 * with the device or Facebook identity carried as fields.
 */
[System.Serializable]
public class C2SLogin : C2SBaseProtocol
{
	private readonly string protocol = "/session/login";
	private readonly string protocolName = "Login";
	public string facebookId;
	public string facebookToken;
	public string deviceId;
	public string checksum;
	public int platform;
	public string adid;
	public override string Protocol
	{
		get
		{
			return protocol;
		}
	}
	public C2SLogin(){}
	public override string ProtocolName
	{
		get
		{
			return protocolName;
		}
	}
	
	public override HttpType GetHttpType()
	{
		return HttpType.POST;
	}
}
