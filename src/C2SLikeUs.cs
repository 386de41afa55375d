/*
 * Overrides supply the like-us path, its fixed protocol name and POST; the request carries no fields.
 */
[System.Serializable]
public class C2SLikeUs : C2SBaseProtocol
{
	private readonly string protocol = "/likeus";
	private readonly string protocolName = "LikeUs";
	public override string Protocol
	{
		get
		{
			return protocol;
		}
	}
	public C2SLikeUs(){}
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
