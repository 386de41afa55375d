/*
 * Overrides supply the path of gifts sent to the player and its fixed protocol name; the request is a GET
 * with no body.
 */
[System.Serializable]
public class C2SGetGiftTo : C2SBaseProtocol
{
	private readonly string protocol = "/gift/to";
	private readonly string protocolName = "GetGiftTo";
	public override string Protocol
	{
		get
		{
			return protocol;
		}
	}
	public C2SGetGiftTo(){}
	public override string ProtocolName
	{
		get
		{
			return protocolName;
		}
	}
}
