/*
 * Overrides supply the friends' profile path, its fixed protocol name and POST; the caller sends the ids
 * and routes asked for as the body.
 */
[System.Serializable]
public class C2SGetProfileList : C2SBaseProtocol
{
	private readonly string protocol = "/profile/list";
	private readonly string protocolName = "GetProfileList";
	public override string Protocol
	{
		get
		{
			return protocol;
		}
	}
	public C2SGetProfileList(){}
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
