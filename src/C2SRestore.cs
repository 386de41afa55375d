/*
 * Overrides supply the purchase restore path, its fixed protocol name and POST; the caller adds the
 * payment id as a URL parameter.
 */
[System.Serializable]
public class C2SRestore : C2SBaseProtocol
{
	private readonly string protocol = "/payment/restore";
	private readonly string protocolName = "Restore";
	public override string Protocol
	{
		get
		{
			return protocol;
		}
	}
	public C2SRestore(){}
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
