/*
 * Overrides supply the path that marks support replies read, its fixed protocol name and POST; the
 * request carries no fields.
 */
[System.Serializable]
public class C2SReadComplain : C2SBaseProtocol
{
	private readonly string protocol = "/user_complain/read";
	private readonly string protocolName = "ReadComplain";
	public override string Protocol
	{
		get
		{
			return protocol;
		}
	}
	public C2SReadComplain(){}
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
