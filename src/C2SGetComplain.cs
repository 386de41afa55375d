/*
 * Overrides supply the support conversation path and its fixed protocol name; the request is a GET with no
 * body.
 */
[System.Serializable]
public class C2SGetComplain : C2SBaseProtocol
{
	private readonly string protocol = "/user_complain";
	private readonly string protocolName = "GetComplain";
	public override string Protocol
	{
		get
		{
			return protocol;
		}
	}
	public C2SGetComplain(){}
	public override string ProtocolName
	{
		get
		{
			return protocolName;
		}
	}
}
