/*
 * Overrides supply the claim path, the fixed protocol name and POST for the base request type,
 * with the reward code carried as a field.
 */
using LitJson;

[System.Serializable]
public class C2SRewardKey : C2SBaseProtocol
{
	private readonly string protocol = "/rewardkey/claim";
	private readonly string protocolName = "RewardKey";
    /// <summary>
    /// Set by the caller before sending; the empty constructor leaves it null.
    /// </summary>
    public string rewardkey;
	public override string Protocol
	{
		get
		{
			return protocol;
		}
	}
    public C2SRewardKey(){}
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
