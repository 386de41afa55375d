/*
 * Overrides supply the reward-letter list path and its fixed protocol name; the request is a GET with no body.
 */
[System.Serializable]
public class C2SGetRewards : C2SBaseProtocol
{
	private readonly string protocol = "/reward";
	private readonly string protocolName = "GetRewards";
	public override string Protocol
	{
		get
		{
			return protocol;
		}
	}
	public C2SGetRewards(){}
	public override string ProtocolName
	{
		get
		{
			return protocolName;
		}
	}
}
