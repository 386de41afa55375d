/*
 * Overrides supply the Facebook bind path, its fixed protocol name and POST; the caller adds the
 * Facebook token as a URL parameter.
 */
[System.Serializable]
public class C2SBind : C2SBaseProtocol
{
	private readonly string protocol = "/profile/bind";
	private readonly string protocolName = "Bind";
	public override string Protocol
	{
		get
		{
			return protocol;
		}
	}
	public C2SBind(){}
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
