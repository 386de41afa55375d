/*
 * Overrides supply the support conversation path, its fixed protocol name and POST, with the player's
 * message and the device and account facts carried as fields.
 */
[System.Serializable]
public class C2SSendComplain : C2SBaseProtocol
{
	private readonly string protocol = "/user_complain";
	private readonly string protocolName = "SendComplain";
	public string user_message;
	public string PT;
	public string email;
	public double IAP;
	public string LevelId;
	public string FBID;
	public string FBName;
	public string DeviceModule;
	public string OSVersion;
	public string CPU;
	public long MemorySize;
	public override string Protocol
	{
		get
		{
			return protocol;
		}
	}
	public C2SSendComplain(){}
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
