/*
 * Overrides supply the profile fetch path and its fixed protocol name; the request is a GET with no body.
 */
[System.Serializable]
public class C2SGetProfile : C2SBaseProtocol
{
	private readonly string protocol = "/profile/get";
	private readonly string protocolName = "GetProfile";
	public override string Protocol
	{
		get
		{
			return protocol;
		}
	}
	public C2SGetProfile(){}
	public override string ProtocolName
	{
		get
		{
			return protocolName;
		}
	}
}
