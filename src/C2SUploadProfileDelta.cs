/*
 * Overrides supply the changed-profile upload path, its fixed protocol name and POST; the caller sends
 * the changed parts as the body.
 */
[System.Serializable]
public class C2SUploadProfileDelta : C2SBaseProtocol
{
	private readonly string protocol = "/profile/update_delta";
	private readonly string protocolName = "UploadProfileDelta";
	public override string Protocol
	{
		get
		{
			return protocol;
		}
	}
	public C2SUploadProfileDelta(){}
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
