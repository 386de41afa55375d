/*
 * Overrides supply the whole-profile upload path, its fixed protocol name and POST; the caller sends the
 * storage JSON as the body.
 */
[System.Serializable]
public class C2SUploadProfile : C2SBaseProtocol
{
	private readonly string protocol = "/profile/update";
	private readonly string protocolName = "UploadProfile";
	public override string Protocol
	{
		get
		{
			return protocol;
		}
	}
	public C2SUploadProfile(){}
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
