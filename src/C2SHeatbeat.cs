/*
 * Overrides supply the heartbeat path and its fixed protocol name; the request is a GET with no body.
 */
[System.Serializable]
public class C2SHeatbeat : C2SBaseProtocol
{
	private readonly string protocol = "/session/heartBeat";
	private readonly string protocolName = "Heatbeat";
	public override string Protocol
	{
		get
		{
			return protocol;
		}
	}
	public C2SHeatbeat(){}
	public override string ProtocolName
	{
		get
		{
			return protocolName;
		}
	}
}
