/*
 * Overrides supply the reward claim path, its fixed protocol name and POST, with the ids of the claimed
 * letters carried as a field.
 */
using System.Collections.Generic;

[System.Serializable]
public class C2SClaimRewards : C2SBaseProtocol
{
	private readonly string protocol = "/reward/claim/v2";
	private readonly string protocolName = "ClaimRewards";
	public List<string> rewardIds;
	public override string Protocol
	{
		get
		{
			return protocol;
		}
	}
	public C2SClaimRewards(){}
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
