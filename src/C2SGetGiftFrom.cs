/*
 * Overrides supply the path of gifts the player has to send back and its fixed protocol name; the request
 * is a GET with no body.
 */
[System.Serializable]
public class C2SGetGiftFrom : C2SBaseProtocol
{
	private readonly string protocol = "/gift/from";
	private readonly string protocolName = "GetGiftFrom";
	public override string Protocol
	{
		get
		{
			return protocol;
		}
	}
	public C2SGetGiftFrom(){}
	public override string ProtocolName
	{
		get
		{
			return protocolName;
		}
	}
}
