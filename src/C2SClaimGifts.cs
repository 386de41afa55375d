/*
 * Overrides supply the gift claim path, its fixed protocol name and POST, with the ids of the claimed
 * gifts carried as a field.
 */
using System.Collections.Generic;

[System.Serializable]
public class C2SClaimGifts : C2SBaseProtocol
{
	private readonly string protocol = "/gift/claim";
	private readonly string protocolName = "ClaimGifts";
	public List<string> giftIds;
	public override string Protocol
	{
		get
		{
			return protocol;
		}
	}
	public C2SClaimGifts(){}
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
