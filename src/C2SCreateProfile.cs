/*
 * Overrides supply the profile creation path, its fixed protocol name and POST; the caller sends the
 * storage JSON as the body.
 */
[System.Serializable]
public class C2SCreateProfile : C2SBaseProtocol
{
	private readonly string protocol = "/profile/create";
	private readonly string protocolName = "CreateProfile";
	public override string Protocol
	{
		get
		{
			return protocol;
		}
	}
	public C2SCreateProfile(){}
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
